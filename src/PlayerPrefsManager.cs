/*
 * Static wrappers over Unity PlayerPrefs for scores, booleans and string lists. Current score,
 * high score and multiplier are written only in regular game mode; total score and lists are
 * always written. A list is stored as a count under the base key plus one string per index under
 * key plus index. For example, two themes use UnlockTheme, UnlockTheme0 and UnlockTheme1.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerPrefsManager : MonoBehaviour 
{
	private static string totalScoreSaveKey = "TotalScore";
	private static string themeKey = "UnlockTheme";
	private static string challengeKey = "CompletedChallenges";
	private static string devKey = "DevPanelSettings";
	private static string devThemeKey = "DevThemeSettings";

	public static void SetScore(int score)
	{
		// Outside regular mode the call does nothing, so other modes never overwrite the stored
		// score.
		if(Global.IsGameModeRegular)
		{
			PlayerPrefs.SetInt("CurrentScore", score);	
		}
	}

	public static void SetHighScore(int score) 
	{
		if(Global.IsGameModeRegular)
		{
			PlayerPrefs.SetInt("HighScore", score);
		}
	}

	public static void SetMultiplier(int mult)
	{
		if(Global.IsGameModeRegular)
		{
			PlayerPrefs.SetInt("Multiplier", mult);
		}
	}

	public static void SetTotalScore(int value)
	{
		PlayerPrefs.SetInt(totalScoreSaveKey, value);
	}

	public static void SetBool(string key, bool value)
	{
		// Booleans are stored as 1 or 0; GetBool treats anything but 1, including a missing key,
		// as false.
		PlayerPrefs.SetInt(key, (value ? 1 : 0));
	}

	public static void SetUnlockedThemes(List<string> unlockedThemes)
	{
		// Saving a shorter list only lowers the count; older entries past it stay stored but are
		// never read.
		int count = unlockedThemes.Count;
		PlayerPrefs.SetInt(themeKey, count);
		for(int i=0 ;i<count ;i++)
		{
			PlayerPrefs.SetString(themeKey+i.ToString(), unlockedThemes[i]);
		}
		Debug.Log("Saved "+count+" unlocked themes");
	}

	public static void SetCompletedChallenge(List<string> completedChallenges){
		int count = completedChallenges.Count;
		PlayerPrefs.SetInt(challengeKey, count);
		for(int i=0;i<count;i++){
			PlayerPrefs.SetString(challengeKey + i.ToString(), completedChallenges[i]);
		}
		Debug.Log("Saved "+count+" challenges");
	}

	public static void SetDevSettings(string devSettings){
		PlayerPrefs.SetString(devKey, devSettings);
	}

	public static void SetDevThemeSettings(List<string> devThemeSettings){
		SetStringList(devThemeKey, devThemeSettings);
	}

	public static int GetScore()
	{
		return PlayerPrefs.GetInt("CurrentScore",0);
	}

	public static int GetHighScore()
	{
		// With no default given, PlayerPrefs returns 0 for a missing key, the same as GetScore.
		return PlayerPrefs.GetInt("HighScore");
	}

	public static int GetMultiplier()
	{
		// A missing multiplier reads as 0, while GetEmptySave starts a fresh game at 1.
		return PlayerPrefs.GetInt("Multiplier",0);
	}

	public static bool GetBool(string key)
	{
		return PlayerPrefs.GetInt(key) == 1 ? true : false;
	}

	public static int GetTotalScore()
	{
		return PlayerPrefs.GetInt(totalScoreSaveKey, 0);
	}

	public static List<string> GetUnlockedThemes()
	{
		List<string> unlockedThemes = new List<string>();
		// Without the count key the result is an empty list, never null.
		if(PlayerPrefs.HasKey(themeKey) == true)
		{
			int count = PlayerPrefs.GetInt(themeKey);
			for(int i=0 ;i<count ;i++)
			{
				string themeName = PlayerPrefs.GetString(themeKey+i.ToString());
				unlockedThemes.Add(themeName);
			}
		}
		else
		{
			Debug.Log("No unlocked themes found");
		}
		return unlockedThemes;
	}

	public static List<string> GetCompletedChallenges(){
		List<string> completedChallenges = new List<string>();
		if(PlayerPrefs.HasKey(challengeKey) == true)
		{
			int count = PlayerPrefs.GetInt(challengeKey);
			for(int i=0;i<count;i++){
				string challengeName = PlayerPrefs.GetString(challengeKey + i.ToString());
				completedChallenges.Add(challengeName);
			}
		}
		else
		{
			Debug.Log("No completed challenges found");
		}
		return completedChallenges;
	}

	public static string GetDevSettings(){
		if(PlayerPrefs.HasKey(devKey) == true)
		{
			return PlayerPrefs.GetString(devKey);
		}
		return string.Empty;
	}

	public static List<string> GetDevThemeSettings()
	{
		return GetStringList(devThemeKey);
	}

	/// <summary>
	/// Uses the same count-plus-indexed-entries layout as the theme and challenge setters.
	/// </summary>
	private static void SetStringList(string key, List<string> list)
	{
		int count = list.Count;
		PlayerPrefs.SetInt(key, count);
		for(int i=0;i<count;i++)
		{
			PlayerPrefs.SetString(key + i.ToString(), list[i]);
		}
	}

	/// <summary>
	/// Mirrors SetStringList and returns an empty list when the count key is absent.
	/// </summary>
	private static List<string> GetStringList(string key)
	{
		List<string> stringList = new List<string>();
		if(PlayerPrefs.HasKey(key) == true)
		{
			int count = PlayerPrefs.GetInt(key);
			for(int i=0 ;i<count ;i++)
			{
				string value = PlayerPrefs.GetString(key + i.ToString());
				stringList.Add(value);
			}
		} 
		else
		{
			Debug.Log(key+" not found in playerPrefs");
		}
		return stringList;
	}
}
