/*
 * The two scenes, built in code from the game's scripts as the engine's scene files would hold
 * them: 1_Main_Menu and 2_Game_Phone. Each builder makes the objects, sets what the Inspector
 * would set, wires every button to the handlers the scene's button calls, then lets Loader fill
 * the remaining references. Panels that the scripts show later start inactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using MF;
using MoreMountains.NiceVibrations;
using TapjoyUnity.Internal;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder is registered by name and runs when that scene loads. Both builders read Assets, so
/// Assets.Register must run first.
/// </summary>
static class Scenes
{
    /// <summary>The host's --dev switch: the dev panel's debugMode.</summary>
    public static bool DevMode;

    /// <summary>
    /// Roots of the scene being built. Finish fills them and clears the list for the next scene.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    public static void Register()
    {
        Engine.RegisterScene("1_Main_Menu", MainMenu);
        Engine.RegisterScene("2_Game_Phone", Game);
    }

    /// <summary>
    /// Every root made here is recorded for Finish. Objects made with Build.Go alone are reached
    /// only as children of a root.
    /// </summary>
    static GameObject Root(string name, bool active = true)
    {
        var go = Build.Go(name, null, active);
        roots.Add(go);
        return go;
    }

    static void Finish()
    {
        // All roots are filled together, so a game-component field on one root can resolve to a
        // component on another root of the same scene.
        Loader.Fill(roots.ToArray());
        roots.Clear();
    }

    static void MainCamera()
    {
        var go = Root("Main Camera");
        go.tag = "MainCamera";
        // The camera sits at z -10, in front of the board objects at z 0.
        go.transform.position = new Vector3(0, 0, -10);
        go.AddComponent<Camera>();
        go.AddComponent<GradientBackground>();
    }

    static Canvas MakeCanvas()
    {
        var go = Root("Canvas");
        go.AddComponent<CanvasScaler>();
        return go.AddComponent<Canvas>();
    }

    static RectTransform Rect(string name, Transform parent, bool active = true)
    {
        return (RectTransform)Build.Go(name, parent, active).transform;
    }

    static GameObject DiamondIcon(Transform parent, string name)
    {
        var icon = Build.Child<Image>(parent, name).gameObject;
        icon.AddComponent<Animator>().runtimeAnimatorController = Assets.DiamondIconClips;
        return icon;
    }

    /// <summary>The challenges list and the challenge info panel, in either scene; the info panel
    /// sits in the parent (the game scene's container) or in the list, and closes with it.</summary>
    static ChallengesPanel ChallengesUI(Transform parent, Action<ChallengesPanel> close, bool infoInList = false)
    {
        // The list starts inactive under parent, with the challenge item prefab for its grid.
        var panel = Build.Add<ChallengesPanel>(Build.Go("ChallengesPanel", parent, false), p =>
        {
            p.UnlockText = Build.Child<TextMeshProUGUI>(p.transform, "ChallengesCompleted");
            p.Content = Rect("Content", p.transform);
            p.GridLayoutGroup = p.Content.gameObject.AddComponent<GridLayoutGroup>();
            p.ItemPrefab = Assets.ChallengeItemPrefab;
        });
        // Closing is passed in. The main menu hides the panel itself, while the game scene asks
        // GUIMan to close the challenges UI.
        Build.Button(panel.transform, "ChallengesClose", () => close(panel));
        // With infoInList true, the info panel lives inside the list, so hiding the list hides it
        // too. Otherwise it sits beside the list under parent.
        var info = Build.Add<ChallengeInfoPanel>(Build.Go("ChallengeInfoPanel", infoInList ? panel.transform : parent, false));
        info.challengeText = Build.Text(info.transform, "ChallengeText");
        Build.Button(info.transform, "StartChallenge", info.StartChallenge);
        // InfoClose only deactivates the info panel and leaves the list as it is.
        Build.Button(info.transform, "InfoClose", () => info.gameObject.SetActive(false));
        return panel;
    }

    /// <summary>
    /// Builds the menu: camera, the Global object with its services, a banner, and the canvas with
    /// logo, three buttons and the challenges UI, then fills leftovers.
    /// </summary>
    static void MainMenu()
    {
        MainCamera();
        var global = Root("Global");
        // Global and its services are built only in this scene. The game scene reaches them
        // through Global.instance, for example the dev panel's ResetPurchases button.
        global.AddComponent<Global>();
        Build.Add<SoundSystem>(global, s =>
        {
            s.sfxSource = Build.Child<AudioSource>(global.transform, "SfxSource");
            s.bgmSource = Build.Child<AudioSource>(global.transform, "BgmSource");
        });
        Build.Add<VibrationManager>(global, v =>
        {
            // Two sets of six haptic choices, the h set and the l set, one entry per event name.
            v.hVibrateNoMerge = HapticTypes.LightImpact;
            v.hVibrateDiscard = HapticTypes.MediumImpact;
            v.hVibrate2048 = HapticTypes.HeavyImpact;
            v.hVibrateMerge = HapticTypes.MediumImpact;
            v.hVibrateOuterGlow = HapticTypes.Selection;
            v.hVibrateMenu = HapticTypes.Selection;
            v.lVibrateNoMerge = HapticTypes.Selection;
            v.lVibrateDiscard = HapticTypes.LightImpact;
            v.lVibrate2048 = HapticTypes.MediumImpact;
            v.lVibrateMerge = HapticTypes.LightImpact;
            v.lVibrateOuterGlow = HapticTypes.Off;
            v.lVibrateMenu = HapticTypes.Off;
        });
        Build.Add<SocialMan>(global, s =>
        {
            s.AndroidLeaderBoardID = "board.highscore";
            s.IOSLeaderBoardID = "ios.board.highscore";
        });
        Build.Add<InAppPurchase>(global, iap =>
        {
            iap.AndroidNoAdProductId = "noads";
            iap.IOSNoAdProductID = "ios.noads";
            iap.AndroidVIPAccessProductId = "vipaccess";
            iap.IOSVIPAccessProductID = "ios.vipaccess";
            iap.AndroidTwenty48Credits50 = "diamonds50";
            iap.AndroidTwenty48Credits150 = "diamonds150";
            iap.AndroidTwenty48Credits300 = "diamonds300";
            iap.AndroidTwenty48Credits1000 = "diamonds1000";
            iap.AndroidTwenty48Credits2000 = "diamonds2000";
            iap.AndroidTwenty48Credits5000 = "diamonds5000";
            iap.IOSTwenty48Credits50 = "ios.diamonds50";
            iap.IOSTwenty48Credits150 = "ios.diamonds150";
            iap.IOSTwenty48Credits300 = "ios.diamonds300";
            iap.IOSTwenty48Credits1000 = "ios.diamonds1000";
            iap.IOSTwenty48Credits2000 = "ios.diamonds2000";
            iap.IOSTwenty48Credits5000 = "ios.diamonds5000";
            iap.AndroidBuy10Revives = "revives10";
            iap.IOSBuy10Revives = "ios.revives10";
        });
        // The challenges list holds the two challenges Assets built, score first.
        Build.Add<ChallengeManager>(global, c => c.challenges = new List<Challenge> { Assets.ScoreChallenge, Assets.TimedChallenge });
        global.AddComponent<TapjoyUnityInit>();
        global.AddComponent<RemoteSettingModifier>();

        var banner = Root("BannerBackground");
        banner.tag = "BannerBackground";
        banner.AddComponent<BannerBackgroundDontDestroy>();
        Build.Child<Image>(banner.transform, "Banner");

        var canvas = MakeCanvas().transform;
        var background = Build.Child<Image>(canvas, "Background");
        Build.Add<BackgroundDecalModifier>(Build.Go("BackgroundDecal", canvas), d => d.Images.Add(Build.Child<Image>(d.transform, "Decal")));
        Build.Add<GameLogo>(Build.Go("GameLogo", canvas), logo =>
            logo.Cards = Enumerable.Range(0, 4).Select(i => Build.Child<Image>(logo.transform, "LogoCard" + i)).ToArray());
        var menu = Build.Add<MainMenuGUI>(Build.Go("MainMenuGUI", canvas));
        // Declared null so the Play button's lambda can capture it. It is assigned below, before
        // any click can run, and read only when Play is clicked.
        LevelManager levelManager = null;
        // Listeners run in order, so the regular game mode is set before LoadGame is called.
        // Themes sets the same mode before opening the theme UI.
        var play = Build.Button(canvas, "Play", () => Global.instance.SetGameModeRegular(), () => levelManager.LoadGame());
        var themes = Build.Button(canvas, "Themes", () => Global.instance.SetGameModeRegular(), () => Global.instance.StartGameWithThemeUI());
        var challenges = Build.Button(canvas, "Challenges", menu.ShowChallengesUI);
        // Each ButtonTheme entry pairs a button's own Image as background with a new child Image
        // as its icon.
        Build.Add<ButtonTheme>(Build.Go("ButtonTheme", canvas), b =>
        {
            b.playBG = play.image;
            b.playIcon = Build.Child<Image>(play.transform, "PlayIcon");
            b.themeBG = themes.image;
            b.themeIcon = Build.Child<Image>(themes.transform, "ThemesIcon");
            b.challengesBG = challenges.image;
            b.challengesIcon = Build.Child<Image>(challenges.transform, "ChallengesIcon");
        });
        // In the main menu, hiding closes the list, and the info panel is placed inside it.
        menu.ChallengesPanel = ChallengesUI(canvas, panel => panel.Hide(), true);

        levelManager = Root("LevelManager").AddComponent<LevelManager>();
        // The selector gets the card prefab's Card component rather than a scene card. The menu's
        // background and the challenges counter are added to its lists.
        Build.Add<ThemeSelector>(Root("ThemeSelector"), t =>
        {
            t.CardPrefab = Assets.CardPrefab.GetComponent<Card>();
            t.imageBG.Add(background);
            t.textMeshProUFG.Add(menu.ChallengesPanel.UnlockText);
        });
        // Finish comes last, so the explicit wiring above is kept and only the remaining null
        // fields are filled.
        Finish();
    }

    /// <summary>
    /// Builds the game scene in order: game panel, pause menu, icons, side panels, pop-ups and
    /// board. The managers that take references to all of these come last.
    /// </summary>
    static void Game()
    {
        MainCamera();
        var levelManager = Root("LevelManager").AddComponent<LevelManager>();
        var mainCanvas = MakeCanvas();
        var canvas = mainCanvas.transform;
        // These four are captured by button lambdas before they are assigned. The lambdas read
        // them only when a button is clicked, after the scene is built.
        GUIMan gui = null;
        GameManager gm = null;
        CurrencyManager currency = null;
        ThemeSelector themeSelector = null;
        // Passed as the first listener of most buttons, so the menu vibration runs before the
        // button's own action.
        Action vibrate = () => gui.MenuVibrate();

        // The game panel: score, high score, timer, currency, pause, undo, level.
        var gamePanel = Rect("GamePanel", canvas);
        var background = Build.Child<Image>(gamePanel, "Background");
        var score = Build.Text(gamePanel, "Score", "0");
        var highscore = Build.Go("HighScore", gamePanel);
        var highScoreText = Build.Text(highscore.transform, "HighScoreText", "0");
        var highScoreIcon = Build.Child<Image>(highscore.transform, "HighScoreIcon");
        // The timer container starts inactive. GUIMan gets it as m_timerContainer.
        var timer = Build.Go("TimerContainer", gamePanel, false);
        var timerText = Build.Child<TextMeshProUGUI>(timer.transform, "Timer");
        var gameCurrency = Build.Go("InGameCurrency", gamePanel);
        var gameDiamonds = Build.Child<TextMeshProUGUI>(gameCurrency.transform, "GameDiamonds");
        var gameDiamondIcon = DiamondIcon(gameCurrency.transform, "GameDiamondIcon");
        var shopButton = Build.Button(gamePanel, "ShopButton", vibrate, () => gui.DisplayShopUI(true));
        Build.Button(gamePanel, "Pause", vibrate, () => gui.DisplayPauseMenu(true));
        // Undo is wired to UndoButton.UseUndo rather than to GUIMan, and UndoButton is given the
        // button it sits on.
        var undo = Build.Child<Button>(gamePanel, "Undo");
        var undoButton = undo.gameObject.AddComponent<UndoButton>();
        undoButton.undoButton = undo;
        undo.onClick.AddListener(undoButton.UseUndo);
        var devButton = Build.Button(gamePanel, "Dev", () => gui.DisplayDevPanel(true));
        // LevelPanel's private damping is set to 10 through Build.Set.
        Build.Add<LevelPanel>(Build.Go("LevelPanel", gamePanel), p => Build.Set(p, "damping", 10f));
        Build.Add<ChallengeProgressPanel>(Build.Go("ChallengeProgressPanel", gamePanel));

        // The pause and lose menu.
        var menuPanel = Rect("MenuPanel", canvas, false);
        var resume = Build.Button(menuPanel, "Resume", vibrate, () => gui.DisplayPauseMenu(false));
        var menuCurrency = Build.Go("MenuCurrency", menuPanel);
        var menuDiamonds = Build.Child<TextMeshProUGUI>(menuCurrency.transform, "MenuDiamonds");
        var lose = Build.Child<Image>(menuPanel, "LoseMenu");
        var levelText = Build.Text(lose.transform, "LevelText");
        // The level text's Localize event is heard by GameOverManager here, and by GUIMan once
        // GUIMan exists below.
        var levelLocalize = levelText.gameObject.AddComponent<Localize>();
        Build.Add<GameOverManager>(lose.gameObject, g =>
        {
            g.LevelBG = lose;
            g.LevelText = levelText;
            g.score = Build.Text(lose.transform, "FinalScore");
            g.highScore = Build.Text(lose.transform, "BestScore");
            levelLocalize.LocalizeEvent.AddListener(g.OnModifyLocalization);
        });
        var bottom = Rect("PauseBottomButtons", menuPanel);
        // gm is looked up when the button is clicked, so Restart reaches the GameManager created
        // further down.
        var restart = Build.Button(bottom, "Restart", vibrate, () => gm.RestartGame());
        Build.Button(bottom, "Home", vibrate, () => levelManager.LoadMainMenu());
        Build.Button(bottom, "Leaderboard", vibrate, () => gui.DisplayLeaderBoard());
        var challengesButton = Build.Button(bottom, "Challenges", vibrate, () => gui.DisplayChallengesUI(true));
        var shop = Build.Button(bottom, "Shop", vibrate, () => gui.DisplayShopUI(true));

        // The settings icons.
        var icons = Rect("MenuIcons", canvas, false);
        var settings = Build.Button(icons, "Settings", vibrate, () => gui.ToggleDisplayMenu());
        var info = Build.Button(icons, "Info", vibrate, () => gui.DisplayTutorial(true));
        var themes = Build.Button(icons, "Themes", vibrate, () => gui.DisplayThemeUI(true));
        var sound = Build.Button(icons, "Sound", vibrate, () => gui.ToggleSound());
        var vibration = Build.Button(icons, "Vibration", vibrate, () => gui.CycleVibration());
        var noAds = Build.Button(icons, "NoAds", vibrate, () => gui.ShowNoAdsDisclaimer());
        var vip = Build.Button(icons, "VIP", vibrate, () => gui.ShowNoAdsAllDisclaimer());
        var restore = Build.Button(icons, "RestorePurchases", vibrate, () => gui.RestorePurchase());
        var leaderboard = Build.Button(icons, "LeaderboardBtn", vibrate, () => gui.DisplayLeaderBoard());
        var gdpr = Build.Button(icons, "GDPR", vibrate, () => gui.DisplayGDPR());

        var howToPlay = Rect("HowToPlay", canvas, false);
        Build.Text(howToPlay, "HowToPlayText", "Drag the card onto a column. Equal cards merge; 2048 clears the column.");
        Build.Button(howToPlay, "HowToPlayClose", () => gui.DisplayTutorial(false));

        // Both disclaimers have a button named Restore, so click chooses between them by index.
        var noAdsDisclaimer = Rect("NoAdsDisclaimer", canvas, false);
        Build.Button(noAdsDisclaimer, "BuyNoAds", () => gui.PurchaseNoAd());
        Build.Button(noAdsDisclaimer, "Restore", () => gui.RestorePurchase());
        Build.Button(noAdsDisclaimer, "NoAdsClose", () => gui.HideNoAdsDisclaimer());
        var vipDisclaimer = Rect("VIPDisclaimer", canvas, false);
        Build.Button(vipDisclaimer, "BuyVIP", () => gui.PurchaseNoAdAll());
        Build.Button(vipDisclaimer, "Restore", () => gui.RestorePurchase());
        Build.Button(vipDisclaimer, "VIPClose", () => gui.HideNoAdsAllDisclaimer());

        // Second chances: the offer with its countdown, and two panels that nothing opens.
        var secondChance = Rect("SecondChance", canvas, false);
        // A WatchVideo button also sits in the offer panel below, and both call the same
        // GameManager method.
        Build.Button(secondChance, "WatchVideo", () => gm.WatchSecondChanceVideo());
        Build.Button(secondChance, "NoThanks", () => gm.EndGame());
        var adFree = Rect("AdFreeSecondChance", canvas, false);
        Build.Button(adFree, "Continue", () => gm.NoAdSecondChance());
        var offer = Rect("SecondChanceOffer", canvas, false);
        // When the countdown completes, the game ends the same way as pressing Decline.
        var countdown = Build.Add<RadialTimer>(Build.Go("Countdown", offer), r =>
        {
            r.image = Build.Child<Image>(r.transform, "CountdownFill");
            r.onTimerComplete.AddListener(() => gm.EndGame());
        });
        var revives = Build.Text(offer, "Revives");
        Build.Button(offer, "WatchVideo", () => gm.WatchSecondChanceVideo());
        // Buying revives first deactivates the countdown and then asks CurrencyManager to buy.
        var buyRevives = Build.Button(offer, "BuyRevives", countdown.DeactivateTimer, () => currency.BuySecondChances());
        var useRevive = Build.Button(offer, "UseRevive", () => gm.UseSecondChanceToken());
        Build.Button(offer, "Decline", () => gm.EndGame());

        // Themes, shop and challenges.
        var themesContainer = Rect("ThemesContainer", canvas, false);
        // The theme grid uses ThemeItemPrefab for its items, and the unlock counter is added to
        // the theme selector's text list.
        var themesPanel = Build.Add<ThemesPanel>(Build.Go("ThemesPanel", themesContainer), p =>
        {
            p.UnlockText = Build.Child<TextMeshProUGUI>(p.transform, "ThemesUnlocked");
            p.Content = Rect("Content", p.transform);
            p.GridLayoutGroup = p.Content.gameObject.AddComponent<GridLayoutGroup>();
            p.ItemPrefab = Assets.ThemeItemPrefab;
        });
        Build.Button(themesContainer, "ThemesClose", () => gui.CloseThemeUI());
        // The locked panel is created active, while the buy panel below starts inactive. Its
        // Localize event is routed back to the panel.
        var locked = Build.Add<ThemeLockedPanel>(Build.Go("ThemeLockedPanel", canvas), p =>
        {
            p.RequirementLocalize = Build.Text(p.transform, "Requirement").gameObject.AddComponent<Localize>();
            p.RequirementLocalize.LocalizeEvent.AddListener(p.OnModifyLocalization);
        });
        // LockedClose only deactivates the locked panel.
        Build.Button(locked.transform, "LockedClose", () => locked.gameObject.SetActive(false));
        var buyPanel = Build.Add<ThemeBuyPanel>(Build.Go("ThemeBuyPanel", canvas, false));
        var buyThemeDiamonds = Build.Child<TextMeshProUGUI>(buyPanel.transform, "BuyThemeDiamonds");
        Build.Button(buyPanel.transform, "BuyTheme", () => themeSelector.PurchaseTheme());
        Build.Button(buyPanel.transform, "BuyThemeClose", buyPanel.Hide);

        // Each Buy button calls the purchase method for its amount, matching the six
        // m_diamondsOnBuylvl values given to CurrencyManager: 50, 150, 300, 1000, 2000 and 5000.
        var shopContainer = Rect("ShopContainer", canvas, false);
        var shopCurrency = Build.Go("ShopCurrency", shopContainer);
        var shopDiamonds = Build.Child<TextMeshProUGUI>(shopCurrency.transform, "ShopDiamonds");
        var shopDiamondIcon = DiamondIcon(shopCurrency.transform, "ShopDiamondIcon");
        Build.Button(shopContainer, "Buy50", () => currency.PurchaseTwenty48Credits50());
        Build.Button(shopContainer, "Buy150", () => currency.PurchaseTwenty48Credits150());
        Build.Button(shopContainer, "Buy300", () => currency.PurchaseTwenty48Credits300());
        Build.Button(shopContainer, "Buy1000", () => currency.PurchaseTwenty48Credits1000());
        Build.Button(shopContainer, "Buy2000", () => currency.PurchaseTwenty48Credits2000());
        Build.Button(shopContainer, "Buy5000", () => currency.PurchaseTwenty48Credits5000());
        Build.Button(shopContainer, "ShopClose", () => gui.CloseShopUI());

        var challengesContainer = Rect("ChallengesContainer", canvas, false);
        // In the game scene, the info panel sits beside the list in the container, and closing
        // goes through GUIMan.
        var challengesPanel = ChallengesUI(challengesContainer, panel => gui.DisplayChallengesUI(false));

        // GUIMan and GameManager do not exist yet at this point, so DevTools gets functions that
        // fetch them when a button is clicked.
        DevTools(canvas, devButton, () => gui, () => gm);

        // The pop-ups.
        var popups = Rect("Popups", canvas);
        var levelUp = Build.Add<LevelUpPanel>(Build.Go("LevelUpPanel", popups, false), p =>
        {
            p.TitleText = Build.Text(p.transform, "LevelUpTitle", "LEVEL UP!");
            p.BodyText = Build.Text(p.transform, "LevelUpBody");
            p.BodyText.gameObject.AddComponent<Localize>();
        });
        Build.Button(levelUp.transform, "LevelUpClose", levelUp.Hide);
        var unlock = Build.Add<ThemeUnlockPanel>(Build.Go("ThemeUnlockPanel", popups, false), p =>
        {
            // The unlock panel's animator uses the shared PanelClips, which hold ThemeUnlock and
            // ThemeUnlockDefault.
            p.gameObject.AddComponent<Animator>().runtimeAnimatorController = Assets.PanelClips;
            p.Objective = Build.Child<TextMeshProUGUI>(p.transform, "Objective");
            p.ObjectiveLocalize = p.Objective.gameObject.AddComponent<Localize>();
            p.ObjectiveLocalize.LocalizeEvent.AddListener(p.OnModifyLocalization);
            p.applyThemeBtn = Build.Button(p.transform, "Apply", p.ApplyTheme);
            Build.Child<Image>(p.applyThemeBtn.transform, "ApplyIcon");
        });
        Build.Button(unlock.transform, "ThemeUnlockClose", unlock.Hide);
        Build.Add<PowerUpPanel>(Build.Go("PowerUpPanel", popups), p =>
        {
            // The container starts inactive while the PowerUpPanel object itself is active.
            p.Container = Rect("PowerUpContainer", p.transform, false);
            p.TitleText = Build.Text(p.Container, "PowerUpTitle");
            p.TitleLocalize = p.TitleText.gameObject.AddComponent<Localize>();
            p.BodyText = Build.Text(p.Container, "PowerUpBody");
            p.BodyLocalize = p.BodyText.gameObject.AddComponent<Localize>();
            // These are the same sprite names the Classic theme uses for its undo, wild and bomb
            // icons, so Build.Asset returns the same blank sprites.
            p.UndoSprite = Build.Sprite("undo");
            p.WildSprite = Build.Sprite("wild");
            p.BombSprite = Build.Sprite("bomb");
            Build.Button(p.Container, "PowerUpClose", p.Hide);
        });
        var tutorial = Build.Add<InteractiveTutorialPanel>(Build.Go("TutorialPopup", popups, false), p => p.Type = PopupType.InteractiveTutorial);
        // TutorialManager is a root of its own, but every visual it is given is a child of the
        // tutorial popup.
        Build.Add<TutorialManager>(Root("TutorialManager"), t =>
        {
            t.backgroundImage = Build.Child<Image>(tutorial.transform, "TutorialBackground");
            t.border = Build.Child<Image>(tutorial.transform, "TutorialBorder");
            t.tutorialText = Build.Text(tutorial.transform, "TutorialText");
            t.closeButtonBG = Build.Button(tutorial.transform, "TutorialClose", tutorial.Hide).image;
        });
        Build.Add<ChallengesPopupPanel>(Build.Go("ChallengePopup", popups, false), p =>
        {
            p.completed = Build.Text(p.transform, "Completed", "CHALLENGE COMPLETED");
            p.failed = Build.Text(p.transform, "Failed", "CHALLENGE FAILED");
            p.callToAction = Build.Button(p.transform, "ChallengeAction", p.OnCTAPress);
            p.closeWindow = Build.Button(p.transform, "ChallengeClose", p.OnClose);
            p.playSprite = Build.Sprite("play");
            p.restartSprite = Build.Sprite("restart");
        });
        Root("PopupManager").AddComponent<PopupManager>();

        // The board: four slots, the deck, the discard pile, card refresh and the multiplier.
        var slots = new Transform[4];
        // Four columns at x = -3.3, -1.1, 1.1 and 3.3 (step 2.2) and y 3.5. They are on layer 8,
        // which the card's collide mask selects.
        for (int i = 0; i < slots.Length; i++)
        {
            var slot = Root("Slot " + i);
            slot.layer = 8;
            slot.transform.position = new Vector3(-3.3f + 2.2f * i, 3.5f, 0);
            // Each slot is a non-playing card, with the collider and Card fields from MakeCard,
            // value 0 and its column index. It then gets the CardSlot marker that the host's
            // column walk stops at.
            var card = Assets.MakeCard(slot, false);
            card.value = 0;
            card.column = i;
            slot.AddComponent<CardSlot>();
            slots[i] = slot.transform;
        }
        var deck = Root("Deck");
        deck.transform.position = new Vector3(0, -4.5f, 0);
        deck.AddComponent<Animator>().runtimeAnimatorController = Assets.DeckClips;
        deck.AddComponent<Deck>();
        var discard = Root("Discard");
        discard.tag = "Discard";
        discard.layer = 8;
        discard.transform.position = new Vector3(-3.3f, -7.5f, 0);
        Build.Add<BoxCollider2D>(discard, b => b.size = new Vector2(1.6f, 2.2f));
        Build.Add<DiscardButton>(discard, d =>
        {
            // Three discard slot sprites, hidden at start, each with an icon child. The host
            // reports discards used out of this count.
            d.sR = Enumerable.Range(0, 3).Select(i =>
            {
                var slotSprite = Build.Child<SpriteRenderer>(d.transform, "DiscardSlot" + i);
                slotSprite.enabled = false;
                Build.Child<SpriteRenderer>(slotSprite.transform, "DiscardIcon" + i);
                return slotSprite;
            }).ToArray();
            d.discardText = Build.Child<TextMesh>(d.transform, "DiscardText");
            d.discardText.text = "DISCARD";
            d.cardDropGlow = Build.Child<SpriteRenderer>(d.transform, "DiscardGlow");
            d.cardDropGlow.enabled = false;
        });
        var refresh = Root("CardRefresh");
        refresh.transform.position = new Vector3(3.3f, -7.5f, 0);
        // The same 1.6 by 2.2 box as a card. CardRefresh is given this collider, and GameManager
        // gets the refresh object through Build.Set.
        var refreshBox = Build.Add<BoxCollider2D>(refresh, b => b.size = new Vector2(1.6f, 2.2f));
        Build.Add<CardRefresh>(refresh, r => r.boxCollider = refreshBox);
        var multiplier = Root("MultiplierSlot").AddComponent<CardMultiplierAlt>();
        multiplier.transform.position = new Vector3(0, 5.5f, 0);
        multiplier.body = Build.Child<SpriteRenderer>(multiplier.transform, "body");
        multiplier.score = Build.Child<TextMesh>(multiplier.body.transform, "score");
        multiplier.Bonus = Build.Child<TextMesh>(multiplier.body.transform, "Bonus");
        var levelSystem = Root("LevelSystem").AddComponent<LevelSystem>();
        // Twenty levels with XP = 40 × i × (i + 1): level 1 has 80, level 2 has 240 and level 20
        // has 16800.
        levelSystem.Levels = Enumerable.Range(1, 20).Select(i => new LevelData { Level = i, XP = 40 * i * (i + 1) }).ToList();
        // Loads the ThemeSettings that Assets.Register stored, so that must already have run.
        // ToList gives the level system its own list of the default theme's card colours.
        levelSystem.LevelColors = Resources.Load<ThemeSettings>("ThemeSettings").GetDefaultTheme().CardColors.ToList();
        levelSystem.UndoSpawnInPoints = 40;
        levelSystem.WildSpawnInPoints = 60;
        levelSystem.BombySpawnInPoints = 80;
        levelSystem.DiamondSpawnInPoints = 100;
        levelSystem.UndoPercentage = 50;
        levelSystem.WildPercentage = 35;
        levelSystem.BombyPercentage = 25;
        levelSystem.DiamondPercentage = 20;
        levelSystem.EnableBombCard = true;
        levelSystem.CurrentLevel = 1;

        // CurrencyManager gets the diamond texts and containers of the game panel, the pause menu,
        // the shop and the theme buy panel.
        currency = Build.Add<CurrencyManager>(Root("CurrencyManager"), c =>
        {
            c.gamePanelCurency = gameDiamonds;
            c.menuPanelCurrency = menuDiamonds;
            c.shopPanelCurrency = shopDiamonds;
            c.buyThemeCurrency = buyThemeDiamonds;
            c.gamePanelContainer = gameCurrency;
            c.menuPanelContainer = menuCurrency;
            c.shopPanelContainer = shopCurrency;
            c.shopButton = shopButton.gameObject;
            c.highscore = highscore;
            c.m_diamondsOnBuylvl1 = 50;
            c.m_diamondsOnBuylvl2 = 150;
            c.m_diamondsOnBuylvl3 = 300;
            c.m_diamondsOnBuylvl4 = 1000;
            c.m_diamondsOnBuylvl5 = 2000;
            c.m_diamondsOnBuylvl6 = 5000;
            c.m_mainCanvas = mainCanvas;
            c.m_diamondObj = Assets.DiamondPrefab;
            // Both diamond objects, in the world and in the UI, use the same prefab.
            c.m_diamondObjUI = Assets.DiamondPrefab;
            c.m_gameDiamondIcon = gameDiamondIcon;
            c.m_shopDiamondIcon = shopDiamondIcon;
            // m_transInGameScore is the same object as m_gameDiamondIcon.
            c.m_transInGameScore = gameDiamondIcon;
            c.m_transShopGameScore = (RectTransform)shopDiamondIcon.transform;
        });
        gm = Build.Add<GameManager>(Root("GameManager"), g =>
        {
            g.SaveFileVersion = 1;
            g.cardPrefab = Assets.CardPrefab;
            g.multiplierPrefab = Assets.MultiplierPrefab;
            g.spawnHighCards = true;
            g.timeRange = new[] { 0.05f, 0.15f };
            g.waitTime = 1f;
            g.spawnChances = new[] { -1, 20, 45, 65, 80, 90, 300, 500, 700, 900, 1100 };
            g.EnablePowerUpPopups = true;
            g.slots = slots;
            // m_cardRefresh is private, so it is set by reflection as the Inspector would.
            Build.Set(g, "m_cardRefresh", refresh);
        });
        // GUIMan lives on a child of the canvas and is given nearly every panel and button built
        // above.
        gui = Build.Add<GUIMan>(Build.Go("GUIMan", canvas), g =>
        {
            g.mainCanvas = mainCanvas;
            g.gamePanel = gamePanel;
            g.tutorialPanel = howToPlay;
            g.secondChance = secondChance;
            g.adFreeSecondChance = adFree;
            g.buySecondChanceContainer = offer;
            g.buySecondChance = (RectTransform)buyRevives.transform;
            g.useSecondChance = (RectTransform)useRevive.transform;
            g.SecondChanceAmount = revives;
            g.scoreText = new[] { score };
            g.highScoreText = new[] { highScoreText };
            g.highScoreIcons = new[] { highScoreIcon };
            g.scoreSmoothDamp = 15f;
            g.m_timerContainer = timer;
            g.m_timerText = timerText;
            g.highscore = highscore;
            g.inGameCurrency = gameCurrency;
            g.menuPanel = menuPanel;
            g.pauseBottomButtons = bottom;
            g.levelBG = lose;
            g.levelText = levelText;
            g.CrossPromo = Build.Go("CrossPromo", canvas).AddComponent<Canvas>();
            g.PlayBtn = resume;
            g.MenuIcons = icons;
            g.NoAdsDisclaimer = noAdsDisclaimer;
            g.NoAdsAllDisclaimer = vipDisclaimer;
            g.SettingsBtn = settings;
            g.InfoBtn = info;
            g.ThemeBtn = themes;
            g.SoundBtn = sound;
            // SoundBtn and soundBtn are two fields that both receive the same Sound button.
            g.soundBtn = sound;
            g.NoAdsBtn = noAds;
            g.NoAdsAllBtn = vip;
            g.RestorePurchaseBtn = restore;
            g.LeaderboardBtn = leaderboard;
            g.GdprBtn = gdpr;
            g.vibrationBtn = vibration;
            g.ThemesContainer = themesContainer;
            g.ShopContainer = shopContainer;
            g.ChallengesUIContainer = challengesContainer;
            g.multiplierAlt = multiplier.transform;
            g.BackgroundUI = new List<RectTransform> { gamePanel };
        });
        // Added once GUIMan exists, so the level text's Localize event reaches both
        // GameOverManager and GUIMan.
        levelLocalize.LocalizeEvent.AddListener(gui.OnModifyLevelLocalization);
        Build.Add<ButtonTheme>(Build.Go("ButtonTheme", canvas), b =>
        {
            b.restartBG = restart.image;
            b.restartIcon = Build.Child<Image>(restart.transform, "RestartIcon");
            b.themeBG = themes.image;
            b.themeIcon = Build.Child<Image>(themes.transform, "ThemesIcon");
            b.shopBG = shop.image;
            b.shopIcon = Build.Child<Image>(shop.transform, "ShopIcon");
            b.challengesBG = challengesButton.image;
            b.challengesIcon = Build.Child<Image>(challengesButton.transform, "ChallengesIcon");
        });
        // Assigned last. The BuyTheme button's lambda reads it only when clicked.
        themeSelector = Build.Add<ThemeSelector>(Root("ThemeSelector"), t =>
        {
            t.CardPrefab = Assets.CardPrefab.GetComponent<Card>();
            t.imageBG.Add(background);
            t.textFG.Add(score);
            t.textFG.Add(highScoreText);
            // Both unlock counters are added: the themes one and the challenges one.
            t.textMeshProUFG.Add(themesPanel.UnlockText);
            t.textMeshProUFG.Add(challengesPanel.UnlockText);
        });
        Finish();
    }

    /// <summary>
    /// The dev panel starts inactive, with debugMode taken from the --dev switch. devBtn is the
    /// game panel's Dev button.
    /// </summary>
    static void DevTools(Transform canvas, Button devButton, Func<GUIMan> gui, Func<GameManager> gm)
    {
        var panel = Build.Add<DevPanel>(Build.Go("DevPanel", canvas, false), d =>
        {
            d.debugMode = DevMode;
            d.devBtn = devButton;
        });
        var t = panel.transform;
        // Eleven card-colour images, each made clickable. The foreach variable is fresh on each
        // pass, so each listener selects its own image.
        panel.cards = Enumerable.Range(0, 11).Select(i => Build.Child<Image>(t, "CardColor" + i)).ToList();
        foreach (var card in panel.cards)
        {
            var button = card.gameObject.AddComponent<Button>();
            button.onClick.AddListener(() => panel.SelectCard(card));
        }
        Build.Button(t, "Load1", panel.LoadGame1);
        Build.Button(t, "Load2", panel.LoadGame2);
        Build.Button(t, "Load3", panel.LoadGame3);
        Build.Button(t, "Load4", panel.LoadGame4);
        Build.Button(t, "SpawnWild", panel.SpawnWildCard);
        Build.Button(t, "SpawnUndo", panel.SpawnUndoCard);
        Build.Button(t, "SpawnBomb", panel.SpawnBombCard);
        Build.Button(t, "SpawnDiamond", panel.SpawnDiamondCard);
        // SetBGHexColor receives the field's textComponent, the BackgroundHexText child that
        // Build.Child made, not the InputField itself.
        var bgHex = Build.Child<InputField>(t, "BackgroundHex");
        Build.Button(t, "SetBackground", () => panel.SetBGHexColor(bgHex.textComponent));
        var swatches = new[] { "FFFFFF", "202020", "3F51B5" };
        for (int i = 0; i < swatches.Length; i++)
        {
            // swatch is declared inside the loop, so each listener passes its own button's image,
            // tinted with its hex colour.
            var swatch = Build.Button(t, "Swatch" + i);
            swatch.image.color = Assets.Hex(swatches[i]);
            swatch.onClick.AddListener(() => panel.SetBGColor(swatch.image));
        }
        var cardHex = Build.Child<InputField>(t, "CardHex");
        Build.Button(t, "SetCardColor", () => panel.SetCardColor(cardHex.textComponent));
        Build.Button(t, "AddLog", panel.AddDebugLog);
        // gm() is called at click time, once the GameManager exists.
        Build.Button(t, "WipeData", () => gm().WipeData());
        // Global.instance comes from the Global object built in the main menu scene.
        Build.Button(t, "ResetPurchases", () => Global.instance.IAP.DeletePrefs());
        Build.Button(t, "DevClose", () => gui().DisplayDevPanel(false));
    }
}
