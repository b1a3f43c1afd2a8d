/*
 * Drives the undo button. It shows the undo count and either spends an undo or, when none remain,
 * offers one through a rewarded video. Every networkCheckTimer seconds, Update refreshes the UI so
 * the video option tracks ad availability. Theme changes set the icon colours and the backgrounds
 * for the active, inactive and ad states. In challenge mode, the starting count comes from the
 * challenge when reward undos are enabled.
 */
using UnityEngine.UI;
using UnityEngine;
public class UndoButton : MonoBehaviour {
    public Image videoIcon;
    public Image undoIcon;

    public Text Count;
    public Button undoButton;
    public float networkCheckTimer = 1;

    /// <summary>
    /// Holds the interval captured in OnEnable; networkCheckTimer counts down each frame and is
    /// reset from this value.
    /// </summary>
    private float _networkCheckTimer;
    public int undoAvailable;
    private Color activeBG;
    private Color inactiveBG;
    private Color AdIconBG;

    void Start() {
        Global.instance.themes.OnThemeSet += UpdateTheme;
        if( Global.IsGameModeChallenge ){
            Challenge currChallenge = Global.instance.challenges.GetCurrentChallenge();
            if( currChallenge.enableRewardUndo ){
                undoAvailable = currChallenge.undoAvailable; 
            }                
        }
    }

    void OnDestroy() {
        Global.instance.themes.OnThemeSet -= UpdateTheme;
    }

    public void UpdateTheme(Theme theme) {
        videoIcon.color = theme.UndoUIColor;
        undoIcon.color = theme.UndoUIColor;
        Count.color = theme.UndoUIColor;
        activeBG = theme.ActiveBG;
        inactiveBG = theme.InactiveBG;
        AdIconBG = theme.AdIconBG;
        this.undoButton.image.color = activeBG;
    }

    void OnEnable() {
        _networkCheckTimer = networkCheckTimer;
    }

    public void Update() {
        networkCheckTimer -= Time.deltaTime;
        if (networkCheckTimer <= 0) {
            networkCheckTimer = _networkCheckTimer;
            this.UpdateUI(undoAvailable);
        }
    }

    void WatchAdVideo() {
        if( StoredIAPData.PremiumAll == 0 && DalmevanSauce.IsRewardedVideoAvailable() ){
            Debug.LogWarning("Player watching RV for Undo");
            // An undo is granted only when the callback reports that the video was watched to the
            // end.
            DalmevanSauce.ShowRewardedVideo((watchedFullVideo) => {
                if (watchedFullVideo) {
                    Debug.LogWarning("Player completed watching RV for Undo");
                    GameManager.instance.AddUndo();
                }
                else {
                    Debug.LogWarning("Player closed the Undo RV before it was completed");
                }
            });
        }
        else if( StoredIAPData.PremiumAll == 1 ){
            // When PremiumAll is 1, the undo is granted without a video.
            GameManager.instance.AddUndo();
        }
        else{
            // With no video available and no premium, only the button state is refreshed.
            this.UpdateUI(undoAvailable);
        }        
    }

    public void UpdateUI(int count) {
        undoAvailable = count;
        Count.text = count.ToString();
        // With undos left, the button always shows the undo icon, stays active and returns early.
        if (undoAvailable > 0) {
            undoIcon.gameObject.SetActive(true);
            videoIcon.gameObject.SetActive(false);
            undoButton.interactable = true;
            undoButton.image.color = activeBG;
            return;
        }
        // With none left, the video icon and ad background appear only if an ad is available;
        // otherwise the button is disabled on the inactive background.
        bool canWatchAdVideo = Global.DalmevanAdAvailable;     
        undoIcon.gameObject.SetActive(!canWatchAdVideo);
        videoIcon.gameObject.SetActive(canWatchAdVideo);
        undoButton.interactable = canWatchAdVideo;
        undoButton.image.color = ( canWatchAdVideo ) ? AdIconBG : inactiveBG;               
    }

    public void UseUndo() {
        if (undoAvailable > 0) {
            GameManager.instance.Undo();          
        } 
        
        else {
            // An exception on the ad path is logged and leaves the button disabled with the undo
            // icon. The next periodic refresh in Update resets it through UpdateUI.
            try{
                WatchAdVideo();
            }
            catch( System.Exception e ){
                Debug.Log("Error : " + e);
                undoIcon.gameObject.SetActive(true);
                videoIcon.gameObject.SetActive(false);
                undoButton.interactable = false;
            }
        }
    }
}
