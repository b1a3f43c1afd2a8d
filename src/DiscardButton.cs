/*
 * Tracks how many discard slots the player has used and draws them, so a card can be discarded by
 * dropping it here or by clicking while a slot remains. count runs from 0 to limit, the number of
 * slot renderers: Deplete raises it and shows the next slot, while Replenish and a rewarded video
 * lower it and hide one again. Start and OnLevelUp set a rewarded-video allowance, and challenge
 * mode can replace it; the number watched is saved in PlayerPrefs. Update re-checks that allowance
 * on a timer to decide which used slots show a video icon instead of a cross.
 */
using System.Collections;
using UnityEngine;

public class DiscardButton : MonoBehaviour
{
    public SpriteRenderer[] sR;
    /// <summary>
    /// Icon renderer inside each slot, at the same index as sR; filled in Awake.
    /// </summary>
    private SpriteRenderer[] sRIcons;

    [Header("Common UI")]
    public SpriteRenderer border;
    public SpriteRenderer cardDropGlow;
    public TextMesh discardText;

    [Tooltip("Whether the play can click this to discard a card, if this is false, only dragging a card will work")]
    public bool clickable;

    [SerializeField]
    private int count;
    private int limit;
    private BoxCollider2D box;

    [Header("Reward Video")]
    public Sprite xSprite;
    public Sprite videoSprite;
    /// <summary>
    /// Reset value for the countdown, copied in Start; the public networkCheckTimer field is the
    /// one Update counts down.
    /// </summary>
    private float _networkCheckTimer;
    /// <summary>
    /// Rewarded videos allowed in the current level or challenge; compared against rewardAdWatched,
    /// which persists under rewardAdWatchedID.
    /// </summary>
    private int rewardAdWatchLimit;
    private int rewardAdWatched;

    [Header("Misc")]
    [Tooltip("Amount of time, in seconds, before the player can press the discard button again. WARNING: DO NOT PUT BELOW 0.5")]
    public float discardTime = 1f;
    private bool discardable = true;
    public float networkCheckTimer = 1f;
    public bool limitRewardVideo = true;
    private string rewardAdWatchedID = "DiscardCount";

    private void Awake()
    {
        // One discard per slot renderer, so three sR entries allow three discards before the
        // button is full.
        limit = sR.Length;
        sRIcons = new SpriteRenderer[sR.Length];
        for (int i = 0; i < sR.Length; i++)
        {
            // GetComponentsInChildren includes the slot's own renderer, so index 1 takes the next
            // renderer below it as the icon.
            sRIcons[i] = sR[i].GetComponentsInChildren<SpriteRenderer>()[1];
        }
    }

    private void Start()
    {
        box = GetComponent<BoxCollider2D>();
        _networkCheckTimer = networkCheckTimer;
        GameManager.instance.lvlSys.onLevelUp += OnLevelUp;
        GameManager.instance.onGameReset += OnGameReset;
        // The saved watched count is read before any allowance check, so videos already watched
        // this level still count after a restart.
        if (PlayerPrefs.HasKey(rewardAdWatchedID))
        {
            rewardAdWatched = PlayerPrefs.GetInt(rewardAdWatchedID);
        }
        RewardLimitCheck();
        // When a challenge enables reward discards, its discardAvailable sets the allowance
        // instead of the level-based value.
        if (Global.IsGameModeChallenge)
        {
            Challenge challenge = Global.instance.challenges.GetCurrentChallenge();
            if (challenge.enableRewardDiscard)
            {
                rewardAdWatchLimit = challenge.discardAvailable;
            }
        }
        Global.instance.themes.OnThemeSet += UpdateTheme;
    }

    private void OnDestroy()
    {
        // Unsubscribes from the events Start joined, so they do not call back into a destroyed
        // button.
        GameManager.instance.lvlSys.onLevelUp -= OnLevelUp;
        GameManager.instance.onGameReset -= OnGameReset;
        Global.instance.themes.OnThemeSet -= UpdateTheme;
    }

    private void Update()
    {
        // Icons refresh once per networkCheckTimer seconds rather than every frame, so a change in
        // ad availability shows up within that interval.
        networkCheckTimer -= Time.deltaTime;
        if (networkCheckTimer <= 0f)
        {
            networkCheckTimer = _networkCheckTimer;
            RewardVideoSpriteCheck();
        }
    }

