/*
 * The dev panel through the Player, the debug components in the stand-in engine, the text file
 * helper and the resets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DevTests
{
    /// <summary>
    /// Most tests here begin with this: a Game started with dev on, on level 2, with the dev panel
    /// opened from the menu.
    /// </summary>
    static Game Dev()
    {
        var game = new Game().Board("2 4", 2, "8").Start(dev: true);
        game.Run("click Play", "click Dev");
        return game;
    }

    [Fact]
    public void TheDevPanelAppliesAndKeepsItsSettings()
    {
        using var game = Dev();
        // These are the dev panel's defaults for the wild card's chance, points and level.
        Assert.Equal(("35", "60", "3"), (game.Shown("wildCardPercentageText"), game.Shown("wildCardScoreText"), game.Shown("wildCardLevelText")));
        Assert.Contains("EnableAllThemes [off]", game.Screen);
        game.Run("type wildCardPercentage 90", "type bombCardLevel 6", "type undoCardScore 12", "type wildCardScore 6O", "click EnableAllThemes", "click EnableLevelupPopup", "click DevClose");

        var levels = Singleton<LevelSystem>.Instance;
        // The typed values reach LevelSystem, EnableAllThemes unlocks every theme, and
        // EnableLevelupPopup turns level up popups off.
        Assert.Equal((90f, 6, 12, 60), (levels.WildPercentage, levels.BombyUnlockLevel, levels.UndoSpawnInPoints, levels.WildSpawnInPoints));
        Assert.Equal((true, false), (Global.instance.themes.UnlockAllThemes, Singleton<PopupManager>.Instance.EnableLevelUpPopups));

        // Restarting the same Game and reopening the panel must show the typed values and the
        // theme switch still on.
        game.Start(dev: true).Run("click Play", "click Dev");
        Assert.Equal(("90", "6", "12", "60"), (game.Shown("wildCardPercentageText"), game.Shown("bombCardLevelText"), game.Shown("undoCardScoreText"), game.Shown("wildCardScoreText")));
        Assert.Contains("EnableAllThemes [on]", game.Screen);
    }

    [Fact]
    public void WithoutDevTheDevButtonStaysHidden()
    {
        using var game = new Game().Board("2 4", 2, "8").Start();
        game.Run("click Play");
        Assert.False(game.HasButton("Dev"));
    }

    /// <summary>
    /// Each case gives the level, score, high score, both columns and deck that a Load button sets,
    /// and the card expected next after one discard.
    /// </summary>
    [Theory]
    [InlineData("Load1", 20, "25.56M", "32.24M", "1024 512 256 128 64 32 16", "1024 512 256 128 64 32 16", "16, next 16", 16)]
    [InlineData("Load2", 20, "210.56M", "253.25M", "1024 512 256 128 64 32 16 8", "1024 512 256 128 64 32 16", "8, next 16", 8)]
    [InlineData("Load3", 20, "456.97M", "655.25M", "256 128 64 32 16 8 4 2", "1024 512 256 128 64 32 16", "16, next 2", 4)]
    [InlineData("Load4", 500, "456.97M", "655.25M", "1024 512 256 128 64 32 16", "1024 512 256 128 64 32 16", "16, next 16", 16)]
    public void EachLoadButtonStartsItsBoard(string button, int level, string score, string highScore, string column0, string column1, string deck, int firstCustom)
    {
        using var game = Dev();
        game.Run("click " + button);

        // Load4 sets the same board as Load1 but level 500 and the scores of Load3.
        Assert.Equal((level.ToString(), score, highScore), (game.Shown("CurrentLevel"), game.Shown("Score"), game.Shown("HighScoreText")));
        Assert.Equal((column0, column1), (game.Column(0), game.Column(1)));
        Assert.Equal("playable " + deck, game.Shown("deck"));
        game.Run("drag discard");
        // Load3's next card is 2, yet after one discard the next is 4, so each case checks the
        // first card of its own sequence.
        Assert.EndsWith("next " + firstCustom, game.Shown("deck"));
    }

    [Theory]
    [InlineData("SpawnWild", "W")]
    [InlineData("SpawnUndo", "U")]
    [InlineData("SpawnBomb", "B")]
    [InlineData("SpawnDiamond", "D")]
    public void EachSpawnButtonMakesTheNextCardItsPowerUp(string button, string mark)
    {
        // Each Spawn button closes the dev panel, and after one discard the next card carries the
        // button's mark.
        using var game = Dev();
        game.Run("click " + button);
        Assert.False(game.HasButton("DevClose"));

        game.Run("drag discard");
        Assert.Matches("next [0-9]*" + mark + "$", game.Shown("deck"));
    }

    [Fact]
    public void CustomThemeColoursApplyWhenThePanelClosesAndAreKept()
    {
        using var game = Dev();
        // CardColor3 picks card colour 3 before the hex is typed, and the colours change only when
        // the panel closes.
        game.Run("type BackgroundHex 202020", "click SetBackground", "click CardColor3", "type CardHex FF0000", "click SetCardColor", "click DevClose");

        var theme = Global.instance.themes.GetCurrentTheme();
        // The hex strings come back with an FF alpha added; the secondary colour is still white,
        // and the camera background follows the primary colour.
        Assert.Equal(("202020FF", Color.white, "FF0000FF"), (theme.PrimaryColor.ColorToHex(), theme.SecondaryColor, theme.CardColors[3].ColorToHex()));
        Assert.Equal(theme.PrimaryColor, Camera.main.backgroundColor);

        // Swatch0 sets a white background and black secondary colour.
        game.Run("click Dev", "click Swatch0", "click DevClose");
        Assert.Equal((Color.white, Color.black), (Camera.main.backgroundColor, Global.instance.themes.GetCurrentTheme().SecondaryColor));

        // After a restart the swatch background and the custom card colour are both kept.
        game.Start(dev: true).Run("click Play", "click Dev", "click DevClose");
        Assert.Equal(Color.white, Camera.main.backgroundColor);
        Assert.Equal("FF0000FF", Global.instance.themes.GetCurrentTheme().CardColors[3].ColorToHex());
    }

    [Fact]
    public void ChineseTestLogsItsNumberOnC()
    {
        using var game = new Game();
        new GameObject("Test").AddComponent<ChineseTest>().Number = 2048;
        // One frame with C pressed makes ChineseTest log its Number with the expected text.
        Engine.Frame(Host.FrameTime, null, new[] { KeyCode.C });
        Assert.Contains("2048 in Chinese is 二千零四十八", Engine.Log);
    }

    [Fact]
    public void RandomTestRollsTheSameTwentyCubesForEachSeed()
    {
        using var game = new Game();
        var test = new GameObject("Test").AddComponent<RandomTest>();
        test.Cube = Engine.Prefab("Cube", go => { });
        // The rolls run P, then G, then P again, each from its own key press in one frame;
        // PiCounts is copied after the first P since the second adds to it.
        Engine.Frame(Host.FrameTime, null, new[] { KeyCode.P });
        int[] pi = (int[])test.PiCounts.Clone();
        Engine.Frame(Host.FrameTime, null, new[] { KeyCode.G });
        Engine.Frame(Host.FrameTime, null, new[] { KeyCode.P });

        // Each roll places 20 cubes, so the total is 60, and the second P roll doubles every
        // count, which shows it repeats the first.
        Assert.Equal(20, pi.Sum());
        Assert.Equal(20, test.GoldenCounts.Sum());
        Assert.Equal(pi.Select(n => n * 2), test.PiCounts);
        Assert.Equal(60, GameObject.FindObjectsOfType<Transform>().Count(t => t.name == "Cube(Clone)"));
    }

    [Fact]
    public void SaveWipeClearsTheScoresOnADesktopOnly()
    {
        // Both scores are saved first so that a wipe shows as 0.
        using var game = new Game();
        PlayerPrefsManager.SetScore(5);
        PlayerPrefsManager.SetHighScore(6);
        new GameObject("Phone").AddComponent<SaveWipe>();
        // The device type has not been changed yet, so SaveWipe leaves both scores.
        Engine.Frame(Host.FrameTime);
        Assert.Equal((5, 6), (PlayerPrefsManager.GetScore(), PlayerPrefsManager.GetHighScore()));

        // Once the device type is set to Desktop, a new SaveWipe clears both scores to 0.
        SystemInfo.deviceType = DeviceType.Desktop;
        new GameObject("Desktop").AddComponent<SaveWipe>();
        Engine.Frame(Host.FrameTime);
        Assert.Equal((0, 0), (PlayerPrefsManager.GetScore(), PlayerPrefsManager.GetHighScore()));
    }

    [Fact]
    public void HandleTextFileWritesAndReadsBackUnderTheDataFolder()
    {
        using var game = new Game();
        // The data folder is made first, since WriteString writes notes.txt into it.
        Directory.CreateDirectory(game.Data);
        // The first write has append false and so starts the file; the second appends, and each
        // string ends with a newline.
        HandleTextFile.WriteString("notes", "first", false);
        HandleTextFile.WriteString("notes", "second", true);
        Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, HandleTextFile.ReadString("notes"));

        // A list with append false replaces the file, one item per line; a missing file reads as
        // an empty string.
        HandleTextFile.WriteString("notes", new List<string> { "a", "b" }, false);
        Assert.Equal("a" + Environment.NewLine + "b" + Environment.NewLine, File.ReadAllText(Path.Combine(game.Data, "notes.txt")));
        Assert.Equal(string.Empty, HandleTextFile.ReadString("missing"));
    }

    [Fact]
    public void TheResetsWipeTheDataAndThePurchasesAndMarkTheLog()
    {
        using var game = Dev();
        StoredIAPData.PremiumAll = 1;
        StoredIAPData.Twenty48Credits = 40;
        // AddLog writes its marker line into the log that this click returns.
        Assert.Contains("CHECK LOGS ABOVE FOR ERRORS", game.Run("click AddLog"));
        game.Run("click ResetPurchases");
        Assert.Equal((0, 0), (StoredIAPData.PremiumAll, StoredIAPData.Twenty48Credits));

        // WipeData clears saved data such as TutorialSeen, so the restart begins at level 1 with
        // column 0 empty.
        game.Run("click WipeData");
        Assert.False(PlayerPrefs.HasKey("TutorialSeen"));
        game.Start().Run("click Play");
        Assert.Equal(("1", "-"), (game.Shown("CurrentLevel"), game.Column(0)));
    }
}
