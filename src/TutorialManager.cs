/*
 * Recolours the tutorial popup for each theme and opens tutorials through the popup manager. On
 * every theme change it applies the primary and secondary colours. It then opens the classic
 * solitaire or Halloween tutorial when the theme name matches and that tutorial's seen flag is not
 * yet 1. The static properties read the seen flags from PlayerPrefs.
 */
using UnityEngine.UI;
using UnityEngine;
public class TutorialManager : MonoBehaviour {
    public Image backgroundImage;
    public Image border;
    public Text tutorialText;
    public Image closeButtonBG;

    /// <summary>
    /// Each seen flag is true only when its key holds exactly 1; a missing key defaults to 0 and
    /// counts as unseen.
    /// </summary>
    public static bool TutorialSeen {
        get {
            return PlayerPrefs.GetInt("TutorialSeen", 0) == 1;
        }
    }

    public static bool ClassicSolitaireSeen {
        get {
            return PlayerPrefs.GetInt("ClassicSolitaireSeen", 0) == 1;
        }
    }

    public static bool HalloweenSeen {
        get {
            return PlayerPrefs.GetInt("HalloweenSeen", 0) == 1;
        }
    }

    public static bool CardRefreshSeen {
        get {
            return PlayerPrefs.GetInt("CardRefreshSeen", 0) == 1;
        }
    }

    void Start() {
        Global.instance.themes.OnThemeSet += OnThemeSet;
    }

    void OnDestroy() {
        Global.instance.themes.OnThemeSet -= OnThemeSet;
    }

    void OnThemeSet(Theme theme) {
        backgroundImage.color = theme.PrimaryColor;
        border.color = theme.SecondaryColor;
        tutorialText.color = theme.SecondaryColor;
        closeButtonBG.color = theme.SecondaryColor;

        // Names are trimmed first, so surrounding whitespace in the theme name does not block the
        // match.
        if (!ClassicSolitaireSeen && theme.ThemeName.Trim() == "SolitaireClassic") {
            ShowTutorial(TutorialType.ClassicSolitaire);
        }

        if (!HalloweenSeen && theme.ThemeName.Trim() == "Halloween") {
            ShowTutorial(TutorialType.Halloween);
        }
    }

    public void ShowCardRefreshTutorial() {
        ShowTutorial(TutorialType.CardRefresh);
    }

    public void ShowTutorial(TutorialType type) {
        PopupManager.Instance.ShowInteractiveTutorial(type);
    }

    public void HideTutorial() {
    }



}
