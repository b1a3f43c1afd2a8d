/*
 * Displays why a theme is locked: a localised requirement term, the theme's icon, and a progress
 * text and slider. Show stores the theme so that the localisation callback can later insert its
 * target value into the translated text.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ThemeLockedPanel : MonoBehaviour {

    public Localize RequirementLocalize;
    public Image ThemeIcon;
    public Text UnlockProgress;
    public Slider ProgressSlider;
    private Theme currentLockedTheme;

    public void Show(Theme theme)
    {
        if (theme != null)
        {
            currentLockedTheme = theme;
            this.gameObject.SetActive(true);
            ThemeIcon.sprite = theme.ThemeIcon;

            // For none, buy and other kinds, no term is set, so the term left from an earlier Show
            // stays.
            switch (theme.UnlockRequirement.requirement)
            {
                case Theme.UnlockType.none:
                    break;
                case Theme.UnlockType.session:
                    RequirementLocalize.SetTerm("ThemeGames");
                    break;
                case Theme.UnlockType.scoreGame:
                    RequirementLocalize.SetTerm("ThemeScoreGame");
                    break;
                case Theme.UnlockType.scoreTotal:
                    RequirementLocalize.SetTerm("ThemeScoreTotal");
                    break;
                case Theme.UnlockType.level:
                    RequirementLocalize.SetTerm("ThemeLevel");
                    break;
                default:
                    break;
            }



            // For example, a total score of 1200 against a target of 5000 sets the slider's
            // maximum to 5000 and its value to 1200, filling it to 24%.
            int currentValue = theme.GetCurrentUnlockValue();
            int requirement = theme.UnlockRequirement.value;

            UnlockProgress.text = string.Format("{0} / {1}", currentValue.ToDisplay(), requirement.ToDisplay());
            ProgressSlider.maxValue = requirement;
            ProgressSlider.value = currentValue;
        }
    }

    /// <summary>
    /// Replaces the {X} placeholder in the translation with the theme's target value. It does
    /// nothing before Show has run or when the translation is empty.
    /// </summary>
    public void OnModifyLocalization()
    {
        if (string.IsNullOrEmpty(Localize.MainTranslation) || currentLockedTheme == null)
            return;

        Localize.MainTranslation = Localize.MainTranslation.Replace("{X}", currentLockedTheme.UnlockRequirement.value.ToDisplay());
    }
}
