/*
 * The project's assets, built in code: the animator clip tables, the prefabs (card, card back,
 * explosion, multiplier, diamond, theme and challenge list items, the GDPR canvas), the two
 * challenges and the Resources assets (ThemeSettings, AspectRatioSettings, DalmevanSettings).
 * Art is blank: sprites, fonts and clips are empty named objects.
 */
using System.Collections.Generic;
using Dalmevan.Sauce.Internal;
using Dalmevan.Sauce.Internal.GDPR.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static holders filled by Register. Every field stays null until Register has run, and the scene
/// builders read them, so Register must come before any scene is built.
/// </summary>
public static class Assets
{
    public static GameObject CardPrefab, CardBackPrefab, ExplosionPrefab, MultiplierPrefab, DiamondPrefab;
    public static GameObject ThemeItemPrefab, ChallengeItemPrefab, GdprCanvasPrefab;
    public static Challenge ScoreChallenge, TimedChallenge;
    public static RuntimeAnimatorController DeckClips, PanelClips, DiamondIconClips;

    /// <summary>
    /// Eleven hex strings. MakeThemes adds them, in this order, to the Classic theme's CardColors,
    /// each one through Hex.
    /// </summary>
    static readonly string[] cardColors = { "EEE4DA", "EDE0C8", "F2B179", "F59563", "F67C5F", "F65E3B", "EDCF72", "EDCC61", "EDC850", "EDC53F", "EDC22E" };

    /// <summary>
    /// Prepends '#' for ColorUtility and discards the bool result, so a string that does not parse
    /// still returns whatever the call wrote to its out parameter.
    /// </summary>
    public static Color Hex(string hex)
    {
        ColorUtility.TryParseHtmlString("#" + hex, out Color color);
        return color;
    }

