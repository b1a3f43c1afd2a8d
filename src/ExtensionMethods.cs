/*
 * Formats numbers as short strings with K, M or B suffixes for the currency labels, and converts
 * colors to and from hex strings for saved theme settings.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public static class ExtensionMethods 
{
	/// <summary>
	/// Converts number to ##K format.
	/// </summary>
	/// <returns>String.</returns>
	/// <param name="val">Float.</param>
	public static string ToDisplay(this float val) {
		string display = string.Empty;
		// Negative values also fall in this branch. Mathf.RoundToInt rounds halves to even, so 2.5
		// shows as "2".
		if (val < 10000) {
			display = Mathf.RoundToInt (val).ToString ();//deixa de apresentar casas decimais
		} else if (val >= 10000 && val < 1000000) {
			// "N" formats use the current culture, including group separators. The float overload
			// gives more digits for larger numbers: 2500000 shows as "2.500M" here, but "2.50M"
			// from the int overload.
			display = (val / 1000).ToString ("N2") + "K";
		} else if (val >= 1000000 && val < 1000000000) {
			display = (val / 1000000).ToString ("N3") + "M";
		} else {
			display = (val / 1000000000).ToString ("N4") + "B";
		}
		return display;
	}

    /// <summary>
    /// Converts number to ##K format.
    /// </summary>
    /// <returns>String.</returns>
    /// <param name="val">Int.</param>
    public static string ToDisplay(this int val)
    {
        string display = string.Empty;
        if (val < 10000)
        {
            display = Mathf.RoundToInt(val).ToString();//deixa de apresentar casas decimais
        }
        else if (val >= 10000 && val < 1000000)
        {
            display = (val / 1000f).ToString("N2") + "K";
        }
        else if (val >= 1000000 && val < 1000000000)
        {
            display = (val / 1000000f).ToString("N2") + "M";
        }
        else
        {
            display = (val / 1000000000f).ToString("N2") + "B";
        }
        return display;
    }

    public static Color HexToColor(this string val)
    {
        Color newColor = Color.clear;
        // The out color is assigned by TryParseHtmlString whether or not parsing succeeds, so bad
        // input returns whatever that call sets on failure.
        ColorUtility.TryParseHtmlString("#" + val, out newColor);
        return newColor;
    }

    public static string ColorToHex(this Color val)
    {
        // Eight hex digits with alpha and no '#', which is the form HexToColor accepts.
        return ColorUtility.ToHtmlStringRGBA(val);
    }
}
