/*
 * Runs one board session of a column-based card merge game: it reads touch input, drags cards from
 * the spawn decks onto columns or the discard button, resolves merges and scoring, spawns
 * replacement cards, and detects dead ends. Every accepted move is preceded by Advance, which
 * snapshots the pre-move state into a two-deep undo history (firstUndoMove, then secondUndoMove);
 * Undo rebuilds the board from that snapshot. Score lives in targetScore.x and is scaled by the
 * multiplier held in PlayerPrefsManager. Progress is written through SaveGameSystem on pause or
 * quit and restored in Start via LoadSaveGame. Challenge mode bypasses saving and instead routes
 * spawns, score and game-over checks through the current Challenge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Fabric.Crashlytics;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Setup;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Scene-wide controller exposed as a static instance; other components reach it through
/// GameManager.instance and Global.instance.gameManger.
/// </summary>
public class GameManager : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so it is valid for any Start that runs after this object wakes.
    /// </summary>
    public static GameManager instance { get; set; }

    /// <summary>
    /// When set, Start deliberately crashes the app through Crashlytics.
    /// </summary>
    public bool forceCrash;

    public GUIMan           GUIMan;
    TutorialManager         tutorialManager;

    /// <summary>
    /// Wraps spawnDeckAnimating; nothing in this class reads the flag, so it only carries state for
    /// other components.
    /// </summary>
    public bool             IsSpawnDeckAnimating
    {
        get { return spawnDeckAnimating; }
        set { spawnDeckAnimating = value; }
    }

    public LevelSystem      lvlSys;
    public LevelManager     LvlMan;
    [SerializeField]
    CurrencyManager         m_currencyManager;

    /// <summary>
    /// Saves whose Version is lower than this are discarded on load and replaced with a fresh game;
    /// every save written here is stamped with it.
    /// </summary>
    public int              SaveFileVersion;

    #region POOLERS

    public GameObject       cardPrefab;

    public  GameObject          multiplierPrefab;

    public CardMultiplierAlt    cardMultiplierSlotAlt;

    #endregion

    [Header("Game Controls")]
    [Tooltip("Determines if cards can be moved once they've been set down")]
    public bool moveCards;
    [Tooltip("Determines if a card will spawn on a random column when a card is moved from column to column")]
    public bool spawnCards;

    [Header("Spawn Controls")]
    [Tooltip("Determines if a high card will spawn every given number of cards")]
    public bool spawnHighCards;
    /// <summary>
    /// Counts spawns since the last high-card spawn; it resets to 0 once it reaches
    /// highCardsTrigger and is persisted in saves and undo snapshots.
    /// </summary>
    [HideInInspector]
    public int hCCounter;

    /// <summary>
    /// While true, CheckGameOver reports no game over and Advance records no undo snapshot.
    /// </summary>
    [HideInInspector]
    public bool AnimationInProgress;

    public UndoButton UndoButton;
    [HideInInspector]
    public int undoAvailable;
    [HideInInspector]
    public bool lockCard;

    [SerializeField]
    GameObject              m_cardRefresh;

    #region TOUCH
    private bool            isDragging;

    private Transform       targetShape;
    private Card            targetScript;
    private GameObject      targetObject;
    #endregion

    private int             highScore;
    public int              totalScore;

    private float           lastTime;
    /// <summary>
    /// A touch must last longer than this many seconds before the card follows the finger or a
    /// release counts as a drop.
    /// </summary>
    private float           holdTime = .1f;

    /// <summary>
    /// World-space lift applied above the touch point so the dragged card stays visible above the
    /// finger.
    /// </summary>
    public float            pointerOffset = 2;

    /// <summary>
    /// Only x is used; it holds the running score that ChangeScore, the getters and the save code
    /// read.
    /// </summary>
    private Vector3         targetScore;

    private bool            runScore;

    private DiscardButton   discardB;

    /// <summary>
    /// Filled in Start with every Deck in the scene; index 0 is treated as the main deck for
    /// discards, refreshes and the game-over look-ahead.
    /// </summary>
    private Deck[]          deckCardSlot;
    [SerializeField]
    private Transform[]     defaultSlots = new Transform[4];

    private GameObject[]    cardStore;

    private Card            lastCard;

    // save files
    private MainSave        firstUndoMove = null;
    private MainSave        secondUndoMove = null;

    /// <summary>
    /// Set from the GUI pause event; while true, Update skips touch handling.
    /// </summary>
    public bool             BlockInput;

    public bool             EnablePowerUpPopups;

    /// <summary>
    /// When true, IncrementMultiplierMidAnimation skips bumping the multiplier display.
    /// </summary>
    public bool VFX2048MergeWithScore;
    private bool scoreAnimating2048 = false;

    [Header("Ad")]
    public static bool showAdOnRestart = false;
    public int gameRelaunchAdLimit = 3;

    [HideInInspector]
    public bool             endGame;

    //A multiplier only animates once when the frame is high enough
    private bool multiplierAnimating = false;

    /// <summary>
    /// Set when CheckGameOver finds no legal move; it stops CheckInput until SecondChanceReset
    /// clears it.
    /// </summary>
    public bool IsDeadEnd = false;

    [Header("Second Chance")]
    public int              secondChanceDestroyNo = 3;
    /// <summary>
    /// Limits the rewarded-video second chance to one use per GameManager lifetime.
    /// </summary>
    private bool            hadSecondChance = false;

    /// <summary>
    /// Invoked without a null check by ResetGame and SecondChanceReset, so at least one subscriber
    /// must exist before either runs.
    /// </summary>
    public Action           onGameReset;

    /// <summary>
    /// Only x is used, and only to seed the score from a save and to restore it on undo; live
    /// scoring goes through targetScore.
    /// </summary>
    private Vector2         score = Vector2.zero;

    [Header("Game Over Controls")]
    [Tooltip("The range to use when determining the random time between cards exploding")]
    public float[] timeRange = new float[2];

    [Tooltip("How long to wait after the last card has started exploding before switching to Lose Scene")]
    public float            waitTime = 2;
    [Tooltip("When to trigger game loss, atm the order is jumped by 3 for every card, so card 10 comes out to a little above -10")]
    public int loseOrder = -10;

    //Explosions
    public bool             MergeExplosions = true;
    public bool             PowerUpExplosions = true;

    [Header("Difficulty Scaling")]
    public int               startSpawnDeckCount;

    public int               sixCardDeckStartLvl;
    public int               sixCardDeckEndLvl;
    public int               sevenCardDeckStartLvl;
    public int               sevenCardDeckEndLvl;

    private bool            spawnDeckAnimating = false;

    [Tooltip("Sets the max number of cards on each column")]
    public int MaxColumnSize = 10;

    /// <summary>
    /// Card count per column; CheckGameOver compares it with MaxColumnSize, SecondChanceReset
    /// subtracts from it and BombColumn zeroes it.
    /// </summary>
    public int[] ColumnSize = new int[4];

    /// <summary>
    /// Per-column transform whose Card a drop or look-ahead is compared with; SecondChanceReset
    /// steps it to cardAbove and Undo or BombColumn reset it from defaultSlots.
    /// </summary>
    public Transform[]      slots = new Transform[4];

    [Header("Spawn Probabilities")]
    [Tooltip("Used to spawn the numbers with equal chance between them, this number determines the limit up to which numbers can go, setting it to -1 will enable the other spawning method")]
    public int              spawnEqual = -1;

    //The chances of spawning for each value of card, as they go up the next spawn must be higher
    public int[] spawnChances = new int[Global.cardsInDeck];

    [Tooltip("How many cards need to spawn before a high card spawn triggers")]
    public int highCardsTrigger = 4;
    [Tooltip("Which range of cards to consider when spawning high cards")]
    public int[] highCardsRange = new int[] { 7, 10 };

    [Tooltip("Max number of Undo power ups that can be collected")]
    public int MaxUndo = 2;

    /// <summary>
    /// A true entry makes CheckInput refuse drops onto that column; a successful drop sets it and
    /// BombColumn clears it.
    /// </summary>
    public bool[] lockCards = new bool[4];

    // for custom level
    static bool customSpawnCard;
    static List<int> customSpawnCards;
    static List<CardType> customSpawnCardTypes;
    static int customSpawnCount;

    /// <summary>
    /// Largest card value seen this session, raised only through CheckHighestValue; it scales the
    /// spawn roll and the high-card range.
    /// </summary>
    public static int highestValue = 1;

    [Space]
    public PowerUpPanel PowerUpPanel;

    public SpriteRenderer GameLogoOverlay;
    public SpriteRenderer GameLogo;

    public TextMeshPro CardsCount;

    /// <summary>
    /// Copies slots into defaultSlots before any gameplay moves them, sets the multiplier badge to
    /// 1 and subscribes to the GUI pause event so input can be blocked.
    /// </summary>
    void Awake()
    {
        instance = this;

        for (int i = 0; i < defaultSlots.Length; i++)
            defaultSlots[i] = slots[i];

        cardMultiplierSlotAlt.SetMultiplier(1);

        GUIMan.OnPause += OnPause;
    }
    void OnDisable()
    {
        GUIMan.OnPause -= OnPause;
    }

    void Start()
    {
        // Registers this manager with Global before the rest of Start, since the load code below
        // may rely on it.
        Global.instance.gameManger = instance;

        if (forceCrash)
        {
            Crashlytics.Crash();
        }
        GUIMan.DisplaySecondChance(false);
        // Keeps the logo colours in step with theme changes; the handler is removed in OnDestroy.
        Global.instance.themes.OnThemeSet += UpdateTheme;

        tutorialManager = FindObjectOfType<TutorialManager>();

        DalmevanSauce.OnGameStarted();

        Global.instance.themes.CheckNewThemeUnlocked();

        GameAnalytics.NewDesignEvent("Theme:" + Global.instance.themes.GetCurrentTheme().ThemeName);

        // Deck and discard references must be found before loading, because LoadSaveGame and
        // InitSpawnCards index into them.
        deckCardSlot    = FindObjectsOfType<Deck>();
        discardB        = FindObjectOfType<DiscardButton>();

        if (Global.IsGameModeRegular)
        {
            LoadSaveGame();
        }
        else
        {
            // Challenge mode never restores a save: the challenge is reset, fresh decks are
            // spawned and the undo count comes from the challenge definition.
            Challenge challenge = Global.instance.challenges.GetCurrentChallenge();
            challenge.Reset();

            InitSpawnCards();
            undoAvailable = challenge.undoAvailable;

            GUIMan.UpdateScore((int)score.x, highScore);
        }


        InitMultiplierUI();

        // Reset after the board is built so the spawn roll starts from the lowest range each
        // session.
        highestValue = 1;

        if (!TutorialManager.TutorialSeen)
        {
            tutorialManager.ShowTutorial(TutorialType.FirstGame);
        }

        
        // Challenge mode shows the remaining-card counter in place of the game logo and hides the
        // card refresh control.
        if (Global.IsGameModeChallenge)
        {
            CardsCount.gameObject.SetActive(true);
            this.GameLogo.gameObject.SetActive(false);
            m_cardRefresh.SetActive(false);
        }
        else
        {
            CardsCount.gameObject.SetActive(false);
            this.GameLogo.gameObject.SetActive(true);
            m_cardRefresh.SetActive(true);
        }
    }

    /// <summary>
    /// Each frame: handles touch input unless paused, and in timed challenges ticks the timer and
    /// shows the challenge panel once the challenge reports game over.
    /// </summary>
    void Update()
    {
        if (!BlockInput)
            CheckInput();

        if(Global.IsGameModeChallenge)
        {
            Challenge challenge = Global.instance.challenges.GetCurrentChallenge();

            if (challenge.challengeType == Challenge.ChallengeType.time)
            {
                challenge.ChallengeTimer();

                if (challenge.GameOver())
                {
                    PopupManager.Instance.ShowChallengePanel(challenge);
                }
            }
        }
    }

    /// <summary>
    /// Global.instance.themes is checked first because the theme system can already be gone while
    /// the scene is torn down.
    /// </summary>
    private void OnDestroy()
    {
        if (Global.instance.themes != null)
        {
            Global.instance.themes.OnThemeSet -= UpdateTheme;
        }
    }

    /// <summary>
    /// Check for save game option
    /// </summary>
    void LoadSaveGame()
    {
        // Restores a regular-mode game from the MainSave file and falls back to a fresh start with
        // XP 0, level 1, no undos and multiplier 1 when the file is missing, too old or throws
        // while loading.
        if (SaveGameSystem.DoesSaveGameExist("MainSave"))
        {
            var loadedMainSave = SaveGameSystem.LoadGame("MainSave") as MainSave;
            try
            {
                Debug.Log("LoadSave level : " + loadedMainSave.CurrentLevel);
                if(loadedMainSave.Version >= SaveFileVersion)
                {
                    // A save with a negative score at level 1 carries no board to restore, so only
                    // its XP, level, undo count and multiplier are kept and the board is rebuilt
                    // fresh.
                    if (loadedMainSave.score >= 0 || loadedMainSave.CurrentLevel > 1)
                    {
                        score = new Vector2(loadedMainSave.score, 0);
                        targetScore = new Vector3(loadedMainSave.score, 0, 0);
                        hCCounter = loadedMainSave.hCCounter;
                        discardB.LoadIn(loadedMainSave.discard);

                        Singleton<LevelSystem>.Instance.XPCount = loadedMainSave.XPCount;
                        Singleton<LevelSystem>.Instance.SetCurrentLevel(loadedMainSave.CurrentLevel);
                        Singleton<LevelSystem>.Instance.SetPowerupPoints(loadedMainSave.PowerupPoints);

                        undoAvailable = loadedMainSave.UndoCount;
                        UndoButton.UpdateUI(undoAvailable);

                        Debug.Log("Multiplier was: " + loadedMainSave.multiplier);

                       PlayerPrefsManager.SetScore(loadedMainSave.score);
                       PlayerPrefsManager.SetMultiplier(loadedMainSave.multiplier);

                        // load spawnCards
                        try
                        {
                            // Board loading is isolated: if rebuilding the decks or columns
                            // throws, only the decks are re-initialised and the rest of the loaded
                            // progress stands.
                            LoadSpawnCards(loadedMainSave);

                            LoadCards(loadedMainSave);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.Message + "  " + e.StackTrace);
                            InitSpawnCards();
                        }

                        // Undo snapshots are stored as separate save files; any failure here drops
                        // both so Undo cannot restore a partial history.
                        try
                        {
                            Debug.Log("First move: " + PlayerPrefs.GetString("FirstUndo"));
                            if (SaveGameSystem.DoesSaveGameExist("FirstUndo"))
                                firstUndoMove = SaveGameSystem.LoadGame("FirstUndo") as MainSave;

                            if (SaveGameSystem.DoesSaveGameExist("SecondUndo"))
                                secondUndoMove = SaveGameSystem.LoadGame("SecondUndo") as MainSave;

                            Debug.Log("Loaded FirstUndoMove. Score: " + firstUndoMove.score + ", Mulitplier: " + firstUndoMove.multiplier);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.Message + "  " + e.StackTrace);
                            firstUndoMove = null;
                            secondUndoMove = null;
                        }
                    } // there was something to be loaded
                    else
                    {
                        InitializeVariable(loadedMainSave.XPCount, loadedMainSave.CurrentLevel, loadedMainSave.UndoCount, loadedMainSave.multiplier);
                    }
                }
                else // file version is lower
                {
                    InitializeVariable(0,1,0,1);
                }
            }
            catch (Exception)
            {
                // load failed
                InitializeVariable(0, 1, 0, 1);
            }
        }
        else // no save file exists
        {
            InitializeVariable(0, 1, 0, 1);
        }

        // setup totalscore
        totalScore = PlayerPrefsManager.GetTotalScore();

        // get highscore again
        highScore = PlayerPrefsManager.GetHighScore();

        // update the UI text
        GUIMan.UpdateScore((int)score.x, highScore);
    }

    /// <summary>
    /// Handler for the theme-set event; it only recolours the logo background and foreground
    /// sprites.
    /// </summary>
    public void UpdateTheme(Theme theme)
    {
        GameLogoOverlay.color = theme.GameLogoPlaceHolderBG;
        GameLogo.color = theme.GameLogoPlaceHolderUI;
    }

    /// <summary>
    /// reset all variables to its initial value
    /// </summary>
    public void InitializeVariable(int XPCount, int level, int undoCount , int multiplier)
    {
        score = Vector2.zero;
        targetScore = Vector3.zero;

        hCCounter = 0;
        Singleton<LevelSystem>.Instance.XPCount = XPCount;
        Singleton<LevelSystem>.Instance.SetCurrentLevel(level);

        undoAvailable = undoCount;
        UndoButton.UpdateUI(undoAvailable);

        PlayerPrefsManager.SetScore(0);
        PlayerPrefsManager.SetMultiplier(multiplier);
        InitSpawnCards();
    }

    /// <summary>
    /// Wiggle transform of the body if card has merged with multiplier corner, only one wiggle runs at a time
    /// </summary>
    public void WiggleMultiplier()
    {
        if (!multiplierAnimating)
        {
            multiplierAnimating = true;
            cardMultiplierSlotAlt.transform.DOShakeScale(1.5f, 0.2f, 10, 90).OnComplete(() =>
            {
                multiplierAnimating = false;
            }
            );
        }


    }

    /// <summary>
    /// For the animation when 2048 card merges with multiplier
    /// </summary>
    public void AnimateMultiplier()
    {
        if(cardMultiplierSlotAlt != null)
        {
            if (Global.instance != null)
            {
                Global.instance.vibration.Vibrate2048();
                Global.instance.sound.Merge2048();
            }

            cardMultiplierSlotAlt.EnableBodyForAnimation();
            cardMultiplierSlotAlt.UpdateColor();
            cardMultiplierSlotAlt.SetTextForAnimation();


            Vector3 defaultPos = cardMultiplierSlotAlt.originPos;
            cardMultiplierSlotAlt.transform.DOMove(Vector3.back, 0);
            cardMultiplierSlotAlt.transform.DOScale(Vector3.zero, 0);
            cardMultiplierSlotAlt.transform.DOScale(4.2f, .3f).OnComplete(() =>
                {
                    cardMultiplierSlotAlt.transform.DOScale(4, .1f).OnComplete(() =>
                        {
                            cardMultiplierSlotAlt.transform.DORotate(Vector3.up * 90, .25f).SetDelay(.5f).OnComplete(() =>
                            {
                                // The value and text are swapped while the badge is edge-on so the
                                // change is hidden, then it turns back and after 0.5s shrinks to
                                // scale 1 and returns to originPos.
                                IncrementMultiplier();
                                IncrementMultiplierMidAnimation();
                                cardMultiplierSlotAlt.SetTextForAnimation();

                                cardMultiplierSlotAlt.transform.DORotate(Vector3.zero, .25f).OnComplete(() =>
                                {
                                    cardMultiplierSlotAlt.transform.DOScale(Vector3.one, .2f).SetDelay(.5f);
                                    cardMultiplierSlotAlt.transform.DOMove(defaultPos, .2f).SetDelay(.5f);
                                });
                            });
                        });
                }
            );
        }
    }
    #region Touch Manager

    /// <summary>
    /// Main touch input manager
    /// </summary>
    void CheckInput()
    {
        // After a dead end no input is processed until a second chance clears the flag.
        if (IsDeadEnd)
            return;


        bool startTouch = false;
        bool endTouch = false;

        Vector3 input = new Vector3();
        if (Input.touchCount > 0)
        {
            input = Input.touches[0].position;

            if (Input.touches[0].phase == TouchPhase.Began)
                startTouch = true;
            else if (Input.touches[0].phase == TouchPhase.Ended)
                endTouch = true;
        }

        if (startTouch)
        {
            if (!isDragging)
            {
                // A zero-direction 2D raycast from the touch's world point acts as a point pick of
                // whatever collider lies under the finger.
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(input), Vector2.zero, 100);
                if (hit.collider != null)
                {
                    if (hit.collider.tag == "Card" && hit.collider.transform.GetComponent<Card>())
                    {
                        targetScript = hit.collider.transform.GetComponent<Card>();

                        // Board cards can only be lifted when moveCards is on or the card above is
                        // tagged Hold; otherwise only non-activated deck cards can be dragged.
                        if (moveCards || (targetScript.cardAbove && targetScript.cardAbove.tag == "Hold"))
                        {
                            targetScript.ReactivateAboveBox();
                            isDragging = true;
                            targetShape = targetScript.transform;
                            // Unparenting lets the card move freely in world space while dragged.
                            targetShape.transform.parent = null;
                            if (targetScript.activated)
                                ChangeScore(-targetScript.TrueValue());
                        }
                        else if (!targetScript.activated)
                        {
                            isDragging = true;
                            targetShape = targetScript.transform;
                            targetShape.transform.parent = null;
                        }
                    }
                    else if (hit.collider.transform.GetComponent<DiscardButton>())   
                    {
                        DiscardButton discard = hit.collider.transform.GetComponent<DiscardButton>();
                        if (discard.clickable)
                        {
                            // A tap on the discard button discards the main deck's next card when
                            // the button is clickable.
                            discard.Discard(deckCardSlot[0].Discard());
                        }

                        // Independently of the discard, a non-empty count with an ad available
                        // starts the reward video flow.
                        if (discard.GetCount() > 0 && discard.CanWatchAdVideo())
                        {
                            discard.WatchRewardVideo();
                        }
                    }
                    else if (hit.collider.GetComponent<CardRefresh>())
                    {
                        Debug.Log("CardRefresh found");
                        CardRefresh refresh = hit.collider.GetComponent<CardRefresh>();
                        refresh.OnRefreshClick();
                    }
                }
            }
        }

        if (targetShape == null)
        {
            return;
        }

        // lastTime accumulates across frames from the press, so both following the finger and a
        // valid drop wait until the touch has lasted longer than holdTime.
        lastTime += Time.deltaTime;

        if (isDragging && lastTime > holdTime)
        {
            // A depth of 40 is passed as z so ScreenToWorldPoint projects onto the card plane.
            Vector3 pos = new Vector3(input.x, input.y, 40);
            targetShape.position = Camera.main.ScreenToWorldPoint(pos) + Vector3.up * pointerOffset;
            targetScript.isDragged = true;
        }

        if (endTouch)
        {
            if (lastTime > holdTime && isDragging)
            {
                targetScript.isDragged = false;

                // Only the first overlap result decides the drop target; the buffer holds at most
                // 9 colliders.
                Collider2D[] hits = new Collider2D[9];
                int hitCount = targetShape.transform.GetComponent<BoxCollider2D>().OverlapCollider(targetScript.collideLayers, hits);
                int hitCardCount = 0;
                bool canMerge = false;
                if (hits[0] != null)
                {
                    // Layer 8 holds drop targets; any other first hit, or none, sets hitCardCount
                    // to MaxColumnSize so the drop is treated as a full column and canMerge stays
                    // false.
                    if (hits[0].gameObject.layer == 8)
                    {
                        Card tempCard = hits[0].GetComponent<Card>();
                        if (tempCard != null)
                        {
                            hitCardCount = tempCard.Index;
                            // A merge is possible when values are equal or the dragged card is
                            // wild; for example a 5 dropped on a 5 gives canMerge true even at the
                            // column limit.
                            if (tempCard.value == targetScript.value || targetScript.Type == CardType.Wild)
                            {
                                canMerge = true;
                            }
                        }

                    }
                    else
                    {
                        hitCardCount = MaxColumnSize;
                        canMerge = false;
                    }
                }
                else
                {
                    hitCardCount = MaxColumnSize;
                    canMerge = false;
                }

                bool lockStatus = true;
                if (hitCount > 0 && hits[0] != null)
                {
                    Card tempCard = hits[0].GetComponent<Card>();
                    // lockStatus becomes false when the target's column is flagged in lockCards,
                    // which sends the card back below.
                    if (tempCard != null && lockCards.Length > tempCard.column && tempCard.column >= 0 && lockCards[tempCard.column])
                    {
                        lockStatus = false;
                    }
                }

                bool hitStatus = false;

                //Temporary Fix for Card value exceed multiplier issue
                if (hits != null && hits.Length > 0 && hits[0] != null && hits[0].gameObject.layer == 8)
                {
                    hitStatus = true;
                }

                if (lockStatus && hitCount > 0 && hitStatus)
                {
                    #region Normal Check
                    // Accepted when the target still has room (Index below MaxColumnSize) or the
                    // cards can merge.
                    if (hitCardCount < MaxColumnSize || canMerge)
                    {
                        Card tempCard = hits[0].GetComponent<Card>();
                        if (hits[0].tag == "Discard")
                        {
                            // A depleted discard pile returns the card to its deck; otherwise the
                            // move is recorded by Advance before the card is discarded and a
                            // replacement spawned.
                            if (hits[0].gameObject.GetComponent<DiscardButton>().IsDeplete())
                            {
                                lockCard = false;
                                targetScript.Reset();
                            }
                            else
                            {
                                if (Global.instance != null)
                                {
                                    Global.instance.vibration.VibrateDiscard();
                                    Global.instance.sound.Discard();
                                }

                                Advance();
                                hits[0].gameObject.GetComponent<DiscardButton>().Discard(targetScript.gameObject.transform);
                                CardSpawn();
                            }
                        }
                        else if (hits[0].tag != "Hold" && tempCard != null)
                        {
                            // A target with a valid column locks that column and activates the
                            // dropped card; a target without a column returns the card.
                            if (tempCard.column >= 0)
                            {
                                lockCards[tempCard.column] = true;
                                targetScript.Activate();
                            }
                            else
                            {
                                lockCard = false;
                                targetScript.Reset();
                            }
                        }

                        if (tempCard != null && tempCard.column != -1)
                        {
                            // Advance runs before CheckMergeCard so the undo snapshot holds the
                            // board as it was before this merge.
                            Advance();
                            targetScript.CheckMergeCard(tempCard, true);

                            // Merge points go to the level system's XP; the displayed score is not
                            // changed here.
                            int mergePoints = GetMergePoints(targetScript, hits[0].GetComponent<Card>());

                            Singleton<LevelSystem>.Instance.AddScore(mergePoints);

                            CardSpawn();
                        }
                    }
                    else
                    {
                        lockCard = false;
                        targetScript.Reset();
                    }
                    #endregion
                }
                else
                {
                    lockCard = false;
                    targetScript.Reset();
                }
            }

            // Drag state is cleared on every release, whether the drop was accepted or not, and
            // the hold timer restarts.
            isDragging = false;
            targetShape = null;
            targetScript = null;
            targetObject = null;
            lastTime = 0;
        }
    }

    /// <summary>
    /// Spawn a new card
    /// </summary>
    void CardSpawn()
    {
        PlayCardSpawnCheck(targetScript);
        if (spawnCards)
            SpawnCardBoard();
        CheckGameOver();
    }
    #endregion

    #region Card Functions

    /// <summary>
    /// Reset the deck and spawn 4 new cards
    /// </summary>
    public void InitSpawnCards()
    {
        cardStore = GameObject.FindGameObjectsWithTag("Card");
        if(cardStore != null && cardStore.Length > 0)
        {
            for(int i = 0; i < cardStore.Length; i++)
            {
                Destroy(cardStore[i]);
            }
        }

        for (int i = 0; i < deckCardSlot.Length; i++)
        {
            deckCardSlot[i].Init();
            SpawnCard(i, -1);
        }
    }
    /// <summary>
    /// Empties each deck's card list without destroying any board card.
    /// </summary>
    public void ClearSpawnCards()
    {
        for (int i = 0; i < deckCardSlot.Length; i++)
        {
            deckCardSlot[i].ClearCardsList();
        }
    }

    /// <summary>
    /// Load the save deck and spawncards
    /// </summary>
    /// <param name="save"></param>
    public void LoadSpawnCards(MainSave save)
    {
        string[] spawnCards = save.spawn;

        if (!spawnCards[0].Equals(string.Empty))
        {
            for (int i = 0; i < deckCardSlot.Length; i++)
            {
                deckCardSlot[i].Init();

                // Any Undo card type in the saved deck types sets UndoSpawned; entries that are
                // not integers are skipped by the empty catch.
                string[] types = save.SpawnCardTypes.Split(',');

                foreach (string t in types)
                {
                    try
                    {
                        if (int.Parse(t) == (int)CardType.Undo)
                        {
                            Singleton<LevelSystem>.Instance.UndoSpawned = true;
                        }
                    }
                    catch (Exception)
                    {

                    }
                    
                }

                deckCardSlot[i].ClearCardsList();
                deckCardSlot[i].LoadCard(cardPrefab, spawnCards[i].Split(','),1, save.SpawnCardTypes.Split(','), 1);
            }
        }
        else
        {
            InitSpawnCards();
        }
    }

    /// <summary>
    /// Picks the next card for deck index: challenge rules first, then the custom queue, then
    /// overrideVal, and when overrideVal is -1 a random value.
    /// </summary>
    public void SpawnCard(int index, int overrideVal)
    {
        if (Global.IsGameModeChallenge)
        {
            Challenge challenge = Global.instance.challenges.GetCurrentChallenge();
            if (challenge != null)
            {
                // A finished challenge spawns nothing; the result panel is shown only when
                // TurnsRemaining has gone negative, and cardsSpawned still increases.
                if (challenge.GameOver())
                {
                    if(challenge.TurnsRemaining < 0)
                    {
                        PopupManager.Instance.ShowChallengePanel(challenge);
                    }

                    challenge.cardsSpawned++;
                    return;
                }

                Debug.Log("Spawning Card");
                // Non-random challenges take a scripted card and return; random ones only count
                // the spawn and fall through to normal selection.
                if (!challenge.randomSpawn)
                {
                    deckCardSlot[index].SpawnCard(cardPrefab, challenge.GetNextSpawnCard());
                    return;
                }
                else
                    challenge.cardsSpawned++;
            }

        }
        
            

        if (customSpawnCard)
        {
            if(customSpawnCount > 0)
            {
                // The post-decrement walks the queue from the front: with 3 queued cards the
                // indices are 0, 1 and 2, and the flag is cleared on the next call.
                int customIndex = customSpawnCards.Count - customSpawnCount--;

                CardType cardType = CardType.Normal;

                if (customSpawnCardTypes != null)
                    cardType = customSpawnCardTypes[customIndex];

                deckCardSlot[index].SpawnCard(cardPrefab, customSpawnCards[customIndex], cardType);
                return;
            }
            else
            {
                customSpawnCard = false;
            }
        }

        int tempOverrideVal = overrideVal;

        if (overrideVal == -1)
        {
            tempOverrideVal = 1;

            if (spawnEqual < 0)
            {
                // Integer Range excludes the top, so with highestValue 1 the roll is 0 to 99; with
                // thresholds of, say, 0 and 50, a roll of 60 passes both and gives value 2, while
                // a roll of 0 passes none and keeps value 1.
                float randomIndex = UnityEngine.Random.Range(0, highestValue * 100);

                for (int i = 0; i < spawnChances.Length; i++)
                {
                    if (randomIndex > spawnChances[i])
                        tempOverrideVal = i + 1;
                }
            }
            else
            {
                tempOverrideVal = GetRandomCardValue();
            }
            
        }

        deckCardSlot[index].SpawnCard(cardPrefab, tempOverrideVal);
    }

    /// <summary>
    /// Integer Range excludes its upper bound, so this returns 1 to 6.
    /// </summary>
    public static int GetRandomCardValue()
    {
        var maxValue = 6;

        return UnityEngine.Random.Range(1, maxValue + 1);
    }

    /// <summary>
    /// Spawn new card on the deck
    /// </summary>
    /// <param name="d"></param>
    public void DeckSpawnCheck(Deck d)
    {
        for (int i = 0; i < deckCardSlot.Length; i++)
        {
            if (deckCardSlot[i] == d)
            {
                SpawnCard(i, -1);
            }
        }
    }

    /// <summary>
    /// Spawn HC after 4 cards are spawned
    /// </summary>
    /// <param name="card"></param>
    public void PlayCardSpawnCheck(Card card)
    {
        Deck d = card.GetSpawnDeck();

        for (int i = 0; i < deckCardSlot.Length; i++)
        {
            if (deckCardSlot[i] == d)
            {
                deckCardSlot[i].RemoveCardFromDeck(card);

                if (spawnHighCards)
                {
                    hCCounter++;

                    int overrideVal = -1;

                    if (hCCounter >= highCardsTrigger)
                    {
                        hCCounter = 0;

                        //There is a range this card can randomly appear
                        if (highestValue >= highCardsRange[0] && highestValue <= highCardsRange[1])
                        {
                            overrideVal = UnityEngine.Random.Range(highCardsRange[0], highestValue);
                        }
                        else if (highestValue > highCardsRange[1])
                        {
                            // Above the range top the draw covers 7 to 9 with the defaults,
                            // because the upper bound is excluded.
                            overrideVal = UnityEngine.Random.Range(highCardsRange[0], highCardsRange[1]);
                        }
                    }

                    SpawnCard(i, overrideVal);
                }
                else
                {
                    SpawnCard(i, -1);
                }
            }
        }
    }
    /// <summary>
    /// Spawn a new card on one of the columns
    /// </summary>
    public void SpawnCardBoard()
    {
        float randomIndex = UnityEngine.Random.Range(0, highestValue * 100);
        int value = 1;

        for (int i = 0; i < spawnChances.Length; i++)
        {
            if (randomIndex > spawnChances[i])
                value = i + 1;
        }

        GameObject obj = Instantiate(cardPrefab, slots[UnityEngine.Random.Range(0, slots.Length)].position, Quaternion.identity);

        Card tempCard = obj.GetComponent<Card>();
        tempCard.SetValue(value);

        Collider2D[] hits = new Collider2D[9];

        int hitCount = obj.GetComponent<BoxCollider2D>().OverlapCollider(tempCard.collideLayers, hits);

        if (hitCount > 0)
        {
            tempCard.Activate();

            tempCard.CheckMergeCard(hits[0].transform.GetComponent<Card>(), true);
        }

    }

    #endregion

    /// <summary>
    /// Only ever raises the static maximum; it is lowered only by the reset to 1 in Start.
    /// </summary>
    public static void CheckHighestValue(int value)
    {
        if(value > highestValue)
            highestValue = value;
    }

    /// <summary>
    /// scoresheet for Chain mechanics
    /// </summary>
    /// <param name="placedCard"> the card dropped from hand </param>
    /// <param name="above"> card above placedCard </param>
    /// <returns></returns>
    public int GetMergePoints(Card placedCard, Card above)
    {
        int mergePoints = 0;
        int mergeMulti = 1;

        int currentCardValue = 0;

        Card topCard = new Card();

        GameObject[] objs = GameObject.FindGameObjectsWithTag("Card");
        List<Card> sortCards = new List<Card>();

        if(objs == null )
        {
            Debug.Log("Objs was null");
            return 0;
        }

        if(objs.Length == 0)
        {
            Debug.Log("Objs was empty");
            return 0;
        }

        for(int i = 0; i < objs.Length; i++)
        {
            Card tCard = objs[i].GetComponent<Card>();

            // topCard ends as the last matching card in scene search order, not in sorted order,
            // and is used only as the diamond effect's start position.
            if (tCard != null && tCard.column == above.column)
            {
                sortCards.Add(tCard);
                topCard = tCard;
            }
        }

        if (sortCards.Count > 1)
        {
            sortCards = sortCards.OrderByDescending(card => card.order).ToList();
        }

        currentCardValue = placedCard.value;

        for (int i = 0; i < sortCards.Count; i++)
        {
            if (placedCard == sortCards[i])
                continue;

            // A wild card in the column matches any value, and a wild placed card matches any card
            // with a positive value.
            if (sortCards[i].value == currentCardValue || sortCards[i].Type ==  CardType.Wild ||  (placedCard.Type == CardType.Wild && sortCards[i].value > 0))
            {
                // Each link is worth TrueValue * 2 * its position: a placed 3 meeting a 3, 4 and 5
                // scores their true values times 2, 4 and 6, and mergeMulti ends at 4.
                mergePoints += sortCards[i].TrueValue() * 2 * mergeMulti;

                mergeMulti++;
                currentCardValue++;
            }
            else
            {
                break;
            }
        }
        Debug.Log("MULTI: " + mergeMulti);

        if (Global.UseAB(PlayerCohorts.InGameCurrency) || Global.UseAB(PlayerCohorts.ChallengesAndRewards))
        {
            // mergeMulti reaches 6 only after five chained matches, which grants the
            // five-card-merge diamond bonus to players in the listed test cohorts.
            if (mergeMulti >= 6)
            {
                m_currencyManager.GainDiamonds(m_currencyManager.diamondsOn5CardMerge);
                m_currencyManager.DiamondsVFX(m_currencyManager.m_diamondObj, m_currencyManager.diamondsOn5CardMerge, topCard.transform.position, m_currencyManager.m_transInGameScore.transform, false);
            }
        }

        return mergePoints;
    }

    #region Score Manager

    /// <summary>
    /// Change score by <code>multiplier * s</code>
    /// In challenge mode, the multiplier only applies if the challenge enables it
    /// </summary>
    /// <param name="s">amount of points </param>
    public void ChangeScore(int s)
    {
        if(Global.IsGameModeChallenge)
        {
            int multiplier = 1;
            if (Global.instance.challenges.GetCurrentChallenge().enableMultiplier)
            {
                multiplier = PlayerPrefsManager.GetMultiplier();
            }

            // Negative s, from lifting an activated card, lowers the score by the same scaled
            // amount.
            targetScore = new Vector3(targetScore.x + s * multiplier, 0);

            GUIMan.UpdateScore((int)targetScore.x);

            Global.instance.challenges.CheckChallengesCompleted();

            Challenge challenge = Global.instance.challenges.GetCurrentChallenge();

            if(challenge.IsComplete())
            {
                PopupManager.Instance.ShowChallengePanel(challenge);
            }
        }
        else
        {
            // Example: s of 8 with multiplier 2 adds 16 to the score and to totalScore.
            int tempMul = s * PlayerPrefsManager.GetMultiplier();

            targetScore = new Vector2(targetScore.x + tempMul, 0);

            PlayerPrefsManager.SetScore((int)targetScore.x);

            totalScore += tempMul;

            if ((int)targetScore.x > highScore)
            {
                highScore = (int)targetScore.x;
                PlayerPrefsManager.SetHighScore(highScore);
            }

            GUIMan.UpdateScore((int)targetScore.x);

            Global.instance.themes.CheckNewThemeUnlocked();
        }
    }
    /// <summary>
    /// Spawn and prepare the multiplier
    /// </summary>
    /// <param name="value">that's the target visual value , not the next value</param>
    public void SpawnMultiplier(int value, Vector3 position)
    {
        GameObject obj = Instantiate(multiplierPrefab, position, Quaternion.identity);
        obj.GetComponent<Multiplier>().Activate(value);
    }
    /// <summary>
    /// Replenish the discard pile and show the logo overlay
    /// </summary>
    [ContextMenu("IncrementMultiplier")]
    public void IncrementMultiplier()
    {
        discardB.FullReplenish();
        GameLogoOverlay.gameObject.SetActive(true);

    }
    /// <summary>
    /// Update the selected multiplier
    /// </summary>
    public void IncrementMultiplierMidAnimation()
    {
        if (!VFX2048MergeWithScore)
        {
            cardMultiplierSlotAlt.IncrementMultiplier();
        }
    }
    /// <summary>
    /// Initialize multiplier UI on menu
    /// </summary>
    public void InitMultiplierUI()
    {
        GameLogoOverlay.color = Global.instance.themes.GetCurrentTheme().GameLogoPlaceHolderBG;

        GameLogoOverlay.gameObject.SetActive(true);

        cardMultiplierSlotAlt.SetMultiplier(PlayerPrefsManager.GetMultiplier());
    }

    #endregion

    #region Game Over

    /// <summary>
    /// Calculate the movable card and determine if gameover triggers or activates
    /// </summary>
    /// <returns></returns>
    public bool CheckGameOver()
    {
        // Once set, endGame is returned unchanged until a second chance, bomb or reload clears it.
        if(endGame)
        {
            return endGame;
        }

        if (AnimationInProgress)
            return false;

        bool status = true;

        for (int i = 0; i < ColumnSize.Length; i++)
        {
            if (ColumnSize[i] < MaxColumnSize)
            {
                status = false;
            }
        }

        if(status)
        {
            Card deckCard = deckCardSlot[0].GetNextCard();

            // With every column full and no next deck card, nothing can be played, so status stays
            // true.
            if (deckCard != null)
            {
                //A wild card can merge with anything, so it never causes a game over
                if (deckCard.Type == CardType.Wild)
                {
                    status = false;
                }
                else
                {
                    for (int i = 0; i < slots.Length; i++)
                    {
                        Card slotCard = slots[i].GetComponent<Card>();

                        if (slotCard != null && slotCard.value == deckCard.value)
                        {
                            status = false;
                        }
                    }
                }
            }
        }

        if (status)
        {
            endGame = true;
            IsDeadEnd = true;

            // A dead end opens the paid second-chance offer rather than ending the game at once;
            // EndGame runs only if the player declines or the video fails.
            GUIMan.BuyDisplaySecondChance(true);
            Global.instance.sound.GameOver();
        }
        else
        {
            endGame = false;
        }

        return endGame;
    }

    /// <summary>
    /// Run end-game event and show the lose menu
    /// </summary>
    public void EndGame()
    {
        GUIMan.DisplaySecondChance(false);
  
        GUIMan.AdFreeDisplaySecondChance(false);

        GUIMan.BuyDisplaySecondChance(false);

        DalmevanSauce.OnGameFinished((int)targetScore.x);

        Global.instance.socialMan.UploadHighScore((long)targetScore.x);

        // reset level
        Singleton<LevelSystem>.Instance.SetCurrentLevel(Singleton<LevelSystem>.Instance.CurrentLevel);

        // The reset save is written before the explosions, so quitting during them cannot reload
        // the lost board.
        ResetGame();

        Global.GameSessionComplete();

        StartCoroutine(RandomExplode(0));
    }
    /// <summary>
    /// Coroutine to have a delay on the game over events for explosions
    /// </summary>
    /// <returns></returns>
    IEnumerator RandomExplode(int i)
    {
        yield return new WaitForEndOfFrame();

        cardStore = GameObject.FindGameObjectsWithTag("Card");

        for(int x = 0; x < cardStore.Length; x++)
        {
            if (cardStore[x] != null)
            {
                Card tCard = cardStore[x].GetComponent<Card>();
                if (tCard != null)
                {
                    tCard.GameOver();
                }
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(timeRange[0], timeRange[1]));
        }

        yield return new WaitForSeconds(waitTime);

        GUIMan.DisplayLoseMenu();

        if (StoredIAPData.PremiumAll == 0 && DalmevanSauce.IsInterstitialAvailable())
        {
            DalmevanSauce.ShowInterstitial(() =>
            {

            }, false);
        }
    }
    /// <summary>
    /// Activated when player selects the yes option in WatchVideoSecondChance
    /// </summary>
    public void WatchSecondChanceVideo()
    {
        if(hadSecondChance)
        {
            return;
        }

        if (!hadSecondChance)
            hadSecondChance = true;

        GUIMan.DisplaySecondChance(false);
        GUIMan.BuyDisplaySecondChance(false);

        if (DalmevanSauce.IsRewardedVideoAvailable())
        {
            DalmevanSauce.ShowRewardedVideo((watchedFullVideo) =>
            {
                if (watchedFullVideo)
                {
                    SecondChanceReset();
                }
                else
                {
                    Debug.Log("User didn't complete RV");
                    EndGame();
                }
            });
        }
        else
        {
            Debug.Log("RV not available");
            EndGame();
        }
    }

    /// <summary>
    /// Second chance without an ad: hides the ad-free prompt and revives the board.
    /// </summary>
    public void NoAdSecondChance()
    {
        GUIMan.AdFreeDisplaySecondChance(false);
        SecondChanceReset();
    }

    /// <summary>
    /// Spends one stored revive from StoredIAPData before reviving.
    /// </summary>
    public void UseSecondChanceToken()
    {
        GUIMan.BuyDisplaySecondChance(false);
        StoredIAPData.ReviveUses--;

        SecondChanceReset();
    }

    /// <summary>
    /// Invoked when during gameover player decides to continue and clear up some cards
    /// </summary>
    void SecondChanceReset()
    {
        Card[] removedCards = new Card[secondChanceDestroyNo * slots.Length];
        int cardCount = 0;

        for (int i = 0; i < slots.Length; i++)
        {
            for (int j = 0; j < secondChanceDestroyNo; j++)
            {
                Card tempCard = slots[i].GetComponent<Card>();
                slots[i] = tempCard.cardAbove.transform;
                removedCards[cardCount++] = tempCard;

                // Colliders are switched off at once so removed cards cannot be hit while they
                // wait to explode.
                tempCard.DeactivateBox();
                tempCard.ReactivateAboveBox();
            }

            ColumnSize[i] -= secondChanceDestroyNo;
        }

        IsDeadEnd = false;
        onGameReset();


        // The cards explode over time in DestroyCards; endGame stays true until the last one,
        // which keeps CheckGameOver returning true meanwhile.
        StartCoroutine(DestroyCards(removedCards));
    }
    IEnumerator DestroyCards(Card[] cards)
    {
        yield return new WaitForEndOfFrame();

        for (int x = 0; x < cards.Length; x++)
        {
            if (cards[x] != null)
            {
                cards[x].GameOver();
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(timeRange[0], timeRange[1]));
        }

        endGame = false;
    }

    #endregion

    /// <summary>
    /// Restart the scene
    /// </summary>
    public void RestartGame()
    {
        if(!Global.UseAB("NoFSRestart"))
           showAdOnRestart = true;

        if (!Global.IsGameModeChallenge)
            ResetGame();

        LvlMan.LoadGame();

        DalmevanSauce.OnGameFinished((int)targetScore.x);
    }

    /// <summary>
    /// Reset the game to default
    /// </summary>
    public void ResetGame()
    {
        MainSave save = new MainSave();
        save.score = 0;
        save.multiplier = PlayerPrefsManager.GetMultiplier();
        save.hCCounter = 0;
        save.discard = 0;
        save.UndoCount = 0;
        save.CurrentLevel = Singleton<LevelSystem>.Instance.CurrentLevel;
        save.XPCount = 0;
        save.Version = SaveFileVersion;

        for (int i = 0; i < save.spawn.Length; i++)
        {
            save.spawn[i] = "1";
        }
        for (int i = 0; i < save.slots.Length; i++)
        {
            save.slots[i] = ",";
        }

        SaveGameSystem.SaveGame(save, "MainSave");

        onGameReset();
    }

    /// <summary>
    /// Wipe all player data and write a default save
    /// </summary>
    public void WipeData()
    {
        PlayerPrefs.DeleteAll();

        MainSave save = new MainSave();
        save.score = 0;
        save.multiplier = 1;
        save.hCCounter = 0;
        save.discard = 0;
        save.UndoCount = 0;
        save.CurrentLevel = 1;
        save.XPCount = 0;
        save.Version = SaveFileVersion;

        for (int i = 0; i < save.spawn.Length; i++)
        {
            save.spawn[i] = "1";
        }
        for (int i = 0; i < save.slots.Length; i++)
        {
            save.slots[i] = ",";
        }

        SaveGameSystem.SaveGame(save, "MainSave");
    }

    /// <summary>
    /// Serialises each column from its slot card, values and types as separate strings; columns
    /// whose slot has no Card keep the save's defaults.
    /// </summary>
    void CollectCards(MainSave save)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null)
            {
                Card lastCard = slots[i].gameObject.GetComponent<Card>();

                if (lastCard != null)
                {
                    save.slots[i] = "" + lastCard.CollectColumn();
                    save.SlotsCardTypes[i] = "" + lastCard.CollectColumnTypes();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds each column from its saved string, skipping the first comma-separated entry and
    /// instantiating one card per remaining entry at the column's slot.
    /// </summary>
    void LoadCards(MainSave save)
    {

        for (int i = 0; i < slots.Length; i++)
        {

            string[] tempSlots = save.slots[i].Split(',');
            string[] tempTypes = save.SlotsCardTypes[i].Split(',');

            for (int x = 1; x < tempSlots.Length; x++)
            {
                GameObject obj = Instantiate(cardPrefab, slots[i].position, Quaternion.identity);
                lastCard = obj.GetComponent<Card>();
                lastCard.SetValue(int.Parse(tempSlots[x]));

                if (tempTypes != null)
                {
                    var stringType = tempTypes[x];

                    if (!string.IsNullOrEmpty(stringType))
                    {
                        // Types are stored as the integer of CardType; an empty type entry leaves
                        // the card's default type.
                        lastCard.Type = (CardType)int.Parse(stringType);

                        if (lastCard.Type == CardType.Undo)
                            Singleton<LevelSystem>.Instance.UndoSpawned = true;
                    }
                }
                

                lastCard.Activate();

                // Passing false to CheckMergeCard stacks the restored card onto the slot card as
                // the save is replayed.
                lastCard.CheckMergeCard(slots[i].gameObject.GetComponent<Card>(), false);
            }

        }
    }

    /// <summary>
    /// Copies score, multiplier, XP, level, high-card counter, discard count, power-up points, undo
    /// count and deck contents into save; used for both the main save and undo snapshots.
    /// </summary>
    void PopulateSaveGame(MainSave save)
    {
        save.score = (int)targetScore.x;
        save.multiplier = PlayerPrefsManager.GetMultiplier();
        save.XPCount = Singleton<LevelSystem>.Instance.XPCount;
        save.CurrentLevel = Singleton<LevelSystem>.Instance.CurrentLevel;
        save.hCCounter = hCCounter;
        save.discard = discardB.GetCount();
        save.PowerupPoints = Singleton<LevelSystem>.Instance.GetPowerupPoints();
        save.UndoCount = undoAvailable;

        for (int i = 0; i < deckCardSlot.Length; i++)
        {
            save.spawn[i] = "" + deckCardSlot[i].GetCards();
            // SpawnCardTypes is a single field, so after the loop it holds the last deck's types.
            save.SpawnCardTypes = deckCardSlot[i].GetCardTypes();
        }

        if (Global.IsGameModeRegular)
        {
            PlayerPrefsManager.SetTotalScore(totalScore);
        }
    }

    void OnApplicationQuit()
    {
        SaveGame();
    }
    /// <summary>
    /// Triggered when quitting the game, save the current progress on PlayerPrefs
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveGame();
        }
    }

    public bool m_saving = false;

    /// <summary>
    /// Regular mode only, and only in one of the three game scenes; at game over just the level is
    /// kept, otherwise the full board, and both undo snapshots are saved to their own files.
    /// </summary>
    public void SaveGame()
    {
        if (Global.GameMode == Global.eGameMode.challenge)
            return;

        m_saving = true;

        Debug.Log("SAVING");

        string currentScene = SceneManager.GetActiveScene().name;

        if (currentScene == "2_Game_Phone" || currentScene == "2_Game_X" || currentScene == "2_Game_Pad")
        {
            Debug.Log("App Paused");

            MainSave saveFile = MainSave.GetEmptySave();

            if (endGame)
            {
               saveFile.CurrentLevel = Singleton<LevelSystem>.Instance.CurrentLevel;
            }
            else
            {
                PopulateSaveGame(saveFile);
                CollectCards(saveFile);
                saveFile.CurrentLevel = Singleton<LevelSystem>.Instance.CurrentLevel;
                saveFile.XPCount = Singleton<LevelSystem>.Instance.XPCount;
                saveFile.UndoCount = undoAvailable;
            }

            saveFile.Version = SaveFileVersion;

            if (firstUndoMove != null)
            {
                SaveGameSystem.SaveGame(firstUndoMove, "FirstUndo");
            }

            if (secondUndoMove != null)
            {
                SaveGameSystem.SaveGame(secondUndoMove, "SecondUndo");
            }

            SaveGameSystem.SaveGame(saveFile, "MainSave");

            Debug.Log("game progress saved");
        }

        m_saving = false;
    }
    /// <summary>
    /// Give one more Undo Power Up if someone watches one full video
    /// </summary>
    public void AddUndo()
    {
        if (undoAvailable < MaxUndo) 
        {
            Debug.LogWarning("Undo Reward added");
            undoAvailable++;
        }
        else
        {
            Debug.LogError("Critial Issue : Undo Reward video watched with UndoAvailable = " + undoAvailable);
        }

        UndoButton.UpdateUI(undoAvailable);
    }
    /// <summary>
    /// Undo last hand with Undo Power up, loads the second previous save file
    /// </summary>
    public void Undo()
    {
        if (undoAvailable > 0)
        {
            if (firstUndoMove != null)
            {
                undoAvailable--;

                // Destroy takes effect at the end of the frame, so the old cards still exist while
                // LoadCards instantiates the restored ones.
                GameObject[] cards = GameObject.FindGameObjectsWithTag("Card");

                foreach (GameObject card in cards)
                {
                    Destroy(card);
                }

                for (int i = 0; i < defaultSlots.Length; i++)
                {
                    slots[i] = defaultSlots[i];
                    slots[i].GetComponent<BoxCollider2D>().enabled = true;
                }

                hCCounter = firstUndoMove.hCCounter;

                score.x = firstUndoMove.score;
                targetScore.x = firstUndoMove.score;
                Debug.Log("Undo score: " + firstUndoMove.score);

                if (Global.IsGameModeRegular)
                {
                    PlayerPrefsManager.SetScore(firstUndoMove.score);
                    Debug.Log("Setting multiplier to : " + firstUndoMove.multiplier);
                    PlayerPrefsManager.SetMultiplier(firstUndoMove.multiplier);
                }

                cardMultiplierSlotAlt.SetMultiplier(firstUndoMove.multiplier);

                GUIMan.UpdateScore((int)targetScore.x);

                // Discards are replenished only when the current count is higher than the
                // snapshot's.
                if (discardB.GetCount() > firstUndoMove.discard)
                {
                    discardB.Replenish();
                }

                
                try
                {
                    LoadCards(firstUndoMove);

                    LoadSpawnCards(firstUndoMove);
                }
                catch (Exception e)
                {
                    Debug.Log("Error : " + e);
                }
                

                // Shifting the history means two undos can be taken in a row; a third fails until
                // another move is recorded.
                firstUndoMove = secondUndoMove;
                secondUndoMove = null;
            }
            else
            {
                Debug.Log("Undo cannot find prevous moves");
            }
        }
        UndoButton.UpdateUI(undoAvailable);

    }

    /// <summary>
    /// Explode a column
    /// </summary>
    /// <param name="columnID"></param>
    public void BombColumn(int columnID)
    {
        int points = 0;

        if (columnID >= 0 && columnID < ColumnSize.Length)
        {
            List<Card> removedCards = new List<Card>();

            GameObject[] cards = GameObject.FindGameObjectsWithTag("Card");

            for (int i = cards.Length - 1; i >= 0; i--)
            {
                Card card = cards[i].GetComponent<Card>();

                if (card != null && card.column == columnID)
                {
                    points += card.TrueValue();

                    removedCards.Add(card);
                }
            }

            ChangeScore(points);
            // ChangeScore applies the multiplier itself, so the XP award scales points by the
            // multiplier explicitly to match.
            Singleton<LevelSystem>.Instance.AddScore(points * PlayerPrefsManager.GetMultiplier());

            lockCards[columnID] = false;
            ColumnSize[columnID] = 0;
            slots[columnID] = defaultSlots[columnID];
            Card tempCard = slots[columnID].GetComponent<Card>();
            tempCard.ReactivateBox();

            StartCoroutine(DestroyCardsByBomb(removedCards.ToArray(), tempCard));
        }
    }

    /// <summary>
    /// Explodes the bombed cards with random gaps, then removes the slot glow and clears endGame.
    /// </summary>
    IEnumerator DestroyCardsByBomb(Card[] cards, Card slot)
    {
        yield return new WaitForEndOfFrame();

        for (int x = 0; x < cards.Length; x++)
        {
            if (cards[x] != null)
            {
                cards[x].GameOver();
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(timeRange[0], timeRange[1]));
        }

        slot.DisableGlow();

        endGame = false;
    }

    /// <summary>
    /// In challenge mode refreshes the remaining-card counter; otherwise, with popups enabled,
    /// introduces at most one new power-up per spawn.
    /// </summary>
    public void OnCardSpawn(CardType type)
    {
        if(Global.IsGameModeChallenge)
        {
            Challenge challenge = Global.instance.challenges.GetCurrentChallenge();

            if (challenge != null)
                CardsCount.text = challenge.CardsRemaining.ToString();
        }
        else if (EnablePowerUpPopups)
        {
            if (type == CardType.Bomby && !PowerUpPanel.BombIntroduced)
            {
                PopupManager.Instance.ShowPowerupPanel(CardType.Bomby);
            }
            else if (type == CardType.Undo && !PowerUpPanel.UndoIntroduced)
            {
                PopupManager.Instance.ShowPowerupPanel(CardType.Undo);
            }
            else if (type == CardType.Wild && !PowerUpPanel.WildIntroduced)
            {
                PopupManager.Instance.ShowPowerupPanel(CardType.Wild);
            }
        }
    }

    /// <summary>
    /// Snapshots the state before a move into the undo history, skipped once the game is over or
    /// while an animation runs.
    /// </summary>
    public void Advance()
    {
        if (!CheckGameOver() && !AnimationInProgress)
        {
            secondUndoMove = firstUndoMove;
            firstUndoMove = new MainSave();
            PopulateSaveGame(firstUndoMove);
            CollectCards(firstUndoMove);
        }
    }

    public void RefreshCard()
    {
        deckCardSlot[0].RefreshCards();
    }

    public void UpdateGameLogoColor()
    {
        GameLogoOverlay.gameObject.SetActive(true);

        cardMultiplierSlotAlt.UpdateValue();
    }

    /// <summary>
    /// The multiplier is stored in PlayerPrefsManager; this manager keeps no copy of its own.
    /// </summary>
    public int GetMultiplier()
    {
        return PlayerPrefsManager.GetMultiplier();
    }


    public int GetAvailableUndo()
    {
        return undoAvailable;
    }

    public int GetHighScore()
    {
        return highScore;
    }

    public int GetScore()
    {
        // Reports the live score in targetScore.x rather than the score field used for loading.
        return (int)targetScore.x;
    }

    void OnPause(bool pause)
    {
        BlockInput = pause;
    }

    /// <summary>
    /// Queues scripted spawn values, with optional matching types, for SpawnCard to use before
    /// random spawning; the statics outlive the scene.
    /// </summary>
    public void SetCustomSpawnCards(List<int> newCards, List<CardType> newCardTypes)
    {
        customSpawnCard = true;
        customSpawnCards = newCards;
        customSpawnCount = customSpawnCards.Count;
        customSpawnCardTypes = newCardTypes;
    }
}
