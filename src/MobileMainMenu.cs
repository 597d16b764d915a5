/*
 * Mobile main menu that fills the base hooks with concrete UI: a five-step daily bonus fill bar, a
 * wheel countdown, and switching between the play and buy buttons. PostInit wires the Facebook,
 * market, friends and gifts controls, widens the icon scroll for an offer panel and signals the
 * loading manager. Gift events are subscribed in PostInit and removed only in OnDestroy, so the
 * inbox badge keeps updating while the menu is disabled. A friends panel slides up and down with
 * DOTween behind a mask that is shown before sliding and hidden after the slide settles.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class MobileMainMenu : MainMenuController
{
    [Header("Facebook friends")]
    [Range(1, 10)]
    public int MinFriendsItemsCount = 5;

    public RectTransform OfferPanel;
    public Image DailyBonusFilling;
    [Header("Facebook Buttons")]
    public Text WoFTime;
    public Button FacebookLoginBtn;
    public Text FacebookRevardCoinsTxt;
    public GameObject FacebookActionsPanel;
    public Button FacebookInviteBtn;

    public UIToggle FacebookFriendsTgl;
    public GameObject FriendsMask;
    public RectTransform FriendsPanel;
    public ScrollRect FriendsScroll;
	public FriendItem FriendPrefab;
    public Button LeftFriendsArrowBtn;
    public Button RightFriendsArrowBtn;
    public Button MarketBtn;
    [Header("Gifts")] 

    public GiftsHolder GiftsPanel;

    public Button ShowGiftsBtn;
    public TMP_Text InboxCount;

    private Coroutine _amountToZeroRoutine;

    protected override void PostInit()
    {
        ShowGiftsBtn.onClick.AddListener(ShowGiftsPanel);

        // Requests both offer popups, the standard one first.
        MarketBtn.onClick.AddListener(() =>
        {
            PopupsController.Instance.ShowPopup(PopupName.StandardOffer);
            PopupsController.Instance.ShowPopup(PopupName.SpecialOffer);
        });
        FacebookInviteBtn.onClick.AddListener(() => { FacebookController.Instance.SendInvite(); });

        FacebookLoginBtn.onClick.AddListener(ShowFacebookLogin);
        // The reward label is shown only for a positive reward and uses spaces between thousands,
        // so 25000 shows as "25 000$".
        FacebookRevardCoinsTxt.gameObject.SetActive(MenuModel.Instance.MobileFacebookLoginReward > 0);
        FacebookRevardCoinsTxt.text =
            $"{MenuModel.Instance.MobileFacebookLoginReward:#,##0}$".Replace(',', ' ');
        FacebookActionsCheck(PlatformsHelper.CurrentPlatformLogin == MobilePlatformLogin.Facebook);

        LeftFriendsArrowBtn.onClick.AddListener(() => ChangeScrollPos(FriendsScroll, 1));
        RightFriendsArrowBtn.onClick.AddListener(() => ChangeScrollPos(FriendsScroll, -1));

        // Sets the offer panel's width from its height, so a height of 400 gives a width of 274.
        // The icons are then shifted right by that width, and the scroll content is widened by the
        // offer and icon widths together.
        OfferPanel.sizeDelta = new Vector2((OfferPanel.rect.height * 0.685f), OfferPanel.sizeDelta.y);
        IconsHolder.localPosition += Vector3.right * OfferPanel.rect.width;
        IconsScroll.content.sizeDelta += Vector2.right * (OfferPanel.rect.width + IconsHolder.rect.width);

        FacebookFriendsTgl.onClick.AddListener(ShowFacebookFriends);
        SetFriends();

        SetInboxCount();
        HeaderController.SetMobileHeaderCamera(Camera.main);

        NetworkConnection.GetAllGiftData += SetInboxCount;
        NetworkConnection.CollectGiftData += SetInboxCount;
        SocketController.FacebookGifts += SetInboxCount;


        // Loading is signalled last, after all menu setup is done.
        LoadingManager.Instance.StartPoint();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        HeaderController.SetMobileHeaderCamera(Camera.main);
        // Snaps the panel instantly to 1.2 times its height below, the closed position, to match
        // the toggle being set off next.
        FriendsPanel.DOLocalMoveY(-1.2f * FriendsPanel.rect.height, 0.0f);
        FacebookFriendsTgl.isOn = false;
        FriendsMask.SetActive(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _amountToZeroRoutine = null;

        // A bar left full at step 5 is emptied here. The drain handle was just cleared, so a later
        // step-5 check can start a new drain.
        if (MenuModel.Instance.DailyBonusStep == 5)
        {
            DailyBonusFilling.fillAmount = 0f;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        NetworkConnection.GetAllGiftData -= SetInboxCount;
        NetworkConnection.CollectGiftData -= SetInboxCount;
        SocketController.FacebookGifts -= SetInboxCount;
    }

    protected override void SetTimeToWoF(DateTime time)
    {
        WoFTime.text = $"{time:HH:mm:ss}";
    }

    protected override void CheckWoFPanelsVisible(bool isVisible)
    {
        WoFPlayBtn.gameObject.SetActive(isVisible);
        WoFBuyBtn.gameObject.SetActive(!isVisible);
        TimerPanel.SetActive(!isVisible);
    }

    protected override void SetDailyBonusStep()
    {
        // Each step fills a fifth of the bar, so step 3 gives 0.6 and step 5 a full bar. At step 5
        // a single drain routine starts, guarded by its handle.
        DailyBonusFilling.fillAmount = 0.2f * MenuModel.Instance.DailyBonusStep;
        if (MenuModel.Instance.DailyBonusStep == 5 && _amountToZeroRoutine == null)
        {
            _amountToZeroRoutine = StartCoroutine(AmountToZero(2.0f));
        }
    }

    protected override void SetDailyBonusTimerText(DateTime time)
    {
        // Hours use H, so they are not zero-padded, for example 9:05:00.
        DailyBonusText.text = $"{MenuModel.Instance.DailyBonus} COIN IN {time:H:mm:ss}";
    }

    protected override void SetDailyBonusBonusText()
    {
        DailyBonusText.text = $"{MenuModel.Instance.DailyBonus}$";
    }

    /// <summary>
    /// After the delay, lowers the fill by 0.01 per wait, about a hundred waits from full. It then
    /// resets the step to 0, so the next check shows an empty bar.
    /// </summary>
    private IEnumerator AmountToZero(float dTime)
    {
        yield return new WaitForSeconds(dTime);

        while (DailyBonusFilling.fillAmount > 0.0f)
        {
            DailyBonusFilling.fillAmount -= 0.01f;
            yield return new WaitForSeconds(0.01f);
        }

        _amountToZeroRoutine = null;
        MenuModel.Instance.DailyBonusStep = 0;
    }

    protected override void DailyBonusBtnActive(bool isActive)
    {
        DailyBonusBtn.interactable = isActive;
    }

    private void ShowFacebookLogin()
    {
        PlatformsController.Instance.TryFacebookLogin();
    }

    private void FacebookActionsCheck(bool isLogin)
    {
        FacebookLoginBtn.gameObject.SetActive(!isLogin);
        FacebookActionsPanel.SetActive(isLogin);
    }

    /// <summary>
    /// Shows the mask on every toggle change. Turning on requests friend data and slides the panel
    /// up to 0 in half a second. Turning off slides it down and hides the mask on completion only
    /// if no newer tween is running, so a quick reopen keeps the mask visible.
    /// </summary>
    private void ShowFacebookFriends()
    {
        FriendsMask.SetActive(true);

        if (FacebookFriendsTgl.isOn)
        {
            NetworkConnection.Instance.GetFriendsData();
            FriendsPanel.DOLocalMoveY(0.0f, 0.5f, true);
        }
        else
        {
            FriendsPanel.DOLocalMoveY(-1.2f * FriendsPanel.rect.height, 0.5f, false).OnComplete(() =>
            {
                if (!DOTween.IsTweening(FriendsPanel, false))
                {  
                    FriendsMask.SetActive(false);
                }
            });
        }
    }

    private void TouchIconsScroll(PointerEventData data)
    {
    }

    /// <summary>
    /// Adds one item per friend id, then "None" placeholders up to MinFriendsItemsCount. Two
    /// friends with a minimum of 5 add 3 placeholders, and 5 or more friends add none.
    /// </summary>
    private void SetFriends()
    {
        foreach (string id in SocialLoginModel.Friends.Keys)
        {
		    var friend = Instantiate(FriendPrefab.gameObject).transform;
		    friend.SetParent(FriendsScroll.content, false);
		    friend.GetComponent<FriendItem>().SetInfo(id);
        }

        for (int i = 0; i < MinFriendsItemsCount - SocialLoginModel.Friends.Count; i++)
        {
            var friend = Instantiate(FriendPrefab.gameObject).transform;
            friend.SetParent(FriendsScroll.content, false);
            friend.GetComponent<FriendItem>().SetInfo("None");
        }
    }

    /// <summary>
    /// Acts only when the panel is not already active: it logs the action and requests friend data
    /// before opening the panel.
    /// </summary>
    public override void ShowGiftsPanel()
    {
        if (!GiftsPanel.IsActive())
        {
            NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.ShowGifts);
            NetworkConnection.Instance.GetFriendsData();

            GiftsPanel.OpenWindow();
        }
    }

    private void SetInboxCount()
    {
        SetInboxCount(SocialLoginModel.GiftsCount);
    }

    /// <summary>
    /// Zero shows "+", counts above 99 are capped as "99+" (150 shows "99+"), and any other count
    /// shows the number.
    /// </summary>
    private void SetInboxCount(int count)
    {
        if (count == 0)
        {
            InboxCount.text = "+";
        }
        else if(count > 99)
        {
            InboxCount.text = "99+";
        }
        else
        {
            InboxCount.text = count.ToString();
        }
    }
}
