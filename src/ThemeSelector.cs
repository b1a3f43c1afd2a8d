/*
 * Loads theme definitions, restores the saved theme and applies it across the scene: camera
 * background and gradient, every Card, and the registered background and foreground text, image,
 * sprite and TextMesh Pro components. SetTheme stores the UID and builds a working copy with
 * GenerateCurrentTheme that fills unset colors, sprites, fonts and effects from the default theme.
 * It then pushes fonts and colors out and notifies OnThemeSet after a short delay. UIModule
 * components join the lists at runtime through AddModule and call Refresh, which defers a re-apply
 * to the next Update. Unlocked theme UIDs are tracked too, and saved through PlayerPrefsManager on
 * unlock or purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MF;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using System.Linq;

public class ThemeSelector : MonoBehaviour {
    /// <summary>
    /// Template for new cards. SetTheme updates it alongside the cards already in the scene.
    /// </summary>
    public Card CardPrefab;

    private ThemeSettings themeSettings;

    private Color _borderColor;
    private Color _glowColor;
    
    /// <summary>
    /// Components in the BG lists take the theme's primary color and those in the FG lists its
    /// secondary color. Text types also get the theme font.
    /// </summary>
    [Header(" Background List")]
    public List<Text> textBG;
    public List<Image> imageBG;
    public List<SpriteRenderer> spriteRenderBG;
    public List<TextMesh> textMeshBG;
    public List<TextMeshPro> textMeshProBG;
    public List<TextMeshProUGUI> textMeshProUBG;
    [Header(" Foreground List")]
    public List<Text> textFG;
    public List<Image> imageFG;
    public List<SpriteRenderer> spriteRenderFG;
    public List<TextMesh> textMeshFG;
    public List<TextMeshPro> textMeshProFG;
    public List<TextMeshProUGUI> textMeshProUFG;

    private Camera Camera;

    /// <summary>
    /// PlayerPrefs key under which the UID of the last applied theme is stored.
    /// </summary>
    private string saveKey = "Theme";

    public ThemeBuyPanel m_themeBuyPanel;
    public GUIMan GUIMan;

    /// <summary>
    /// currentTheme is the fallback-filled clone built by GenerateCurrentTheme, not the entry from
    /// ThemeSettings. defaultTheme supplies the fallbacks.
    /// </summary>
    Theme currentTheme;
    Theme defaultTheme;

    /// <summary>
    /// Raised once per SetTheme, a short time after the call, with the current theme clone.
    /// </summary>
    public Action<Theme> OnThemeSet;
    private List<string> unlockedThemes;

    /// <summary>
    /// Copied from ThemeSettings in Awake. When true, ThemeUnlocked reports every theme as unlocked
    /// and unlock popups are skipped.
    /// </summary>
    [HideInInspector]
    public bool UnlockAllThemes;

    void Awake()
    {
        // Requires a ThemeSettings asset named ThemeSettings in a Resources folder. Registering on
        // Global.instance in Awake lets other components reach this selector from their own Start.
        themeSettings = Resources.Load<ThemeSettings>("ThemeSettings");
        Global.instance.themes = this;

        unlockedThemes = PlayerPrefsManager.GetUnlockedThemes();
        UnlockAllThemes = themeSettings.UnlockAllThemes;

        Camera = Camera.main;
    }

    string currentSceneName;
    void Start()
    {
        currentSceneName = SceneManager.GetActiveScene().name;

        _borderColor = CardPrefab.border.color;
        _glowColor = CardPrefab.cardDropGlow.color;

        var themeUID = themeSettings.defaultThemeUID;
        // A saved UID overrides the default. An unknown saved UID resolves to the default theme
        // through ThemeSettings.GetTheme.
        if (PlayerPrefs.HasKey(saveKey))
        {
            themeUID = PlayerPrefs.GetString(saveKey);
        }

        defaultTheme = themeSettings.GetDefaultTheme();
        Theme theme = GetTheme(themeUID);
        Debug.Log("Using Theme : " + theme.ThemeName);
        SetTheme(theme);
    }

    void OnDestroy()
    {
    }

    bool refreshTheme = false;
    void Update()
    {
        // Refresh only sets this flag, so several modules registering in the same frame cause a
        // single SetTheme on the next Update.
        if (refreshTheme)
        {
            Debug.Log("Refreshing UI");
            SetTheme(GetCurrentTheme());
            refreshTheme = false;
        }
    }

    IEnumerator DelayedThemeInvoke()
    {
        // Listeners run a short moment after SetTheme returns, not within the call.
        yield return new WaitForSeconds(0.01f);
        if (OnThemeSet != null) {
            Debug.Log("Called On Theme Set");
            OnThemeSet.Invoke(GetCurrentTheme());
        }
    }

    public void Refresh()
    {
        refreshTheme = true;
    }

    public void SetTheme(Theme theme)
    {
        // Saving first lets GetCurrentTheme rebuild this theme from PlayerPrefs later.
        PlayerPrefs.SetString(saveKey, theme.UID);

        // Must run before the fonts are set below, since SetFont reads currentTheme, which holds
        // the default-theme fallbacks.
        GenerateCurrentTheme(theme);

        Color tPrimaryColor = theme.PrimaryColor;
        Color tSecondaryColor = theme.SecondaryColor;
        Camera.backgroundColor = tPrimaryColor;
        // The camera background takes the primary color. A GradientBackground component, if
        // present, is enabled and configured only when the theme asks for one, and is disabled
        // otherwise.
        GradientBackground gradient = Camera.GetComponent<GradientBackground>();
        if (gradient != null) {
            if (theme.UseGradientBackground) {
                gradient.enabled = true;
                gradient.Gradient = theme.Gradient;
                gradient.GradientType = theme.GradientType;
                gradient.InvertDirection = theme.InvertDirection;
                gradient.RadialOriginX = theme.RadialOriginX;
                gradient.RadialOriginY = theme.RadialOriginY;
                gradient.SetDirty();
            } else {
                gradient.enabled = false;
            }
        }
        
        // The prefab is updated as well, so cards created later start with the new theme.
        UpdateCard(CardPrefab);
        var cards = FindObjectsOfType<Card>();
		foreach (var item in cards)
		{
            UpdateCard(item);
		}
        
        SetFont(textBG, currentTheme);
        SetFont(textMeshBG, currentTheme);
        SetFont(textMeshProBG, currentTheme);
        SetFont(textMeshProUBG, currentTheme);
        // Text and Image lists are copied to arrays so the single Graphic[] overload serves both.
        SetColor(textBG.ToArray(), tPrimaryColor);
        SetColor(imageBG.ToArray(), tPrimaryColor);
        SetColor(spriteRenderBG, tPrimaryColor);
        SetColor(textMeshBG, tPrimaryColor);
        SetColor(textMeshProBG, tPrimaryColor);
        SetColor(textMeshProUBG, tPrimaryColor);

        SetFont(textFG, currentTheme);
        SetFont(textMeshFG, currentTheme);
        SetFont(textMeshProFG, currentTheme);
        SetFont(textMeshProUFG, currentTheme);
        SetColor(textFG.ToArray(), tSecondaryColor);
        SetColor(imageFG.ToArray(), tSecondaryColor);
        SetColor(spriteRenderFG, tSecondaryColor);
        SetColor(textMeshFG, tSecondaryColor);
        SetColor(textMeshProFG, tSecondaryColor);
        SetColor(textMeshProUFG, tSecondaryColor);
        
        // Needs an object tagged BannerBackground with at least one child. Its first child is
        // hidden in the main menu scene, and shown and tinted with the secondary color everywhere
        // else.
        var bannerBG = GameObject.FindGameObjectWithTag("BannerBackground");
        if (currentSceneName == "1_Main_Menu")
        {
            bannerBG.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            bannerBG.transform.GetChild(0).gameObject.SetActive(true);
            bannerBG.transform.GetChild(0).gameObject.GetComponent<Image>().color = tSecondaryColor;
        }       

        StartCoroutine(DelayedThemeInvoke());
    }

    public Theme GetTheme(string themeUID)
    {
        return themeSettings.GetTheme(themeUID);
    }

    public Theme GetCurrentTheme()
    {
        // Lazily builds the clone from the saved UID when a caller asks before SetTheme has run.
        if (currentTheme == null)
        {
            GenerateCurrentTheme(GetTheme(PlayerPrefs.GetString(saveKey)));
        }
        return currentTheme;
    }

    public Theme GetDefaultTheme()
    {
        return themeSettings.GetDefaultTheme();
    }

    public ThemeSettings GetThemeSettings() {
        return themeSettings;
    }

    /// <summary>
    /// Routes the module's component to the background/foreground list pair of its component type.
    /// Unmatched types fall to the empty default branch.
    /// </summary>
    public void AddModule(UIModule uiMod)
    {
        switch (uiMod.componentType)
        {
            case UIModule.ComponentType.text:
                AddToList(ref textBG, ref textFG, uiMod);
                break;
            case UIModule.ComponentType.image:
                AddToList(ref imageBG, ref imageFG, uiMod);
                break;
            case UIModule.ComponentType.spriteRenderer:
                AddToList(ref spriteRenderBG, ref spriteRenderFG, uiMod);
                break;
            case UIModule.ComponentType.textMesh:
                AddToList(ref textMeshBG, ref textMeshFG, uiMod);
                break;
            case UIModule.ComponentType.textMeshPro:
                AddToList(ref textMeshProBG, ref textMeshProFG, uiMod);
                break;
            case UIModule.ComponentType.textMeshProUGUI:
                AddToList(ref textMeshProUBG, ref textMeshProUFG, uiMod);
                break;
            default:
                break;
        }
    }

    public void RemoveModule(UIModule uiMod)
    {
        switch (uiMod.componentType)
        {
            case UIModule.ComponentType.text:
                RemoveFromList(ref textBG, ref textFG, uiMod);
                break;
            case UIModule.ComponentType.image:
                RemoveFromList(ref imageBG, ref imageFG, uiMod);
                break;
            case UIModule.ComponentType.spriteRenderer:
                RemoveFromList(ref spriteRenderBG, ref spriteRenderFG, uiMod);
                break;
            case UIModule.ComponentType.textMesh:
                RemoveFromList(ref textMeshBG, ref textMeshFG, uiMod);
                break;
            case UIModule.ComponentType.textMeshPro:
                RemoveFromList(ref textMeshProBG, ref textMeshProFG, uiMod);
                break;
            case UIModule.ComponentType.textMeshProUGUI:
                RemoveFromList(ref textMeshProUBG, ref textMeshProUFG, uiMod);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Background modules go to the first list and every other type to the second. RemoveFromList
    /// mirrors this split.
    /// </summary>
    void AddToList<T>(ref List<T> backgroundList, ref List<T> uiList, UIModule uiMod)
    {
        if (uiMod.type == UIModule.Type.background)
        {
            backgroundList.Add(uiMod.Get<T>());
        }
        else
        {
            uiList.Add(uiMod.Get<T>());
        }
    }

    void RemoveFromList<T>(ref List<T> backgroundList, ref List<T> uiList, UIModule uiMod)
    {
        if (uiMod.type == UIModule.Type.background)
        {
            backgroundList.Remove(uiMod.Get<T>());
        }
        else
        {
            uiList.Remove(uiMod.Get<T>());
        }
    }

    /// <summary>
    /// Fills a clone of newTheme field by field. Clear colors take a sibling color of the same
    /// theme or the default theme's value, and null sprites and effects take the default theme's.
    /// The UseCustom flags decide whether logo, discard, font and card colors are kept or replaced.
    /// </summary>
    void GenerateCurrentTheme(Theme newTheme) {
        Theme clone = newTheme.Clone(false);

        if (defaultTheme == null) {
            defaultTheme = GetDefaultTheme();
        }

        CheckClear(ref clone.CardBackColor, ref clone.SecondaryColor);
        clone.CardBorderSprite = clone.CardBorderSprite != null ? clone.CardBorderSprite : defaultTheme.CardBorderSprite;
        // Only the first border color is checked, and a clear one becomes the primary color.
        clone.CardBorderColor[0] = clone.CardBorderColor[0] != Color.clear ? clone.CardBorderColor[0] : clone.PrimaryColor;

        if (!clone.UseCustomLogo) {
            clone.LogoTitleColor = defaultTheme.LogoTitleColor;
            clone.LogoCardColors = defaultTheme.LogoCardColors;
            clone.Logo48Color = defaultTheme.Logo48Color;
        }

        CheckClear(ref clone.GameLogoPlaceHolderBG, ref clone.SecondaryColor);
        CheckClear(ref clone.GameLogoPlaceHolderUI, ref clone.PrimaryColor);

        clone.CardGlowSprite = clone.CardGlowSprite != null ? clone.CardGlowSprite : defaultTheme.CardGlowSprite;
        clone.OpenSlotGlowSprite = clone.OpenSlotGlowSprite != null ? clone.OpenSlotGlowSprite : defaultTheme.OpenSlotGlowSprite;

        CheckClear(ref clone.RefreshUIColor, ref clone.PrimaryColor);
        CheckClear(ref clone.RefreshActiveBG, ref clone.SecondaryColor);
        CheckClear(ref clone.RefreshInactiveBG, ref clone.SecondaryColor);
        CheckClear(ref clone.RefreshAdIconBG, ref clone.SecondaryColor);

        // Button colors fall back to the default theme's values rather than to this theme's
        // primary or secondary. Only the clone's fields are written.
        CheckClear(ref clone.PlayButtonBG, ref defaultTheme.PlayButtonBG);
        CheckClear(ref clone.PlayButtonIcon, ref defaultTheme.PlayButtonIcon);
        CheckClear(ref clone.RestartButtonBG, ref defaultTheme.RestartButtonBG);
        CheckClear(ref clone.RestartButtonIcon, ref defaultTheme.RestartButtonIcon);
        CheckClear(ref clone.ThemeButtonBG, ref defaultTheme.ThemeButtonBG);
        CheckClear(ref clone.ThemeButtonIcon, ref defaultTheme.ThemeButtonIcon);
        CheckClear(ref clone.ChallengesBG, ref defaultTheme.ChallengesBG);
        CheckClear(ref clone.ChallengesIcon, ref defaultTheme.ChallengesIcon);

        // Without custom discard styling, discard colors derive from primary and secondary. The
        // line after still fills a null glow sprite when custom discard is on.
        if (!clone.UseCustomDiscard) {
            clone.DiscardFillColor = clone.PrimaryColor;
            clone.DiscardUIColor = clone.SecondaryColor;
            clone.DiscardBorderColor = clone.SecondaryColor;
            clone.DiscardGlowColor = clone.SecondaryColor;
            clone.DiscardGlowSprite = defaultTheme.DiscardGlowSprite;
    	}
        clone.DiscardGlowSprite = clone.DiscardGlowSprite != null ? clone.DiscardGlowSprite : defaultTheme.DiscardGlowSprite;
        
        if (!clone.UseCustomFont) {
            clone.font = defaultTheme.font;
            clone.tmpFont = defaultTheme.tmpFont;
            clone.cardFontColor = defaultTheme.cardFontColor;
        }

        CheckClear(ref clone.LevelSliderBG, ref clone.SecondaryColor);
        CheckClear(ref clone.LevelSliderUI, ref clone.SecondaryColor);

        clone.CardBody = clone.CardBody != null ? clone.CardBody : defaultTheme.CardBody;
        clone.WildIcon = clone.WildIcon != null ? clone.WildIcon : defaultTheme.WildIcon;
        clone.UndoIcon = clone.UndoIcon != null ? clone.UndoIcon : defaultTheme.UndoIcon;
        clone.RockyIcon = clone.RockyIcon != null ? clone.RockyIcon : defaultTheme.RockyIcon;
        clone.BombyIcon = clone.BombyIcon != null ? clone.BombyIcon : defaultTheme.BombyIcon;
        clone.BombExplosion = clone.BombExplosion != null ? clone.BombExplosion : defaultTheme.BombExplosion;
        clone.CardExplosion = clone.CardExplosion != null ? clone.CardExplosion : defaultTheme.CardExplosion;
        clone.WildCardExplosion = clone.WildCardExplosion != null ? clone.WildCardExplosion : defaultTheme.WildCardExplosion;
        clone.ThemeUnlockVFX = clone.ThemeUnlockVFX != null ? clone.ThemeUnlockVFX : defaultTheme.ThemeUnlockVFX;

        if (!clone.UseCustomColors) {
            clone.CardColors = defaultTheme.CardColors;
        }
        currentTheme = clone;
    }

    /// <summary>
    /// Color.clear (0,0,0,0) marks a color as unset. For example, a clear RefreshUIColor becomes
    /// the primary color, and any other value is kept. Only themeColor is assigned.
    /// </summary>
    void CheckClear(ref Color themeColor, ref Color defaultColor) {
        themeColor = themeColor != Color.clear ? themeColor : defaultColor;
    }

    /// <summary>
    /// UpdateValue runs only for cards that are active in the hierarchy.
    /// </summary>
    void UpdateCard(Card card)
    {
        card.UpdateTheme();
        if (card.gameObject.activeInHierarchy)
        {
            card.UpdateValue();
        }
    }

    void SetFont(List<Text> textList, Theme theme) {
        foreach (var item in textList)
        {
            item.font = theme.font;
        }
    }

    void SetFont(List<TextMesh> textList, Theme theme) {
        foreach (var item in textList)
        {
            item.font = theme.font;
            // TextMesh draws with its renderer's material, so the font's material is assigned
            // along with the font.
            item.GetComponent<Renderer>().material = theme.font.material;
        }
    }

    void SetFont(List<TextMeshPro> textList, Theme theme)
    {
        foreach (var item in textList)
        {
            item.font = theme.tmpFont;
        }
    }

    void SetFont(List<TextMeshProUGUI> textList, Theme theme)
    {
        foreach (var item in textList)
        {
            item.font = theme.tmpFont;
        }
    }

    /// <summary>
    /// Only RGB changes and each item keeps its own alpha, e.g. an item at alpha 0.5 given opaque
    /// red becomes (1,0,0,0.5). Null entries are skipped in this overload.
    /// </summary>
    void SetColor(Graphic[] graphicList, Color color)
    {
        foreach (var item in graphicList)
        {
            if (item != null) {
                Color c = color;
                c.a = item.color.a;
                item.color = c;
            }
        }
    }

    void SetColor(List<SpriteRenderer> srList, Color color)
    {
        foreach (var item in srList)
        {
            // color is a by-value parameter, and each pass resets its alpha from the current item
            // before assigning.
            color.a = item.color.a;
            item.color = color;
        }
    }

    void SetColor(List<TextMesh> tMeshList, Color color)
    {
        foreach (var item in tMeshList)
        {
            color.a = item.color.a;
            item.color = color;
        }
    }

    void SetColor(List<TextMeshPro> tMeshProList, Color color)
    {
        foreach (var item in tMeshProList)
        {
            color.a = item.color.a;
            item.color = color;
        }
    }

    void SetColor(List<TextMeshProUGUI> tMeshProList, Color color)
    {
        foreach (var item in tMeshProList)
        {
            color.a = item.color.a;
            item.color = color;
        }
    }

    /// <summary>
    /// Runs only in regular game mode. It collects themes that now meet their unlock conditions and
    /// records each one not yet in unlockedThemes. A popup is shown per new theme unless all themes
    /// are unlocked, and the list is saved once if anything was added.
    /// </summary>
    public void CheckNewThemeUnlocked()
    {
        if (Global.IsGameModeRegular)
        {
            bool newTheme = false;
            List<string> themesToUnlock = new List<string>();

            foreach (var theme in themeSettings.Themes)
            {
                if (IsNewUnlockedTheme(theme))
                {
                    themesToUnlock.Add(theme.UID);
                }
            }

            foreach (var theme in themesToUnlock)
            {
                if (!unlockedThemes.Contains(theme))
                {
                    unlockedThemes.Add(theme);
                    newTheme = true;

                    if (!Global.instance.themes.UnlockAllThemes)
                    {
                        Singleton<PopupManager>.Instance.ShowThemeUnlockPanel(GetTheme(theme));
                    }
                }
            }

            if (newTheme)
            {
                PlayerPrefsManager.SetUnlockedThemes(unlockedThemes);
            }
        }
    }

    /// <summary>
    /// A theme counts as newly unlocked only when it is not gated out by its A/B test, not work in
    /// progress, and not IsLocked().
    /// </summary>
    bool IsNewUnlockedTheme(Theme theme)
    {
        if (theme.UseABTest && !Global.UseAB(theme.ABTestName))
        {
            return false;
        }

        var unlocked = !theme.IsLocked();

        if (!theme.IsWorkInProgress && unlocked)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reads only the recorded list and the global flag. A theme whose conditions are met isn't
    /// reported until CheckNewThemeUnlocked or PurchaseTheme records it.
    /// </summary>
    public bool ThemeUnlocked(Theme theme)
    {
        var alreadyUnlocked = unlockedThemes.Contains(theme.UID);

        if (alreadyUnlocked || UnlockAllThemes)
        {
            return true;
        }

        return false;
    }

    public void PurchaseTheme()
    {
        // Buys only an unowned theme the player can afford, e.g. 500 credits and a price of 300
        // leave 200. Otherwise nothing happens. Buying records and saves the theme but doesn't
        // apply it.
        if (!unlockedThemes.Contains(m_themeBuyPanel.m_selectedTheme.UID) && StoredIAPData.Twenty48Credits >= m_themeBuyPanel.m_selectedTheme.UnlockRequirement.price)
        {
            StoredIAPData.Twenty48Credits -= m_themeBuyPanel.m_selectedTheme.UnlockRequirement.price;
            Global.instance.UpdateCurrencyUI();

            m_themeBuyPanel.Hide();

            GUIMan.CloseThemeUI();
            GUIMan.DisplayPauseMenu(false);

            Singleton<PopupManager>.Instance.ShowThemeUnlockPanel(GetTheme(m_themeBuyPanel.m_selectedTheme.UID));
            unlockedThemes.Add(m_themeBuyPanel.m_selectedTheme.UID);
            PlayerPrefsManager.SetUnlockedThemes(unlockedThemes);
        }
    }
}
