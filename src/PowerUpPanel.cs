/*
 * Introduces a power-up card. PowerUpType is set by PopupManager or Set. Show picks the sprite and
 * the localized title and body for Undo, Wild or Bomby, then blocks input. Hide stores a
 * PlayerPrefs flag for the card shown, unblocks input and hands control back to PopupManager. The
 * static Introduced properties read those flags, and colours follow the theme through OnThemeSet.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpPanel : Popup 
{
	public RectTransform Container;

	public Localize TitleLocalize;
	public Localize BodyLocalize;
	public Image PowerUpImage;

	public Sprite UndoSprite;
	public Sprite WildSprite;
	public Sprite BombSprite;

	public Image BodyFill;
	public Text BodyText;
	public Image BodyOutline;
	public Image TitleFill;
	public Text TitleText;
	public Image TitleOutline;
	public Image CloseOutline;

	/// <summary>
	/// currentType records what Show displayed, so Hide flags that card even if PowerUpType is
	/// changed while the panel is open.
	/// </summary>
	private CardType currentType;
	public CardType PowerUpType;

	public Color DarkOutlineColor;
	public Color LightOutlineColor;

	public void Start()
	{
		 Global.instance.themes.OnThemeSet += ThemeUpdate;
	}

	public void OnDestroy()
	{
		 Global.instance.themes.OnThemeSet -= ThemeUpdate;
	}

	public void ThemeUpdate(Theme theme)
	{
		CloseOutline.color = theme.PowerupBorder;
		BodyFill.color = theme.PowerupBG;
		BodyOutline.color = theme.PowerupBorder;
		BodyText.color = theme.PowerupUI;
		TitleText.color = theme.PowerupUI;
		TitleFill.color = theme.PowerupBG;
		TitleOutline.color = theme.PowerupBorder;

	}

	/// <summary>
	/// A missing key reads as 0, so each property stays false until Hide has run for that card.
	/// </summary>
	public static bool UndoIntroduced 	{ get { return PlayerPrefs.GetInt("UndoIntroduced") == 1; } }
	public static bool WildIntroduced 	{ get { return PlayerPrefs.GetInt("WildIntroduced") == 1; } }
	public static bool BombIntroduced 	{ get { return PlayerPrefs.GetInt("BombIntroduced") == 1; } }

	public void Set(CardType cardType)
	{
		PowerUpType = cardType;
	}

	public override void Show()
	{
		Container.gameObject.SetActive(true);
		// Any other card type keeps the sprite, terms and currentType from the previous Show.
		if(PowerUpType == CardType.Undo)
		{
			currentType = CardType.Undo;
			PowerUpImage.sprite = UndoSprite;
			TitleLocalize.SetTerm("UndoCard");
			BodyLocalize.SetTerm("TutUndoCard");
		}
		else if(PowerUpType == CardType.Wild)
		{
			currentType = CardType.Wild;
			PowerUpImage.sprite = WildSprite;
			TitleLocalize.SetTerm("WildCard");
			BodyLocalize.SetTerm("TutWildCard");
		}
		else if(PowerUpType == CardType.Bomby)
		{
			currentType = CardType.Bomby;
			PowerUpImage.sprite = BombSprite;
			TitleLocalize.SetTerm("BombCard");
			BodyLocalize.SetTerm("TutBombCard");
		}
		Global.instance.sound.IntroducePowerUp();
		GameManager.instance.BlockInput = true;
	}

	public override void Hide()
	{
		// The flag is written before OnHide, so a popup shown next already sees this card as
		// introduced.
		if(currentType == CardType.Undo)
		{
			PlayerPrefs.SetInt("UndoIntroduced", 1);	
		}
		else if(currentType == CardType.Wild)
		{
			PlayerPrefs.SetInt("WildIntroduced", 1);	
		}
		else if(currentType == CardType.Bomby)
		{
			PlayerPrefs.SetInt("BombIntroduced", 1);	
		}
		GameManager.instance.BlockInput = false;
		Container.gameObject.SetActive(false);
		PopupManager.Instance.OnHide(this);
	}
}