    public static void Register()
    {
        // Empties Build's name-keyed asset cache first. Every Build.Sprite and Build.Asset call
        // during this registration then makes a new blank asset rather than handing back one
        // cached by an earlier run.
        Build.ClearAssets();
        // The three controllers built here are shared. Scenes hands DeckClips to the deck,
        // PanelClips to the theme unlock panel, and DiamondIconClips to both diamond icons.
        DeckClips = new RuntimeAnimatorController { name = "Deck" }.Clip("Flip Spawn", 0.2f, "CallSpawnCard");
        PanelClips = new RuntimeAnimatorController { name = "ThemeUnlockPanel" }.Clip("ThemeUnlock", 0.3f).Clip("ThemeUnlockDefault", 0.3f);
        DiamondIconClips = new RuntimeAnimatorController { name = "DiamondIcon" }.Clip("CollectingDiamonds", 0.2f).Clip("EndCollecting", 0.2f);
        // Must exist before MakeThemes runs further down, because the Classic theme stores this
        // one prefab in all four of its effect fields.
        ExplosionPrefab = Engine.Prefab("Explosion", go =>
        {
            var explosion = go.AddComponent<Explosion>();
            explosion.particle = Build.Child<ParticleSystem>(go.transform, "Particle");
            explosion.particle.gameObject.SetActive(false);
            Build.Child<ParticleAttractor>(go.transform, "Attractor");
        });
        // Must be built before CardPrefab. MakeCard copies CardBackPrefab into card.cardBack at
        // call time, and that field would be left null if the order were swapped.
        CardBackPrefab = Engine.Prefab("CardBack", go =>
        {
            go.AddComponent<SpriteRenderer>();
            Build.Add<Animator>(go, a => a.runtimeAnimatorController = new RuntimeAnimatorController { name = "CardBack" }.Clip("Explode", 0.2f, "RemoveCard"));
            var back = go.AddComponent<CardBack>();
            // Set before Loader.Fill, so Fill sees the logo array as already assigned and leaves
            // it alone. Fill only fills serialized fields that are still null.
            back.logo = new[] { Build.Child<SpriteRenderer>(go.transform, "Logo") };
            // Fill always runs last in each builder, so explicit wiring is kept and only leftover
            // null references get children or blank assets.
            Loader.Fill(go);
        });
        // true makes this a playing card, with the Card tag and the full card animator. The board
        // slots reuse MakeCard with false and get neither.
        CardPrefab = Engine.Prefab("Card", go => MakeCard(go, true));
        MultiplierPrefab = Engine.Prefab("Multiplier", go =>
        {
            go.AddComponent<Multiplier>();
            Build.Child<TextMesh>(go.transform, "ChainMultiplier");
            Loader.Fill(go);
        });
        DiamondPrefab = Engine.Prefab("Diamond", go =>
        {
            go.AddComponent<Rigidbody>();
            go.AddComponent<Diamond>();
        });
        ThemeItemPrefab = Engine.Prefab("Theme", go =>
        {
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            Build.Add<UIModule>(go, m => { m.type = UIModule.Type.background; m.componentType = UIModule.ComponentType.image; m.dynamicUI = true; });
            var item = go.AddComponent<ThemePanelItem>();
            item.LockIcon = Build.Child<Image>(go.transform, "LockIcon");
            item.LockIcon.sprite = Build.Sprite("lock");
            item.SelectGlow = Build.Child<Image>(go.transform, "SelectGlow");
            item.SelectGlow.sprite = Build.Sprite("selected");
            Loader.Fill(go);
        });
        ChallengeItemPrefab = Engine.Prefab("Challenge", go =>
        {
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            var item = go.AddComponent<ChallengeUIItem>();
            item.Star = Build.Child<Image>(go.transform, "Star");
            item.Star.sprite = Build.Sprite("star");
            Loader.Fill(go);
        });
        GdprCanvasPrefab = Engine.Prefab("DalmevanGDPRCanvas", go =>
        {
            go.AddComponent<DalmevanGDPRCanvas>();
            // Two mail screens under the canvas. The int 0 or 1 goes into the screen's _mailType
            // through Build.Set, which converts it if that field is an enum.
            MailScreen(go.transform, "Access", 0);
            MailScreen(go.transform, "Delete", 1);
            // Close is reached through the type name, so it is a static method and the close
            // button needs no canvas instance.
            Build.Child<Button>(go.transform, "GDPRClose").onClick.AddListener(DalmevanGDPRCanvas.Close);
        });
        // Arguments are uid, name, type, requirement, time, cards, text and spawn list. The score
        // challenge passes time 0, while the timed one passes 30 seconds, matching its text.
        ScoreChallenge = MakeChallenge("challenge-score", "Double Up", Challenge.ChallengeType.score, 200, 0, 12,
            "Score 200 points with 12 cards.", new List<int> { 1, 1, 2, 3, 4, 5, 6 });
        TimedChallenge = MakeChallenge("challenge-time", "Against the Clock", Challenge.ChallengeType.time, 100, 30, 60,
            "Score 100 points in 30 seconds.", new List<int> { 1, 2, 1, 3, 2, 1, 4 });

        // Scenes later loads this ThemeSettings with Resources.Load under the same "ThemeSettings"
        // key to take the level colours.
        Resources.Register("ThemeSettings", MakeThemes());
        var aspect = ScriptableObject.CreateInstance<AspectRatioSettings>();
        // Two aspect entries, each setting every field of AspectDatum. They differ in camera size,
        // positions and canvas scale.
        aspect.AspectRatioData = new List<AspectRatioSettings.AspectDatum>
        {
            new AspectRatioSettings.AspectDatum { aspectRatio = AspectRatioX.AspectRatio.Aspect9by16, cameraSize = 7f, gamePlayPosY = -40f, multiplierPosY = 5.5f, pauseBottomButtonPos = new Vector3(0, -300, 0), canvasScaleFactor = 0.5f },
            new AspectRatioSettings.AspectDatum { aspectRatio = AspectRatioX.AspectRatio.Aspect9by19_5, cameraSize = 8.2f, gamePlayPosY = -60f, multiplierPosY = 6.2f, pauseBottomButtonPos = new Vector3(0, -380, 0), canvasScaleFactor = 0.4f },
        };
        Resources.Register("AspectRatioSettings", aspect);
        Resources.Register("DalmevanSettings", ScriptableObject.CreateInstance<DalmevanSettings>());
        // The GDPR canvas prefab is registered as a resource under its object name, besides being
        // kept in GdprCanvasPrefab.
        Resources.Register("DalmevanGDPRCanvas", GdprCanvasPrefab);
    }

