/*
 * The pause menu, settings, leaderboard, GDPR, no ads and VIP, the shop and how to play, through
 * the Player, and the purchase rules they rest on.
 */
using System.Linq;
using Dalmevan.Sauce.Internal.GDPR;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Playing starts from a saved board: deck "2 4", an 8 in column 0, level 2, tutorial marked
    /// seen. It then presses Play, so the game is up and nothing blocks the menus.
    /// </summary>
    static Game Playing()
    {
        var game = new Game().Board("2 4", 2, "8").Start();
        game.Run("click Play");
        return game;
    }

    [Fact]
    public void PauseStopsTheBoardAndHoldsBackTutorialsUntilResume()
    {
        using var game = new Game().Board("2 4", 2, "8");
        // The solitaire theme is unlocked before Start so that the pause menu can choose Theme 2.
        PlayerPrefsManager.SetUnlockedThemes(new System.Collections.Generic.List<string> { "theme-classic", "theme-solitaire" });
        game.Start().Run("click Play", "click Pause");
        Assert.True(game.HasButton("Resume") && game.HasButton("Settings"));
        // The pause menu shows Resume and Settings. Sound appears only once Settings is expanded,
        // and a second click on Settings folds it away again.
        Assert.False(game.HasButton("Sound"));
        // Drags are ignored while paused, so column 1 stays empty.
        game.Run("drag 1");
        Assert.Equal("-", game.Column(1));

        game.Run("click Settings");
        Assert.True(game.HasButton("Sound") && game.HasButton("Vibration") && game.HasButton("GDPR"));
        game.Run("click Settings");
        Assert.False(game.HasButton("Sound"));

        game.Run("click Themes", "click Theme 2", "click ThemesClose");
        // The tutorial that follows the theme change is held back while paused. It shows only
        // after Resume, and drags work again once it is closed.
        Assert.False(game.HasButton("TutorialClose"));
        game.Run("click Resume");
        Assert.True(game.HasButton("TutorialClose"));
        game.Run("click TutorialClose", "drag 1");
        Assert.NotEqual("-", game.Column(1));
    }

    [Fact]
    public void PauseIsRefusedWhileAPopUpIsQueued()
    {
        // Started has no save and no TutorialSeen, so Play queues the first-game tutorial. While
        // that pop-up is queued, PopupManager refuses to pause and no Resume button appears.
        using var game = Game.Started();
        game.Run("click Play", "click Pause");
        Assert.False(game.HasButton("Resume"));
        Assert.False(Singleton<PopupManager>.Instance.CanPause);
    }

    [Fact]
    public void SoundTurnsEffectsAndMusicOffAndOnAndIsKept()
    {
        using var game = Playing();
        // Switching sound off stops the background music without starting any other track and
        // shows the sfxOff sprite. Drags made afterwards log no Sound lines.
        string log = game.Run("click Pause", "click Settings", "click Sound");
        Assert.Contains("Music: stop bgm", log);
        Assert.DoesNotContain("Music: play", log);
        Assert.Contains("Sound [sfxOff]", game.Screen);
        Assert.DoesNotContain("Sound: ", game.Run("click Resume", "drag 0"));

        // A second Start on the same folder keeps the setting, so the launch plays no music.
        // Switching Sound on again plays bgm.
        game.Start();
        Assert.DoesNotContain("Music: play", game.Log);
        game.Run("click Play", "click Pause", "click Settings");
        Assert.Contains("Music: play bgm", game.Run("click Sound"));
    }

    [Fact]
    public void VibrationStepsHighLowOffAndHighAndOffPlaysNoHaptic()
    {
        // Vibration steps High, Low, Off and back to High. While it is Off, a drag logs no Haptic
        // line.
        using var game = Playing();
        game.Run("click Pause", "click Settings");
        Assert.Contains("Vibration [vibrationHighSprite]", game.Screen);
        game.Run("click Vibration");
        Assert.Contains("Vibration [vibrationLowSprite]", game.Screen);
        game.Run("click Vibration");
        Assert.Contains("Vibration [vibrationOffSprite]", game.Screen);
        Assert.DoesNotContain("Haptic", game.Run("click Settings", "click Settings", "click Resume", "drag 0"));

        string log = game.Run("click Pause", "click Vibration");
        Assert.Contains("Vibration [vibrationHighSprite]", game.Screen);
        // Returning to High plays one MediumImpact haptic as feedback.
        Assert.Contains("Haptic: MediumImpact", log);
    }

    [Fact]
    public void TheLeaderboardShowsTheScoreReportedAtTheEndOfAGame()
    {
        // The save's score of 300 is the final score once the full board ends and the second
        // chance is declined. On the lose menu the first Pause restarts and the second opens the
        // pause menu, which holds Leaderboard.
        using var game = new Game().Board("8 32", 2, new[] { Game.Full, Game.Full, Game.Full, Game.AlmostFull }, s => s.score = 300).Start();
        game.Run("click Play", "drag 3", "click Decline", "wait 6", "click Pause", "click Pause");
        Assert.Contains("Leaderboard board.highscore: LocalPlayer 300", game.Run("click Leaderboard"));
    }

    [Fact]
    public void GdprRequestsAreSentOnceEachAndNeedAnEmail()
    {
        using var game = Playing();
        // Opening GDPR hides the cross-promo. A request with id, name and email succeeds, shows
        // the cross-promo again and closes the dialog.
        Assert.Contains("DalmevanSauce: cross-promo hidden", game.Run("click Pause", "click Settings", "click GDPR"));
        game.Run("type AccessId id-1", "type AccessName Ann", "type AccessEmail ann@example.com");
        string log = game.Run("click AccessSend");
        Assert.Contains("GDPR dialog: Success!", log);
        Assert.Contains("DalmevanSauce: cross-promo shown", log);
        Assert.False(game.HasButton("AccessSend"));

        // A second access request for the same id is refused as already requested. A delete
        // request sent without an email fails with an error.
        game.Run("click GDPR", "type AccessId id-1", "type AccessEmail ann@example.com");
        Assert.Contains("already requested", game.Run("click AccessSend"));
        game.Run("type DeleteId id-1", "type DeleteName Ann");
        Assert.Contains("An error occured", game.Run("click DeleteSend"));

        // Once ad tracking is limited, sending is refused with its own message. Closing the dialog
        // still brings back the cross-promo.
        DalmevanGDPR.LimitAdTracking = true;
        Assert.Contains("limited your ad tracking", game.Run("click AccessSend"));
        Assert.Contains("DalmevanSauce: cross-promo shown", game.Run("click GDPRClose"));
        Assert.False(game.HasButton("AccessSend"));
    }

    [Fact]
    public void NoAdsAndVipAreAnsweredUnpaidAndRestoreRestoresNothing()
    {
        using var game = Playing();
        game.Run("click Pause", "click Settings", "click NoAds");
        Assert.True(game.HasButton("BuyNoAds"));
        // The purchases are only requested and are not paid by default, so premium stays off.
        // Restore finds nothing to restore and throws no exception.
        string log = game.Run("click BuyNoAds", "click Restore", "click NoAdsClose", "click VIP", "click BuyVIP");

        Assert.Contains("DalmevanSauce: purchase noads", log);
        Assert.Contains("DalmevanSauce: purchase vipaccess", log);
        Assert.Contains("DalmevanSauce: restore purchases: nothing to restore", log);
        Assert.DoesNotContain("Exception", log);
        Assert.Equal((0, false), (StoredIAPData.PremiumAll, DalmevanSauce.IsPremium()));
    }

    [Fact]
    public void NoAdsAndVipAreRefusedWhenPremiumIsOwned()
    {
        using var game = Playing();
        // With PremiumAll already 1, each of the two buy buttons logs the already-owned line once,
        // for two lines in all, and no purchase is requested.
        StoredIAPData.PremiumAll = 1;
        string log = game.Run("click Pause", "click Settings", "click NoAds", "click BuyNoAds", "click NoAdsClose", "click VIP", "click BuyVIP");
        Assert.Equal(2, log.Split('\n').Count(l => l.Contains("User Already has PremiumAll")));
        Assert.DoesNotContain("DalmevanSauce: purchase", log);
    }

    [Fact]
    public void AShopPackIsAnsweredUnpaidAndPaidOnlyInTests()
    {
        using var game = Playing();
        game.Run("click Pause", "click Shop");
        // The shop hides the Score line, and closing it brings the line back.
        Assert.Null(game.Shown("Score"));
        Assert.Contains("DalmevanSauce: purchase diamonds150", game.Run("click Buy150"));
        Assert.Equal(0, StoredIAPData.Twenty48Credits);

        // PurchasesSucceed makes DalmevanSauce purchases go through. After two seconds the 150
        // credits are granted and also shown in the shop panel.
        DalmevanSauce.PurchasesSucceed = true;
        game.Run("click Buy150", "wait 2");
        Assert.Equal(150, StoredIAPData.Twenty48Credits);
        Assert.Equal("150", Object.FindObjectOfType<CurrencyManager>().shopPanelCurrency.text);
        game.Run("click ShopClose");
        Assert.Equal("0", game.Shown("Score"));
    }

    [Fact]
    public void PurchaseCompleteGrantsByProductId()
    {
        using var game = Playing();
        // Product ids are granted with or without the "ios." prefix: 300 + 1000 = 1300 credits.
        // noads turns on IsPremium but leaves PremiumAll at 0, while vipaccess sets PremiumAll to
        // 1.
        var iap = Global.instance.IAP;
        iap.OnPurchaseComplete("ios.diamonds300");
        iap.OnPurchaseComplete("diamonds1000");
        Assert.Equal(1300, StoredIAPData.Twenty48Credits);
        iap.OnPurchaseComplete("ios.noads");
        Assert.Equal((true, 0), (DalmevanSauce.IsPremium(), StoredIAPData.PremiumAll));
        iap.OnPurchaseComplete("vipaccess");
        Assert.Equal(1, StoredIAPData.PremiumAll);
    }

    [Fact]
    public void HowToPlayHidesTheCrossPromoUntilClosed()
    {
        using var game = Playing();
        game.Run("click Pause", "click Settings");
        // Info opens the how-to-play text and hides the cross-promo until HowToPlayClose.
        Assert.Contains("cross-promo hidden", game.Run("click Info"));
        Assert.StartsWith("Drag the card", game.Shown("HowToPlayText"));
        Assert.Contains("cross-promo shown", game.Run("click HowToPlayClose"));
        Assert.Null(game.Shown("HowToPlayText"));
    }
}
