/*
 * Playing the board through the Player: place, merge chains, 2048, discard, undo, card refresh,
 * power-up cards and level up, and the rules they rest on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests
{
    /// <summary>
    /// Level and XP checks read the shared LevelSystem singleton, so they see the state left by the
    /// Game that the test just started.
    /// </summary>
    static LevelSystem Levels { get { return Singleton<LevelSystem>.Instance; } }

    [Fact]
    public void APlacedCardGoesOnTopAndOneDroppedElsewhereGoesBack()
    {
        // Deck "2 4" makes 2 the playable card and 4 the one behind it; column 0 starts as a lone
        // 8.
        using var game = new Game().Board("2 4", 1, "8").Start();
        game.Run("click Play");
        var deck = Object.FindObjectOfType<Deck>();
        // Before any drag, the playable 2 rests one pushDir step out from the deck's own position.
        Assert.Equal(deck.transform.position + deck.pushDir, Object.FindObjectsOfType<Card>().Single(c => c.TrueValue() == 2).GetDefaultPosition());
        // The 2 differs from the 8, so nothing merges and it goes on top as "8 2"; the deck moves
        // on to 4, and its random next card is matched only as digits.
        game.Run("drag 0");

        Assert.Equal("8 2", game.Column(0));
        Assert.Matches(@"^playable 4, next \d+$", game.Shown("deck"));

        // A drop that lands on no column leaves column 0 as it was and keeps the 4 playable.
        game.Run("drag away");
        Assert.Equal("8 2", game.Column(0));
        Assert.StartsWith("playable 4,", game.Shown("deck"));
    }

    [Fact]
    public void AMergeGoesOnDownTheColumnWithTheChainMultiplier()
    {
        // Chain traced: the 2 meets the top 2 and makes 4, that meets 4 and makes 8, and that
        // meets 8 and makes 16, so the column ends as one 16.
        using var game = new Game().Board("2 4", 1, "8 4 2").Start();
        string log = game.Run("click Play", "drag 0");

        Assert.Equal("16", game.Column(0));
        // 68 equals 4×1 + 8×2 + 16×3, each merge's value times its step in the chain, and the same
        // 68 is expected as XP and as the saved CurrentScore.
        Assert.Equal("68", game.Shown("Score"));
        Assert.Contains("MULTI: 4", log);
        Assert.Contains("ChainMultiplier: 3 x", game.Screen);
        Assert.Equal(68, Levels.XPCount);
        Assert.Equal(68, PlayerPrefs.GetInt("CurrentScore"));
    }

    [Fact]
    public void AChainStopsAtTheFirstCardThatDiffers()
    {
        // "16 4 2" plus a 2: 2+2 gives 4 and 4+4 gives 8, but the 8 then meets 16 and stops,
        // leaving "16 8".
        using var game = new Game().Board("2 4", 1, "16 4 2").Start();
        game.Run("click Play");
        GameManager.instance.GUIMan.scoreSmoothDamp = 1f;
        game.Run("drag 0");

        Assert.Equal("16 8", game.Column(0));
        // 20 equals 4×1 + 8×2, the two merges that ran, and it is expected both as XP and as the
        // shown Score.
        Assert.Equal((20, "20"), (Levels.XPCount, game.Shown("Score")));
    }

    [Fact]
    public void A2048ClearsTheColumnRefillsTheDiscardsAndDoublesLaterScoresUntilUndone()
    {
        // The playable 4 climbs the whole column in nine merges (4+4 up to 1024+1024) to reach
        // 2048; discard starts at 2 used and UndoCount at 2, so both later undos are possible.
        using var game = new Game().Board("4 4", 20, new[] { "1024 512 256 128 64 32 16 8 4", "4" }, s => { s.discard = 2; s.UndoCount = 2; }).Start();
        game.Run("click Play", "drag 0", "wait 3");
        game.CloseAll().Run("wait 2");
        game.CloseAll();

        Assert.Equal("-", game.Column(0));
        Assert.Equal("x2", game.Shown("score"));
        Assert.Equal(2, PlayerPrefs.GetInt("Multiplier"));
        // The 2048 has put discards back to none used, even though the settings began with 2.
        Assert.Equal("0 of 3", game.Shown("discards used"));
        int before = GameManager.instance.GetScore();
        // Column 1 is "4", so the playable 4 makes one merge to 8; the score rises by 16, which is
        // that 8 doubled by the x2.
        game.Run("drag 1");
        Assert.Equal(before + 16, GameManager.instance.GetScore());

        // The first undo takes back the drag on column 1 and the second the 2048 itself, which
        // brings back the full column and drops the multiplier to 1.
        game.Run("click Undo", "click Undo");
        Assert.Equal("1024 512 256 128 64 32 16 8 4", game.Column(0));
        Assert.Null(game.Shown("score"));
        Assert.Equal(1, PlayerPrefs.GetInt("Multiplier"));
    }

    [Fact]
    public void DiscardUsesASlotUntilAllAreUsedAndAVideoGivesOneBack()
    {
        // With no discards settings given, the count starts at none used, so the first drag shows
        // "1 of 3".
        using var game = new Game().Board("2 4", 4).Start();
        game.Run("click Play", "drag discard");
        Assert.Equal("1 of 3", game.Shown("discards used"));

        game.Run("drag discard", "drag discard");
        string playable = game.Shown("deck");
        // The fourth drag, made with all three slots used, leaves both the count and the playable
        // card unchanged.
        game.Run("drag discard");
        Assert.Equal(("3 of 3", playable), (game.Shown("discards used"), game.Shown("deck")));

        // Tapping Discard with every slot used brings the count down from 3 to 2.
        game.Run("tap Discard");
        Assert.Equal("2 of 3", game.Shown("discards used"));

        Object.FindObjectOfType<DiscardButton>().clickable = true;
        game.Run("tap Discard", "tap Discard");
        Assert.Equal("3 of 3", game.Shown("discards used"));
    }

    [Fact]
    public void UndoRestoresTheMoveBeforeAndAVideoGivesAnUndo()
    {
        // "8U" is an 8 carrying the undo mark; merging it onto column 0's 8 makes 16 and sets the
        // undo count to 1.
        using var game = new Game().Board("8U 2", 2, "8", "32").Start();
        game.Run("click Play", "drag 0");
        Assert.Equal(("16", "1", "16"), (game.Column(0), game.Shown("undos"), game.Shown("Score")));

        string deck = game.Shown("deck");
        // The 2 differs from the 32 and sits on top of it; this is the move the undo then takes
        // back.
        game.Run("drag 1");
        Assert.Equal("32 2", game.Column(1));

        // Undo restores column 1, the playable card and the score of 16, and uses up the one undo.
        game.Run("click Undo");
        Assert.Equal(("16", "32", "0", "16", deck), (game.Column(0), game.Column(1), game.Shown("undos"), game.Shown("Score"), game.Shown("deck")));

        // With no undos left, the click raises the count to 1.
        game.Run("click Undo");
        Assert.Equal("1", game.Shown("undos"));
    }

    [Fact]
    public void UndoWithNoEarlierMoveKeepsTheBoardAndTheUndo()
    {
        // UndoCount 1 before any move: the log line is expected, while the column and the count
        // stay as they were.
        using var game = new Game().Board("2 4", 2, new[] { "8" }, s => s.UndoCount = 1).Start();
        string log = game.Run("click Play", "click Undo");

        Assert.Contains("Undo cannot find prevous moves", log);
        Assert.Equal(("8", "1"), (game.Column(0), game.Shown("undos")));
    }

    [Fact]
    public void CardRefreshChangesTheDeckOnceThenOffersAVideoAndALevelUpGivesOneBack()
    {
        // "2W" is a wild 2, so the later drag onto 64 merges to 128 and takes level 1 to level 2.
        using var game = new Game().Board("2W 2", 1, "64").Start();
        game.Run("click Play");
        var deck = Object.FindObjectOfType<Deck>();
        int before = deck.GetNextCard().value;

        // The first refresh changes the next card, shows no remaining count and opens the refresh
        // tutorial, whose close is saved as CardRefreshSeen = 1.
        game.Run("tap CardRefresh");
        Assert.NotEqual(before, deck.GetNextCard().value);
        Assert.Null(game.Shown("cardRefreshCount"));
        Assert.True(game.HasButton("TutorialClose"));
        game.Run("click TutorialClose");
        Assert.Equal(1, PlayerPrefs.GetInt("CardRefreshSeen"));

        // The level up gives one refresh back, shown as cardRefreshCount 1.
        game.Run("drag 0", "click LevelUpClose", "wait 1.5");
        Assert.Equal("2", game.Shown("CurrentLevel"));
        Assert.Equal("1", game.Shown("cardRefreshCount"));

        // Two more taps after the level up: the log shows a rewarded video, the count is again 1,
        // and the tutorial stays closed since it was already seen.
        game.Run("tap CardRefresh", "tap CardRefresh", "wait 1");
        Assert.Contains("DalmevanSauce: rewarded video watched", game.Log);
        Assert.Equal("1", game.Shown("cardRefreshCount"));
        Assert.False(game.HasButton("TutorialClose"));
    }

    [Fact]
    public void PowerUpCardsSpawnWhenTheirPointsAllowAndTheFirstIsIntroduced()
    {
        // PowerupPoints is 0 at indexes 2 and 4 and 1000 elsewhere, and seed 3 fixes the cards
        // dealt; the loop drags over columns 0 to 3 in turn, up to 12 times, until the power-up
        // popup appears.
        using var game = new Game().Board("2 4", 4, new string[0], s => s.PowerupPoints = new[] { 1000, 1000, 0, 1000, 0 }).Start(seed: 3);
        game.Run("click Play");
        for (int i = 0; i < 12 && !game.HasButton("PowerUpClose"); i++)
        {
            game.Run("drag " + i % 4);
        }

        Assert.True(game.HasButton("PowerUpClose"));
        Assert.Matches("^(Undo|Wild|Bomb)Card$", game.Shown("PowerUpTitle"));
        // The columns are saved while the popup is open; the drag that follows must leave all four
        // unchanged.
        string board = string.Join("|", Enumerable.Range(0, 4).Select(game.Column));
        game.Run("drag 0");
        Assert.Equal(board, string.Join("|", Enumerable.Range(0, 4).Select(game.Column)));

        game.Run("click PowerUpClose");
        // Closing the popup marks one of the three power-ups as introduced and unblocks input
        // again.
        Assert.True(PowerUpPanel.UndoIntroduced || PowerUpPanel.WildIntroduced || PowerUpPanel.BombIntroduced);
        Assert.False(GameManager.instance.BlockInput);
    }

    [Fact]
    public void AWildCardMergesWithAnyCardAndABombClearsTheColumnItMergesOn()
    {
        // The wild 2 merges with 64 into 128 even though their values differ, scoring 128.
        using var game = new Game().Board("2W 4B", 5, "64", "32 16 4").Start();
        game.Run("click Play", "drag 0");
        Assert.Equal(("128", "128"), (game.Column(0), game.Shown("Score")));

        // The bomb 4 merges with the top 4 of "32 16 4" and empties the column; the expected total
        // adds the bomb's 4 and each cleared card's value to the earlier 128.
        game.CloseAll().Run("drag 1", "wait 1");
        Assert.Equal("-", game.Column(1));
        Assert.Equal(128 + 32 + 16 + 4 + 4, GameManager.instance.GetScore());
    }

    [Fact]
    public void LevelUpShowsTheUnlockedPowerUpThenTheUnlockedTheme()
    {
        // 256 on 256 makes 512, which takes the level given as 2 up to 3.
        using var game = new Game().Board("256 2", 2, "256").Start();
        game.Run("click Play", "drag 0");

        Assert.Equal(("3", "4", "WILD CARD", "LevelUpWild"), (game.Shown("CurrentLevel"), game.Shown("NextLevel"), game.Shown("PowerUpText"), game.Shown("LevelUpBody")));
        Assert.False(game.HasButton("Apply"));
        // While the shown level is 3, the panel colour is expected to equal GetLevelColor(2).
        Assert.Equal(Levels.GetLevelColor(2), Levels.LevelPanel.CurrentImage.color);

        // The theme unlock comes only after the power-up popup closes, with its own Objective text
        // and the Apply button.
        game.Run("click LevelUpClose");
        Assert.Equal("ThemeLevel", game.Shown("Objective"));
        Assert.True(game.HasButton("Apply"));
    }

    [Fact]
    public void AFullColumnTakesOnlyAnEqualCard()
    {
        // Both columns start as Game.Full; a 2 is refused by column 0, whose top is not 2, so it
        // stays playable.
        using var game = new Game().Board("2 4", 1, Game.Full, Game.Full).Start();
        game.Run("click Play", "drag 0");
        Assert.Equal(Game.Full, game.Column(0));
        Assert.StartsWith("playable 2,", game.Shown("deck"));

        // After the 2 is discarded, the 4 meets column 1's top 4 and makes 8, then stops at the 2
        // below it.
        game.Run("drag discard", "drag 1");
        Assert.Equal("2 4 2 4 2 4 2 4 2 8", game.Column(1));
    }

    [Fact]
    public void AColumnTakesNoCardWhileItsMergeRuns()
    {
        // The playable 4 sets off a chain of eight merges up to 1024.
        using var game = new Game().Board("4 4", 1, "512 256 128 64 32 16 8 4").Start();
        game.Run("click Play");
        // Two drags run with no frames between them; the second comes while the first merge still
        // runs, so it is refused and the 4 stays playable.
        game.Host.Drag("0");
        game.Host.Drag("0");
        game.Run("wait 4", "click LevelUpClose", "wait 1");

        Assert.Equal("1024", game.Column(0));
        Assert.StartsWith("playable 4,", game.Shown("deck"));
    }
}
