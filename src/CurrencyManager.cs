/*
 * Keeps the diamond balance labels current, shows or hides the currency UI by A/B cohort, passes
 * purchase buttons to Global.instance.IAP, and plays a diamond-collection effect. GainDiamonds
 * must run first. It records the balance before the gain in m_tempCurrentDiamonds and then adds to
 * the stored total. UpdateCurrencyUIChunk adds to that running count, so the labels can count up
 * from the old balance. Two seconds after DiamondsVFX starts, StopAnimation resets the icons and
 * sets every label back to the stored total.
 */
using UnityEngine;
using TMPro;

public class CurrencyManager : MonoBehaviour {

    [Header("Currency Texts")]
    public TextMeshProUGUI gamePanelCurency;
    public TextMeshProUGUI menuPanelCurrency;
    public TextMeshProUGUI shopPanelCurrency;
    public TextMeshProUGUI buyThemeCurrency;

    [Header("UI Contatiners")]
    public GameObject gamePanelContainer;
    public GameObject menuPanelContainer;
    public GameObject shopPanelContainer;
    public GameObject shopButton;
    public GameObject highscore;

    [Header("Diamond Amounts")]
    public int m_diamondsOnBuylvl1;
    public int m_diamondsOnBuylvl2;
    public int m_diamondsOnBuylvl3;
    public int m_diamondsOnBuylvl4;
    public int m_diamondsOnBuylvl5;
    public int m_diamondsOnBuylvl6;
    public int m_diamondsOn2048 = 10;
    public int m_diamondsOnDiamondCard = 25;
    public int diamondsOn5CardMerge = 5;
    public float m_diamondDelay = 0.1f;
    public float m_shopDiamondSpeed = 800f;
    public float m_inGameDiamondSpeed = 100f;
    public float m_shopDistCheck = 25f;
    public float m_inGameDistCheck = 1f;
    public float m_diamondChunkDivision = 5f;

    [Header("Diamond Collection")]
    public Canvas m_mainCanvas;
    public GameObject m_diamondObj;
    public GameObject m_diamondObjUI;
    public GameObject m_shopDiamondIcon;
    public GameObject m_gameDiamondIcon;
    public GameObject m_transInGameScore;
    public RectTransform m_transShopGameScore;

    int m_tempCurrentDiamonds;