    /// <summary>The parts of a card; a playing card (the prefab) also has its animator and tag.</summary>
    public static Card MakeCard(GameObject go, bool playing)
    {
        // Only a playing card gets the Card tag and the animator with the move, merge, flip and
        // place clips. A slot built with false stays untagged.
        if (playing)
        {
            go.tag = "Card";
            Build.Add<Animator>(go, a => a.runtimeAnimatorController = new RuntimeAnimatorController { name = "Card" }
                .Clip("Card Move Up", 0.2f, "PassToCardAbove").Clip("Card Shrink", 0.15f, "FinishMerge")
                .Clip("Card Grow", 0.15f, "CheckMergeAbove").Clip("Card Flip Spawn", 0.25f, "SpawnDeckReset")
                .Clip("Card Flip", 0.2f, "FlipCard").Clip("Card Idle", 0.1f).Clip("Place", 0.1f));
        }
        // A 1.6 by 2.2 box. Scenes gives the same size to the discard pile and the card refresh
        // area.
        Build.Add<BoxCollider2D>(go, b => b.size = new Vector2(1.6f, 2.2f));
        var card = go.AddComponent<Card>();
        card.Type = CardType.Normal;
        card.cardSpeed = 10;
        card.attachOffset = new Vector3(0, -0.55f, 0);
        card.boxSize = new Vector2(1.6f, 0.5f);
        // The mask 1 << 8 selects layer 8 only, which is the layer Scenes puts on the four slots
        // and the discard pile.
        card.collideLayers = new ContactFilter2D { useLayerMask = true, layerMask = 1 << 8 };
        card.clearWaitTime = 0.2f;
        card.FlipTime = 0.5f;
        card.ExplosionDelay = 0.5f;
        // Read when MakeCard runs, so it is null unless Register has already built the card back.
        // The slots, built later by Scenes, get the same reference.
        card.cardBack = CardBackPrefab;
        card.text = Build.Child<TextMesh>(go.transform, "Text");
        card.cardDropGlow = Build.Child<SpriteRenderer>(go.transform, "CardDropGlow");
        card.cardDropGlow.enabled = false;
        // Runs after the explicit fields are set, so Text and CardDropGlow keep the children made
        // here and only the remaining null fields are filled.
        Loader.Fill(go);
        return card;
    }

    /// <summary>
    /// Builds one mail screen, prefixing every child name with name. "Access" gives AccessScreen,
    /// AccessId, AccessName, AccessEmail, AccessDescription and AccessSend, which are the names the
    /// host's type and click commands look up.
    /// </summary>
    static void MailScreen(Transform parent, string name, int mailType)
    {
        var screen = Build.Child<DalmevanGDPRMailScreen>(parent, name + "Screen");
        // The screen's fields are private, so they are set by reflection as the Inspector would.
        // Each name must match a field declared on the screen's own type.
        Build.Set(screen, "_mailType", mailType);
        Build.Set(screen, "_idfaField", Build.Child<InputField>(screen.transform, name + "Id"));
        Build.Set(screen, "_nameField", Build.Child<InputField>(screen.transform, name + "Name"));
        Build.Set(screen, "_emailField", Build.Child<InputField>(screen.transform, name + "Email"));
        Build.Set(screen, "_descriptionField", Build.Child<InputField>(screen.transform, name + "Description"));
        Build.Child<Button>(screen.transform, name + "Send").onClick.AddListener(screen.SendRequest);
    }

    /// <summary>
    /// The display name is used three times: as the object name, as challengeName, and inside the
    /// icon sprite's name, for example "Double Up icon".
    /// </summary>
    static Challenge MakeChallenge(string uid, string name, Challenge.ChallengeType type, int requirement, int time, int cards, string text, List<int> spawn)
    {
        var challenge = ScriptableObject.CreateInstance<Challenge>();
        challenge.name = name;
        challenge.UID = uid;
        challenge.challengeName = name;
        challenge.challengeIcon = Build.Sprite(name + " icon");
        challenge.challengeType = type;
        challenge.challengeRequirement = requirement;
        challenge.challengeTime = time;
        challenge.maxSpawnCount = cards;
        challenge.challengeText = text;
        challenge.spawnCardList = spawn;
        // diamondsOnComplete is fixed at 10 for every challenge built here.
        challenge.diamondsOnComplete = 10;
        return challenge;
    }

    /// <summary>
    /// Every theme gets price 100 in its unlock data, whatever the unlock type. It also gets one
    /// clear border colour and the secondary colour as its card back colour.
    /// </summary>
    static Theme MakeTheme(string uid, string name, Theme.UnlockType unlock, int value, string primary, string secondary)
    {
        var theme = new Theme();
        theme.UID = uid;
        theme.ThemeName = name;
        theme.ThemeIcon = Build.Sprite(name + " icon");
        theme.UnlockRequirement = new Theme.UnlockData { requirement = unlock, value = value, price = 100 };
        theme.PrimaryColor = Hex(primary);
        theme.SecondaryColor = Hex(secondary);
        // Adds a single entry so that index 0 exists. MakeThemes overwrites that entry for
        // Classic.
        theme.CardBorderColor.Add(Color.clear);
        theme.CardBackColor = Hex(secondary);
        return theme;
    }

