/*
 * The start: launch, Play, Themes from the main menu, and Home, through the Player's scenes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LaunchShowsTheMainMenuAndStartsTheServices()
    {
        // Started launches with seed 1 on an empty data folder, with no save and no tutorial seen.
        using var game = Game.Started();

        Assert.StartsWith("scene: 1_Main_Menu", game.Screen);
        Assert.True(game.HasButton("Play") && game.HasButton("Themes") && game.HasButton("Challenges"));
        string log = game.Log;
        Assert.Contains("DalmevanSauce: cross-promo shown", log);
        Assert.Contains("DalmevanSauce: banner hidden", log);
        Assert.Contains("DalmevanSauce: GDPR banner shown", log);
        Assert.Contains("SocialMan Authenticated for LocalPlayer", log);
        Assert.Contains("DalmevanSettings values updated", log);
        Assert.Contains("Using Theme : Classic", log);
        // Assert.Single requires the Android binding line exactly once during launch.
        Assert.Single(log.Split('\n'), l => l.StartsWith("Tapjoy: Android API binding installed"));
    }

    [Fact]
    public void PlayStartsANewGameBehindTheFirstGameTutorialOnce()
    {
        using var game = Game.Started();
        game.Run("click Play");

        // Play switches to the game scene. With no save the board is new: empty columns, a
        // playable and a next card, score 0, level 1, and 0 of 3 discards used.
        Assert.Equal("2_Game_Phone", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { "-", "-", "-", "-" }, Enumerable.Range(0, 4).Select(game.Column));
        Assert.Matches(@"playable \d+, next \d+", game.Shown("deck"));
        Assert.Equal(("0", "1", "0", "0 of 3"), (game.Shown("Score"), game.Shown("CurrentLevel"), game.Shown("undos"), game.Shown("discards used")));
        Assert.Equal(7f, Camera.main.orthographicSize);
        Assert.True(game.HasButton("TutorialClose"));

        // The first-game tutorial blocks drags until it is closed. After a second Start on the
        // same folder it is not shown again.
        game.Run("drag 0");
        Assert.Equal("-", game.Column(0));
        game.Run("click TutorialClose", "drag 0");
        Assert.NotEqual("-", game.Column(0));

        game.Start();
        game.Run("click Play");
        Assert.False(game.HasButton("TutorialClose"));
    }

    [Fact]
    public void ThemesButtonOpensARegularGameWithTheThemesPanelAfterAChallenge()
    {
        // Seen skips the tutorial. After a challenge, Home and then Themes must open a regular
        // game: the card refresh count is back at 1, and only Classic of the four themes is
        // unlocked.
        using var game = new Game().Seen().Start();
        game.Run("click Challenges", "click Challenge 1", "click StartChallenge", "click Pause", "click Home", "click Themes");
        Assert.Equal("1", game.Shown("cardRefreshCount"));

        Assert.Equal("1/4", game.Shown("ThemesUnlocked"));
        var items = game.Screen.Split('\n').Where(l => l.Trim().StartsWith("Theme [")).Select(l => l.Trim()).ToList();
        Assert.Equal(new[] { "Theme [selected, Classic icon]", "Theme [lock]", "Theme [lock]", "Theme [lock]" }, items);
    }

    [Fact]
    public void HomeReturnsToTheMainMenuWithTheKeptObjects()
    {
        using var game = Game.Started();
        var global = Global.instance;
        // Global's services are captured before the round trip. Home must keep the same instances
        // and must not add a second Global or banner background.
        var kept = (global.sound, global.vibration, global.socialMan, global.IAP, global.challenges);
        game.Run("click Play", "click TutorialClose", "click Pause", "click Home");

        Assert.StartsWith("scene: 1_Main_Menu", game.Screen);
        Assert.Same(global, Global.instance);
        Assert.Equal(kept, (global.sound, global.vibration, global.socialMan, global.IAP, global.challenges));
        Assert.Single(Object.FindObjectsOfType<Global>());
        Assert.Single(GameObject.FindGameObjectsWithTag("BannerBackground"));
    }
}
