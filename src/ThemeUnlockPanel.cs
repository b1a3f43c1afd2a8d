/*
 * Announces a theme unlock. Set stores the theme and its icon, an objective term chosen by unlock
 * type, and a progress text. Show plays the matching animation, spawns the active theme's unlock
 * effect and colours the apply button. Hide removes the theme from PendingThemes, destroys the
 * effect and reports to PopupManager so the queue moves on. ApplyTheme makes the shown theme
 * current before hiding.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ThemeUnlockPanel : Popup 
{
	public Image Icon;
	public TextMeshProUGUI Objective;
	public TextMeshProUGUI Progress;
	public Transform VFXContainer;

	public Localize ObjectiveLocalize;

	private Theme currentTheme;
	private GameObject currentVFX;

    public Button applyThemeBtn;

    private Animator anim;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void Set(Theme theme)
	{
		currentTheme = theme;
		Icon.sprite = theme.ThemeIcon;
		
		switch(theme.UnlockRequirement.requirement)
		{
			case Theme.UnlockType.none:
				ObjectiveLocalize.SetTerm("ThemeDefault");
				break;
			case Theme.UnlockType.buy:
				ObjectiveLocalize.SetTerm("ThemeDefault");
				break;
			case Theme.UnlockType.session:
				ObjectiveLocalize.SetTerm("ThemeGames");
				break;
			case Theme.UnlockType.scoreGame:
				ObjectiveLocalize.SetTerm("ThemeScoreGame");
				break;
			case Theme.UnlockType.scoreTotal:
				ObjectiveLocalize.SetTerm("ThemeScoreTotal");
				break;
			case Theme.UnlockType.level:
				ObjectiveLocalize.SetTerm("ThemeLevel");
				break;
			default:
				break;
		}

		// Progress shows the target as both current and maximum, so a value v reads "v / v" in
		// ToDisplay form.
		if(theme.UnlockRequirement.requirement != Theme.UnlockType.none)
		{
			int max = theme.UnlockRequirement.value;
			Progress.text = string.Format("{0} / {1}",max.ToDisplay(),max.ToDisplay());
		} 
	}

	/// <summary>
	/// Replaces {X} in the translation about to be applied with the requirement value, and returns
	/// early when there is no text.
	/// </summary>
	public void OnModifyLocalization()
	{
		if(currentTheme != null)
		{
			if(currentTheme.UnlockRequirement.requirement != Theme.UnlockType.none && currentTheme.UnlockRequirement.requirement != Theme.UnlockType.buy)
			{
				if(string.IsNullOrEmpty(Localize.MainTranslation))
				{
					return;
				}

				Localize.MainTranslation = Localize.MainTranslation.Replace("{X}",currentTheme.UnlockRequirement.value.ToDisplay());
			}
		}
	}

	public override void Show()
	{
        // A no-requirement theme is passed straight to Hide unless EnableDefaultThemePopups is on,
        // so it still leaves the queue without sound or an input block.
        if (currentTheme.UnlockRequirement.requirement == Theme.UnlockType.none) {
            if (PopupManager.Instance.EnableDefaultThemePopups) {
                gameObject.SetActive(true);
                anim.Play("ThemeUnlockDefault");
            } else {
                Hide();
                return;
            }
        } else {
            gameObject.SetActive(true);
            anim.Play("ThemeUnlock");
        }

		Global.instance.sound.UnlockTheme();
		GameManager.instance.BlockInput = true;

		// The effect and button colours come from the active theme, not the unlocked one.
		Theme theme = Global.instance.themes.GetCurrentTheme();

		if(theme.ThemeUnlockVFX != null)
		{
			currentVFX = Instantiate(theme.ThemeUnlockVFX, VFXContainer);
		}

        applyThemeBtn.image.color = theme.PlayButtonBG;
        // GetComponentsInChildren lists the button's own Image first, so index 1 is the first
        // child Image; at least one must exist.
        applyThemeBtn.GetComponentsInChildren<Image>()[1].color = theme.PlayButtonIcon;
    }

	public override void Hide()
	{
		GameManager.instance.BlockInput = false;
		// The theme is removed before OnHide, so CheckQueue's next Set uses the following pending
		// theme.
		Singleton<PopupManager>.Instance.PendingThemes.Remove(currentTheme);
		gameObject.SetActive(false);
		if(currentVFX != null)
		{
			Destroy(currentVFX);
		}
		PopupManager.Instance.OnHide(this);
	}

	public void ApplyTheme()
	{
		Global.instance.themes.SetTheme(currentTheme);
		Hide();
	}
}
