/*
 * A debug panel that tunes power-up card spawning on LevelSystem, sets popup and theme-unlock
 * switches, edits a custom theme's colors, loads preset boards and forces special cards to spawn.
 * Everything in OnEnable and OnDisable runs only when debugMode is set. OnEnable applies the saved
 * settings string and theme colors, then copies the live values into the fields. OnDisable parses
 * the fields back, saves them as a comma-joined string, saves the theme colors and applies the
 * theme. The color setters change the theme fetched in the most recent OnEnable, and those changes
 * are applied only when the panel is disabled again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DevPanel : MonoBehaviour {
    public bool debugMode = false;

    public Button devBtn;

    [Header("Powerup")]
    public InputField wildCardPercentage;
    public InputField wildCardScore;
    public InputField wildCardLevel;
    public InputField undoCardPercentage;
    public InputField undoCardScore;
    public InputField undoCardLevel;
    public InputField bombCardPercentage;
    public InputField bombCardScore;
    public InputField bombCardLevel;

    [Header("Settings")]
    public Toggle EnableLevelupPopup;
    public Toggle EnablePowerupPopup;
    public Toggle EnableAllThemes;

    [Header("Custom Theme")]
    public Image cardSelection;
    public List<Image> cards;
    private int currentCard = 0;

    [Header("Misc")]
    private Theme currentTheme;

    /// <summary>
    /// Shows the dev button only in debug mode and hides the panel itself. If the panel was active,
    /// hiding it runs OnDisable.
    /// </summary>
    public void CheckDebugMode() {
        devBtn.gameObject.SetActive(debugMode);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Saved settings are applied to the singletons before the fields are filled, so the fields
    /// show saved values whenever a saved string exists.
    /// </summary>
    private void OnEnable()
    {
        if(!debugMode) { return; }
        
        LoadThemeSettings();

        LoadSettings();

        wildCardPercentage.text = Singleton<LevelSystem>.Instance.WildPercentage.ToString();
        wildCardScore.text = Singleton<LevelSystem>.Instance.WildSpawnInPoints.ToString();
        wildCardLevel.text = Singleton<LevelSystem>.Instance.WildUnlockLevel.ToString();

        undoCardPercentage.text = Singleton<LevelSystem>.Instance.UndoPercentage.ToString();
        undoCardScore.text = Singleton<LevelSystem>.Instance.UndoSpawnInPoints.ToString();
        undoCardLevel.text = Singleton<LevelSystem>.Instance.UndoUnlockLevel.ToString();

        bombCardPercentage.text = Singleton<LevelSystem>.Instance.BombyPercentage.ToString();
        bombCardScore.text = Singleton<LevelSystem>.Instance.BombySpawnInPoints.ToString();
        bombCardLevel.text = Singleton<LevelSystem>.Instance.BombyUnlockLevel.ToString();

        EnableLevelupPopup.isOn = Singleton<PopupManager>.Instance.EnableLevelUpPopups;
        EnablePowerupPopup.isOn = GameManager.instance.EnablePowerUpPopups;
        EnableAllThemes.isOn = Global.instance.themes.UnlockAllThemes;
    }

    /// <summary>
    /// Passing by ref requires these LevelSystem members to be fields. The type of each field picks
    /// the int or float Parse overload. Text that doesn't parse keeps the old value, but
    /// SaveSettings still stores the raw text, and the next LoadSettings skips it the same way.
    /// </summary>
    private void OnDisable()
    {
        if(!debugMode) { return; }

        Parse(wildCardPercentage.text, ref Singleton<LevelSystem>.Instance.WildPercentage);
        Parse(wildCardScore.text, ref Singleton<LevelSystem>.Instance.WildSpawnInPoints);
        Parse(wildCardLevel.text, ref Singleton<LevelSystem>.Instance.WildUnlockLevel);

        Parse(undoCardPercentage.text, ref Singleton<LevelSystem>.Instance.UndoPercentage);
        Parse(undoCardScore.text, ref Singleton<LevelSystem>.Instance.UndoSpawnInPoints);
        Parse(undoCardLevel.text, ref Singleton<LevelSystem>.Instance.UndoUnlockLevel);

        Parse(bombCardPercentage.text, ref Singleton<LevelSystem>.Instance.BombyPercentage);
        Parse(bombCardScore.text, ref Singleton<LevelSystem>.Instance.BombySpawnInPoints);
        Parse(bombCardLevel.text, ref Singleton<LevelSystem>.Instance.BombyUnlockLevel);

        Singleton<PopupManager>.Instance.EnableLevelUpPopups = EnableLevelupPopup.isOn;
        GameManager.instance.EnablePowerUpPopups = EnablePowerupPopup.isOn;
        Global.instance.themes.UnlockAllThemes = EnableAllThemes.isOn;

        SaveSettings();

        SaveThemeSettings();
        // The colors are saved first, then the edited theme is applied.
        Global.instance.themes.SetTheme(currentTheme);
    }

    /// <summary>
    /// An empty string changes nothing. Otherwise the string must hold at least twelve
    /// comma-separated entries in SaveSettings order: nine numbers, then three booleans. Fewer
    /// entries make the indexing throw.
    /// </summary>
    private void LoadSettings()
    {
        string settings = PlayerPrefsManager.GetDevSettings();
        if (settings != string.Empty)
        {
            string[] setting = settings.Split(',');
            int counter = 0;

            // Post-increment reads the current entry and then moves the counter to the next one.
            Parse(setting[counter++], ref Singleton<LevelSystem>.Instance.WildPercentage);
            Parse(setting[counter++], ref Singleton<LevelSystem>.Instance.WildSpawnInPoints);
            Parse(setting[counter++], ref Singleton<LevelSystem>.Instance.WildUnlockLevel);

            Parse(setting[counter++], ref Singleton<LevelSystem>.Instance.UndoPercentage);
            Parse(setting[counter++], ref Singleton<LevelSystem>.Instance.UndoSpawnInPoints);
            Parse(setting[counter++], ref Singleton<LevelSystem>.Instance.UndoUnlockLevel);

            Parse(setting[counter++], ref Singleton<LevelSystem>.Instance.BombyPercentage);
            Parse(setting[counter++], ref Singleton<LevelSystem>.Instance.BombySpawnInPoints);
            Parse(setting[counter++], ref Singleton<LevelSystem>.Instance.BombyUnlockLevel);

            // bool.ToString writes "True", so any other text, "False" included, gives false.
            Singleton<PopupManager>.Instance.EnableLevelUpPopups = (setting[counter++] == "True") ? true : false;
            GameManager.instance.EnablePowerUpPopups = (setting[counter++] == "True") ? true : false;
            Global.instance.themes.UnlockAllThemes = (setting[counter++] == "True") ? true : false;
        }
    }

    // A field that doesn't parse leaves its setting as it was.
    private static void Parse(string text, ref int value)
    {
        int parsed;
        if (int.TryParse(text, out parsed)) { value = parsed; }
    }

    /// <summary>
    /// float.TryParse uses the current culture, so the decimal separator accepted depends on the
    /// device locale.
    /// </summary>
    private static void Parse(string text, ref float value)
    {
        float parsed;
        if (float.TryParse(text, out parsed)) { value = parsed; }
    }

    /// <summary>
    /// The order of this array must match the reads in LoadSettings. Field text containing a comma
    /// would shift every later entry on load.
    /// </summary>
    private void SaveSettings()
    {
        string[] setting = { wildCardPercentage.text, wildCardScore.text, wildCardLevel.text, undoCardPercentage.text, undoCardScore.text, undoCardLevel.text, bombCardPercentage.text, bombCardScore.text, bombCardLevel.text, EnableLevelupPopup.isOn.ToString(), EnablePowerupPopup.isOn.ToString(), EnableAllThemes.isOn.ToString() };
        var joinedSetting = string.Join(",", setting);
        PlayerPrefsManager.SetDevSettings(joinedSetting);
    }

    /// <summary>
    /// Preset board at level 20: all four slots hold the run 10 down to 4. Each slot string starts
    /// with a comma, and each card-type string has exactly one -1 per value, as in every preset
    /// here.
    /// </summary>
    public void LoadGame1() {
        int level = 20;
        int score = 25560000;
        int highscore = 32240000;

        string[] slotData = new string[4];
        string[] slotCardTypes = new string[4];
        string spawnCardTypes = ",-1,-1";

        List<int> customSpawnCards = new List<int>() { 4, 4, 1, 3 };
        string[] spawn = new string[] { ",4,4", ",4" };

        for (int i = 0; i < slotData.Length; i++) {
            slotData[i] = ",10,9,8,7,6,5,4";
            slotCardTypes[i] = ",-1,-1,-1,-1,-1,-1,-1";
        }

        CustomGameLoad(score, highscore, slotData, slotCardTypes, spawn, spawnCardTypes, customSpawnCards, level);
    }

    /// <summary>
    /// Same level as LoadGame1, but the first and last slots run on down to 3, with eight type
    /// entries to match.
    /// </summary>
    public void LoadGame2() {
        int level = 20;
        int score = 210560000;
        int highscore = 253250000;

        string[] slotData = new string[4];
        string[] slotCardTypes = new string[4];
        string spawnCardTypes = ",-1,-1";

        List<int> customSpawnCards = new List<int>() { 3, 4, 2, 1 };
        string[] spawn = new string[] { ",3,4", ",4" };

        slotData[0] = ",10,9,8,7,6,5,4,3";
        slotCardTypes[0] = ",-1,-1,-1,-1,-1,-1,-1,-1";
        slotData[1] = ",10,9,8,7,6,5,4";
        slotCardTypes[1] = ",-1,-1,-1,-1,-1,-1,-1";
        slotData[2] = ",10,9,8,7,6,5,4";
        slotCardTypes[2] = ",-1,-1,-1,-1,-1,-1,-1";
        slotData[3] = ",10,9,8,7,6,5,4,3";
        slotCardTypes[3] = ",-1,-1,-1,-1,-1,-1,-1,-1";

        CustomGameLoad(score, highscore, slotData, slotCardTypes, spawn, spawnCardTypes, customSpawnCards, level);
    }

    /// <summary>
    /// Four slots with descending runs of different lengths and tops, some ending at 1.
    /// </summary>
    public void LoadGame3() {
        int level = 20;
        int score = 456970000;
        int highscore = 655250000;

        string[] slotData = new string[4];
        string[] slotCardTypes = new string[4];
        string spawnCardTypes = ",-1,-1";

        List<int> customSpawnCards = new List<int>() { 2, 1, 5, 3 };
        string[] spawn = new string[] { ",4,1", ",4" };

        slotData[0] = ",8,7,6,5,4,3,2,1";
        slotCardTypes[0] = ",-1,-1,-1,-1,-1,-1,-1,-1";
        slotData[1] = ",10,9,8,7,6,5,4";
        slotCardTypes[1] = ",-1,-1,-1,-1,-1,-1,-1";
        slotData[2] = ",9,8,7,6,5,4,3,2";
        slotCardTypes[2] = ",-1,-1,-1,-1,-1,-1,-1,-1";
        slotData[3] = ",7,6,5,4,3,2,1";
        slotCardTypes[3] = ",-1,-1,-1,-1,-1,-1,-1";

        CustomGameLoad(score, highscore, slotData, slotCardTypes, spawn, spawnCardTypes, customSpawnCards, level);
    }

    /// <summary>
    /// Same board and spawn setup as LoadGame1, but at level 500 with the scores of LoadGame3.
    /// </summary>
    public void LoadGame4() {
        int level = 500;
        int score = 456970000;
        int highscore = 655250000;

        string[] slotData = new string[4];
        string[] slotCardTypes = new string[4];
        string spawnCardTypes = ",-1,-1";

        List<int> customSpawnCards = new List<int>() { 4, 4, 1, 3 };
        string[] spawn = new string[] { ",4,4", ",4" };

        for (int i = 0; i < slotData.Length; i++) {
            slotData[i] = ",10,9,8,7,6,5,4";
            slotCardTypes[i] = ",-1,-1,-1,-1,-1,-1,-1";
        }

        

        CustomGameLoad(score, highscore, slotData, slotCardTypes, spawn, spawnCardTypes, customSpawnCards, level);
    }

    /// <summary>
    /// The order matters. The game is reset first, then the preset is written under the "MainSave"
    /// key, the custom spawn cards are set, and only then is LevelManager.LoadGame called, so the
    /// new save is in place when loading runs. The stored high score is replaced directly, not
    /// compared with the old one.
    /// </summary>
    void CustomGameLoad(int score, int highscore, string[] slotData, string[] slotCardTypes, string[] spawn, string spawnCardTypes, List<int> customSpawnCards, int level) {
        GameManager.instance.ResetGame();
        var ms = new MainSave {
            score = score,
            multiplier = 1,
            hCCounter = 0,
            discard = 0,
            UndoCount = 0,
            CurrentLevel = level,
            XPCount = 0,
            Version = GameManager.instance.SaveFileVersion
        };

        PlayerPrefsManager.SetHighScore (highscore);

        ms.slots = slotData;
        ms.SlotsCardTypes = slotCardTypes;

        ms.spawn = spawn;
        ms.SpawnCardTypes = spawnCardTypes;

        SaveGameSystem.SaveGame(ms, "MainSave");
        GameManager.instance.SetCustomSpawnCards(customSpawnCards, null);
        GameManager.instance.LvlMan.LoadGame ();
    }

    #region Load special cards
    /// <summary>
    /// Each Spawn method passes one value and one CardType as two parallel one-item lists. It then
    /// hides the panel, which runs the OnDisable save path in debug mode.
    /// </summary>
    public void SpawnWildCard()
    {
        int random = Random.Range(1, 7); //spawns a random top card between 1 to 6
        GameManager.instance.SetCustomSpawnCards(new List<int> { random }, new List<CardType> { CardType.Wild });

        this.gameObject.SetActive(false);
    }

    public void SpawnUndoCard()
    {
        int random = Random.Range(1, 7); //spawns a random top card between 1 to 6
        GameManager.instance.SetCustomSpawnCards(new List<int> { random }, new List<CardType> { CardType.Undo });

        this.gameObject.SetActive(false);
    }

    public void SpawnBombCard()
    {
        int random = Random.Range(1, 7); //spawns a random top card between 1 to 6
        GameManager.instance.SetCustomSpawnCards(new List<int> { random }, new List<CardType> { CardType.Bomby });

        this.gameObject.SetActive(false);
    }

    public void SpawnDiamondCard()
    {
        int random = Random.Range(1, 7); //spawns a random top card between 1 to 6
        GameManager.instance.SetCustomSpawnCards(new List<int> { random }, new List<CardType> { CardType.Diamond });

        this.gameObject.SetActive(false);
    }
    #endregion

    #region Custom Themes

    /// <summary>
    /// The saved list holds the primary color at index 0, the secondary color at index 1, and then
    /// card colors. List entry i goes to card index i - 2 in both the theme and the swatch images,
    /// so both need at least Count - 2 slots. With no saved list, the swatches copy the theme's
    /// colors only if the theme uses custom colors; otherwise they are left as they are.
    /// </summary>
    private void LoadThemeSettings() {
        currentTheme = Global.instance.themes.GetCurrentTheme();

        List<string> settings = PlayerPrefsManager.GetDevThemeSettings();
        if(settings.Count > 0) {
            currentTheme.PrimaryColor = settings[0].HexToColor();
            currentTheme.SecondaryColor = settings[1].HexToColor();

            int counter = 0;
            for(int i = 2; i < settings.Count; i++) {
                Color color = settings[i].HexToColor();
                currentTheme.CardColors[counter] = color;
                cards[counter].color = color;
                counter++;
            }
        }
        else if (currentTheme.UseCustomColors)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                cards[i].color = currentTheme.CardColors[i];
            }
        }
    }

    /// <summary>
    /// Writes entries in the same order LoadThemeSettings reads them, each as eight RGBA hex digits
    /// without '#'.
    /// </summary>
    private void SaveThemeSettings() {
        List<string> settings = new List<string>();
        settings.Add(currentTheme.PrimaryColor.ColorToHex());
        settings.Add(currentTheme.SecondaryColor.ColorToHex());

        for (int i = 0; i < currentTheme.CardColors.Count; i++) {
            settings.Add(currentTheme.CardColors[i].ColorToHex());
            Debug.Log("Saving color " + currentTheme.CardColors[i].ColorToHex());
        }
        PlayerPrefsManager.SetDevThemeSettings(settings);
    }

    /// <summary>
    /// The input is expected without '#', because HexToColor adds it.
    /// </summary>
    public void SetBGHexColor(Text hexInput) {
        SetBGColor(hexInput.text.HexToColor());
    }

    public void SetBGColor(Image image) {
        SetBGColor(image.color);
    }

    /// <summary>
    /// Picks the text color from the HSV value, which is the largest RGB channel. (0.2, 0.4, 0.3)
    /// has a value of 0.4, so the text is white; yellow (1, 1, 0) has a value of 1, so the text is
    /// black.
    /// </summary>
    private void SetBGColor(Color bgColor) {

        Color.RGBToHSV(bgColor, out float hue, out float saturation, out float value);

        Color textColor = value < 0.5f ? Color.white : Color.black;

        currentTheme.PrimaryColor = bgColor;
        currentTheme.SecondaryColor = textColor;
    }
    
    /// <summary>
    /// IndexOf returns -1 for an image not in cards. The highlight copies the card's local
    /// position, so both share the same parent space.
    /// </summary>
    public void SelectCard(Image card)
    {
        currentCard = cards.IndexOf(card);
        cardSelection.transform.localPosition = card.gameObject.transform.localPosition;
    }

    /// <summary>
    /// Changes the swatch and the theme entry at the selected index. The theme only takes effect
    /// through SetTheme when the panel is disabled.
    /// </summary>
    public void SetCardColor(Text hexInput) {
        Color cardColor = hexInput.text.HexToColor();
        cards[currentCard].color = cardColor;
        currentTheme.CardColors[currentCard] = cardColor;
    }
    #endregion

    /// <summary>
    /// Writes a marker line so the earlier log output is easy to find.
    /// </summary>
    public void AddDebugLog()
    {
        Debug.Log("::::::::::::::::::::: CHECK LOGS ABOVE FOR ERRORS :::::::::::::::::::::");
    }
}
