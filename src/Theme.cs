/*
 * Holds one serialisable theme's data (unlock rule, colours, sprites, fonts and effect prefabs)
 * plus the logic that decides whether the player may use it. A new theme gets a generated UID and
 * empty colour lists, and its sprite array is sized to the deck's card count. IsLocked and
 * GetCurrentUnlockValue read the same progress sources from the game manager or the global session
 * count, so the locked panel's progress bar matches the lock check. The Use... flags mark which
 * optional groups of fields apply.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Random = UnityEngine.Random;

[System.Serializable]
public class Theme
{
    // UNLOCK TYPE
    public bool IsWorkInProgress = false;
    public bool UseABTest = false;
    public string ABTestName;
    public string ThemeName;
    public string UID;
    public Sprite ThemeIcon;
    /// <summary>
    /// Holds the requirement kind, target value and price, which are read by IsLocked and by the
    /// lock and buy panels.
    /// </summary>
    public UnlockData UnlockRequirement;
    // THEME COLORS
    public Color PrimaryColor;
    public Color SecondaryColor;
    public List<Color> CardBorderColor;
    public Sprite CardBorderSprite;
    public Color CardBackColor;
    [Header("Logo")]
    public bool UseCustomLogo = false;
    public Color LogoTitleColor;
    public Color Logo48Color;
    public Color[] LogoCardColors = new Color[4];
    [Header("Gradient Background")]
    public bool UseGradientBackground = false;
    public Gradient Gradient;
    public MF.GradientType GradientType;
    public bool InvertDirection;
    public float RadialOriginX;
    public float RadialOriginY;
    [Header("Buttons")]
    // BUTTONS COLORS
    public Color PlayButtonBG;
    public Color PlayButtonIcon;
    public Color RestartButtonBG;
    public Color RestartButtonIcon;
    public Color ThemeButtonBG;
    public Color ThemeButtonIcon;
    public Color ChallengesBG;
    public Color ChallengesIcon;

    [Header("Outerglow")]
    public bool UseCustomOuterglow = false;
    public Color OpenSlotGlowColor;
    public Sprite OpenSlotGlowSprite;
    public Color CardGlowColor;
    public Sprite CardGlowSprite;

    [Header("Discard")]
    public bool UseCustomDiscard = false;
    public Color DiscardFillColor;
    public Color DiscardUIColor;
    public Color DiscardBorderColor;
    public Color DiscardGlowColor;
    public Sprite DiscardGlowSprite;

    [Header("Font")]
    public bool UseCustomFont = false;
    public Font font;
    public TMP_FontAsset tmpFont;
    public List<Color> cardFontColor;

    [Header("Undo Button")]
    public Color UndoUIColor;
    public Color InactiveBG;
    public Color ActiveBG;
    public Color AdIconBG;
    [Header("CardRefresh")]
    public Color RefreshUIColor;
    public Color RefreshInactiveBG;
    public Color RefreshActiveBG;
    public Color RefreshAdIconBG;

    [Header("Background Decal")]
    public GameObject ParticleSystem;
    [Header("Background Decal")]
    public Sprite BackgroundDecal;

    [Header("Placeholder")]
    public Color GameLogoPlaceHolderBG;
    public Color GameLogoPlaceHolderUI;

    [Header("Level")]
    public Color LevelSliderUI;
    public Color LevelSliderBG;

    [Header("Level up Popup")]
    public Color LevelupBG;
    public Color LevelupBorder;
    public Color LevelupUI;

    [Header("Powerup Tutorial Popup")]
    public Color PowerupBG;
    public Color PowerupBorder;
    public Color PowerupUI;

    [Header("Card")]
    public bool UseCustomCards = false;
    public Sprite CardBody;
    public Sprite WildIcon;
    public Sprite UndoIcon;
    public Sprite RockyIcon;
    public Sprite BombyIcon;
    public Sprite DiamondIcon;

    [Header("VFX")]
    public GameObject BombExplosion;
    public GameObject CardExplosion;
    public GameObject WildCardExplosion;
    public GameObject ThemeUnlockVFX;

    // CARDS
    [Space(10)]
    public bool UseCustomColors = false;
    public List<Color> CardColors;

    public bool UseCustomSprites = false;
    public Sprite[] CardSprites;

    /// <summary>
    /// Runs for every new instance, so each theme gets its own UID and its own lists instead of
    /// sharing defaults.
    /// </summary>
    public Theme()
    {
        CardBorderColor = new List<Color>();
        cardFontColor = new List<Color>();
        Gradient = new Gradient();
        UID = Global.GenerateUID();
        CardColors = new List<Color>();
        CardSprites = new Sprite[Global.cardsInDeck];
    }

    /// <summary>
    /// MemberwiseClone copies fields shallowly, so the clone shares CardBorderColor, cardFontColor,
    /// the Gradient and all object references. CardColors is rebuilt as a new list, so changing the
    /// clone's colours leaves this theme alone. CardSprites gets its own array only when deepCopy
    /// is true; otherwise both themes share one array.
    /// </summary>
    public Theme Clone(bool deepCopy)
    {
        var clone = (Theme)MemberwiseClone();
        var tempCardColors = new List<Color>();
        for (int i = 0; i < CardColors.Count;i++)
        {
            Color c = CardColors[i];
            tempCardColors.Add(new Color(c.r, c.g, c.b, c.a));
        }

        clone.CardColors = tempCardColors;
        if (deepCopy)
        {
            clone.CardSprites = (Sprite[])CardSprites.Clone();
        }


        return clone;
    }

    public bool IsLocked()
    {    
        int currentValueRequirement = UnlockRequirement.value;

        int currentValue;

        // In either listed A/B cohort, progress is ignored. Only themes with no requirement count
        // as unlocked, and every other kind stays locked until its requirement is changed, for
        // instance to none after a purchase.
        if (Global.UseAB(PlayerCohorts.InGameCurrency) || Global.UseAB(PlayerCohorts.ChallengesAndRewards))
        {
            switch (UnlockRequirement.requirement)
            {
                case UnlockType.none:
                    return false;
                default:
                    return true;
            }
        }

        switch (UnlockRequirement.requirement)
        {
            case UnlockType.none:
                return false;
            // Each progress kind stays locked while the current value is below the target. For
            // example, a level requirement of 10 at level 10 gives 10 < 10, which is false, so the
            // theme is unlocked.
            case UnlockType.scoreTotal:
                currentValue = GameManager.instance.totalScore;
                return currentValue < currentValueRequirement;
            case UnlockType.scoreGame:
                currentValue = GameManager.instance.GetScore();
                return currentValue < currentValueRequirement;
            case UnlockType.level:
                currentValue = GameManager.instance.lvlSys.CurrentLevel;
                return currentValue < currentValueRequirement;
            case UnlockType.session:
                currentValue = Global.GetGameSession();
                return currentValue < currentValueRequirement;
            // A buy requirement always reports locked here; ThemeBuyPanel marks a bought theme by
            // switching its requirement to none.
            case UnlockType.buy:
                return true;
            default:
                return true;
        }
    }

    void DebugData(int currentValue)
    {
        Debug.Log(ThemeName +". Unlock Requirement : " + UnlockRequirement.requirement.ToString() + " "+currentValue + " / "+UnlockRequirement.value);
    }

    /// <summary>
    /// Returns the same progress value that IsLocked compares. It returns 0 for none, buy and
    /// unknown kinds, which the locked panel then shows as 0 against the target.
    /// </summary>
    public int GetCurrentUnlockValue()
    {

        switch (UnlockRequirement.requirement)
        {
            case UnlockType.scoreTotal:
                return GameManager.instance.totalScore;
            case UnlockType.scoreGame:
                return GameManager.instance.GetScore();
            case UnlockType.level:
                return GameManager.instance.lvlSys.CurrentLevel;
            case UnlockType.session:
                return Global.GetGameSession();
            default:
                return 0;
        }
    }

    /// <summary>
    /// Brightness is the HSV value, which is the largest RGB channel. A primary colour of (0.4,
    /// 0.2, 0.1) gives 0.4, which is below 0.5, so the background counts as dark.
    /// </summary>
    public bool HasDarkBackground()
    {
        float h, s, v;
        Color.RGBToHSV(PrimaryColor, out h, out s, out v);

        return v < 0.50f;
    }

    /// <summary>
    /// value is the target for progress kinds; price is what ThemeBuyPanel displays and compares
    /// with the player's credits.
    /// </summary>
    [System.Serializable]
    public struct UnlockData
    {
        public UnlockType requirement;
        public int value;
        public int price;
    }

    public enum UnlockType
    {
        none,
        session,
        scoreTotal,
        scoreGame,
        level,
        buy
    }
}
