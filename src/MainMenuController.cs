/*
 * Drives a main menu's shared behaviour. Once the network and Facebook flags are set, Start builds
 * slot icons one per frame, calls SetPages, wires the daily bonus, wheel and leaderboard buttons,
 * sets Loaded and then calls PostInit. Daily bonus and wheel state come from model singletons.
 * Network and socket events re-run the checks, and each check starts at most one countdown
 * coroutine. A finished countdown requests updated data, so the events fire again. Layout, paging
 * and text display are left to virtual hooks that subclasses override.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlveMex.Models;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public abstract class MainMenuController : MonoBehaviour
{
    [Header("Icons Scroll")]
    public ScrollRect IconsScroll;
    public RectTransform IconsHolder;
    public GameObject IconPrefab;
    public ScrollSizeController IconsSize;
    public Button LeaderBoardBtn;


    [Header("Daily Bonus")]
    public Button DailyBonusBtn;
    public Text DailyBonusText;
    public Animation DailyBonusCoinsAnim;

    [Header("Wheel of Fortune")]
    public Button WoFPlayBtn;
    public Button WoFBuyBtn;
    public GameObject TimerPanel;
    public Text WoFCountTxt;
    public Text WoFJackpotCount;
    protected int _curPage;
    protected int _pagesCount;
    protected Toggle[] _pages;
    private Coroutine _wheelTimer;
    private Coroutine _dailyBonusTimer;
    /// <summary>
    /// Set to true near the end of Start, after the buttons are wired and the wheel count is first
    /// checked.
    /// </summary>
    public static bool Loaded;

    /// <summary>
    /// Holds whichever instance ran Awake last; a later instance replaces it.
    /// </summary>
    public static MainMenuController Instance => _instance;
    private static MainMenuController _instance = null;



    protected GameObject[] _iconsObjects        = null;



    private void Awake()
    {
        _instance = this;
    }

    protected virtual void OnEnable()
    {
        NetworkConnection.UpdateData += CheckWoFCount;
        NetworkConnection.UpdateData += ChekTimeToDailyBonus;
        NetworkConnection.DailyBonusData += ChekTimeToDailyBonus;
        SocketController.UpdateJackpots += SetWoFJackpot;

        DailyBonusCoinsAnim.gameObject.SetActive(false);
    }

    protected virtual void OnDisable()
    {
        // Clearing the handles lets the next event after re-enabling start a fresh countdown,
        // because the checks only start one when the handle is null.
        _wheelTimer = null;
        _dailyBonusTimer = null;

        NetworkConnection.UpdateData -= CheckWoFCount;
        NetworkConnection.UpdateData -= ChekTimeToDailyBonus;
        NetworkConnection.DailyBonusData -= ChekTimeToDailyBonus;
        SocketController.UpdateJackpots -= SetWoFJackpot;
    }

    protected virtual void OnDestroy()
    {
    }

    private IEnumerator Start()
    {
        // Polls each frame until both the network and Facebook flags are true.
        yield return new WaitWhile(
            () => !MenuModel.Instance.IsNetworkConnect || !MenuModel.Instance.IsFacebookConnect);
        yield return null;

        yield return StartCoroutine(SetIcons());
        // Waits until the end of the frame after the last icon exists, so paging is computed over
        // all created icons.
        yield return new WaitForEndOfFrame();
        SetPages();
        
        yield return null;

        // Listeners are added here, and Start runs once per component, so each button gets a
        // single listener from this class.
        DailyBonusBtn.onClick.AddListener(() => { StartCoroutine(GetDailyBonus()); });
        WoFPlayBtn.onClick.AddListener(() =>
        {
            SlotData.Instance.GameId = (int)GameName.WheelOfFortune;
            SlotInstantiate.Instance.LoadAsset(GameName.WheelOfFortune);
        });
        WoFBuyBtn.onClick.AddListener(() =>
        {
            NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.WoFBuyClick);
            PopupsController.Instance.ShowPopup(PopupName.StandardOffer,
                () => { StandardOfferPopup.Instance.ShowWoF(); });
        });
        LeaderBoardBtn.onClick.AddListener(GetLeaderboard);

        CheckWoFCount();
        Loaded = true;

        // PostInit runs one frame after Loaded becomes true.
        yield return null;
        PostInit();
    }

    #region IconsActivity
    protected virtual void IncrementIconsPage()
    {
    }

    protected virtual void DecrementIconsPage()
    {
    }

    protected virtual void ChangeIconsPage(int page)
    {
    }

    protected virtual void CheckIconArrows()
    {

    }

    protected virtual void SetPages()
    {
    }

    protected virtual void ChangeIconsActivity()
    {
    }

    protected virtual void GetAllIcons()
    {

    }
    #endregion

    #region DailyBonus
    /// <summary>
    /// The button is disabled first, so the bonus cannot be collected again while the request is
    /// pending. The amount is read before the request is sent. The loop then waits a frame at a
    /// time until the request flag reports a server reply. Steps 1 and 5 show the start and end
    /// share popups, and then the timer check runs again.
    /// </summary>
    private IEnumerator GetDailyBonus()
    {
        DailyBonusBtnActive(false);
        PlayCoinsAnim();
        int BonusCoins = MenuModel.Instance.DailyBonus;

        NetworkConnection.Instance.CollectDailyBonus();

        while (!NetworkConnection.IsGetServerRequest)
        {
            yield return null;
        }

        HeaderController.SetHeaderData(BonusCoins, true);
        if (MenuModel.Instance.DailyBonusStep == 1)
        {
            PopupsController.Instance.ShowPopup(PopupName.DailyBonusStartShare);
        }

        if (MenuModel.Instance.DailyBonusStep == 5)
        {
            PopupsController.Instance.ShowPopup(PopupName.DailyBonusEndShare);
        }

        ChekTimeToDailyBonus();
    }

    /// <summary>
    /// Runs from both data events and after collection. When time remains, it starts a countdown
    /// only if none is running, so repeated events do not stack coroutines. Otherwise it shows the
    /// bonus amount and enables the button.
    /// </summary>
    private void ChekTimeToDailyBonus()
    {
        SetDailyBonusStep();
        if (MenuModel.Instance.DailyBonusTime > 0)
        {
            if (_dailyBonusTimer == null)
                _dailyBonusTimer = StartCoroutine(DailyBonusTimerCaroutine());
        }
        else
        {
            SetDailyBonusBonusText();
            DailyBonusBtnActive(true);
        }
    }

    /// <summary>
    /// Refreshes the text once a second from the model's remaining seconds, shown as a time of day;
    /// for example, 3725 seconds shows as 1:02:05. When the value falls below zero, it clears its
    /// handle and asks for new data, whose update event runs the check again.
    /// </summary>
    private IEnumerator DailyBonusTimerCaroutine()
    {
        yield return null;

        DailyBonusBtnActive(false);

        while (MenuModel.Instance.DailyBonusTime >= 0)
        {
            SetDailyBonusTimerText(new DateTime(TimeSpan.FromSeconds(MenuModel.Instance.DailyBonusTime).Ticks));

            yield return new WaitForSeconds(1.0f);
        }

        _dailyBonusTimer = null;
        NetworkConnection.Instance.GetUpdatedData();
    }

    public void PlayCoinsAnim()
    {
        DailyBonusCoinsAnim.gameObject.SetActive(true);
        DailyBonusCoinsAnim.PlayQueued(DailyBonusCoinsAnim.clip.name);
    }

    protected virtual void DailyBonusBtnActive(bool isActive)
    {
    }

    protected virtual void SetDailyBonusStep()
    {
    }

    protected virtual void SetDailyBonusTimerText(DateTime time)
    {
    }

    protected virtual void SetDailyBonusBonusText()
    {
    }
    #endregion

    #region WoF
    /// <summary>
    /// Shows the spin count. A positive wait hides the play button through the hook and starts one
    /// countdown; zero or less shows the play button and passes a zero time.
    /// </summary>
    private void CheckWoFCount()
    {
        WoFCountTxt.text = WoFModel.Instance.WoFCount.ToString();
        if (WoFModel.Instance.TimeToWoF > 0)
        {
            CheckWoFPanelsVisible(false);
            if (_wheelTimer == null)
                _wheelTimer = StartCoroutine(CheckTimeToWoF());
        }
        else
        {
            CheckWoFPanelsVisible(true);
            SetTimeToWoF(new DateTime(0));
        }
    }

    /// <summary>
    /// Counts the model value down itself, once per second, showing the value before decrementing.
    /// With 2 left it shows 2, 1 and 0 seconds, then the value reaches -1 and the loop ends,
    /// clearing the handle and requesting new data.
    /// </summary>
    private IEnumerator CheckTimeToWoF()
    {
        while (WoFModel.Instance.TimeToWoF >= 0)
        {
            DateTime time = new DateTime(TimeSpan.FromSeconds(WoFModel.Instance.TimeToWoF).Ticks);
            WoFModel.Instance.TimeToWoF--;
            SetTimeToWoF(time);
            yield return new WaitForSeconds(1.0f);
        }

        _wheelTimer = null;
        NetworkConnection.Instance.GetUpdatedData();
    }

    protected virtual void SetTimeToWoF(DateTime time)
    {
    }

    protected virtual void CheckWoFPanelsVisible(bool isVisible)
    {
    }

    /// <summary>
    /// Requires a WheelOfFortune entry in the dictionary. The amount is grouped and commas become
    /// spaces, so 1234567 becomes "1 234 567$".
    /// </summary>
    private void SetWoFJackpot(Dictionary<GameName, int> jackpot)
    {
        WoFJackpotCount.text = $"{jackpot[GameName.WheelOfFortune].ToString("#,##0").Replace(',', ' ')}$";
    }
    #endregion

    /// <summary>
    /// Creates one icon per slot in order and waits a frame before each SetInfo call, so n icons
    /// take n frames.
    /// </summary>
    private IEnumerator SetIcons()
    {
        for (int i = 0; i < MenuModel.Instance.SlotsOrder.Length; ++i)
        {
            GameObject icon = Instantiate(IconPrefab, IconsHolder, false);
            yield return null;
            icon.GetComponentInChildren<Icon>().SetInfo(MenuModel.Instance.SlotsOrder[i]);
        }
    }

    /// <summary>
    /// A direction of 1 sets a horizontal velocity of +750 and -1 sets -750; the scroll moves from
    /// there on its own.
    /// </summary>
    protected virtual void ChangeScrollPos(ScrollRect scroll, int direction)
    {
        scroll.velocity = new Vector2(750.0f * direction, 0.0f);
    }

    protected void GetLeaderboard()
    {
        NetworkConnection.Instance.SendLeaderboard();
    }

    protected virtual void PostInit()
    {
    }
    public virtual void ShowGiftsPanel()
    {
        
    }
}
