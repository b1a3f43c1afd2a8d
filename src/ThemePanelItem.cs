/*
 * One tile in the theme picker, showing a theme's icon, lock state and selection glow. Clicks are
 * forwarded to the ThemesPanel in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ThemePanelItem : MonoBehaviour {

    public Image ThemeIcon;
    public Image LockIcon;
    public Image SelectGlow;
    public Image Border;
    public Theme Theme;

    public void Select()
    {
        if (Theme != null && Global.instance.themes.ThemeUnlocked(Theme))
        {

        }
    }

    /// <summary>
    /// The glow marks the theme currently applied. Border and lock colours come from the passed
    /// theme rather than this tile's own, so every tile matches the active look. Locked tiles hide
    /// their icon and show the lock.
    /// </summary>
    public void UpdateItem(Theme currentTheme)
    {
        if (Theme != null)
        {
            bool isUnlocked = Global.instance.themes.ThemeUnlocked(Theme);
            if (Theme.UID == Global.instance.themes.GetCurrentTheme().UID)
            { 
                SelectGlow.enabled = true;

            }
            else
            {
                SelectGlow.enabled = false;
            }

            ThemeIcon.sprite = Theme.ThemeIcon;
            LockIcon.gameObject.SetActive(!isUnlocked);

            Border.color = currentTheme.SecondaryColor;
            LockIcon.color = currentTheme.SecondaryColor;

            ThemeIcon.enabled = isUnlocked;
        }
    }




    private void Start()
    {
        // The ThemesPanel is looked up again on each click instead of being cached.
        GetComponent<Button>().onClick.AddListener(() => FindObjectOfType<ThemesPanel>().OnThemeClicked(this));

    }

}
