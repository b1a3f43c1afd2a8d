/*
 * Shows the level-up popup. SetData fills in the power-up icon, label and localized body for the
 * card type, and notes whether an interstitial may follow. Show activates the panel and blocks
 * game input. Hide may show the ad, then unblocks input and reports to PopupManager so the next
 * queued popup can appear. Text and border colours follow the current theme through OnThemeSet.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPanel : Popup 
{
    public Text TitleText;
	public Text BodyText;
	public Text PowerUpText;
	public Image BodyImage;
	public Image BodyBorder;
	public Image IconBorder;
	public Image PowerUpIcon;

	private Animator anim;

	public GameObject ExplosionPrefab;
	private bool showAd;


	private Localize localize;

    private void Start() 
	{
		anim = GetComponent<Animator>();

        Global.instance.themes.OnThemeSet += ThemeUpdate;
		ThemeUpdate(Global.instance.themes.GetCurrentTheme());
	}

	private void OnDestroy()
	{
		Global.instance.themes.OnThemeSet -= ThemeUpdate;
	}

	/// <summary>
	/// ThemeUpdate also sets the body fill to LevelupBG, so a theme change after SetData replaces
	/// the level colour that SetData chose.
	/// </summary>
	public void ThemeUpdate(Theme theme)
	{
		TitleText.color = theme.LevelupUI;
		BodyText.color = theme.LevelupUI;
		PowerUpText.color = theme.LevelupUI;

		BodyImage.color = theme.LevelupBG;
		BodyBorder.color = theme.LevelupBorder;
	}

	public void SetData(CardType type, bool showAdAfter)
	{
		localize = BodyText.GetComponent<Localize>();
		showAd = showAdAfter;
		// Every call first makes the icon opaque, so a hidden icon left by an earlier Normal
		// level-up doesn't carry over.
		Color none = new Color(1, 1, 1, 0); 
        PowerUpIcon.color = Color.white;

        switch(type)
		{
			case CardType.Normal:
                PowerUpIcon.color = none;
                PowerUpText.text = string.Empty;
				localize.SetTerm("LevelUpGeneral");
				break;
			case CardType.Undo:
				PowerUpIcon.sprite = LevelSystem.Instance.UndoIcon;
				PowerUpText.text = "UNDO";
				localize.SetTerm("LevelUpUndo");
				break;
			case CardType.Wild:
				PowerUpIcon.sprite = LevelSystem.Instance.WildIcon;
				PowerUpText.text = "WILD CARD";
				localize.SetTerm("LevelUpWild");
				break;
			case CardType.Rocky:
				PowerUpIcon.sprite = LevelSystem.Instance.RockyIcon;
				PowerUpText.text = "ROCKY";
				localize.SetTerm("LevelUpGeneral");
				break; 
			case CardType.Bomby:
				PowerUpIcon.sprite = LevelSystem.Instance.BombyIcon;
				PowerUpText.text = "BOMBY";
				localize.SetTerm("LevelUpBomby");
				break;
			case CardType.Diamond:
				PowerUpIcon.sprite = LevelSystem.Instance.DiamondIcon;
				PowerUpText.text = "DIAMOND";
				localize.SetTerm("LevelUpDiamond");
				break;
			default:
				break;
		}
		// The body fill is set after the switch, so it uses LevelSystem's colour for CurrentLevel
		// minus one, not the theme background.
		BodyImage.color = LevelSystem.Instance.GetLevelColor(LevelSystem.Instance.CurrentLevel - 1);
	}

	public override void Show()
	{
		gameObject.SetActive(true);
		GameManager.instance.BlockInput = true;
		Global.instance.sound.LevelUp();
	}

	public override void Hide()
	{
        // An ad needs the caller's request and level 5 or higher. Under the AltLevelFS test only
        // odd levels qualify, so level 7 can show one and level 8 cannot. Either way, PremiumAll
        // must be 0 and an interstitial must be ready.
        if (showAd && LevelSystem.Instance.CurrentLevel >= 5) {
            if (Global.UseAB("AltLevelFS")) {
                if (LevelSystem.Instance.CurrentLevel % 2 != 0) {
                    if (StoredIAPData.PremiumAll == 0 && DalmevanSauce.IsInterstitialAvailable()) {
                        DalmevanSauce.ShowInterstitial(() => { }, false);
                    }
                }
            } else {
                if (StoredIAPData.PremiumAll == 0 && DalmevanSauce.IsInterstitialAvailable()) {
                    DalmevanSauce.ShowInterstitial(() => { }, false);
                }
            }
        }

		// These flags are cleared before OnHide, because OnHide can immediately show the next
		// queued popup, which sets BlockInput again.
		LevelSystem.Instance.LevelUpPanelActive = false;
		GameManager.instance.BlockInput = false;
		gameObject.SetActive(false);
		PopupManager.Instance.OnHide(this);
	}

	public void PlayExplosion()
	{
		if(ExplosionPrefab != null)
		{
			Instantiate(ExplosionPrefab);
		}
	}
}
