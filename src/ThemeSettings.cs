/*
 * Asset that lists all themes and the default theme UID. GetTheme returns the first theme with a
 * matching UID and falls back to the default for unknown ones.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "Assets/Resources/ThemeSettings", menuName = "Twenty48/ThemeSettings", order = 1)]
public class ThemeSettings : ScriptableObject {
    [Header("Themes")]
    public List<Theme> Themes;

    public string defaultThemeUID;

    public bool UnlockAllThemes;

    public Theme GetTheme(string themeUID)
    {
        foreach (var theme in Themes)
        {
            if (theme.UID == themeUID) {
                return theme;
            }
        }

        // The default lookup recurses once. If the default UID itself is absent, that call reaches
        // here with equal UIDs and returns null.
        if (themeUID != defaultThemeUID) {
            Debug.Log("Unable to find theme : " + themeUID + ". Using default theme instead");
            return GetDefaultTheme();
        }

        return null;
    }

    public Theme GetDefaultTheme()
    {
        return GetTheme(defaultThemeUID);
    }
}
