/*
 * Test support: each test runs on a fresh data folder and a freshly reset engine, and plays the
 * game through the Player's host. A board can be set up the way the game itself keeps it: a save
 * written before the start.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "cards-test-" + Guid.NewGuid().ToString("N"));
    public Host Host;
    StringWriter log = new StringWriter();

    /// <summary>A fresh data folder; the engine is reset and the main menu loaded by Start.</summary>
    public Game()
    {
        Engine.Reset();
        Application.persistentDataPath = Data;
    }

    public static Game Started(int seed = 1, bool dev = false)
    {
        var game = new Game();
        game.Start(seed, dev);
        return game;
    }

    /// <summary>Launches the Player on this data folder (again, for a second run).</summary>
    public Game Start(int seed = 1, bool dev = false)
    {
        log = new StringWriter();
        Host = new Host(Data, seed, dev, log);
        return this;
    }

    public string Log { get { return log.ToString(); } }

    /// <summary>Runs commands and returns what they logged.</summary>
    public string Run(params string[] commands)
    {
        int from = log.GetStringBuilder().Length;
        foreach (var command in commands)
        {
            Host.Run(command);
        }
        return log.ToString().Substring(from);
    }

    public string Screen { get { return Host.Screen(); } }

    /// <summary>The value shown after "name: " on the screen, or null.</summary>
    public string Shown(string name)
    {
        string line = Screen.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(name + ": "));
        return line?.Substring(name.Length + 2);
    }

    public string Column(int column) { return Shown("column " + column); }
    /// <summary>Closes the pop-ups that are up, one after another.</summary>
    public Game CloseAll()
    {
        for (string close; (close = new[] { "LevelUpClose", "ThemeUnlockClose", "PowerUpClose", "TutorialClose" }.FirstOrDefault(HasButton)) != null;)
        {
            Run("click " + close);
        }
        return this;
    }

    public bool HasButton(string name) { return Screen.Split('\n').Any(l => l.Trim() == name || l.Trim().StartsWith(name + " [")); }

    /// <summary>Marks the first-game tutorial seen, as a player who has played before.</summary>
    public Game Seen()
    {
        PlayerPrefs.SetInt("TutorialSeen", 1);
        return this;
    }

    /// <summary>
    /// Writes a saved game: the deck ("4 2", playable first) and columns bottom to top as face
    /// values, with U, W, B for undo, wild and bomb cards ("2W" is a wild card).
    /// </summary>
    public Game Board(string deck, int level, params string[] columns)
    {
        return Board(deck, level, columns, null);
    }

    public Game Board(string deck, int level, string[] columns, Action<MainSave> change)
    {
        var save = MainSave.GetEmptySave();
        save.Version = 1;
        save.CurrentLevel = level;
        for (int i = 0; i < 4; i++)
        {
            (save.slots[i], save.SlotsCardTypes[i]) = Encode(i < columns.Length ? columns[i] : string.Empty);
        }
        (save.spawn[0], save.SpawnCardTypes) = Encode(deck);
        change?.Invoke(save);
        SaveGameSystem.SaveGame(save, "MainSave");
        return Seen();
    }

    /// <summary>Ten cards in a column that merge with nothing: 2 4 2 4 ... 2 4.</summary>
    public const string Full = "2 4 2 4 2 4 2 4 2 4";
    public const string AlmostFull = "2 4 2 4 2 4 2 4 2";

    static (string, string) Encode(string faces)
    {
        string values = string.Empty, types = string.Empty;
        foreach (var face in faces.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            string number = face.TrimEnd('U', 'W', 'B');
            CardType type = face.EndsWith("U") ? CardType.Undo : face.EndsWith("W") ? CardType.Wild : face.EndsWith("B") ? CardType.Bomby : CardType.Normal;
            values += "," + (int)Math.Log2(int.Parse(number));
            types += "," + (int)type;
        }
        return (values, types);
    }

    public void Dispose()
    {
        Engine.Reset();
        try
        {
            Directory.Delete(Data, true);
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
    }
}
