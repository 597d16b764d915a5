/*
 * Offer popup with three tabs (coins, games and wheel of fortune) and a daily bonus button. Each
 * tab method turns on its own panel and highlight and turns off the other two. When
 * MenuModel.Instance.DailyBonusTime is zero or less, the popup shows the collect button with the
 * bonus amount; otherwise a coroutine refreshes the countdown text every second. The class only
 * reads DailyBonusTime and never changes it. Collecting plays the coin animation, calls the server
 * and waits for its flag, updates the header, opens a share popup on steps 1 or 5, and then checks
 * the timer again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StandardOfferPopup : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last popup to wake is the one returned.
    /// </summary>
    private static StandardOfferPopup _instance;
    public static StandardOfferPopup Instance { get { return _instance; } }

    public GameObject CoinsPanel;
    public GameObject GamesPanel;
    public GameObject WoFPanel;

    public Button CoinsBtn;
    public Button GamesBtn;
    public Button WoFBtn;

    public GameObject CoinsActiveBtn;
    public GameObject GamesActiveBtn;
    public GameObject WoFActiveBtn;

    public Animation CoinsAnim;
    
    [Header("Daily Bonus")]
    public Button DailyBonusBtn;
    public Text DailyBonusTimer;
    public Text DailyBonusSum;
    Coroutine _dailyBonusTimer;
    void Awake()
    {
        _instance = this;
    }
    void OnEnable()
    {
        NetworkConnection.UpdateData += ChekTimeToDailyBonus;
        NetworkConnection.DailyBonusData += ChekTimeToDailyBonus;
        // Also called from Start, which runs after the first OnEnable. The null check on the
        // coroutine handle stops a second countdown from starting.
        ChekTimeToDailyBonus();
        CoinsAnim.gameObject.SetActive(false);
    }
    void OnDisable()
    {
        NetworkConnection.UpdateData -= ChekTimeToDailyBonus;
        NetworkConnection.DailyBonusData -= ChekTimeToDailyBonus;
        // Clearing the handle lets the next enable start a new countdown.
        _dailyBonusTimer = null;
    }
    // Use this for initialization
    void Start()
    {
        CoinsBtn.onClick.AddListener(ShowCoins);
        GamesBtn.onClick.AddListener(ShowGames);
        WoFBtn.onClick.AddListener(ShowWoF);
        // The lambda is needed because onClick takes a plain void callback, not a coroutine.
        DailyBonusBtn.onClick.AddListener(() => { StartCoroutine(GetDailyBonus()); });

        ChekTimeToDailyBonus();
    }
    #region Coins, Games, WoF
    public void ShowCoins()
    {
        CoinsPanel.SetActive(true);
        GamesPanel.SetActive(false);
        WoFPanel.SetActive(false);

        CoinsActiveBtn.SetActive(true);
        GamesActiveBtn.SetActive(false);
        WoFActiveBtn.SetActive(false);
    }
    public void ShowGames()
    {
        CoinsPanel.SetActive(false);
        GamesPanel.SetActive(true);
        WoFPanel.SetActive(false);

        CoinsActiveBtn.SetActive(false);
        GamesActiveBtn.SetActive(true);
        WoFActiveBtn.SetActive(false);
    }
    public void ShowWoF()
    {
        CoinsPanel.SetActive(false);
        GamesPanel.SetActive(false);
        WoFPanel.SetActive(true);

        CoinsActiveBtn.SetActive(false);
        GamesActiveBtn.SetActive(false);
        WoFActiveBtn.SetActive(true);
    }
    #endregion
    #region Daily Bonus
    IEnumerator GetDailyBonus()
    {
        // The button is disabled first, so a second click cannot start another collect while this
        // one waits.
        DailyBonusBtn.interactable = false;
        CoinsAnim.gameObject.SetActive(true);
        CoinsAnim.PlayQueued(CoinsAnim.clip.name);
        // The amount is read before CollectDailyBonus, so the header gets the value from before
        // the server call.
        int BonusCoins = MenuModel.Instance.DailyBonus;

        NetworkConnection.Instance.CollectDailyBonus();
        // Polls once per frame until the flag is set, with no time limit.
        while (!NetworkConnection.IsGetServerRequest)
            yield return null;
        HeaderController.SetHeaderData(BonusCoins, true);
        if (MenuModel.Instance.DailyBonusStep == 1)
            PopupsController.Instance.ShowPopup(PopupName.DailyBonusStartShare);
        if (MenuModel.Instance.DailyBonusStep == 5)
            PopupsController.Instance.ShowPopup(PopupName.DailyBonusEndShare);
        ChekTimeToDailyBonus();
    }
    void ChekTimeToDailyBonus()
    {
        if (MenuModel.Instance.DailyBonusTime > 0)
        {
            if (_dailyBonusTimer == null)
                _dailyBonusTimer = StartCoroutine(DailyBonusTimerCaroutine());
        }
        else
        {
            DailyBonusSum.text = string.Format("{0}$", MenuModel.Instance.DailyBonus);
            DailyBonusBtnActive(true);
        }
    }
    IEnumerator DailyBonusTimerCaroutine()
    {
        // Waits one frame before hiding the button and showing the timer.
        yield return null;
        DailyBonusBtnActive(false);
        // Like the other countdown, the loop ends only after the value drops below zero.
        while (MenuModel.Instance.DailyBonusTime >= 0)
        {
            // The seconds become a DateTime for "H:mm:ss", so 3725 seconds with a bonus of 500
            // shows "500$ IN 1:02:05". Whole days go into the date and do not appear.
            DailyBonusTimer.text = string.Format("{1}$ IN {0:H:mm:ss}", new DateTime(TimeSpan.FromSeconds(MenuModel.Instance.DailyBonusTime).Ticks), MenuModel.Instance.DailyBonus);
            
            yield return new WaitForSeconds(1);
        }
        _dailyBonusTimer = null;
        // UpdateData is subscribed to ChekTimeToDailyBonus, which decides between the button and a
        // new countdown.
        NetworkConnection.Instance.GetUpdatedData();
    }
    /// <summary>
    /// The button and the sum are shown together, and the timer text is always the opposite.
    /// </summary>
    private void DailyBonusBtnActive(bool isActive)
    {
        DailyBonusBtn.gameObject.SetActive(isActive);
        DailyBonusBtn.interactable = isActive;
        DailyBonusSum.gameObject.SetActive(isActive);
        DailyBonusTimer.gameObject.SetActive(!isActive);
    }
    #endregion
}
