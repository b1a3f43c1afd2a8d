/*
 * Logs the Chinese numeral for the inspector value Number whenever C is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChineseTest : MonoBehaviour {
	public int Number;

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.C))
		{
			Debug.Log(Number + " in Chinese is " + ChineseNumbers.GetString(Number));
		}
	}
}
