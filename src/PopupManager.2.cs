/*
 * Keeps one live instance per pop-up type, created from the prefab list on first request and
 * reused afterwards. Open requests arrive as signals, and typed data for the level-up and tutorial
 * pop-ups is stored before the plain open signal fires, so the data is ready when the instance is
 * built. modalCount is shared with Popup, which raises and lowers it. The blur turns on when the
 * first pop-up opens and turns off through Close() once the count reaches zero.
 */
using Abu;
using Authentication;
using Facebook.Unity;
using System.Collections.Generic;
using DG.Tweening;
using GameManagement;
using ModestTree;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public struct LevelUpPopupData
{
    public CardType Type;
    public bool ShowAd;
}

public struct InteractivePopupData
{
    public TutorialType TutorialType;
}

public class PopupManager : SignalManager<PopupManager, PopupSignals>
{
    [SerializeField] private GameObject backgroundBlur;
    [SerializeField, Expandable] private Popup[] prefabs;
    
    /// <summary>
    /// Live instances, at most one per PopupType, because Open reuses any instance whose type
    /// matches.
    /// </summary>
    private List<Popup> popups = new List<Popup>();
    private IRestartProcessor restartProcessor;
    private SliderECardService sliderService;

    /// <summary>
    /// Cached by the Check methods and read only while a new instance is being initialised.
    /// </summary>
    private LevelUpPopupData levelUpPopupData;
    private InteractivePopupData interactivePopupData;

    private int modalCount;

    public int ModalCount => modalCount;

    [Inject]
    public void Inject (IRestartProcessor restartProcessor, SliderECardService sliderService)
    {
        this.restartProcessor = restartProcessor;
        this.sliderService = sliderService;
    }

    public override void Subscribe()
    {
        componentSignals.Subscribe<PopupSignals.Close>(Close);
        componentSignals.Subscribe<PopupSignals.Close, PopupType>(Close);
        componentSignals.Subscribe<PopupSignals.Open>(Open);
        PopupDuplicate.onOpen += OpenPopup;
        componentSignals.Subscribe<PopupSignals.Open, LevelUpPopupData>(CheckLevelUpPopupData);
        componentSignals.Subscribe<PopupSignals.Open, InteractivePopupData>(CheckInteractivePopupData);
    }

    public void CheckLevelUpPopupData(LevelUpPopupData popupData)
    {
        levelUpPopupData = popupData;
        componentSignals.Invoke(new PopupSignals.Open(), PopupType.LevelUp);
    }

    public void CheckInteractivePopupData(InteractivePopupData popupData)
    {
        interactivePopupData = popupData;
        componentSignals.Invoke(new PopupSignals.Open(), PopupType.InteractiveTutorial);
    }

    /// <summary>
    /// Passing -1 decrements; Popup calls this after its show or hide step.
    /// </summary>
    public void IncreaseModalCount(int value=1) => modalCount += value;
    
    public void Open(PopupType type)
    {
        // The blur is switched on before the pop-up is found or built, so even the first pop-up
        // appears over it.
        if (modalCount == 0)
            backgroundBlur.SetActive(true);
        
        var popup = popups.Find(p => p.type == type);
        // A new instance is not opened or moved to first sibling here; Popup.Start opens it when
        // openOnStart is set.
        if (popup == null)
        {
            popup = prefabs.Find(prefab => prefab.type == type);
            popup = Instantiate(popup, transform, false);
            // Setup runs once, at creation, so a later LevelUp request that finds an existing
            // instance does not apply newly stored data.
            if(type == PopupType.LevelUp)
                InitLevelUpPopup(popup);
            else if(type == PopupType.InteractiveTutorial)
                InitInteractive(popup);
            
            popups.Add(popup);
            return;
        }
        
        OpenPopup(popup);
    }
    
    public void InitLevelUpPopup(Popup popup)
    {
        var bodyLevelUp = popup.GetComponent<BodyLevelUpPopup>();
        var showAd = false;

        var levelUpData = levelUpPopupData;

        // A non-Blank card type disables the ad; the condition parses as (ShowAd && CanShowAd) ||
        // isSimulator, so in the simulator a Blank level-up always gets showAd = true.
        if (levelUpData.Type.IsNot(CardType.Blank))
        {
            bodyLevelUp.Init(levelUpData.Type);
        }
        else if (levelUpData.ShowAd && sliderService.CanShowAd(SliderRequestAd.LevelUp) || SimulatorManager.isSimulator)
        {
            showAd = true;
        }
        
        // The listeners are added only when the instance is created, so reopening the pop-up does
        // not stack duplicate handlers.
        bodyLevelUp.continueButton.onClick.AddListener(() =>
        {
            if (showAd)
            {
                Debug.Log("INTERSTITIAL REFRESH");
                _Signals.TryInvoke(new ADSManagerSignals.ShowInterstitial(
                    reward: Reward.LOSE_RETRY_LEVELUP,
                    id: AdsConstants.INTERSTITIAL_REFRESH,
                    onComplete: () =>
                    {
                        restartProcessor.LaunchRestartGame();
                        Dismiss();
                    }));

                sliderService.ShowVideoAd(SliderRequestAd.LevelUp);
            }
            else
            {
                restartProcessor.LaunchRestartGame();
                Dismiss();
            }
        });
        
        bodyLevelUp.continueButtonNoCoins.onClick.AddListener(() => 
        {
            Spree spree ;
            // The spree is chosen at click time, so its rewards and placement follow the
            // flow-style setting at that moment.
            if (DataManager.ADSFriendlyDAO.GetInstance().ShowADFlowStyleOne())
            {
                spree = SpreeManager.WinSpree;
            }
            else
            {
                spree = SpreeManager.WinSpreeADS;
            }
            
            _Signals.Invoke(new ADSManagerSignals.ShowRewardedInterstitial(
                reward: Reward.LEVEL_UP_CHEST,
                onComplete: () => spree.ShowRewards(),
                placement: spree.rewardsRequestData.rewardPlacement));
        });
    }
    
    public void InitInteractive(Popup popup)
    {
        var bodyInteractive = popup.GetComponent<BodyInteractivePopup>();
        bodyInteractive.Init(interactivePopupData);
    }

    public void OpenPopup(Popup popup)
    {
        popup.Open();
        popup.SetAsFirst();
    }

    /// <summary>
    /// Only the blur is hidden; pop-up instances are left as they are.
    /// </summary>
    public void Close()
    {
        if (backgroundBlur.activeSelf) 
            backgroundBlur.SetActive(false);
    }
    
    public void Close(PopupType type)
    {
        // An instance of this type must already exist in popups.
        popups.Find(p => p.type == type).Close();
    }
}
