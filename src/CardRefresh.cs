/*
 * Runs the card-refresh button: a counter of free refreshes that the player spends to replace the
 * current card, topped up by level-ups and by rewarded videos. Start subscribes to theme and
 * level-up events and starts a coroutine that redraws the button every networkCheckTimer seconds,
 * so ad availability is polled rather than pushed; OnDestroy undoes both. UpdateUI picks one of
 * three looks: count with refresh icon, video icon when refreshes are used up but an ad is ready,
 * or the inactive background when neither applies. Theme colors arrive through UpdateTheme and are
 * cached for UpdateUI.
 */
using System;
using System.Collections;
using UnityEngine;

public class CardRefresh : MonoBehaviour {

	public TutorialManager tutorialManager;

	[Header("Refresh")]
	[Tooltip("Time between refreshes")]
	public float refreshDelay = 1f;

	[Space]
	public SpriteRenderer background;
	public SpriteRenderer cardRefreshIcon, cardVideoIcon;
	public TextMesh cardRefreshCount;
	public BoxCollider2D boxCollider;
    public LevelSystem levelSystem;

    private Color activeBG;
	private Color inactiveBG;
    private Color AdIconBG;

	//Icon is on for: 
	//	1) Refreshes available
	//	OR
	//	2) No refreshes available AND ad is available
	//When no refreshes are available AND no ad is available, the icon will
    //	display the blocked image. 
	private IEnumerator networkCheckCoroutine;
	public float networkCheckTimer = 1f;
	/// <summary>
	/// Starts at one free refresh; OnLevelUp restores it only when the count is 0, so level-ups
	/// alone never raise it above one.
	/// </summary>
	private int refreshAvailable = 1;
    private bool enableCardRefresh;
    private bool canWatchAdVideo;

    void Start ()
    {
        enableCardRefresh = true;
        background.gameObject.SetActive(enableCardRefresh);
        boxCollider.gameObject.SetActive(enableCardRefresh);

        if (enableCardRefresh)
        {
            networkCheckCoroutine = NetworkAdCheck();
            StartCoroutine(networkCheckCoroutine);

            Global.instance.themes.OnThemeSet += UpdateTheme;
            levelSystem.onLevelUp += OnLevelUp;
        }
    }

    void OnDestroy()
    {
        if (enableCardRefresh)
        {
            StopCoroutine(networkCheckCoroutine);

            Global.instance.themes.OnThemeSet -= UpdateTheme;
            levelSystem.onLevelUp -= OnLevelUp;
        }
    }

    public void OnLevelUp()
    {
        if (refreshAvailable == 0)
        {
            refreshAvailable++;
        }
    }

    public IEnumerator NetworkAdCheck(){
		while (true) {
			yield return new WaitForSeconds (networkCheckTimer);
			UpdateUI ();
		}
	}

	//	---------------------
	// UPDATE COUNTER & UI
	//	---------------------
	public void UpdateUI(){
		cardRefreshCount.text = refreshAvailable.ToString ();

		if (refreshAvailable > 0) {
			cardRefreshIcon.gameObject.SetActive (true);
			cardRefreshCount.gameObject.SetActive (true);

			cardVideoIcon.gameObject.SetActive (false);

			background.color = activeBG;
		} else {
			// Ad availability is read only here, once refreshes are used up, so canWatchAdVideo
			// keeps its last value while refreshes remain.
			canWatchAdVideo = Global.DalmevanAdAvailable;
			cardRefreshIcon.gameObject.SetActive (!canWatchAdVideo);
			cardVideoIcon.gameObject.SetActive (canWatchAdVideo);

			cardRefreshCount.gameObject.SetActive (!canWatchAdVideo);


			if(canWatchAdVideo){
				background.color = AdIconBG;
			}else{
				background.color = inactiveBG;
			}
		}
	}

	//	---------------------
	// REFRESH CARD
	//	---------------------
	public void OnRefreshClick(){
		if(!TutorialManager.CardRefreshSeen){
			tutorialManager.ShowCardRefreshTutorial();
		}

		if (refreshAvailable > 0) {
			GameManager.instance.RefreshCard ();
			refreshAvailable--;
			UpdateUI ();
		}else if(canWatchAdVideo){
			// If showing the ad throws, the error is logged and the button falls back to the
			// refresh icon instead of failing the click.
			try{
				WatchAdVideo ();
			}catch(Exception e){
				Debug.Log ("Error : " + e);
				cardRefreshIcon.gameObject.SetActive (true);
				cardVideoIcon.gameObject.SetActive (false);
			}
		}
	}

	public void WatchAdVideo(){
		if (canWatchAdVideo) {
			// The count rises only inside the callback and only when the video finished. If the
			// callback runs after this method returns, the new count appears at the next timed
			// UpdateUI.
			DalmevanSauce.ShowRewardedVideo (watchedFullVideo => {
				if(watchedFullVideo) {
					refreshAvailable++;
				} else {
					Debug.Log ("Player closed the Undo RV before it was completed");
				}
			});
		}
		UpdateUI ();
	}

	//	---------------------
	// UPDATE THEME
	//	---------------------
	public void UpdateTheme(Theme theme){
		activeBG = theme.RefreshActiveBG;
		inactiveBG = theme.RefreshInactiveBG;
		AdIconBG = theme.RefreshAdIconBG;

		cardRefreshCount.color = theme.RefreshUIColor;
		cardVideoIcon.color = theme.RefreshUIColor;
		cardRefreshIcon.color = theme.RefreshUIColor;
		UpdateUI ();
	}
}
