/*
 * On desktop, resets the stored score and high score to zero at start.
 */
using UnityEngine;

public class SaveWipe : MonoBehaviour 
{
	private void Start()
	{
		if(SystemInfo.deviceType == DeviceType.Desktop)
		{
			// Like any PlayerPrefsManager score write, these take effect only in regular game
			// mode.
			PlayerPrefsManager.SetScore(0);
			PlayerPrefsManager.SetHighScore(0);
		}
	}

	private void Update()
	{
	}
}
