/*
 * Shows a theme's icon and price. On purchase, it adds the theme's UID to the saved list of
 * unlocked themes when the player's credits exceed the price.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ThemeBuyPanel : MonoBehaviour {

    public Image ThemeIcon;
    public Text themePrice;
    public Theme m_selectedTheme;

    public void Show(Theme theme)
    {
        if (theme != null)
        {
            m_selectedTheme = theme;
            this.gameObject.SetActive(true);
            ThemeIcon.sprite = theme.ThemeIcon;
            themePrice.text = theme.UnlockRequirement.price.ToDisplay();
        }
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void PurchaseTheme()
    {
        List<string> themes = PlayerPrefsManager.GetUnlockedThemes();

        // Themes that are already owned are left untouched, so a UID is never added twice.
        if (themes.Contains(m_selectedTheme.UID))
            return;

        if (StoredIAPData.Twenty48Credits > m_selectedTheme.UnlockRequirement.price)
        {
            themes.Add(m_selectedTheme.UID);
            PlayerPrefsManager.SetUnlockedThemes(themes);
            // Setting the requirement to none makes IsLocked report this instance as unlocked
            // straight away.
            m_selectedTheme.UnlockRequirement.requirement = Theme.UnlockType.none;
        }
    }
}
