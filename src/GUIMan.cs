/*
 * Drives the in-game interface: it animates the score and high-score labels toward their targets,
 * opens and closes the pause, lose, theme, shop, challenge and second-chance panels, and refreshes
 * the settings buttons from the services on Global.instance. Start must run first, because it
 * registers the component on Global, builds the button list that UpdateButton walks, and
 * subscribes OnThemeSet, which OnDestroy removes. Score changes arrive through UpdateScore, which
 * raises a flag so that Update keeps calling it every frame until the shown value reaches the
 * target. Several overlays hide the cross-promotion canvas while they are open, while the pause
 * and lose menus show it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIMan : MonoBehaviour
{
	public Canvas mainCanvas;
	public RectTransform gamePanel;
	public RectTransform tutorialPanel;
	public DevPanel devPanel;
	[Header("SecondChances")]
	public RectTransform secondChance;
	public RectTransform adFreeSecondChance;
	public RectTransform buySecondChanceContainer;
	public RectTransform buySecondChance;
	public RectTransform useSecondChance;
	public Text SecondChanceAmount;

	[Header("Game Panel")]
	public Text[] scoreText;
	public Text[] highScoreText;
	public Image[] highScoreIcons;
	/// <summary>
	/// Set by UpdateScore and cleared once the shown score is within one point of the target; while
	/// it is set, Update calls UpdateScore every frame.
	/// </summary>
	private bool updateScore;
	[Tooltip ("This is used to determine how quickly the score ticks up to it's desired value")] 
	public float scoreSmoothDamp = 1f;
	/// <summary>
	/// Blocks a new pulse in ScoreAnimation2048 until both halves of the previous tween have
	/// finished.
	/// </summary>
	private bool scoreAnimating2048;

	/// <summary>
	/// currentScore is the value on screen, targetScore the value it moves toward, and highScore
	/// the largest value UpdateScore has been given; they are private but serialized, so they
	/// appear in the Inspector.
	/// </summary>
	[SerializeField]
	private int currentScore;
	[SerializeField]
	private int highScore;
	[SerializeField]
	private int targetScore;

	public GameObject m_timerContainer;
	public TextMeshProUGUI m_timerText;
	public GameObject highscore;
	public GameObject inGameCurrency;

	  
	// Pause Menu
	[Header("Menu Panel")]
	public RectTransform menuPanel;
	public RectTransform pauseBottomButtons;
	public Image levelBG;
	public Text levelText;
	public LocalizedString levelTextLocString;
	public Canvas CrossPromo;
	public Button PlayBtn;
	private Localize localize;

	[Header("Settings")]
	public RectTransform MenuIcons;
	public RectTransform NoAdsDisclaimer;
	public RectTransform NoAdsAllDisclaimer;
	public Button SettingsBtn;
	public Button InfoBtn;
	public Button ThemeBtn;
	public Button SoundBtn;
	public Button NoAdsBtn;
	public Button NoAdsAllBtn;
	public Button RestorePurchaseBtn;
	public Button LeaderboardBtn;
	public Button GdprBtn;

	/// <summary>
	/// Built in Start according to the player's cohort; UpdateButton shows or hides every non-null
	/// entry together with displayMenu.
	/// </summary>
	private List<Button> menuButtons;
	private bool displayMenu;

	// Game Theme UI
	[Header("Theme UI")]
	public ThemesPanel ThemesPanel;
	public RectTransform ThemesContainer;
	public ThemeLockedPanel ThemeLockedPanel;

	private ThemeSelector themeSelector;
	private ThemeSettings themeSettings;

	// Shop
	[Header("Shop UI / Buy Theme")]
	public RectTransform ShopContainer;
	public ThemeBuyPanel m_themeBuyPanel;

	// Challenges
	[Header("Challenges UI")]
	public ChallengesPanel ChallengesPanel;
	public ChallengeInfoPanel ChallengeInfoPanel;
	public RectTransform ChallengesUIContainer;

	// Settings
	[Header("Vibration")]
	public Button vibrationBtn;
	public Sprite vibrationHighSprite;
	public Sprite vibrationLowSprite;
	public Sprite vibrationOffSprite;

	// SFX
	[Header("Sound")]
	public Button soundBtn;
	public Sprite sfxOn;
	public Sprite sfxOff;

	// Particle Systems
	[Header("Particle System")]
	public Transform ParticleSystemPosition;
	private GameObject currentParticleSystem;

	[Header("Misc")]
	public Transform multiplierAlt;
	/// <summary>
	/// Raised by DisplayPauseMenu with true when the pause menu opens and false when it closes.
	/// </summary>
	public static System.Action<bool> OnPause;

	public Localize RequirementLocalize;
	private Theme currentLockedTheme;

	public List<RectTransform> BackgroundUI;

	/// <summary>
	/// Set at the end of Start for the ChineseNumbers cohort, so any score drawn before then uses
	/// ToDisplay.
	/// </summary>
	private bool chinese = false;



	// Use this for initialization
	void Start ()
	{
		Global.instance.GUIMan = this;

		ModifyCanvasAspect();

		themeSelector = Global.instance.themes;
		// Paired with the unsubscribe in OnDestroy; without it the selector would keep calling
		// into a destroyed component.
		themeSelector.OnThemeSet += OnThemeSet;
		themeSettings = themeSelector.GetThemeSettings();

		// The VIP cohort is checked first and also gets NoAdsAllBtn, the currency and challenges
		// cohorts get no NoAdsBtn, and every other player gets the default list.
		if (Global.UseAB(PlayerCohorts.VIPAccess)) {
			menuButtons = new List<Button>{ InfoBtn, SoundBtn, vibrationBtn, NoAdsBtn, RestorePurchaseBtn, LeaderboardBtn,GdprBtn };

			menuButtons.Add(NoAdsAllBtn);
		}
        else if (Global.UseAB(PlayerCohorts.InGameCurrency) || Global.UseAB(PlayerCohorts.ChallengesAndRewards))
        {
			menuButtons = new List<Button>{ InfoBtn, SoundBtn, vibrationBtn, RestorePurchaseBtn, LeaderboardBtn,GdprBtn };
        }
        else {
			menuButtons = new List<Button>{ InfoBtn, SoundBtn, vibrationBtn, NoAdsBtn, RestorePurchaseBtn, LeaderboardBtn,GdprBtn };
		}

		// The answer can arrive after Start returns; the GDPR button is shown and made clickable
		// only when GDPR applies.
		DalmevanSauce.RequestGdprApplicability ((bool applicable) => {
			GdprBtn.interactable = applicable;
			GdprBtn.gameObject.SetActive (applicable);
		});
		// Must come after menuButtons is assigned, because UpdateButton reads menuButtons.Count
		// and would throw on a null list.
		UpdateButton();

		ThemesContainer.gameObject.SetActive(false);
		ThemeLockedPanel.gameObject.SetActive(false);
		menuPanel.gameObject.SetActive(false);
		MenuIcons.gameObject.SetActive(false);
		levelBG.gameObject.SetActive(false);
		CrossPromo.gameObject.SetActive (false);

		ThemesPanel.InitializeThemes(themeSettings.Themes);
		ChallengesPanel.InitializeChallenges(Global.instance.challenges.GetAllChallenges());

		CheckVibrationEnabled();

		devPanel.CheckDebugMode();

		// The flag is cleared here, so the theme picker opens automatically only once per time it
		// is set.
		if (Global.instance.startGameWithThemeUI) {
			Global.instance.startGameWithThemeUI = false;
			DisplayThemeUI (true);
		}

		// Timer challenges show the timer container, score challenges hide it, and both hide the
		// high-score label. Invoke calls TurnOffGameCurrencyUI by name 0.3 s later, so renaming
		// that method silently breaks the call.
		if (Global.IsGameModeChallenge) {
			if (Global.instance.challenges.GetCurrentChallenge().challengeType == Challenge.ChallengeType.time) {
				//hide ui when timer challenge is on
				highscore.SetActive (false);
				Invoke ("TurnOffGameCurrencyUI",0.3f);
				m_timerContainer.SetActive (true);
			}else if (Global.instance.challenges.GetCurrentChallenge().challengeType == Challenge.ChallengeType.score) {
				//hide ui when score challenge is on
				m_timerContainer.SetActive (false);
				Invoke ("TurnOffGameCurrencyUI",0.3f);
				highscore.SetActive (false);
			}
		}

		if (Global.instance.enableDalmevanAB) {
			if ((DalmevanSauce.GetPlayerCohort () == "ChineseNumbers")) {
				chinese = true;
			}
		}
			

	}

	public void TurnOffGameCurrencyUI()
	{
		inGameCurrency.SetActive (false);
	}

	private void OnDestroy ()
	{
		themeSelector.OnThemeSet -= OnThemeSet;
	}

	private void Update ()
	{
		if (updateScore)
		{
			UpdateScore(targetScore);
		}
	}

	/// <summary>
	/// The previous effect is destroyed first; a new one is spawned only when the theme has a
	/// prefab and ParticleSystemPosition is set, so switching to a theme without one leaves no
	/// effect.
	/// </summary>
	public void OnThemeSet (Theme theme)
	{
		if (currentParticleSystem != null)
		{
			Destroy(currentParticleSystem);
			currentParticleSystem = null;
		}

		if (theme.ParticleSystem != null && ParticleSystemPosition != null)
		{
			currentParticleSystem = Instantiate(theme.ParticleSystem, ParticleSystemPosition.position, ParticleSystemPosition.rotation);
		}
	}

	public void DisplayTutorial(bool display)
	{
		tutorialPanel.gameObject.SetActive (display);
		DisplayCrossPromo (!display);
	}

	public void DisplayDevPanel(bool display)
	{
		devPanel.gameObject.SetActive (display);
		DisplayCrossPromo (!display);
	}

	public void DisplaySecondChance (bool display)
	{
		secondChance.gameObject.SetActive (display);
	}

	public void AdFreeDisplaySecondChance (bool display)
	{
		adFreeSecondChance.gameObject.SetActive (display);
	}

	/// <summary>
	/// Refreshes the revive count and the buy/use buttons before the container is shown.
	/// </summary>
	public void BuyDisplaySecondChance (bool display)
	{
		UpdateBuySecondChanceUI ();
		buySecondChanceContainer.gameObject.SetActive (display);
	}

	/// <summary>
	/// After a game has ended, this restarts the game instead of pausing. Opening is refused while
	/// PopupManager reports that pausing is not allowed, but closing always goes through. In a
	/// timer challenge the challenge's pauseTimer follows the menu state.
	/// </summary>
	public void DisplayPauseMenu(bool displayMenu)
	{
		if (GameManager.instance.endGame) {
			GameManager.instance.RestartGame();
		}
		else
		{
			if ( displayMenu && ! Singleton<PopupManager>.Instance.CanPause )
			{
				return;
			}

			menuPanel.gameObject.SetActive(displayMenu);
			MenuIcons.gameObject.SetActive(displayMenu);
			DisplayCrossPromo (displayMenu);



			if (OnPause != null) {
				OnPause.Invoke (displayMenu);
				if(Global.IsGameModeChallenge && Global.instance.challenges.GetCurrentChallenge().challengeType == Challenge.ChallengeType.time)
				{
					Global.instance.challenges.GetCurrentChallenge().pauseTimer = displayMenu;
				}
			}

		}

	}

	public void DisplayLoseMenu()
	{
		localize = levelText.GetComponent<Localize>();
		// The level colour is read as JSON from the PlayerPrefs key LevelColor.
		levelBG.color = JsonUtility.FromJson<Color>(PlayerPrefs.GetString("LevelColor"));
		 levelBG.gameObject.SetActive(true);
		menuPanel.gameObject.SetActive(true);
		DisplayCrossPromo (true);
		MenuIcons.gameObject.SetActive(true);

	}


	public void ToggleDisplayMenu()
	{
		displayMenu = !displayMenu;
		UpdateButton();
	}



	/// <summary>
	/// Loads the AspectRatioSettings asset from a Resources folder and lets it fit the canvas, game
	/// panel, pause buttons and multiplier to the main camera; without the asset the layout stays
	/// as authored.
	/// </summary>
	private void ModifyCanvasAspect()
	{
        AspectRatioSettings aspectRatioSettings = Resources.Load<AspectRatioSettings>("AspectRatioSettings");

		if (aspectRatioSettings != null)
		{
			aspectRatioSettings.UpdateUI(Camera.main, mainCanvas, gamePanel, pauseBottomButtons, multiplierAlt);
		}
	}

	public void DisplayLeaderBoard ()
	{
		Social.ShowLeaderboardUI();
	}

	/// <summary>
	/// The cross-promo stays hidden while the consent screen is open and comes back from its close
	/// callback.
	/// </summary>
	public void DisplayGDPR()
	{
		DisplayCrossPromo (false);
		DalmevanSauce.ShowGDPRSettings (() => {
			DisplayCrossPromo (true);
		});
	}

	/// <summary>
	/// The vibration sprite follows the three-state setting, menu entries follow displayMenu, and
	/// the sound sprite follows playSFX.
	/// </summary>
	private void UpdateButton()
	{
		if (vibrationBtn != null && Global.instance != null)
		{
			switch (Global.instance.vibration.vibrationSetting)
			{
				case VibrationManager.VibrationSetting.high:
					vibrationBtn.image.sprite = vibrationHighSprite;
					break;
				case VibrationManager.VibrationSetting.low:
					vibrationBtn.image.sprite = vibrationLowSprite;
					break;
				case VibrationManager.VibrationSetting.off:
					vibrationBtn.image.sprite = vibrationOffSprite;
					break;
			}
		}

		

		if (menuButtons.Count > 0)
		{
			foreach (var button in menuButtons)
			{
				if (button != null)
				{
					button.gameObject.SetActive(displayMenu);
				}
			}
		}

		if (soundBtn != null)
		{
			soundBtn.image.sprite = Global.instance.sound.playSFX ? sfxOn : sfxOff;
		}

		// These run after the loop, so the restore and leaderboard buttons stay inactive whatever
		// displayMenu is.
		if (RestorePurchaseBtn != null)
		{
			RestorePurchaseBtn.gameObject.SetActive(false);
		}

		if (LeaderboardBtn != null)
		{
			LeaderboardBtn.gameObject.SetActive(false);
		}
	}

	public void UpdateScore(int newScore)
	{
		UpdateScore(newScore, newScore);
	}

	/// <summary>
	/// Moves the displayed score one frame toward newScore by a fraction of the remaining gap.
	/// Example: currentScore 0, target 100, deltaTime 0.016 and scoreSmoothDamp 1 give a Lerp of
	/// 1.6, which truncates to 1. Once the gap is 1 or less, the value snaps to the target and the
	/// flag clears.
	/// </summary>
	public void UpdateScore(int newScore, int newHighScore)
	{
		updateScore = true;

		targetScore = newScore;

		// The high score only rises. Update uses the one-argument overload, which passes the
		// target as the high score too, so highScore reaches targetScore at once while
		// currentScore is still moving.
		highScore = highScore > newHighScore ? highScore : newHighScore;
		
		// A step that truncates to nothing still moves one point, so the score reaches its target.
		int step = (int) Mathf.Lerp(0, targetScore - currentScore, Time.deltaTime * scoreSmoothDamp);
		// Going down works the same way: a gap of -50 at fraction 0.016 gives -0.8, which
		// truncates to 0, so Sign supplies -1.
		currentScore += step != 0 ? step : System.Math.Sign(targetScore - currentScore);
		if (Mathf.Abs(targetScore - currentScore) < 2)
		{
			updateScore = false;
			currentScore = targetScore;
			highScore = currentScore > highScore ? currentScore : highScore;
		}

		foreach (var score in scoreText)
		{
			if (chinese == true) {
				score.text = ChineseNumbers.GetString (currentScore);
			} else {
				score.text = currentScore.ToDisplay ();
			}
		}

		// The ChineseNumbers branch shows highScore as is; the other branch shows the larger of
		// currentScore and highScore.
		foreach (var score in highScoreText)
		{
			if (chinese == true) {
				score.text = ChineseNumbers.GetString (highScore);
			} else {
				score.text = (currentScore > highScore ? currentScore : highScore).ToDisplay ();
			}
		}
	}

	/// <summary>
	/// Pulses only the first score label, scaling it up to 1.15 and back in two 0.06 s DOTween
	/// steps, so scoreText needs at least one entry.
	/// </summary>
	public void ScoreAnimation2048()
	{
		if (!scoreAnimating2048)
		{
			scoreAnimating2048 = true;

			scoreText[0].rectTransform.DOScale(Vector3.one * 1.15f, 0.06f).OnComplete(
				() => scoreText[0].rectTransform.DOScale(Vector3.one, 0.06f).OnComplete(
					() =>
					{
						scoreAnimating2048 = false;
					}));
		}
	}


	/// <summary>
	/// Called once from Start to hide the vibration button on devices where the vibration service
	/// reports that it cannot vibrate.
	/// </summary>
	private void CheckVibrationEnabled()
	{
		if (!Global.instance.vibration.CanVibrate() && vibrationBtn != null)
		{
			vibrationBtn.gameObject.SetActive(false);
		}
	}

	public void MenuVibrate()
	{
		if (Global.instance != null)
		{
			Global.instance.vibration.VibrateMenu();
		}
	}

	/// <summary>
	/// The button is redrawn after each change so its sprite matches the new setting.
	/// </summary>
	public void CycleVibration()
	{
		if (Global.instance != null)
		{
			Global.instance.vibration.CycleVibration();
			UpdateButton();
		}
	}

	public void RestartBGM()
	{
		if (Global.instance != null)
		{
			Global.instance.sound.RestartBGM();
		}
	}

	public void ToggleSound()
	{
		Global.instance.sound.ToggleSound();
		UpdateButton();
	}

	public void PurchaseNoAd()
	{
		Global.instance.IAP.PurchaseNoAd();
	}
	public void PurchaseNoAdAll()
	{
		Global.instance.IAP.PurchaseVIPAccess();
	}

	public void RestorePurchase()
	{
		Global.instance.IAP.RestorePurchase();
	}

	/// <summary>
	/// Showing activates the canvas before asking DalmevanSauce to show the promo; hiding asks it
	/// to hide before the canvas is deactivated.
	/// </summary>
	private void DisplayCrossPromo(bool status)
	{
		if (status) {
			CrossPromo.gameObject.SetActive (true);
			DalmevanSauce.ShowCrossPromo(null,null);
		} else {
			DalmevanSauce.HideCrossPromo ();
			CrossPromo.gameObject.SetActive (false);
		}
	}

	#region Theme UI Methods
	// Themes
	public void DisplayThemeUI(bool display)
	{
		// Background elements are hidden behind the picker and come back in CloseThemeUI; the
		// panel runs UpdatePanel before it is activated.
		if (BackgroundUI != null && BackgroundUI.Count > 0)
		{
			foreach (var rectTransform in BackgroundUI)
			{
				rectTransform.gameObject.SetActive(false);
			}
		}
		ThemesContainer.gameObject.SetActive(display);
		ThemesPanel.UpdatePanel();
		ThemesPanel.gameObject.SetActive(display);
		DisplayCrossPromo (!display);

	}

	public void CloseThemeUI()
	{
		if (BackgroundUI != null && BackgroundUI.Count > 0)
		{
			foreach (var rectTransform in BackgroundUI)
			{
				rectTransform.gameObject.SetActive(true);
			}
		}

		ThemesContainer.gameObject.SetActive(false);
	}

	public void DisplayThemeLockedPanel(Theme theme)
	{
		ThemeLockedPanel.Show(theme);
	}

	public void DisplayThemeBuyPanel(Theme theme)
	{
		m_themeBuyPanel.Show(theme);
	}

	// Shop
	public void DisplayShopUI(bool display)
	{
		// Uses the same hide-and-restore of BackgroundUI as the theme picker, paired with
		// CloseShopUI.
		if (BackgroundUI != null && BackgroundUI.Count > 0)
		{
			foreach (var rectTransform in BackgroundUI)
			{
				rectTransform.gameObject.SetActive(false);
			}
		}
		ShopContainer.gameObject.SetActive(true);
		DisplayCrossPromo (!display);
	}

	public void CloseShopUI()
	{
		if (BackgroundUI != null && BackgroundUI.Count > 0)
		{
			foreach (var rectTransform in BackgroundUI)
			{
				rectTransform.gameObject.SetActive(true);
			}
		}
		ShopContainer.gameObject.SetActive(false);
	}

	/// <summary>
	/// With revives in stock the use button replaces the buy button; at zero the buy button is
	/// shown.
	/// </summary>
	public void UpdateBuySecondChanceUI()
	{
		SecondChanceAmount.text = StoredIAPData.ReviveUses.ToDisplay ();
		if (StoredIAPData.ReviveUses > 0) {
			buySecondChance.gameObject.SetActive (false);
			useSecondChance.gameObject.SetActive (true);
		} else {
			useSecondChance.gameObject.SetActive (false);
			buySecondChance.gameObject.SetActive (true);
		}
	}
		
	/// <summary>
	/// Showing goes through ChallengesPanel.Show, while hiding deactivates the panel directly.
	/// </summary>
	public void DisplayChallengesUI(bool display)
	{
		ChallengesUIContainer.gameObject.SetActive(display);
		
		if (display)
		{
			ChallengesPanel.Show();
		}
		else
		{
			ChallengesPanel.gameObject.SetActive(false);
		}
		DisplayCrossPromo (!display);
	}

	public void DisplayChallengeInfoPanel(Challenge challenge)
	{
		ChallengeInfoPanel.Show(challenge);
	}
	#endregion

	public void ShowNoAdsDisclaimer()
	{
		DisplayCrossPromo (false);
		NoAdsDisclaimer.gameObject.SetActive(true);
	}

	public void HideNoAdsDisclaimer()
	{
		DisplayCrossPromo (true);
		NoAdsDisclaimer.gameObject.SetActive(false);
	}

	public void ShowNoAdsAllDisclaimer()
	{
		DisplayCrossPromo (false);
		NoAdsAllDisclaimer.gameObject.SetActive(true);
	}

	public void HideNoAdsAllDisclaimer()
	{
		DisplayCrossPromo (true);
		NoAdsAllDisclaimer.gameObject.SetActive(false);
	}
		
	/// <summary>
	/// Replaces {LEVEL} in the current I2 Localization translation with the saved level, which
	/// defaults to 1 when no Level key is stored; it does nothing when there is no translation
	/// text.
	/// </summary>
	public void OnModifyLevelLocalization () {
		if (string.IsNullOrEmpty(Localize.MainTranslation)) return;

		int level = PlayerPrefs.GetInt("Level", 1);
		Localize.MainTranslation = Localize.MainTranslation.Replace("{LEVEL}", level.ToString());
	}
}
