/*
 * Tracks player level and XP, power-up spawn points and level colours during play. AddScore adds
 * XP toward the next level's threshold and adds points toward each unlocked power-up. In regular
 * mode, crossing the threshold raises the level, saves it and its colour to PlayerPrefs, shows the
 * level-up panel and notifies listeners. GetCardTypeToSpawn spends the stored points when a card
 * is spawned; each power-up is gated by its unlock level, a point threshold scaled by the game
 * multiplier, and a percentage roll. In challenge mode, Start takes the spawn settings from the
 * current challenge, and progress goes to the challenge panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class LevelSystem : Singleton<LevelSystem> {
    /// <summary>
    /// Set when an undo card spawns and cleared in Awake; while it is true, GetCardTypeToSpawn
    /// never offers another undo.
    /// </summary>
    public bool UndoSpawned { get; set; }

    /// <summary>
    /// Colours cycled by level index; UpdateTheme overwrites them one by one with the theme's card
    /// colours.
    /// </summary>
    public List<Color> LevelColors;

    [Header("Configure Levels")]
    public List<LevelData> Levels;

    [Header("Power Spawn in Points")]
    public int UndoSpawnInPoints;
    public int WildSpawnInPoints;
    public int RockySpawnInPoints;
    public int BombySpawnInPoints;
    public int DiamondSpawnInPoints;

    [Header("Power Spawn Percentages")]
    public float UndoPercentage;
    public float WildPercentage;
    public float RockyPercentage;
    public float BombyPercentage;
    public float DiamondPercentage;

    [Header("Power Up Icons")]
    public Sprite UndoIcon;
    public Sprite WildIcon;
    public Sprite RockyIcon;
    public Sprite BombyIcon;
    public Sprite DiamondIcon;

    /// <summary>
    /// A power-up's unlock level gates its points and spawning, and also picks the level-up
    /// message. Challenge mode sets each of these to 1 or 999.
    /// </summary>
    public int UndoUnlockLevel = 2;
    public int WildUnlockLevel = 3;
    public int BombyUnlockLevel = 4;
    public int DiamondUnlockLevel = 10;

    private int levelColorCounter = 0;

    [Header("Misc")]
    public int CurrentLevel;
    /// <summary>
    /// XP earned within the current level; it returns to zero on level-up.
    /// </summary>
    public int XPCount = 0;
    public LevelUpPanel LevelUpPanel;
    public LevelPanel LevelPanel;
    public ChallengeProgressPanel ChallengeProgressPanel;

    [Header("Infinite Level")]
    public int infiniteStartLevel = 20;
    public int incrementScore = 10000;
    public int diamondsOnLevelUp = 20;

    /// <summary>
    /// Seconds since the last level-up panel; ShowLevelUpPanel compares it with levelUpAdTimer.
    /// </summary>
    private float currentLevelTimer = 0;

    public float levelUpAdTimer = 120f;

    [Tooltip("Enabling this would reduce points required to level up by 200 times")]
    public bool TestMode = false;
    public bool EnableBombCard;

    [Header("SYSTEM VARIABLES, DON'T EDIT")]
    public bool LevelUpPanelActive = false;

    /// <summary>
    /// Card type whose spawn is held back until the level-up panel closes; Normal means none is
    /// pending.
    /// </summary>
    public CardType PendingIntro = CardType.Normal;

    [Space(10)]
    [SerializeField]
    private int undoPoints = 0;
    [SerializeField]
    private int wildPoints = 0;
    [SerializeField]
    private int rockyPoints = 0;
    [SerializeField]
    private int bombyPoints = 0;
    [SerializeField]
    private int diamondPoints = 0;

    public delegate void OnLevelUp();
    /// <summary>
    /// Invoked after each level-up, once the new level has been stored and the panel has been
    /// requested.
    /// </summary>
    public OnLevelUp onLevelUp;

    void Awake() {
        UndoSpawned = false;
    }

    // Use this for initialization
    void Start() {
        // The matching unsubscribe in OnDestroy keeps the theme event from calling into a
        // destroyed object.
        Global.instance.themes.OnThemeSet += UpdateTheme;

        if( Global.IsGameModeRegular ){
            LevelPanel.gameObject.SetActive(true);
            ChallengeProgressPanel.gameObject.SetActive(false);
        }
        else{
            LevelPanel.gameObject.SetActive(false);
            ChallengeProgressPanel.gameObject.SetActive(true);

            // Enabled cards unlock at level 1 and use the challenge's score and probability.
            // Disabled cards get unlock level 999, so their level checks fail unless CurrentLevel
            // reaches 999. If enablePowerups is false, the inspector values stay in place.
            Challenge currentChallenge = Global.instance.challenges.GetCurrentChallenge();
            if( currentChallenge.enablePowerups ){
                if( currentChallenge.enableWildCard ){
                    WildSpawnInPoints = currentChallenge.wildSpawnScore;
                    WildPercentage = currentChallenge.wildSpawnProbability;
                    WildUnlockLevel = 1;
                }
                else{
                    WildUnlockLevel = 999;
                }

                if( currentChallenge.enableUndoCard ){
                    UndoSpawnInPoints = currentChallenge.undoSpawnScore;
                    UndoPercentage = currentChallenge.undoSpawnProbability;
                    UndoUnlockLevel = 1;
                }
                else{
                    UndoUnlockLevel = 999;
                }

                if( currentChallenge.enableBombCard ){
                    BombySpawnInPoints = currentChallenge.bombSpawnScore;
                    BombyPercentage = currentChallenge.bombSpawnProbability;
                    BombyUnlockLevel = 1;
                }
                else{
                    BombyUnlockLevel = 999;
                }

                if( currentChallenge.enableDiamondCard ){
                    DiamondSpawnInPoints = currentChallenge.diamondSpawnScore;
                    DiamondPercentage = currentChallenge.diamondSpawnProbability;
                    DiamondUnlockLevel = 1;
                }
                else{
                    DiamondUnlockLevel = 999;
                }
            }
        }

        UpdateUI();
    }

    void OnDestroy() {
        Global.instance.themes.OnThemeSet -= UpdateTheme;
    }

    /// <summary>
    /// Levels start at 1 and colour indices at 0, so level N uses colour N-1 and the next level
    /// uses colour N. For example, level 3 with 10 colours gives indices 2 and 3. The colour is
    /// stored as JSON for the game-over screen.
    /// </summary>
    public void SetCurrentLevel(int level) {
        CurrentLevel = level;
        PlayerPrefs.SetInt("Level", CurrentLevel);
        Color color = GetLevelColor(CurrentLevel-1);
        PlayerPrefs.SetString("LevelColor", JsonUtility.ToJson(color));
        UpdateUI();
        LevelPanel.SetCurrentLevel(level, GetLevelColor(CurrentLevel-1), GetLevelColor(CurrentLevel));
        ChallengeProgressPanel.UpdateColors( GetLevelColor(CurrentLevel-1) );
    }

    /// <summary>
    /// Example: with infiniteStartLevel 20, incrementScore 10000 and Levels[19].XP of 50000, level
    /// 23 needs (23-20)*10000+50000 = 80000. A CurrentLevel below 1 indexes Levels[-1] and throws.
    /// </summary>
    int GetNextLevelXP() {
        if (CurrentLevel < infiniteStartLevel)
            return (int)Levels[CurrentLevel - 1].XP;
        else
            return ((CurrentLevel - infiniteStartLevel) * incrementScore) + (int)Levels[infiniteStartLevel - 1].XP;
    }

    /// <summary>
    /// The loop runs over LevelColors' count, so the theme must supply at least that many card
    /// colours. The level panel is then repainted with the theme's slider colours.
    /// </summary>
    public void UpdateTheme(Theme theme) {
        for (int i = 0; i < LevelColors.Count; i++) {
            LevelColors[i] = theme.CardColors[i];
        }
        
        LevelPanel.SetCurrentLevel(CurrentLevel, GetLevelColor(CurrentLevel-1), GetLevelColor(CurrentLevel), theme.LevelSliderBG, theme.LevelSliderUI);
    }

    public Color GetCurrentLevelColor() {
        return GetLevelColor(CurrentLevel - 1);
    }

    /// <summary>
    /// Wraps by modulo; for example, index 12 with 10 colours gives 2. A negative index yields a
    /// negative remainder and throws.
    /// </summary>
    public Color GetLevelColor(int level) {
        return LevelColors[level % LevelColors.Count];
    }

    /// <summary>
    /// The score is truncated to int before it is added. TestMode divides the threshold by 200, so
    /// 50000 becomes 250. In challenge mode XP keeps accumulating without levelling up, and
    /// UpdateUI turns it into challenge progress.
    /// </summary>
    public void AddScore(double score) {
        XPCount += (int)score;
        int currExp = GetNextLevelXP();
        if (TestMode)
            currExp = currExp / 200;    // Reduces current level-up score by 200

        if (XPCount >= currExp && Global.IsGameModeRegular) {

            Dictionary<string, object> properties = new Dictionary<string, object>(){
                {"Level", CurrentLevel}
            };
            DalmevanSauce.TrackCustomEvent("Level Completed", properties);
            CurrentLevel++;
            // XP beyond the threshold is dropped, and the new level starts from zero.
            XPCount = 0;
            // Only players in either of these A/B cohorts receive the diamond reward.
            if (Global.UseAB(PlayerCohorts.InGameCurrency) ||
                Global.UseAB(PlayerCohorts.ChallengesAndRewards)) {
                    StoredIAPData.Twenty48Credits += diamondsOnLevelUp;
                    Global.instance.UpdateCurrencyUI();
            }


            // Make sure this happens last
            SetCurrentLevel(CurrentLevel);
            // GetUnlockedPowerUp compares against the level just reached, so the panel announces a
            // card whose unlock level is exactly this one.
            ShowLevelUpPanel( GetUnlockedPowerUp() );    
            Global.instance.themes.CheckNewThemeUnlocked();

            if (CurrentLevel > infiniteStartLevel) {
                levelColorCounter++;
                if (levelColorCounter >= LevelColors.Count) {
                    levelColorCounter = 0;
                }

            }

            if (onLevelUp != null)
                onLevelUp.Invoke();

            GameManager.instance.UpdateGameLogoColor();
        }
        // Runs on every call, level-up or not. Power-up points are added after any level change,
        // so a card that unlocks at the new level already receives this score.
        UpdateUI();
        AddPointsTowardsPowerUps((int)score);
    }



    /// <summary>
    /// Checks undo, wild, bomb and diamond in that order, so if two share an unlock level the
    /// earlier one wins. At the bomb's level the result is Normal when EnableBombCard is off.
    /// </summary>
    public CardType GetUnlockedPowerUp(){

        if( CurrentLevel == UndoUnlockLevel ){
            return CardType.Undo;
        }

        if( CurrentLevel == WildUnlockLevel ){
            return CardType.Wild;
        }

        if( CurrentLevel == BombyUnlockLevel ){
            if( EnableBombCard ){
                return CardType.Bomby;
            }
            else{
                return CardType.Normal;
            }
        }

        if ( CurrentLevel == DiamondUnlockLevel ){
            return CardType.Diamond;
        }

        return CardType.Normal;
    }

    /// <summary>
    /// Points build up only for unlocked types. Bomb also needs EnableBombCard, and diamond needs
    /// one of the two cohorts. Rocky points are not touched here.
    /// </summary>
    void AddPointsTowardsPowerUps(int points) {
        if ( CurrentLevel >= UndoUnlockLevel)
            undoPoints += points;
        if( CurrentLevel >= WildUnlockLevel )
            wildPoints += points;
        if( EnableBombCard && CurrentLevel >= BombyUnlockLevel )
            bombyPoints += points;
        if (Global.UseAB(PlayerCohorts.InGameCurrency) || Global.UseAB(PlayerCohorts.ChallengesAndRewards)) {
            if (CurrentLevel >= DiamondUnlockLevel)
                diamondPoints += points;
        }
    }

    void Update() {
        currentLevelTimer += Time.deltaTime;
    }

    public void ShowLevelUpPanel(CardType type){
        // An interstitial is requested only if at least levelUpAdTimer seconds (default 120) have
        // passed since the previous panel; the timer restarts either way.
        bool interstitialNeeded = currentLevelTimer >= levelUpAdTimer;
        currentLevelTimer = 0;
        PopupManager.Instance.ShowLevelUpPanel(type, interstitialNeeded);
    }

    public void UpdateUI() {
        float progress = 0;

        // Example: 2500 XP toward a 10000 threshold gives 0.25. The guard leaves progress at 0
        // when there is no XP.
        if (XPCount > 0)
            progress = (float)XPCount / GetNextLevelXP();

        if( Global.IsGameModeRegular ){
            LevelPanel.SetProgress(progress);
        }
        else{
            ChallengeProgressPanel.SetProgress( Global.instance.challenges.GetProgress(XPCount) );
        }
    }

    /// <summary>
    /// Tries undo, wild, bomb and diamond in that order and returns the first that passes; only
    /// that type's points reset. Thresholds scale with the multiplier, so WildSpawnInPoints of 500
    /// at multiplier 3 needs 1500 points. Each roll draws a fresh Random.value and compares it with
    /// the percentage divided by 100.
    /// </summary>
    public CardType GetCardTypeToSpawn() {
        int multiplier = GameManager.instance.GetMultiplier();
        Challenge currentChallenge = Global.instance.challenges.GetCurrentChallenge();

        bool isChallengeMode = ( Global.GameMode == Global.eGameMode.challenge );

        // In regular mode the first operand is true, so the challenge's flags are never read.
        if( isChallengeMode == false || 
            (isChallengeMode && currentChallenge.enableUndoCard) ){
            // Undo also requires that no undo card is already out and that the player holds fewer
            // undos than MaxUndo.
            if (CurrentLevel >= UndoUnlockLevel && undoPoints >= UndoSpawnInPoints * multiplier && !UndoSpawned && GameManager.instance.GetAvailableUndo() < GameManager.instance.MaxUndo && (UnityEngine.Random.value <= UndoPercentage / 100f)) {
                UndoSpawned = true;
                undoPoints = 0;
                return CardType.Undo;
            }
        }

        if( isChallengeMode == false || 
            (isChallengeMode && currentChallenge.enableWildCard) ){
            if ( CurrentLevel >= WildUnlockLevel && wildPoints >= WildSpawnInPoints * multiplier && UnityEngine.Random.value <= WildPercentage/100f) {
                wildPoints = 0;
                return CardType.Wild;
            }
        }

        if( isChallengeMode == false || 
            (isChallengeMode && currentChallenge.enableBombCard) ){
            if (EnableBombCard && CurrentLevel >= BombyUnlockLevel && bombyPoints >= BombySpawnInPoints * multiplier && UnityEngine.Random.value <= BombyPercentage/100f) {
                bombyPoints = 0;
                return CardType.Bomby;
            }
        }

        if( (isChallengeMode == false || currentChallenge.enableDiamondCard) &&
            (Global.UseAB(PlayerCohorts.InGameCurrency) || 
            Global.UseAB(PlayerCohorts.ChallengesAndRewards)) ){
        
            if( CurrentLevel >= DiamondUnlockLevel && diamondPoints >= DiamondSpawnInPoints * multiplier && UnityEngine.Random.value <= DiamondPercentage/100f ){
                diamondPoints = 0;
                return CardType.Diamond;
            }
        }

        return CardType.Normal;
    }

    /// <summary>
    /// Fixed order: undo, wild, rocky, bomb, diamond. SetPowerupPoints expects the same order and
    /// at least five entries.
    /// </summary>
    public int[] GetPowerupPoints() {
        int[] points = new int[5];
        points[0] = undoPoints;
        points[1] = wildPoints;
        points[2] = rockyPoints;
        points[3] = bombyPoints;
        points[4] = diamondPoints;
        return points;
    }

    public void SetPowerupPoints(int[] points) {
        undoPoints = points[0];
        wildPoints = points[1];
        rockyPoints = points[2];
        bombyPoints = points[3];
        diamondPoints = points[4];
    }

    /// <summary>
    /// Maps each card type to a localization term. Rocky reuses the general message, and a type
    /// with no case returns an empty string.
    /// </summary>
    public string GetLevelUpMessage(CardType type) {
        I2.Loc.LocalizedString message;
        string returnStr = "";

        switch ( type ) {
            case CardType.Normal:
                message = "LevelUpGeneral";
                returnStr = message.ToString();
                break;
            case CardType.Undo:
                message = "LevelUpUndo";
                returnStr = message.ToString();
                break;
            case CardType.Wild:
                message = "LevelUpWild";
                returnStr = message.ToString();
                break;
            case CardType.Rocky:
                message = "LevelUpGeneral";
                returnStr = message.ToString();
                break;
            case CardType.Bomby:
                message = "LevelUpBomby";
                returnStr = message.ToString();
                break;
            case CardType.Diamond:
                message = "LevelUpDiamond";
                returnStr = message.ToString();
                break;
            default:
                break;
        }

        return returnStr;
    }

    /// <summary>
    /// Spawns the held-back card once the panel closes, then clears it so it spawns only once.
    /// </summary>
    public void OnLevelUpPanelClosed() {
        if (PendingIntro != CardType.Normal) {
            GameManager.instance.OnCardSpawn(PendingIntro);
            PendingIntro = CardType.Normal;
        }
    }
}