    static ThemeSettings MakeThemes()
    {
        // Classic is the only theme given card colours, fonts, sprites, UI colours and effects.
        // The other four get just what MakeTheme sets, plus a background decal for Halloween and
        // the work-in-progress flag for Prototype.
        var classic = MakeTheme("theme-classic", "Classic", Theme.UnlockType.none, 0, "FAF8EF", "776E65");
        foreach (var hex in cardColors)
        {
            classic.CardColors.Add(Hex(hex));
        }
        classic.cardFontColor.Add(Hex("F9F6F2"));
        // Replaces the clear entry that MakeTheme added at index 0.
        classic.CardBorderColor[0] = Hex("BBADA0");
        // Fonts come from Build.Asset keyed by type and name, so any later request for a Font
        // named "Card font" returns this same blank object.
        classic.font = (Font)Build.Asset(typeof(Font), "Card font");
        classic.tmpFont = (TMP_FontAsset)Build.Asset(typeof(TMP_FontAsset), "UI font");
        classic.CardBorderSprite = Build.Sprite("card border");
        classic.CardGlowSprite = Build.Sprite("card glow");
        classic.OpenSlotGlowSprite = Build.Sprite("slot glow");
        classic.DiscardGlowSprite = Build.Sprite("discard glow");
        classic.CardBody = Build.Sprite("card body");
        classic.WildIcon = Build.Sprite("wild");
        classic.UndoIcon = Build.Sprite("undo");
        classic.RockyIcon = Build.Sprite("rocky");
        classic.BombyIcon = Build.Sprite("bomb");
        classic.DiamondIcon = Build.Sprite("diamond");
        classic.LogoTitleColor = Hex("776E65");
        classic.Logo48Color = Hex("EDC22E");
        classic.LogoCardColors = new[] { Hex("EEE4DA"), Hex("F2B179"), Hex("F65E3B"), Hex("EDCF72") };
        classic.PlayButtonBG = Hex("8F7A66");
        classic.PlayButtonIcon = Hex("F9F6F2");
        classic.RestartButtonBG = Hex("8F7A66");
        classic.RestartButtonIcon = Hex("F9F6F2");
        classic.ThemeButtonBG = Hex("BBADA0");
        classic.ThemeButtonIcon = Hex("F9F6F2");
        classic.ChallengesBG = Hex("F67C5F");
        classic.ChallengesIcon = Hex("F9F6F2");
        classic.UndoUIColor = Hex("F9F6F2");
        classic.InactiveBG = Hex("CDC1B4");
        classic.ActiveBG = Hex("8F7A66");
        classic.AdIconBG = Hex("F59563");
        classic.LevelupBG = Hex("EDC22E");
        classic.LevelupBorder = Hex("776E65");
        classic.LevelupUI = Hex("F9F6F2");
        classic.PowerupBG = Hex("F2B179");
        classic.PowerupBorder = Hex("776E65");
        classic.PowerupUI = Hex("F9F6F2");
        // All four effect slots share the single explosion prefab.
        classic.BombExplosion = ExplosionPrefab;
        classic.CardExplosion = ExplosionPrefab;
        classic.WildCardExplosion = ExplosionPrefab;
        classic.ThemeUnlockVFX = ExplosionPrefab;

        // Only the unlock type, value and two colours differ among these themes. For example, Neon
        // uses scoreGame with value 500.
        var solitaire = MakeTheme("theme-solitaire", "SolitaireClassic", Theme.UnlockType.level, 3, "2E7D32", "FFFFFF");
        var halloween = MakeTheme("theme-halloween", "Halloween", Theme.UnlockType.session, 2, "1B1B2F", "FF9100");
        halloween.BackgroundDecal = Build.Sprite("bats");
        var neon = MakeTheme("theme-neon", "Neon", Theme.UnlockType.scoreGame, 500, "000000", "39FF14");
        var prototype = MakeTheme("theme-prototype", "Prototype", Theme.UnlockType.level, 1, "FFFFFF", "000000");
        prototype.IsWorkInProgress = true;

        var settings = ScriptableObject.CreateInstance<ThemeSettings>();
        settings.Themes = new List<Theme> { classic, solitaire, halloween, neon, prototype };
        // Classic is the default by UID and is also first in the list.
        settings.defaultThemeUID = classic.UID;
        return settings;
    }
}
