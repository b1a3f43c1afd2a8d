/*
 * Maps a width/height ratio to a named portrait or landscape bucket by comparing it against fixed
 * thresholds, and any value not caught by an earlier check ends as Aspect16by9.
 */
using UnityEngine;

public class AspectRatioX {
	public enum AspectRatio
	{
		Aspect9by19_5,
		Aspect9by19,
		Aspect9by18,
		Aspect9by16,
		Aspect9by16Nav,
		Aspect3by4,
		Aspect16by9,
		Aspect16by10,
		Aspect4by3,
		Aspect5by4
	}

	/// <summary>
	/// Returns the extracted aspect ratio.
	/// </summary>
	/// <returns>The aspect ratio.</returns>
	/// <param name="ratio">Ratio.</param>
	public static AspectRatio GetAspectRatio (float ratio) {
		// Checks run in ascending order and return at the first match. Portrait values are below
		// 1, e.g. 9/19.5 ≈ 0.46 gives Aspect9by19_5.
		if (ratio < 0.47)
		{
			return AspectRatio.Aspect9by19_5;	
		}
		
		if (0.47 < ratio && ratio < 0.5) {
			return AspectRatio.Aspect9by19;		          
		}
		
		if (ratio == 0.5) {
			return AspectRatio.Aspect9by18;
		}
		
		if (0.5 < ratio && ratio < 0.6) {
			return AspectRatio.Aspect9by16;
		}
		
		if (0.6 < ratio && ratio < 0.75) {
			return AspectRatio.Aspect9by16Nav;
		}
		
		if (ratio == 0.75) {
            return AspectRatio.Aspect3by4;
        }

		// Everything strictly between 0.75 and 1.3, including square screens, is grouped as
		// Aspect5by4.
		if (0.75 < ratio && ratio < 1.3) {
			return AspectRatio.Aspect5by4;
		}
		
		if (1.3 < ratio && ratio < 1.5) {
			return AspectRatio.Aspect4by3;
		}
		
		if (1.5 < ratio && ratio < 1.7) {
			return AspectRatio.Aspect16by10;
		}

		return AspectRatio.Aspect16by9;
    }
}
