/*
 * The intro tutorial pop-up. PopupManager gives the tutorial through Set. Show activates the panel
 * and blocks game input. Hide stores the PlayerPrefs flag that TutorialManager reads for the
 * tutorial shown, unblocks input, deactivates the panel and hands control back to PopupManager.
 */
using UnityEngine;

public class InteractiveTutorialPanel : Popup
{
	/// <summary>
	/// currentType records what Show displayed, so Hide flags that tutorial even if TutorialType is
	/// changed while the panel is open.
	/// </summary>
	private TutorialType currentType;
	public TutorialType TutorialType;

	public void Set(TutorialType type)
	{
		TutorialType = type;
	}

	public override void Show()
	{
		currentType = TutorialType;
		gameObject.SetActive(true);
		GameManager.instance.BlockInput = true;
	}

	public override void Hide()
	{
		switch (currentType)
		{
			case TutorialType.FirstGame:
				PlayerPrefs.SetInt("TutorialSeen", 1);
				break;
			case TutorialType.ClassicSolitaire:
				PlayerPrefs.SetInt("ClassicSolitaireSeen", 1);
				break;
			case TutorialType.Halloween:
				PlayerPrefs.SetInt("HalloweenSeen", 1);
				break;
			case TutorialType.CardRefresh:
				PlayerPrefs.SetInt("CardRefreshSeen", 1);
				break;
		}
		GameManager.instance.BlockInput = false;
		gameObject.SetActive(false);
		PopupManager.Instance.OnHide(this);
	}
}
