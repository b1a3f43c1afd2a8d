/*
 * Game over, second chance, the end of a game and restart, and saved progress, through the
 * Player.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameOverTests
{
    /// <summary>
    /// Ended fills columns 0 to 2 with Game.Full (ten alternating 2 and 4 cards) and column 3 with
    /// Game.AlmostFull (nine cards, topped by a 2). The deck "8 32" makes the 8 the playable card,
    /// so "drag 3" puts it as the tenth card on column 3, where it matches nothing. Board marks the
    /// tutorial seen, so no pop-up blocks the drag. Level defaults to 2.
    /// </summary>
    static Game Ended(int level = 2)
    {
        var game = new Game().Board("8 32", level, Game.Full, Game.Full, Game.Full, Game.AlmostFull).Start();
        game.Run("click Play", "drag 3");
        return game;
    }

    [Fact]
    public void AFullBoardWithNoMergeStopsTheGameAndOffersASecondChance()
    {
        using var game = Ended();

        // This first dead end happens on a fresh data folder with no stored revives. It plays the
        // game-over sound, offers all three second-chance answers and shows a revive count of "0".
        Assert.Contains("Sound: gameOver", game.Log);
        Assert.True(game.HasButton("WatchVideo") && game.HasButton("BuyRevives") && game.HasButton("Decline"));
        Assert.Equal("0", game.Shown("Revives"));
        Assert.True(GameManager.instance.IsDeadEnd);
    }

    [Fact]
    public void WatchingTheVideoTakesThreeCardsOffEveryColumn()
    {
        using var game = Ended();
        // The three-second wait covers the second chance before the cards are counted.
        game.Run("click WatchVideo", "wait 3");

        // Column(i) is the text after "column i: " on the screen, so splitting it on spaces counts
        // the cards. Every column ends at seven: 10 - 3 = 7, and column 3 also had ten after the
        // dragged 8 landed on its nine.
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(7, game.Column(i).Split(' ').Length));
        // Play goes on after the revive, and one more drag brings column 0 from seven cards to
        // eight.
        game.Run("drag 0");
        Assert.Equal(8, game.Column(0).Split(' ').Length);
    }

    [Fact]
    public void ARevivePaysForTheSecondChance()
    {
        using var game = new Game();
        // The two revives are stored before Start, so the Player reads them at launch. The offer
        // then shows UseRevive and hides BuyRevives.
        PlayerPrefs.SetInt("reviveUses", 2);
        game.Board("8 32", 2, Game.Full, Game.Full, Game.Full, Game.AlmostFull).Start();
        game.Run("click Play", "drag 3");
        Assert.Equal("2", game.Shown("Revives"));
        Assert.False(game.HasButton("BuyRevives"));

        game.Run("click UseRevive", "wait 3");
        // The revive uses up one of the two, leaving 1, and clears three cards from column 3 just
        // as the video does (10 - 3 = 7).
        Assert.Equal(1, StoredIAPData.ReviveUses);
        Assert.Equal(7, game.Column(3).Split(' ').Length);
    }

    [Fact]
    public void BuyingRevivesIsRefusedAndTheCountdownGoesOnToTheEnd()
    {
        using var game = Ended();
        // Run returns only the text logged by its own commands, so this log holds the revives10
        // request and its refusal and nothing logged earlier.
        string log = game.Run("click BuyRevives");

        Assert.Contains("DalmevanSauce: purchase revives10", log);
        Assert.Contains("Purchase Failed", log);
        Assert.Equal(0, StoredIAPData.ReviveUses);
        // With no answer given, four seconds let the countdown run out. The game finishes and the
        // offer disappears.
        game.Run("wait 4");
        Assert.Contains("DalmevanSauce: game finished", game.Log);
        Assert.False(game.HasButton("WatchVideo"));
    }

    [Fact]
    public void TheEndShowsTheLoseMenuReportsTheScoreAndRestartKeepsTheLevel()
    {
        // Level 3 differs from the level 1 of a new game, so the restart below can show that the
        // level is kept.
        using var game = Ended(level: 3);
        // Decline gives up the second chance. Six seconds cover the run to the lose menu.
        game.Run("click Decline", "wait 6");

        Assert.Equal(("0", "0"), (game.Shown("FinalScore"), game.Shown("BestScore")));
        // GameSession counts finished games, so this first end raises it from 0 to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("GameSession"));
        // The reported score appears as a tab-separated board.highscore line in leaderboard.txt,
        // inside this Game's data folder.
        Assert.Contains("board.highscore\t0", File.ReadAllText(Path.Combine(game.Data, "leaderboard.txt")));
        Assert.Contains("DalmevanSauce: interstitial shown", game.Log);

        // On the lose menu, Pause starts the restart. The board comes back empty at the same
        // level, and endGame is cleared.
        game.Run("click Pause");
        Assert.Equal(new[] { "-", "-", "-", "-" }, Enumerable.Range(0, 4).Select(game.Column));
        Assert.Equal("3", game.Shown("CurrentLevel"));
        Assert.False(GameManager.instance.endGame);
    }

    [Fact]
    public void AFullBoardWithAMergeLeftOrAWildNextCardGoesOn()
    {
        // The deck "8 4" has a 4 after the 8. Game.Full ends on a 4 at the top of columns 0 to 2,
        // so a merge is still possible once column 3 fills, and the game goes on.
        using (var game = new Game().Board("8 4", 2, Game.Full, Game.Full, Game.Full, Game.AlmostFull).Start())
        {
            game.Run("click Play", "drag 3");
            Assert.False(GameManager.instance.endGame);
        }
        // Here the next card is the wild 2 ("2W"), and with it coming up a full board does not end
        // the game either.
        using (var game = new Game().Board("8 2W", 2, Game.Full, Game.Full, Game.Full, Game.AlmostFull).Start())
        {
            game.Run("click Play", "drag 3");
            Assert.False(GameManager.instance.endGame);
        }
    }

    [Theory]
    [InlineData("pause")]
    [InlineData("quit")]
    [InlineData("key Escape")]
    public void LeavingSavesTheGameAndTheNextRunResumesIt(string leave)
    {
        // The save differs from a new game in every value that is compared later. The playable
        // card is an undo 8 with a 2 next. Column 1 holds a 32 under a bomb 4. One discard is
        // used, the score is 50, and the powerup points are set.
        using var game = new Game().Board("8U 2", 2, new[] { "8", "32 4B" }, s => { s.discard = 1; s.score = 50; s.PowerupPoints = new[] { 9, 8, 0, 7, 0 }; }).Start();
        // The high score of 90 is set apart from the save's score of 50, so HighScoreText is
        // checked as a separate value.
        PlayerPrefs.SetInt("HighScore", 90);
        // The two drags leave a move to undo. Each value of leave (pause, quit or the Escape key)
        // must write the save on its own.
        game.Run("click Play", "drag 0", "drag 1", leave);
        string[] shown = { "column 0", "column 1", "column 2", "deck", "Score", "HighScoreText", "CurrentLevel", "discards used", "undos" };
        // The values are captured after leaving. The second Start makes a new Host on the same
        // data folder, so everything it shows must come from what the first run saved.
        var before = shown.Select(game.Shown).ToList();
        int xp = Singleton<LevelSystem>.Instance.XPCount;
        var points = Singleton<LevelSystem>.Instance.GetPowerupPoints();

        game.Start().Run("click Play");

        Assert.Equal(before, shown.Select(game.Shown));
        Assert.Equal(xp, Singleton<LevelSystem>.Instance.XPCount);
        Assert.Equal(points, Singleton<LevelSystem>.Instance.GetPowerupPoints());
        // Undo after resuming brings column 1 back to "32 4B", which shows that the undo record
        // also survived the restart.
        game.Run("click Undo");
        Assert.Equal("32 4B", game.Column(1));
    }

    [Fact]
    public void AnOlderOrDamagedSaveStartsANewGame()
    {
        // Version 0 is older than the 1 that Board writes. The Player drops the save and starts
        // fresh at level 1 with empty columns, even though the save holds level 4.
        using (var game = new Game().Board("8 2", 4, new[] { "8" }, s => s.Version = 0).Start())
        {
            game.Run("click Play");
            Assert.Equal(("-", "1"), (game.Column(0), game.Shown("CurrentLevel")));
        }
        using (var game = new Game().Board("8 2", 4, "8"))
        {
            // Board without Start writes a valid save, and that save is then overwritten with text
            // that is not a save before the Player launches. Loading falls back to a new game in
            // the same way.
            File.WriteAllText(Path.Combine(game.Data, "MainSave.sav"), "{ not a save");
            game.Start().Run("click Play");
            Assert.Equal(("-", "1"), (game.Column(0), game.Shown("CurrentLevel")));
        }
    }
}
