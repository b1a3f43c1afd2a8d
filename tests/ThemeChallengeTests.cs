/*
 * Themes and challenges through the Player, and the unlock and challenge rules they rest on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ThemeChallengeTests
{
    /// <summary>
    /// Solitaire loads the asset on each use, so the expected colours come from ThemeSettings and
    /// not from the running game.
    /// </summary>
    static Theme Solitaire { get { return Resources.Load<ThemeSettings>("ThemeSettings").GetTheme("theme-solitaire"); } }

    static List<string> Items(Game game, string name)
    {
        // Items keeps the screen lines for a named entry, with or without a bracketed state, in
        // screen order.
        return game.Screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(name + " [") || l == name).ToList();
    }

    [Fact]
    public void ChoosingAnUnlockedThemeMakesItCurrentEverywhereAndKeepsIt()
    {
        using var game = new Game().Board("2 4", 2, "8");
        // The solitaire theme is unlocked before Start, so Theme 2 can be chosen at once.
        PlayerPrefsManager.SetUnlockedThemes(new List<string> { "theme-classic", "theme-solitaire" });
        game.Start().Run("click Play", "click Pause", "click Themes", "click Theme 2");

        // The chosen theme recolours the camera, score text, theme items, banner and level panel.
        // The score text also takes the card font. The restart button keeps the default theme's
        // background.
        Color primary = Solitaire.PrimaryColor, secondary = Solitaire.SecondaryColor;
        Assert.Equal("theme-solitaire", Global.instance.themes.GetCurrentTheme().UID);
        Assert.Equal(primary, Camera.main.backgroundColor);
        Assert.Equal(secondary, GameManager.instance.GUIMan.scoreText[0].color);
        Assert.Equal("Card font", GameManager.instance.GUIMan.scoreText[0].font.name);
        Assert.Equal(primary, Object.FindObjectsOfType<ThemePanelItem>()[0].GetComponent<Image>().color);
        Assert.Equal(secondary, GameObject.FindGameObjectWithTag("BannerBackground").transform.GetChild(0).GetComponent<Image>().color);
        Assert.Equal(secondary, Singleton<LevelSystem>.Instance.LevelPanel.ProgressBackground.color);
        Assert.Equal(Global.instance.themes.GetDefaultTheme().RestartButtonBG, Object.FindObjectOfType<ButtonTheme>().restartBG.color);
        Assert.Equal(new[] { "Theme [Classic icon]", "Theme [selected, SolitaireClassic icon]" }, Items(game, "Theme").Take(2));
        // The tutorial that follows the choice waits behind the open menus and appears only after
        // Resume. Choosing Theme 1 and then Theme 2 again does not bring it back.
        Assert.False(game.HasButton("TutorialClose"));
        game.Run("click ThemesClose", "click Resume");
        Assert.True(game.HasButton("TutorialClose"));
        game.Run("click TutorialClose", "click Pause", "click Themes", "click Theme 1", "click Theme 2", "click ThemesClose", "click Resume");
        Assert.False(game.HasButton("TutorialClose"));

        // A second Start on the same folder keeps the chosen theme.
        game.Start();
        Assert.Equal(primary, Camera.main.backgroundColor);
    }

    [Fact]
    public void ALockedThemeShowsItsRequirementAndProgress()
    {
        using var game = new Game().Board("2 4", 2, "8").Start();
        game.Run("click Play", "click Pause", "click Themes");
        // The locked panel is captured once because it is reused for each locked item.
        var slider = GameManager.instance.GUIMan.ThemeLockedPanel;

        var shown = new List<string>();
        foreach (int item in new[] { 2, 3, 4 })
        {
            game.Run("click Theme " + item);
            shown.Add(game.Shown("Requirement") + " " + game.Shown("UnlockProgress") + " " + slider.ProgressSlider.value + "/" + slider.ProgressSlider.maxValue);
            game.Run("click LockedClose");
        }
        // Each entry shows the requirement, then the progress text, then the slider as value/max.
        // Theme 2 needs level 3 and the game is at level 2. Theme 3 needs two games and none have
        // been played. Theme 4 needs 500 points in one game, against 0 so far.
        Assert.Equal(new[] { "ThemeLevel 2 / 3 2/3", "ThemeGames 0 / 2 0/2", "ThemeScoreGame 0 / 500 0/500" }, shown);
    }

    [Fact]
    public void MeetingARequirementQueuesTheUnlockOnceAndApplyMakesItCurrent()
    {
        // The saved score of 450 puts the game close to the 500-point requirement. Dragging the
        // playable 32 onto the 32 in column 0 meets it, and the unlock pop-up names
        // ThemeScoreGame.
        using var game = new Game().Board("32 4", 2, new[] { "32" }, s => { s.score = 450; s.UndoCount = 2; }).Start();
        game.Run("click Play", "drag 0");
        Assert.Equal("ThemeScoreGame", game.Shown("Objective"));
        game.Run("click Apply");
        Assert.Equal("theme-neon", Global.instance.themes.GetCurrentTheme().UID);
        // Apply makes neon current and closes the pop-up. The unlocked list then holds two themes,
        // Classic and Neon, so the unlock was stored once.
        Assert.False(game.HasButton("Apply"));

        game.Run("click Pause", "click Themes");
        Assert.Contains("Theme [selected, Neon icon]", game.Screen);
        Assert.Equal(2, PlayerPrefsManager.GetUnlockedThemes().Count);
    }

    [Fact]
    public void GamesPlayedUnlockAThemeAndCloseLeavesTheThemeAsItWas()
    {
        using var game = new Game().Seen();
        // Two finished games are stored before launch, which meets the games requirement, so the
        // unlock shows on Play. Closing it keeps Classic current while Halloween is still stored
        // as unlocked.
        PlayerPrefs.SetInt("GameSession", 2);
        game.Start().Run("click Play");
        Assert.Equal("ThemeGames", game.Shown("Objective"));
        game.Run("click ThemeUnlockClose");
        Assert.Equal("theme-classic", Global.instance.themes.GetCurrentTheme().UID);
        Assert.Contains("theme-halloween", PlayerPrefsManager.GetUnlockedThemes());
    }

    [Fact]
    public void TheChallengesListShowsNumbersStarsAndTheCountInBothScenes()
    {
        using var game = new Game().Seen();
        // With challenge-time completed, the count reads 1/2 and only challenge 2 carries a star.
        PlayerPrefsManager.SetCompletedChallenge(new List<string> { "challenge-time" });
        game.Start().Run("click Challenges");
        Assert.Equal("1/2", game.Shown("ChallengesCompleted"));
        Assert.Equal(new[] { "Challenge [1]", "Challenge [star, 2]" }, Items(game, "Challenge"));
        game.Run("click Challenge 1");
        Assert.Equal("Score 200 points with 12 cards.", game.Shown("ChallengeText"));
        game.Run("click ChallengesClose");
        // Closing the list also closes the chosen challenge's details.
        Assert.False(game.HasButton("StartChallenge"));

        // The same list and count appear from the pause menu in the game scene.
        game.Run("click Play", "click Pause", "click Challenges");
        Assert.Equal("1/2", game.Shown("ChallengesCompleted"));
        Assert.Equal(new[] { "Challenge [1]", "Challenge [star, 2]" }, Items(game, "Challenge"));
    }

    /// <summary>
    /// InChallenge starts the numbered challenge from the main menu, with the tutorial marked seen.
    /// </summary>
    static Game InChallenge(int number)
    {
        var game = new Game().Seen();
        game.Start().Run("click Challenges", "click Challenge " + number, "click StartChallenge");
        return game;
    }

    [Fact]
    public void AChallengeDealsItsListAndCountsTheCardsLeft()
    {
        using var game = InChallenge(1);
        // Challenge 1 deals from its own list and shows 10 cards left. The card refresh, logo and
        // level are gone, and the challenge progress panel shows instead.
        Assert.Equal(("playable 2, next 2", "10"), (game.Shown("deck"), game.Shown("CardsCount")));
        Assert.Null(Object.FindObjectOfType<CardRefresh>());
        Assert.False(GameManager.instance.GameLogo.gameObject.activeInHierarchy);
        Assert.Null(game.Shown("CurrentLevel"));
        Assert.NotNull(Object.FindObjectOfType<ChallengeProgressPanel>());

        // Each drag draws the next listed card and lowers the count by one.
        game.Run("drag 0");
        Assert.Equal(("playable 2, next 4", "9"), (game.Shown("deck"), game.Shown("CardsCount")));
    }

    [Fact]
    public void ATimedChallengeCountsDownAndStopsWhilePaused()
    {
        using var game = InChallenge(2);
        // The timer stays frozen while paused. The range allows five to seven seconds to pass
        // after Resume.
        int before = int.Parse(game.Shown("Timer"));
        game.Run("click Pause", "wait 5");
        Assert.Equal(before, int.Parse(game.Shown("Timer")));
        game.Run("click Resume", "wait 5");
        Assert.InRange(int.Parse(game.Shown("Timer")), before - 7, before - 5);
    }

    [Fact]
    public void AChallengeThatEndsBehindTheTutorialShowsWhenItCloses()
    {
        using var game = new Game();
        // Without Seen, the first-game tutorial covers the timed challenge. Its time runs out
        // during the 31-second wait, and the failed panel shows once the tutorial is closed.
        game.Start().Run("click Challenges", "click Challenge 2", "click StartChallenge", "wait 31", "click TutorialClose");
        Assert.Equal("CHALLENGE FAILED", game.Shown("Failed"));
    }

    [Fact]
    public void AChallengeWithDiamondCardsTakesItsOwnDiamondScore()
    {
        using var game = new Game().Seen();
        game.Start();
        // Powerups and diamond cards are switched on in the score challenge asset before it
        // starts. LevelSystem then takes its diamond spawn score of 300 and an unlock level of 1.
        Assets.ScoreChallenge.enablePowerups = Assets.ScoreChallenge.enableDiamondCard = true;
        (Assets.ScoreChallenge.bombSpawnScore, Assets.ScoreChallenge.diamondSpawnScore) = (50, 300);
        game.Run("click Challenges", "click Challenge 1", "click StartChallenge");
        Assert.Equal((300, 1), (Singleton<LevelSystem>.Instance.DiamondSpawnInPoints, Singleton<LevelSystem>.Instance.DiamondUnlockLevel));
    }

    [Fact]
    public void CompletingAChallengeSavesItAndReturnsToTheListWithItsStar()
    {
        using var game = InChallenge(1);
        // Seven drags onto column 0 complete challenge 1. The close button stays hidden, and
        // challenge-score is stored as completed.
        game.Run(Enumerable.Repeat("drag 0", 7).ToArray());
        Assert.Equal("CHALLENGE COMPLETED", game.Shown("Completed"));
        Assert.False(game.HasButton("ChallengeClose"));
        Assert.Contains("challenge-score", PlayerPrefsManager.GetCompletedChallenges());

        // ChallengeAction returns to the main menu, where challenge 1 now shows a star.
        game.Run("click ChallengeAction");
        Assert.StartsWith("scene: 1_Main_Menu", game.Screen);
        Assert.Equal("Challenge [star, 1]", Items(game, "Challenge")[0]);
    }

    [Fact]
    public void FailingAChallengeRestartsItOrGoesHomeAndPlayIsRegularAgain()
    {
        using var game = InChallenge(1);
        // The drags alternate between columns 1 and 2, with at most 14, until the challenge fails.
        for (int i = 0; i < 14 && !game.HasButton("ChallengeAction"); i++)
        {
            game.Run("drag " + (i % 2 + 1));
        }
        Assert.Equal("CHALLENGE FAILED", game.Shown("Failed"));

        // After a failure, ChallengeAction restarts the challenge with 10 cards and empty columns.
        game.Run("click ChallengeAction");
        Assert.Equal(("10", "-"), (game.Shown("CardsCount"), game.Column(1)));
        for (int i = 0; i < 14 && !game.HasButton("ChallengeClose"); i++)
        {
            game.Run("drag " + (i % 2 + 1));
        }
        // ChallengeClose goes home instead. Play then starts a regular game at level 1 with a card
        // refresh count of 1.
        game.Run("click ChallengeClose");
        Assert.StartsWith("scene: 1_Main_Menu", game.Screen);

        game.Run("click Play");
        Assert.Equal(("1", "1"), (game.Shown("CurrentLevel"), game.Shown("cardRefreshCount")));
    }

    [Fact]
    public void EachUnlockTypeComparesItsOwnCount()
    {
        using var game = new Game().Board("2 4", 3, new[] { "8" }, s => s.score = 700).Start();
        game.Run("click Play");
        // GameSession is reset after Play so that the session requirement compares against 0.
        PlayerPrefs.SetInt("GameSession", 0);
        bool Locked(Theme.UnlockType type, int value)
        {
            var theme = new Theme { UnlockRequirement = new Theme.UnlockData { requirement = type, value = value } };
            return theme.IsLocked();
        }
        // The counts compared below are level 3 and a game score of 700 from the save, a total
        // score of 1000 and 0 sessions.
        GameManager.instance.totalScore = 1000;

        // Each type is unlocked at exactly its own count and locked one above it. The buy type
        // stays locked even with a value of 0.
        Assert.False(Locked(Theme.UnlockType.none, 0));
        Assert.Equal((false, true), (Locked(Theme.UnlockType.level, 3), Locked(Theme.UnlockType.level, 4)));
        Assert.Equal((false, true), (Locked(Theme.UnlockType.scoreGame, 700), Locked(Theme.UnlockType.scoreGame, 701)));
        Assert.Equal((false, true), (Locked(Theme.UnlockType.scoreTotal, 1000), Locked(Theme.UnlockType.scoreTotal, 1001)));
        Assert.Equal((false, true), (Locked(Theme.UnlockType.session, 0), Locked(Theme.UnlockType.session, 1)));
        Assert.True(Locked(Theme.UnlockType.buy, 0));
    }

    [Fact]
    public void AChallengeEndsOnItsCardsOrItsTimeAndItsListWraps()
    {
        using var game = new Game();
        // A score challenge allows 3 spawns from the list {1, 2}. The third draw wraps back to 1,
        // and after the third spawn the challenge is over.
        var score = ScriptableObject.CreateInstance<Challenge>();
        score.challengeType = Challenge.ChallengeType.score;
        score.maxSpawnCount = 3;
        score.spawnCardList = new List<int> { 1, 2 };
        score.Reset();
        Assert.Equal(new[] { 1, 2, 1 }, new[] { score.GetNextSpawnCard(), score.GetNextSpawnCard(), score.GetNextSpawnCard() });
        Assert.True(score.GameOver());

        var timed = ScriptableObject.CreateInstance<Challenge>();
        timed.challengeType = Challenge.ChallengeType.time;
        timed.maxSpawnCount = 3;
        timed.challengeTime = 10;
        timed.Reset();
        // A timed challenge with time left and no spawns goes on. It ends when cardsSpawned
        // reaches the maximum, or after a Reset with no time.
        Assert.False(timed.GameOver());
        timed.cardsSpawned = 3;
        Assert.True(timed.GameOver());
        timed.challengeTime = 0;
        timed.Reset();
        Assert.True(timed.GameOver());
    }
}
