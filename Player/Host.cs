/*
 * The host, doing the Unity player's part: it resets the engine and the game's static state,
 * builds the assets and scenes, loads 1_Main_Menu and runs frames of 1/30 s. Typed commands
 * become touches, key presses, button taps and application pause or quit; show prints the screen
 * as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// One Host drives one session. Its constructor resets the engine and the game's statics, so each
/// new Host starts from the same state.
/// </summary>
public sealed class Host
{
    /// <summary>
    /// 30 frames per second. Every frame passes this fixed step to Engine.Frame.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    /// <summary>About 1.5 s of frames after each command that acts.</summary>
    const int SettleFrames = 45;

    readonly TextWriter output;

    /// <summary>
    /// The order matters. Statics are reset before anything reads them, and the data path and seed
    /// are set before a scene can load or save. DevMode is set before Scenes builds the dev panel.
    /// Assets.Register precedes the scenes because the scene builders read its prefabs, challenges
    /// and ThemeSettings.
    /// </summary>
    public Host(string dataPath, int seed, bool dev, TextWriter output)
    {
        this.output = output;
        Engine.Reset();
        ResetGameStatics();
        Application.persistentDataPath = Path.GetFullPath(dataPath);
        UnityEngine.Random.InitState(seed);
        Engine.LogSink = line => output.WriteLine(line);
        Scenes.DevMode = dev;
        Assets.Register();
        Scenes.Register();
        SceneManager.LoadScene("1_Main_Menu");
        // Lets the menu scene run its startup for 1.5 s (45 × 1/30) before the first command is
        // read.
        Frames(SettleFrames);
    }

    public bool Quit { get { return Engine.QuitRequested; } }

    /// <summary>
    /// Filled on the first ResetGameStatics call and kept for the rest of the process. Later Hosts
    /// restore the values seen at that first call.
    /// </summary>
    static Dictionary<FieldInfo, object> firstValues;

    /// <summary>Puts every static field of the game's classes back to its first value.</summary>
    static void ResetGameStatics()
    {
        if (firstValues == null)
        {
            firstValues = new Dictionary<FieldInfo, object>();
            // Types with open generic parameters are skipped, since their static fields have no
            // values to read.
            foreach (var type in typeof(Global).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                // Runs each static constructor first, so the snapshot holds initialised values
                // rather than defaults.
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Constants and readonly fields are left out. Only assignable statics are
                    // recorded and put back.
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        firstValues[field] = field.GetValue(null);
                    }
                }
            }
        }
        // Assigns each stored value back. For a reference type, that is the same object that was
        // stored.
        foreach (var pair in firstValues)
        {
            pair.Key.SetValue(null, pair.Value);
        }
    }

    /// <summary>
    /// Runs up to count frames and stops as soon as a quit is requested. touches is asked once per
    /// frame with the frame index, and keys go only with frame 0, so a key press lasts one frame.
    /// </summary>
    public void Frames(int count, Func<int, Touch[]> touches = null, KeyCode[] keys = null)
    {
        for (int i = 0; i < count && !Quit; i++)
        {
            Engine.Frame(FrameTime, touches?.Invoke(i), i == 0 ? keys : null);
        }
    }

    static Touch TouchAt(Vector2 position, TouchPhase phase)
    {
        return new Touch { position = position, phase = phase };
    }

    /// <summary>Runs one typed command.</summary>
    public void Run(string line)
    {
        // Splits into at most three parts: command, argument and the rest. "type Name two words"
        // therefore keeps "two words" together. The line needs at least one word, and Program
        // skips blank lines before calling.
        string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "show":
                output.Write(Screen());
                return;
            case "click":
                // "click Play 2" picks the second matching button. Without a number, the first is
                // picked.
                Click(arg, words.Length > 2 ? int.Parse(words[2]) : 1);
                break;
            case "drag":
                Drag(arg);
                break;
            case "tap":
                Tap(arg);
                break;
            case "type":
                Type(arg, words.Length > 2 ? words[2].Trim() : string.Empty);
                break;
            case "key":
                // Key names are parsed ignoring case, so "key escape" works. An unknown name
                // throws ArgumentException, which Program reports as a bad command.
                Frames(1, null, new[] { (KeyCode)Enum.Parse(typeof(KeyCode), arg, true) });
                break;
            case "wait":
                // Seconds are parsed with the invariant culture, so "0.5" works in any locale, and
                // rounded up to whole frames. No settling frames follow.
                Frames((int)Math.Ceiling(float.Parse(arg, CultureInfo.InvariantCulture) / FrameTime));
                return;
            case "pause":
                // Returns without running frames, so the paused state is what the next command
                // sees. resume instead falls through to the settling frames.
                Engine.SendToAll("OnApplicationPause", true);
                return;
            case "resume":
                Engine.SendToAll("OnApplicationPause", false);
                break;
            case "quit":
                Application.Quit();
                return;
            default:
                output.WriteLine("unknown command: " + words[0]);
                return;
        }
        // Only commands that leave the switch with break reach this: click, drag, tap, type, key
        // and resume.
        Frames(SettleFrames);
    }

    /// <summary>
    /// Instantiated copies carry the "(Clone)" suffix, so both the plain and the suffixed name
    /// match.
    /// </summary>
    static bool Named(Component c, string name)
    {
        return c.name == name || c.name == name + "(Clone)";
    }

    void Click(string name, int index)
    {
        // Only enabled Buttons and Toggles count. The 1-based index picks among them in the order
        // FindObjectsOfType returns them.
        var matches = Object.FindObjectsOfType<Selectable>().Where(s => (s is Button || s is Toggle) && s.enabled && Named(s, name)).ToList();
        if (index < 1 || index > matches.Count)
        {
            // The index appears in the message only when it is above 1.
            output.WriteLine("no active button " + name + (index > 1 ? " " + index : string.Empty));
            return;
        }
        var target = matches[index - 1];
        // A button that is not interactable is only reported. A Toggle is flipped by setting isOn,
        // and a Button gets its onClick invoked directly, with no touch involved.
        if (!target.interactable)
        {
            output.WriteLine("button " + name + " is not interactable");
        }
        else if (target is Toggle toggle)
        {
            toggle.isOn = !toggle.isOn;
        }
        else
        {
            ((Button)target).onClick.Invoke();
        }
    }

    void Tap(string name)
    {
        // Matches the exact name only, unlike Click, and takes the first enabled collider found.
        var collider = Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.enabled && c.name == name);
        if (collider == null)
        {
            output.WriteLine("nothing to tap named " + name);
            return;
        }
        Vector2 at = collider.transform.position;
        // Two frames at the collider's position: the touch begins on the first and ends on the
        // second.
        Frames(2, i => new[] { TouchAt(at, i == 0 ? TouchPhase.Began : TouchPhase.Ended) });
    }

    void Type(string name, string text)
    {
        var field = Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.name == name);
        if (field == null)
        {
            output.WriteLine("no active input field " + name);
            return;
        }
        // Sets the whole text at once, as if typed in one go.
        field.text = text;
    }

    /// <summary>The deck's cards, playable first.</summary>
    static List<Card> DeckCards()
    {
        var deck = Object.FindObjectOfType<Deck>();
        // Reads the Deck's private cards list by reflection. With no Deck in the scene, an empty
        // list comes back and callers see no cards.
        return deck == null ? new List<Card>() : (List<Card>)typeof(Deck).GetField("cards", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(deck);
    }

    /// <summary>Drags the deck's playable card onto a column, the discard pile or away (no settling frames).</summary>
    public void Drag(string target)
    {
        var gm = GameManager.instance;
        // Without a GameManager, no card is looked up and the drag is refused.
        Card card = gm == null ? null : DeckCards().FirstOrDefault();
        if (card == null)
        {
            output.WriteLine("no card to drag");
            return;
        }
        Vector2 from = card.transform.position;
        Vector2 to;
        if (target == "discard")
        {
            to = Object.FindObjectOfType<DiscardButton>().transform.position;
        }
        else if (int.TryParse(target, out int column) && column >= 0 && column < gm.slots.Length)
        {
            // Only 0 to slots.Length - 1 selects a column. Any other word, numeric or not, drops
            // the card off the board.
            to = gm.slots[column].position;
        }
        else
        {
            // Off the board: above the columns, where nothing takes a card.
            to = new Vector2(0, 9);
        }
        // The dragged card sits pointerOffset above the finger.
        to = to - new Vector2(0, gm.pointerOffset);
        // Eight frames in all. Frame 0 begins at the card, and frames 1 to 6 move along the
        // straight line, reaching the target at frame 6 (6/6 = 1). Frame 7 ends there. With a slot
        // at y 3.5 and pointerOffset 1, the finger is released at y 2.5.
        const int moves = 6;
        Frames(moves + 2, i =>
        {
            if (i == 0)
            {
                return new[] { TouchAt(from, TouchPhase.Began) };
            }
            if (i > moves)
            {
                return new[] { TouchAt(to, TouchPhase.Ended) };
            }
            return new[] { TouchAt(from + (to - from) * (i / (float)moves), TouchPhase.Moved) };
        });
    }

    static string Face(Card card)
    {
        string mark;
        switch (card.Type)
        {
            case CardType.Wild: return "W";
            case CardType.Undo: mark = "U"; break;
            case CardType.Bomby: mark = "B"; break;
            case CardType.Rocky: mark = "R"; break;
            case CardType.Diamond: mark = "D"; break;
            default: mark = string.Empty; break;
        }
        // value is an exponent. Value 3 shows as 8 (1 << 3), an undo card with value 1 shows as
        // 2U, and a wild card returns "W" before this line.
        return (1 << card.value) + mark;
    }

    /// <summary>The cards of a column, bottom to top, as the game's slots and links hold them.</summary>
    public static List<Card> Column(int column)
    {
        var cards = new List<Card>();
        // Walks from the object held in slots[column] along cardAbove until a link is null or
        // carries CardSlot. The list is then reversed, so the first card reached is printed last.
        for (Card c = GameManager.instance.slots[column].GetComponent<Card>(); c != null && c.GetComponent<CardSlot>() == null; c = c.cardAbove)
        {
            cards.Add(c);
        }
        cards.Reverse();
        return cards;
    }

    /// <summary>What the player sees: scene, texts, board and buttons.</summary>
    public string Screen()
    {
        var screen = new StringBuilder();
        screen.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        screen.AppendLine("texts:");
        // Every component is tested, but only Text, TMP_Text and TextMesh yield text.
        foreach (var c in Object.FindObjectsOfType<Component>())
        {
            string text = TextOf(c);
            // A card's own face is shown on the board.
            if (!string.IsNullOrWhiteSpace(text) && (!(c is TextMesh) || c.transform.parent == null || c.transform.parent.GetComponent<Card>() == null))
            {
                screen.AppendLine("  " + c.name + ": " + text);
            }
        }
        var gm = GameManager.instance;
        // The board section appears only while GameManager.instance is non-null.
        if (gm != null)
        {
            screen.AppendLine("board:");
            for (int i = 0; i < gm.slots.Length; i++)
            {
                var column = Column(i);
                screen.AppendLine("  column " + i + ": " + (column.Count == 0 ? "-" : string.Join(" ", column.Select(Face))));
            }
            var cards = DeckCards();
            // The first deck card is the playable one and the second is the next.
            screen.AppendLine("  deck: playable " + (cards.Count > 0 ? Face(cards[0]) : "-") + ", next " + (cards.Count > 1 ? Face(cards[1]) : "-"));
            var discard = Object.FindObjectOfType<DiscardButton>();
            if (discard != null)
            {
                // The total is the number of discard slot sprites, which is three in the game
                // scene.
                screen.AppendLine("  discards used: " + discard.GetCount() + " of " + discard.sR.Length);
            }
            screen.AppendLine("  undos: " + gm.undoAvailable);
        }
        screen.AppendLine("buttons:");
        foreach (var s in Object.FindObjectsOfType<Selectable>().Where(s => s is Button || s is Toggle))
        {
            var details = new List<string>();
            foreach (var c in s.GetComponentsInChildren<Component>())
            {
                string text = TextOf(c);
                // An enabled Image with a sprite contributes its sprite name. Other components
                // contribute their text, if they have any.
                if (c is Image image && image.enabled && image.sprite != null)
                {
                    details.Add(image.sprite.name);
                }
                else if (!string.IsNullOrWhiteSpace(text))
                {
                    details.Add(text);
                }
            }
            if (s is Toggle toggle)
            {
                // A toggle's state is listed before its other details.
                details.Insert(0, toggle.isOn ? "on" : "off");
            }
            // "(Clone)" is stripped, so the printed name is one that click accepts.
            screen.AppendLine("  " + s.name.Replace("(Clone)", string.Empty) + (details.Count > 0 ? " [" + string.Join(", ", details) + "]" : string.Empty) + (s.interactable ? string.Empty : " (not interactable)"));
        }
        return screen.ToString();
    }

    static string TextOf(Component c)
    {
        switch (c)
        {
            // Disabled UI text is hidden. TextMesh has no enabled flag here and is always read.
            case Text t: return t.enabled ? t.text : null;
            case TMP_Text t: return t.enabled ? t.text : null;
            case TextMesh t: return t.text;
            default: return null;
        }
    }
}
