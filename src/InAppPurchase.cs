/*
 * Links store purchases to their effects in the game. Awake registers the component as the
 * purchase delegate, the Purchase methods forward a product ID to DalmevanSauce.Purchase, and the
 * store answers later through OnPurchaseComplete or OnPurchaseFailure. On completion the ID is
 * compared with the Inspector fields to unlock premium, grant diamonds through the currency
 * manager, or add revives, and ownership flags and revive counts are kept in StoredIAPData.
 * m_currencyManager and m_radialTimer are hidden from the Inspector and must be assigned by other
 * code before a credit or revive purchase completes.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppPurchase : MonoBehaviour, IPurchaseDelegate
{
    /// <summary>
    /// Product IDs are plain strings set in the Inspector and are matched by exact equality against
    /// the ID the store reports.
    /// </summary>
    [Header("No Ads")]
    // iOS Product ID
    public string IOSNoAdProductID;

    // Android Product ID
    public string AndroidNoAdProductId;

    [Header("No Ads All")]
    // iOS Product ID
    public string IOSVIPAccessProductID;

    // Android Product ID
    public string AndroidVIPAccessProductId;

    [Header("Twenty48 Credits iOS")]
    // iOS Product IDs
    public string IOSTwenty48Credits50;
    public string IOSTwenty48Credits150;
    public string IOSTwenty48Credits300;
    public string IOSTwenty48Credits1000;
    public string IOSTwenty48Credits2000;
    public string IOSTwenty48Credits5000;

    [Header("Twenty48 Credits Android")]
    // Android Product IDs
    public string AndroidTwenty48Credits50;
    public string AndroidTwenty48Credits150;
    public string AndroidTwenty48Credits300;
    public string AndroidTwenty48Credits1000;
    public string AndroidTwenty48Credits2000;
    public string AndroidTwenty48Credits5000;

    [Header("BuyRevives")]
    public string IOSBuy10Revives;
    public string AndroidBuy10Revives;
    /// <summary>
    /// Supplies the diamond amount for each credit tier, m_diamondsOnBuylvl1 through
    /// m_diamondsOnBuylvl6, and receives the grant.
    /// </summary>
    [HideInInspector]
    public CurrencyManager m_currencyManager;
    [HideInInspector]
    public RadialTimer m_radialTimer;

    private void Awake()
    {
        // The copy that a reloaded main menu brings is destroyed by Global; only the kept one
        // takes the store's answers.
        if (Global.instance.IAP == this)
            DalmevanSauce.RegisterPurchaseDelegate(this);

    }

    public void OnInitializeSuccess()
    {

    }

    public void OnInitializeFailure(InitializationFailureReason reason)
    {
    }

    public void OnPurchaseComplete(string productId)
    {
        // && binds tighter than ||, so the iOS no-ads ID always enables premium, while the Android
        // one does so only when PremiumAll is 0. This branch and the two VIP branches exclude each
        // other; the credit and revive checks after them are independent ifs.
        if ((StoredIAPData.PremiumAll == 0 && productId == AndroidNoAdProductId) || productId == IOSNoAdProductID)
        {
            DalmevanSauce.EnablePremium();
        }
        else if (!DalmevanSauce.IsPremium() && (productId == AndroidVIPAccessProductId || productId == IOSVIPAccessProductID))
        {
            DalmevanSauce.EnablePremium();
            StoredIAPData.PremiumAll = 1;
        }
        else if (DalmevanSauce.IsPremium() && (productId == AndroidVIPAccessProductId || productId == IOSVIPAccessProductID))
        {
            StoredIAPData.PremiumAll = 1;
        }

        // Add to currency when purchase is complete.
        if (productId == AndroidTwenty48Credits50 || productId == IOSTwenty48Credits50)
        {

            Debug.Log("Purchase complete dor 50 credits");
            // Every credit tier grants its configured amount and plays the diamond effect from a
            // point with x 0 at the pointer's current height toward the shop score transform.
            m_currencyManager.GainDiamonds(m_currencyManager.m_diamondsOnBuylvl1);
            m_currencyManager.DiamondsVFX(m_currencyManager.m_diamondObjUI, m_currencyManager.m_diamondsOnBuylvl1, new Vector3(0, Input.mousePosition.y, 0), m_currencyManager.m_transShopGameScore, true);

        }

        if (productId == AndroidTwenty48Credits150 || productId == IOSTwenty48Credits150)
        {
            m_currencyManager.GainDiamonds(m_currencyManager.m_diamondsOnBuylvl2);
            m_currencyManager.DiamondsVFX(m_currencyManager.m_diamondObjUI, m_currencyManager.m_diamondsOnBuylvl2, new Vector3(0, Input.mousePosition.y, 0), m_currencyManager.m_transShopGameScore, true);

        }

        if (productId == AndroidTwenty48Credits300 || productId == IOSTwenty48Credits300)
        {
            m_currencyManager.GainDiamonds(m_currencyManager.m_diamondsOnBuylvl3);
            m_currencyManager.DiamondsVFX(m_currencyManager.m_diamondObjUI, m_currencyManager.m_diamondsOnBuylvl3, new Vector3(0, Input.mousePosition.y, 0), m_currencyManager.m_transShopGameScore, true);

        }

        if (productId == AndroidTwenty48Credits1000 || productId == IOSTwenty48Credits1000)
        {
            m_currencyManager.GainDiamonds(m_currencyManager.m_diamondsOnBuylvl4);
            m_currencyManager.DiamondsVFX(m_currencyManager.m_diamondObjUI, m_currencyManager.m_diamondsOnBuylvl4, new Vector3(0, Input.mousePosition.y, 0), m_currencyManager.m_transShopGameScore, true);

        }
        if (productId == AndroidTwenty48Credits2000 || productId == IOSTwenty48Credits2000)
        {
            m_currencyManager.GainDiamonds(m_currencyManager.m_diamondsOnBuylvl5);
            m_currencyManager.DiamondsVFX(m_currencyManager.m_diamondObjUI, m_currencyManager.m_diamondsOnBuylvl5, new Vector3(0, Input.mousePosition.y, 0), m_currencyManager.m_transShopGameScore, true);

        }

        if (productId == AndroidTwenty48Credits5000 || productId == IOSTwenty48Credits5000)
        {
            m_currencyManager.GainDiamonds(m_currencyManager.m_diamondsOnBuylvl6);
            m_currencyManager.DiamondsVFX(m_currencyManager.m_diamondObjUI, m_currencyManager.m_diamondsOnBuylvl6, new Vector3(0, Input.mousePosition.y, 0), m_currencyManager.m_transShopGameScore, true);
        }

        if (productId == AndroidBuy10Revives || productId == IOSBuy10Revives)
        {
            // Revives are bought in tens, so a count of 0 becomes 10; the second-chance UI is then
            // refreshed through Global and the radial timer is reinitialised.
            StoredIAPData.ReviveUses += 10;
            Global.instance.UpdateBuySecondChance();
            m_radialTimer.Reinitialize();
        }
    }


    /// <summary>
    /// Stored data is not touched on failure; the method logs and resumes the radial timer if one
    /// is assigned.
    /// </summary>
    public void OnPurchaseFailure(string productId, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase Failed ");

        if (m_radialTimer != null)
            m_radialTimer.ReactivateTimer();
    }

    #region DalmevanSauce Purchase Methods
    // Purchase methods. Connect your UI buttons to these methods.

    // Purchase No Ads

    public void PurchaseNoAd()
    {
        // A player with PremiumAll set to 1 is refused with an error log and no store request is
        // made; PurchaseVIPAccess applies the same guard.
        if (StoredIAPData.PremiumAll == 1)
        {
            Debug.LogError("User Already has PremiumAll");
            return;
        }

        Purchase(AndroidNoAdProductId);
    }

    public void PurchaseVIPAccess()
    {
        if (StoredIAPData.PremiumAll == 1)
        {
            Debug.LogError("User Already has PremiumAll");
            return;
        }

        Purchase(AndroidVIPAccessProductId);
    }

    // Purchase 2048 Credits

    public void PurchaseTwenty48Credits50()
    {
        // Every purchase entry point sends the Android ID field, while OnPurchaseComplete accepts
        // either platform's ID.
        Debug.Log("Purchasing 50 Diamonds");
        Purchase(AndroidTwenty48Credits50);
    }

    public void PurchaseTwenty48Credits150()
    {
        Purchase(AndroidTwenty48Credits150);
    }

    public void PurchaseTwenty48Credits300()
    {
        Purchase(AndroidTwenty48Credits300);
    }

    public void PurchaseTwenty48Credits1000()
    {
        Purchase(AndroidTwenty48Credits1000);
    }

    public void PurchaseTwenty48Credits2000()
    {
        Purchase(AndroidTwenty48Credits2000);
    }

    public void PurchaseTwenty48Credits5000()
    {
        Purchase(AndroidTwenty48Credits5000);
    }

    public void Purchase10Revives()
    {
        Purchase(AndroidBuy10Revives);
    }
    
    public void DeletePrefs()
    {
        // Resets PremiumAll and the stored credit count to 0 and logs them; ReviveUses and the
        // premium state held by DalmevanSauce are not changed here.
        StoredIAPData.PremiumAll = 0;
        StoredIAPData.Twenty48Credits = 0;
        Debug.Log(StoredIAPData.PremiumAll);
        Debug.Log(StoredIAPData.Twenty48Credits);
    }

    // DalmevanSauce Specific Purchase Methods

    /// <summary>
    /// Initiates the purchase of the given product identifier.
    /// </summary>
    /// <param name="productId">Real product identifier.</param>
    public void Purchase(string productId)
    {
        DalmevanSauce.Purchase(productId);
    }

    /// <summary>
    /// Restores the purchases for IOS &amp; OSX (deferred purchases) To see restored purchases, connect to the OnPurchaseComplete method delegate.
    /// </summary>
    public void RestorePurchase()
    {
        DalmevanSauce.RestorePurchases();
    }
    #endregion
}