    public void UpdateTheme(Theme theme)
    {
        Color fillColor = theme.DiscardFillColor;
        Color uiColor = theme.DiscardUIColor;
        cardDropGlow.color = theme.DiscardGlowColor;
        cardDropGlow.sprite = theme.DiscardGlowSprite;
        border.color = theme.DiscardBorderColor;
        discardText.color = uiColor;
        UpdateListColor(ref sR, fillColor);
        UpdateListColor(ref sRIcons, uiColor);
    }

    private void UpdateListColor(ref SpriteRenderer[] srList, Color color)
    {
        foreach (SpriteRenderer renderer in srList)
        {
            // Only RGB comes from the theme; each renderer keeps its own alpha, so faded or
            // transparent slots stay that way.
            color.a = renderer.color.a;
            renderer.color = color;
        }
    }

    public void RewardVideoSpriteCheck()
    {
        // Every icon is reset to the cross first, then only the first videoSlots icons are
        // switched to the video sprite.
        for (int i = 0; i < sR.Length; i++)
        {
            sRIcons[i].sprite = xSprite;
        }
        if (CanWatchAdVideo())
        {
            int videoSlots = 0;
            if (limitRewardVideo)
            {
                // Takes the smaller of videos still allowed and slots used, e.g. allowance 2,
                // watched 1, count 3 gives 1, so only icon 0 offers a video.
                videoSlots = rewardAdWatchLimit - rewardAdWatched < count ? rewardAdWatchLimit - rewardAdWatched : count;
            }
            else
            {
                videoSlots = count;
            }
            for (int i = 0; i < videoSlots; i++)
            {
                sRIcons[i].sprite = videoSprite;
            }
        }
    }

    private void DisplayDiscardSlot(int count, bool status)
    {
        // The count parameter here is a slot index and shadows the field.
        Debug.Log("Discard Count : " + count);
        sR[count].enabled = status;
    }

    public void OnGameReset()
    {
        // Unlike OnLevelUp, this leaves rewardAdWatchLimit unchanged.
        rewardAdWatched = 0;
        PlayerPrefs.SetInt(rewardAdWatchedID, rewardAdWatched);
    }

    public void OnLevelUp()
    {
        rewardAdWatched = 0;
        PlayerPrefs.SetInt(rewardAdWatchedID, rewardAdWatched);
        RewardLimitCheck();
    }

    public void RewardLimitCheck()
    {
        if (Global.IsGameModeRegular)
        {
            int currentLevel = GameManager.instance.lvlSys.CurrentLevel;
            // Half the level rounded down, e.g. level 5 allows 2 videos and level 1 allows none.
            rewardAdWatchLimit = currentLevel >= 2 ? currentLevel / 2 : 0;
        }
    }

    public bool CanWatchAdVideo()
    {
        // The watched count only blocks videos when limitRewardVideo is on; otherwise availability
        // alone decides.
        if (limitRewardVideo && rewardAdWatched >= rewardAdWatchLimit)
        {
            return false;
        }
        return Global.DalmevanAdAvailable;
    }

    public void WatchRewardVideo()
    {
        // With PremiumAll 0 a video must be available and fully watched; with PremiumAll 1 the
        // slot is returned without any video.
        if (StoredIAPData.PremiumAll == 0 && DalmevanSauce.IsRewardedVideoAvailable())
        {
            Debug.LogWarning("Player watching RV for Discard");
            // The slot is only returned when the callback reports the whole video was watched;
            // closing early grants nothing.
            DalmevanSauce.ShowRewardedVideo(watchedFullVideo =>
            {
                Debug.LogWarning("Player completed watching RV for Discard");
                if (watchedFullVideo)
                {
                    OnAdComplete();
                }
                else
                {
                    Debug.LogWarning("Player closed the Reward RV before it was completed");
                }
            });
        }
        else if (StoredIAPData.PremiumAll == 1)
        {
            OnAdComplete();
        }
        else
        {
            Debug.Log("Reward video not available");
        }
    }

