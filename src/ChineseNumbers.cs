/// <summary>
/// Converts a non-negative integer into written Chinese numerals by peeling off ten-thousands,
/// thousands, hundreds and tens in turn. A ten-thousand count of 10 or more is itself converted by
/// recursion, and a single 零 is inserted where a place is skipped before a later non-zero digit.
/// </summary>
public class ChineseNumbers {
	static string[] numbers = new string[10] { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
    static string ten = "十";
    static string hundred = "百";
    static string thousand = "千";
    static string tenThousand = "万";
    static string million = "百万";

	/// <summary>
	/// Digits 0–9 return directly. Negative input fails every positive check below and yields an
	/// empty string.
	/// </summary>
	public static string GetString (int number) {
		if (number < 10 && number >= 0) {
			return numbers[number];
		}

		var numberStr = string.Empty;
		
		/// tenThousand = 10k
		var temp = number / 10000;
		if (temp > 0) {
			if (temp < 10) {
				numberStr += numbers[temp] + tenThousand;
			} else {
				numberStr += GetString(temp) + tenThousand;
			}
			number %= 10000;
		}

		/// thousand = 1k
		temp = number / 1000;
		if (temp > 0) {
			numberStr += numbers[temp] + thousand;
			number %= 1000;
		} else if (numberStr != string.Empty && number > 0 && !numberStr.EndsWith(numbers[0])) {
			numberStr += numbers[0];
		}

		// hundreds
		temp = number / 100;
		if (temp > 0) {
			numberStr += numbers[temp] + hundred;
			number %= 100;
		} else if (numberStr != string.Empty && number > 0 && !numberStr.EndsWith(numbers[0])) {
			numberStr += numbers[0];
		}

		// tens
		temp = number / 10; 
		// Numbers 10–19 keep the leading digit, e.g. 12 gives 一十二.
		if (temp > 0) {
			numberStr += numbers[temp] + ten;
			number %= 10;
		} else if (numberStr != string.Empty && number > 0 && !numberStr.EndsWith(numbers[0])) {
			numberStr += numbers[0];
		}

		// ones or single digits
		if (number > 0) {
			numberStr += numbers[number];
		}
		
		return numberStr;
	}
}
