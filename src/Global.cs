/*
 * A scene-persistent singleton that links the game's managers together. It holds the game mode, a
 * session count stored in PlayerPrefs, and a flag, refreshed by a polling coroutine, that says
 * whether a rewarded ad is available. Other components register themselves on the instance, and
 * the currency methods forward to whichever CurrencyManager registered last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Global : MonoBehaviour 
{
	public static Global instance;
	public LevelManager levelManager;
	public VibrationManager vibration;
	public SoundSystem sound;
    public SocialMan socialMan;
    public InAppPurchase IAP;
    public ChallengeManager challenges;
	public CurrencyManager currencyManager;
	public GUIMan GUIMan;

    [HideInInspector]
    public GameManager gameManger;
    [HideInInspector]
    public ThemeSelector themes;

    public static int cardsInDeck = 11;
	public static int gameRelaunch;
	static string gameSessionKey = "GameSession";
	static int gameSessions;

    [HideInInspector]
    public bool enableDalmevanAB = false;

	[HideInInspector]
	public bool startGameWithThemeUI = false;

    [HideInInspector]
    public bool m_cameFromChallenge = false;

    public enum eGameMode
    {
        regular = 0,
        challenge = 1
    };

    IEnumerator networkCheckCoroutine;
    public float networkCheckTimer = 1f;

    public static eGameMode GameMode { get; set; }
    public static bool IsGameModeRegular { get { return GameMode == eGameMode.regular; } }
    public static bool IsGameModeChallenge { get { return GameMode == eGameMode.challenge; } }

    public static bool DalmevanAdAvailable { get; private set; }

    void Awake () 
	{
        // The first instance survives scene loads. Any later copy destroys its own GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }

        enableDalmevanAB = false;

        // With no saved key, the count stays at the static default of 0.
        if (PlayerPrefs.HasKey(gameSessionKey)) {
			gameSessions = PlayerPrefs.GetInt(gameSessionKey);
		}
	}

    private void Start()
    {
        Application.targetFrameRate = 120;
        StartCoroutine(NetworkAdCheck());
    }

    private void OnDestroy()
    {
        StopCoroutine(NetworkAdCheck());
    }

    // Update is called once per frame
    void Update ()
    {
		if (Input.GetKeyDown(KeyCode.Escape))
        {
			Application.Quit();
		}
	}

    /// <summary>
    /// Polls forever. The first check happens only after one full wait, so DalmevanAdAvailable is
    /// false for that first interval. When the device is offline, the SDK isn't queried.
    /// </summary>
    public IEnumerator NetworkAdCheck()
    {
        while(true)
        {
            yield return new WaitForSeconds(networkCheckTimer);
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                DalmevanAdAvailable = false;
            }
            else
            {
                DalmevanAdAvailable = DalmevanSauce.IsRewardedVideoAvailable();
            }
        }
    }

    public static void GameSessionComplete()
    {
        // Each completed session is saved right away, so the count survives a quit.
        gameSessions++;

        PlayerPrefs.SetInt(gameSessionKey, gameSessions);
    }

    public static int GetGameSession() {
		return gameSessions;
	}

    /// <summary>
    /// Generates a unique string.
    /// </summary>
    /// <returns>The UID.</returns>
    public static string GenerateUID() {
		// Formats the local clock's tick count, counted in 100-nanosecond units, as lowercase hex;
		// for example, 255 ticks gives "ff".
		return System.DateTime.Now.Ticks.ToString ("x");
	}

	public void StartGameWithThemeUI()
	{
		// The flag is set before loading so it is already set when the game loads.
		startGameWithThemeUI = true;
		levelManager.LoadGame ();
    }

    public void SetGameModeChallenge()
    {
        GameMode = eGameMode.challenge;
    }

    public void SetGameModeRegular()
    {
        GameMode = eGameMode.regular;
    }

    public static bool UseAB(string abName)
    {
        // Needs the instance to exist. It is false whenever enableDalmevanAB is off, whatever the
        // cohort.
        if (instance.enableDalmevanAB && DalmevanSauce.GetPlayerCohort() == abName)
            return true;
        return false;
    }

	public void UpdateCurrencyUI()
	{
		currencyManager.UpdateCurrencyUI ();
	}

	public void UpdateCurrencyUIChunk(int diamondChunk)
	{
		currencyManager.UpdateCurrencyUIChunk (diamondChunk);
	}

    public void UpdateBuySecondChance()
    {
        GUIMan.UpdateBuySecondChanceUI();
    }
}