    private void OnAdComplete()
    {
        Debug.Log("Discard Reward Video Watched. Adding Discard Slot");
        // Frees the most recently used slot; at count 0 nothing is freed but the watched count
        // still rises.
        if (count > 0)
        {
            count--;
        }
        rewardAdWatched++;
        PlayerPrefs.SetInt(rewardAdWatchedID, rewardAdWatched);
        DisplayDiscardSlot(count, false);
        sRIcons[count].sprite = xSprite;
        // A slot is free again, so clicking is turned back on in case Deplete had disabled it.
        box.enabled = true;
    }

    private void DebugDalmevanRewardVideo()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("RewardVideoIssue : Internet connectivity issue");
        }
        if (!DalmevanSauce.IsRewardedVideoAvailable())
        {
            Debug.Log("RewardVideoIssue : Dalmevan Reward Video not available");
        }
        if (!CanWatchAdVideo())
        {
            Debug.Log("RewardVideoIssue : Reward video limit reached for level " + GameManager.instance.lvlSys.CurrentLevel
                + ". Current Limit : " + rewardAdWatchLimit + ", Videos Watched : " + rewardAdWatched);
        }
    }

    public bool Discard(Transform trans)
    {
        // Logs why a rewarded video could not be offered, on every discard attempt.
        DebugDalmevanRewardVideo();
        // The cooldown is checked first, so Deplete does not use up a slot while a previous
        // discard is still cooling down.
        if (discardable && Deplete())
        {
            RewardLimitCheck();
            discardable = false;
            // The card object is destroyed only after a slot has been used.
            Destroy(trans.gameObject);
            StartCoroutine(Timer());
            return true;
        }
        return false;
    }

    public bool Deplete()
    {
        // A full button refuses the discard and leaves count unchanged.
        if (count < limit)
        {
            DisplayDiscardSlot(count, true);
            count++;
            // After the last slot a clickable button stops taking clicks; Replenish and
            // OnAdComplete re-enable the collider.
            if (count >= limit && clickable)
            {
                box.enabled = false;
            }
            GameManager.instance.lockCard = false;
            return true;
        }
        return false;
    }

    public bool IsDeplete()
    {
        return count >= limit;
    }

    public void Replenish()
    {
        if (count > 0)
        {
            count--;
            DisplayDiscardSlot(count, false);
            box.enabled = true;
        }
    }

    public void FullReplenish()
    {
        // Each Replenish lowers count by one and hides that slot, so this frees every slot in
        // reverse order.
        while (count > 0)
        {
            Replenish();
        }
    }

    public void LoadIn(int c)
    {
        // Fetched here too so box is set even if LoadIn runs before Start.
        box = GetComponent<BoxCollider2D>();
        // Replays Deplete to restore a saved count, so slot renderers and the collider match it,
        // e.g. c 2 from 0 shows sR[0] and sR[1].
        while (count < c)
        {
            Deplete();
        }
        Debug.Log("Count set");
    }

    public int GetCount()
    {
        return count;
    }

    private IEnumerator Lerper(Transform targetTransform, Vector3 targetPosition)
    {
        Debug.Log("1");
        if (targetTransform != null)
        {
            // Each frame moves a Time.deltaTime fraction of the remaining distance and destroys
            // the object once within 0.1 units.
            while (Vector3.Distance(targetTransform.position, targetPosition) > 0.1f)
            {
                Debug.Log("2");
                targetTransform.position = Vector3.Lerp(targetTransform.position, targetPosition, Time.deltaTime);
                if (Vector3.Distance(targetTransform.position, targetPosition) < 0.1f)
                {
                    Destroy(targetTransform.gameObject);
                    Debug.Log("destroyed");
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }

    private IEnumerator Timer()
    {
        yield return new WaitForSeconds(discardTime);
        // Re-allows discarding after discardTime seconds, ending the cooldown Discard started.
        discardable = true;
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        // The drop glow and sound only appear while a slot is still free.
        if (count < limit)
        {
            cardDropGlow.enabled = true;
            Global.instance.sound.OuterGlow();
        }
    }

    private void OnCollisionExit2D(Collision2D col)
    {
        cardDropGlow.enabled = false;
    }
}
