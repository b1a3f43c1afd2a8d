/*
 * Recolours the menu's button images whenever the theme manager raises its theme-set event. It
 * subscribes in Start and unsubscribes in OnDestroy, so a destroyed object is not called back.
 * Each button pair is optional, but only its background image is checked for null, so its icon
 * must be assigned whenever the background is.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ButtonTheme : MonoBehaviour {

    [Header("Play")]
    public Image playBG;
    public Image playIcon;

    [Header("Restart")]
    public Image restartBG;
    public Image restartIcon;

    [Header("Theme")]
    public Image themeBG;
    public Image themeIcon;

    [Header("Shop")]
    public Image shopBG;
    public Image shopIcon;

    [Header("Challenges")]
    public Image challengesBG;
    public Image challengesIcon;

    

    private void Start()
    {
        Global.instance.themes.OnThemeSet += UpdateTheme;
    }

    private void OnDestroy()
    {
        Global.instance.themes.OnThemeSet -= UpdateTheme;
    }

    /// <summary>
    /// Copies one background colour and one icon colour per button from the theme. The shop pair
    /// reuses the theme button's colours because the theme has no shop fields.
    /// </summary>
    public void UpdateTheme(Theme theme)
    {
        if (playBG != null)
        {
            playBG.color = theme.PlayButtonBG;
            playIcon.color = theme.PlayButtonIcon;
            Debug.Log("Update the play button");
        }

        if (restartBG != null)
        {
            restartBG.color = theme.RestartButtonBG;
            restartIcon.color = theme.RestartButtonIcon;
        }
        
        if (themeBG != null)
        {
            themeBG.color = theme.ThemeButtonBG;
            themeIcon.color = theme.ThemeButtonIcon;
        }

        if (shopBG != null)
        {
            shopBG.color = theme.ThemeButtonBG;
            shopIcon.color = theme.ThemeButtonIcon;
        }

        if (challengesBG != null)
        {
            challengesBG.color = theme.ChallengesBG;
            challengesIcon.color = theme.ChallengesIcon;
        }
    }
}