    /// <summary>
    /// Registers this instance with Global and with the IAP object before anything else. UseAB is
    /// true only when Global's enableDalmevanAB flag is set and the player's cohort matches the
    /// given name.
    /// </summary>
    void Start() {
        Global.instance.currencyManager = this;
        Global.instance.IAP.m_currencyManager = this;
        
        if (Global.UseAB(PlayerCohorts.InGameCurrency) || Global.UseAB(PlayerCohorts.ChallengesAndRewards))
        {
            highscore.SetActive(false);
            gamePanelContainer.SetActive(true);
            menuPanelContainer.SetActive(true);
            shopPanelContainer.SetActive(true);
            shopButton.SetActive(true);

            // The labels are filled only when the currency panels are shown.
            UpdateCurrencyUI();
        }
        else
        {
            shopButton.SetActive(false);
            gamePanelContainer.SetActive(false);
            menuPanelContainer.SetActive(false);
            shopPanelContainer.SetActive(false);
            // In challenge mode the high-score object keeps whatever active state it already had.
            if (!Global.IsGameModeChallenge)
            {
                highscore.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Every label shows the same formatted stored total. For example, 12500 credits goes through
    /// the int ToDisplay and shows "12.50K" in a culture that uses '.' for decimals.
    /// </summary>
    public void UpdateCurrencyUI()
    {
        gamePanelCurency.text = StoredIAPData.Twenty48Credits.ToDisplay();
        menuPanelCurrency.text = StoredIAPData.Twenty48Credits.ToDisplay();
        shopPanelCurrency.text = StoredIAPData.Twenty48Credits.ToDisplay();
        buyThemeCurrency.text = StoredIAPData.Twenty48Credits.ToDisplay();
        
        Debug.Log("Currency UI Updated");
    }

    /// <summary>
    /// Changes only the temporary count, never StoredIAPData. If GainDiamonds(10) ran at a balance
    /// of 100, chunks of 2 show 102, 104 and so on, until StopAnimation shows the stored 110.
    /// </summary>
    public void UpdateCurrencyUIChunk(int diamondChunk)
    {
        m_tempCurrentDiamonds += diamondChunk;
        gamePanelCurency.text = m_tempCurrentDiamonds.ToDisplay();
        menuPanelCurrency.text = m_tempCurrentDiamonds.ToDisplay();
        shopPanelCurrency.text = m_tempCurrentDiamonds.ToDisplay();
        buyThemeCurrency.text = m_tempCurrentDiamonds.ToDisplay();
    }

    #region Purchases
    /// <summary>
    /// Each purchase method forwards to the IAP method of the same name.
    /// </summary>
    public void PurchaseTwenty48Credits50() {
        Global.instance.IAP.PurchaseTwenty48Credits50();
    }
    public void PurchaseTwenty48Credits150()
    {
        Global.instance.IAP.PurchaseTwenty48Credits150();
    }
    public void PurchaseTwenty48Credits300()
    {
        Global.instance.IAP.PurchaseTwenty48Credits300();
    }
    public void PurchaseTwenty48Credits1000()
    {
        Global.instance.IAP.PurchaseTwenty48Credits1000();
    }
    public void PurchaseTwenty48Credits2000()
    {
        Global.instance.IAP.PurchaseTwenty48Credits2000();
    }
    public void PurchaseTwenty48Credits5000()
    {
        Global.instance.IAP.PurchaseTwenty48Credits5000();
    }
    #endregion

    #region Diamonds
    /// <summary>
    /// Splits diamondAmount into float chunks of diamondAmount / m_diamondChunkDivision. The loop
    /// compares an int with that float, so it spawns ceil(division) objects: 5 for the default 5,
    /// and 6 for 5.5. The delay grows before each spawn, so with the default 0.1 the diamonds get
    /// 0.2, 0.3, 0.4, 0.5 and 0.6.
    /// </summary>
    public void DiamondsVFX(GameObject diamondObj, int diamondAmount, Vector3 spawnPos, Transform transScore, bool isUI)
    {
        float diamondChunk = diamondAmount / m_diamondChunkDivision;
        float delay = m_diamondDelay;

        m_gameDiamondIcon.GetComponent<Animator>().SetBool("CollectingDiamonds", true);
        m_shopDiamondIcon.GetComponent<Animator>().SetBool("CollectingDiamonds", true);
        
        for (int i = 0; i < m_diamondChunkDivision; i++) {
            delay += m_diamondDelay;
            GameObject diamond = Instantiate(diamondObj, spawnPos, Quaternion.identity);

            // Parenting with worldPositionStays false puts the object in canvas space. The mouse
            // position then replaces spawnPos, and the shop speed and distance values apply.
            // Otherwise the object stays in world space at spawnPos with the in-game values.
            if (isUI) {
                diamond.transform.SetParent(m_mainCanvas.transform, false);
                diamond.transform.position = Input.mousePosition;

                diamond.GetComponent<Diamond>().m_diamondSpeed = m_shopDiamondSpeed;
                diamond.GetComponent<Diamond>().m_distCheck = m_shopDistCheck;
            }
            else {
                diamond.GetComponent<Diamond>().m_diamondSpeed = m_inGameDiamondSpeed;
                diamond.GetComponent<Diamond>().m_distCheck = m_inGameDistCheck;
            }

            // Vector3 is a struct, so each diamond gets the score position at spawn time and
            // doesn't follow later movement of transScore.
            diamond.GetComponent<Diamond>().m_target = transScore.position;
            diamond.GetComponent<Diamond>().m_diamondChunkAmount = diamondChunk;
            diamond.GetComponent<Diamond>().m_delay = delay;
        }

        // Invoke calls the method by its string name, so renaming StopAnimation breaks this call
        // without a compile error. Each call to DiamondsVFX schedules its own stop.
        Invoke("StopAnimation", 2f);
    }

    public void GainDiamonds(int diamondAmount)
    {
        Debug.Log("Adding diamonds " + diamondAmount);
        // This has to run before the addition so the temporary count starts at the old balance.
        m_tempCurrentDiamonds = StoredIAPData.Twenty48Credits; //sets up the current amount for animation purposes
        StoredIAPData.Twenty48Credits += diamondAmount; //adds diamonds to total
    }

    /// <summary>
    /// Clears the collecting flag and fires EndCollecting on both icons. Then UpdateCurrencyUI
    /// replaces any partly counted label with the stored total.
    /// </summary>
    void StopAnimation() {
        m_gameDiamondIcon.GetComponent<Animator>().SetBool("CollectingDiamonds", false);
        m_shopDiamondIcon.GetComponent<Animator>().SetBool("CollectingDiamonds", false);

        m_gameDiamondIcon.GetComponent<Animator>().SetTrigger("EndCollecting");
        m_shopDiamondIcon.GetComponent<Animator>().SetTrigger("EndCollecting");

        UpdateCurrencyUI();
    }
    #endregion

    #region Buy Second Chances
    /// <summary>
    /// Forwards to the IAP purchase of ten revives.
    /// </summary>
    public void BuySecondChances()
    {
        Global.instance.IAP.Purchase10Revives();
    }
    #endregion
}
