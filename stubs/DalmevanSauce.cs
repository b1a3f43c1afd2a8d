/*
 * Stand-in for the publisher's SDK (DalmevanSauce): ads, analytics, GDPR entry points and the
 * store. Each call logs, cross-promo and banner only when their state changes. Rewarded videos
 * and interstitials are available while the device is reachable and call back at once as watched
 * (settable: not ready, closed early). The store answers unpaid: Purchase calls the registered
 * delegate's OnPurchaseFailure. Only the tests can switch it to paid.
 */
using System;
using System.Collections.Generic;
using Dalmevan.Sauce.Internal.GDPR.UI;
using UnityEngine;
using UnityEngine.Purchasing;

public interface IPurchaseDelegate
{
    void OnInitializeSuccess();
    void OnInitializeFailure(InitializationFailureReason reason);
    void OnPurchaseComplete(string productId);
    void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
}

public static class DalmevanSauce
{
    /// <summary>Stand-in settings: ad readiness, a video closed before its end, the cohort.</summary>
    public static bool RewardedVideoReady = true;
    public static bool InterstitialReady = true;
    public static bool VideoClosedEarly;
    public static string PlayerCohort = string.Empty;
    /// <summary>Paid answers from the store: for the tests alone.</summary>
    internal static bool PurchasesSucceed;

    static IPurchaseDelegate purchaseDelegate;
    static bool premium;
    static bool? crossPromoShown;
    static bool? bannerShown;

    static bool Reachable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    static void Log(string message)
    {
        Debug.Log("DalmevanSauce: " + message);
    }

    public static void ShowCrossPromo(Action onShown = null, Action onHidden = null)
    {
        if (crossPromoShown != true)
        {
            crossPromoShown = true;
            Log("cross-promo shown");
        }
    }

    public static void HideCrossPromo()
    {
        if (crossPromoShown != false)
        {
            crossPromoShown = false;
            Log("cross-promo hidden");
        }
    }

    public static void ShowBanner(Action onShown)
    {
        if (bannerShown != true)
        {
            bannerShown = true;
            Log("banner shown");
        }
    }

    public static void HideBanner()
    {
        if (bannerShown != false)
        {
            bannerShown = false;
            Log("banner hidden");
        }
    }

    public static bool IsRewardedVideoAvailable()
    {
        return RewardedVideoReady && Reachable;
    }

    public static void ShowRewardedVideo(Action<bool> onClosed)
    {
        if (!IsRewardedVideoAvailable())
        {
            Log("rewarded video not available");
            onClosed(false);
            return;
        }
        Log(VideoClosedEarly ? "rewarded video closed early" : "rewarded video watched");
        onClosed(!VideoClosedEarly);
    }

    public static bool IsInterstitialAvailable()
    {
        return InterstitialReady && Reachable;
    }

    public static void ShowInterstitial(Action onClosed, bool skippable)
    {
        Log("interstitial shown");
        onClosed?.Invoke();
    }

    public static void ShowGDPRBanner()
    {
        Log("GDPR banner shown");
    }

    public static void RequestGdprApplicability(Action<bool> onResult)
    {
        onResult(true);
    }

    public static void ShowGDPRSettings(Action onClose)
    {
        Log("GDPR settings shown");
        DalmevanGDPRCanvas.Open(onClose);
    }

    public static string GetPlayerCohort()
    {
        return PlayerCohort;
    }

    public static void OnGameStarted()
    {
        Log("game started");
    }

    public static void OnGameFinished(int score)
    {
        Log("game finished, score " + score);
    }

    public static void TrackCustomEvent(string eventName, Dictionary<string, object> properties)
    {
        var pairs = new List<string>();
        foreach (var pair in properties)
        {
            pairs.Add(pair.Key + "=" + pair.Value);
        }
        Log("event " + eventName + " " + string.Join(", ", pairs));
    }

    public static void RegisterPurchaseDelegate(IPurchaseDelegate purchaser)
    {
        purchaseDelegate = purchaser;
    }

    public static void Purchase(string productId)
    {
        Log("purchase " + productId);
        if (purchaseDelegate == null)
        {
            return;
        }
        if (PurchasesSucceed)
        {
            purchaseDelegate.OnPurchaseComplete(productId);
        }
        else
        {
            purchaseDelegate.OnPurchaseFailure(productId, PurchaseFailureReason.PaymentDeclined);
        }
    }

    public static void RestorePurchases()
    {
        Log("restore purchases: nothing to restore");
    }

    public static void EnablePremium()
    {
        premium = true;
        Log("premium enabled");
    }

    public static bool IsPremium()
    {
        return premium;
    }

    internal static void Reset()
    {
        RewardedVideoReady = true;
        InterstitialReady = true;
        VideoClosedEarly = false;
        PlayerCohort = string.Empty;
        PurchasesSucceed = false;
        purchaseDelegate = null;
        premium = false;
        crossPromoShown = null;
        bannerShown = null;
    }
}

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
}

namespace Dalmevan.Sauce.Internal
{
    public class DalmevanSettings : ScriptableObject
    {
        public float MixpanelUsersPercentPerCohort;
    }
}
