/*
 * Web main menu that fills in the MainMenuController hooks. It wires the footer, ticker, store and
 * arrow buttons, and pages the game icons. It drives the daily bonus, the wheel-of-fortune timer,
 * the gifts and friends panels, and an iOS hover hint. Icon paging shares _curPage, _pagesCount,
 * _pages and _iconsObjects. Every page change, whether from the arrows or from the page toggles,
 * goes through ChangeIconsPage, which checks the target, plays a sound, shows that page's icons
 * and updates the arrows and the toggle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WebMainMenu : MainMenuController
{
    #region Public Variables

    [Header("Icons Scroll")]
    public ScrollRect IconsPages;
    public GameObject IconPagePrefab;
    public Button LeftIconArrow;
    public Button RightIconArrow;
    public AudioSource ChangePageSound;

    [Header("Big Icon")]
    public GameObject BigIconBtn;

    [Header("Daily Bonus Additional")]
    public Text DailyBonusCoins;
    public GameObject[] DailyBonusSteps;
    public Text WoFTimerTxt;

    [Header("Ticker")]
    public UIButton TickerBtn;

    [Header("Gifts")]
    public GiftsHolder GiftsPanel;

    [Header("Friends")]
    public GameObject FriendsPanel;
    public Button ShowFriendsBtn;
    public Button ShowGiftsBtn;

    [Header("Footer")]
    public UIButton FunPageBtn;
    public UIButton PrivacePolicyBtn;
    public UIButton SupportBtn;

    [Header("Mobile Store Buttons")]
    public Button AndroidStoreBtn;
    public Button IOSStoreBtn;
    public Image IOSComingSoon;
    public RectTransform IOSComingSoonRect;
    public GameObject DownloadMobilesPopup;

    #endregion

    /// <summary>
    /// Attaches the button listeners, then calls the LoadingManager start point last, once they are
    /// all in place.
    /// </summary>
    protected override void PostInit()
    {
        ShowGiftsBtn.onClick.AddListener(ShowGiftsPanel);
        ShowFriendsBtn.onClick.AddListener(ShowFriendsPanel);
        // The ticker and footer buttons act on pointer down and pass their page to
        // BrowserController.OpenUrlInNewWindow; of these, only the ticker also sends an analytics
        // action.
        TickerBtn.onPointerDown.AddListener(() =>
        {
            NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.FreeCoinsClick);
            BrowserController.OpenUrlInNewWindow("https://www.facebook.com/SamplePage/");
        });
        FunPageBtn.onPointerDown.AddListener(() =>
        {
            BrowserController.OpenUrlInNewWindow("https://www.facebook.com/SamplePage/");
        });
        PrivacePolicyBtn.onPointerDown.AddListener(() =>
        {
            BrowserController.OpenUrlInNewWindow("http://site.example/#policy");
        });
        SupportBtn.onPointerDown.AddListener(() =>
        {
            BrowserController.OpenUrlInNewWindow("http://site.example/#contacts");
        });

        AndroidStoreBtn.onClick.AddListener(() => { ShowDownloadMobilePopup(AnalyticAction.ClickAndroidMarketShowPopup); });
        IOSStoreBtn.onClick.AddListener(() => { ShowDownloadMobilePopup(AnalyticAction.ClickIOSMarketShowPopup); });

        // The iOS store button needs a PointerOnObject component to supply these hover events.
        IOSStoreBtn.GetComponent<PointerOnObject>().onPointerEnter.AddListener(IOSButtonPointerEnter);
        IOSStoreBtn.GetComponent<PointerOnObject>().onPointerExit.AddListener(IOSButtonPointerExit);

        LeftIconArrow.onClick.AddListener(DecrementIconsPage);
        RightIconArrow.onClick.AddListener(IncrementIconsPage);

        LoadingManager.Instance.StartPoint();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // A zero duration hides the iOS hint at once each time the menu is enabled.
        IOSComingSoonActive(false, 0f);
    }

    #region Wheel Of Fortune

    protected override void SetTimeToWoF(System.DateTime time)
    {
        WoFTimerTxt.text = string.Format("{0:HH:mm:ss}", time);
    }

    protected override void CheckWoFPanelsVisible(bool isVisible)
    {
        WoFPlayBtn.interactable = isVisible;
    }
    #endregion

    #region Daily Bonus

    /// <summary>
    /// Hides the last DailyBonusStep objects, counting from the end; with 5 objects and step 2,
    /// indexes 4 and 3 are hidden and indexes 0 to 2 stay shown.
    /// </summary>
    protected override void SetDailyBonusStep()
    {
        for (int i = 0; i < DailyBonusSteps.Length; i++)
        {
            DailyBonusSteps[DailyBonusSteps.Length - i - 1].SetActive(i >= MenuModel.Instance.DailyBonusStep);
        }
        if (MenuModel.Instance.DailyBonusStep == 5)
        {
            StartCoroutine(SetDailyBonusStepToZero());
        }
    }

    /// <summary>
    /// Waits 2 seconds, then turns the step objects back on from last to first, one every 0.25
    /// seconds, and only then resets the step to zero.
    /// </summary>
    private System.Collections.IEnumerator SetDailyBonusStepToZero()
    {
        yield return new WaitForSeconds(2f);
        for (int i = DailyBonusSteps.Length - 1; i >= 0; i--)
        {
            DailyBonusSteps[i].SetActive(true);
            yield return new WaitForSeconds(0.25f);
        }
        MenuModel.Instance.DailyBonusStep = 0;
    }

    protected override void SetDailyBonusTimerText(System.DateTime time)
    {
        // H gives the hour without a leading zero, for example "+1 COIN IN 7:05:09".
        DailyBonusText.text = string.Format("+1 COIN IN {0:H:mm:ss}", time, MenuModel.Instance.DailyBonus);
    }

    protected override void SetDailyBonusBonusText()
    {
        DailyBonusText.text = "TAKE YOUR BONUS";
    }

    protected override void DailyBonusBtnActive(bool isActive)
    {
        DailyBonusBtn.interactable = isActive;
        // Shows the bonus as an amount followed by a dollar sign; for example, 500 becomes "500$".
        DailyBonusCoins.text = string.Format("{0}$", MenuModel.Instance.DailyBonus);
    }
    #endregion

    #region ICONS

    protected override void IncrementIconsPage()
    {
        NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.IconsRightArrowClick);

        ChangeIconsPage(_curPage + 1);
    }

    protected override void DecrementIconsPage()
    {
        NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.IconsLeftArrowClick);
        ChangeIconsPage(_curPage - 1);
    }

    protected override void ChangeIconsPage(int page)
    {
        // Targets outside 0 to _pagesCount - 1, and the current page, are ignored, and no sound is
        // played.
        if (page < 0 || page > _pagesCount - 1 || page == _curPage) { return; }
        ChangePageSound.Play();
        _curPage = page;
        ChangeIconsActivity();
        CheckIconArrows();
    }

    protected override void CheckIconArrows()
    {
        // Turning this page's toggle on fires its listener, but _curPage already matches it, so no
        // second page change or analytics event follows.
        _pages[_curPage].isOn = true;
        if (_curPage == 0)
        {
            LeftIconArrow.interactable = false;
        }
        else
        {
            LeftIconArrow.interactable = true;
        }

        if (_curPage == _pagesCount - 1)
        {
            RightIconArrow.interactable = false;
        }
        else
        {
            RightIconArrow.interactable = true;
        }
    }

    protected override void SetPages()
    {
        // Counts the pages needed to hold every icon, rounded up; for example, 14 icons at 4 by 3
        // per page give ceil(14 / 12) = 2.
        _pagesCount = Mathf.CeilToInt((float)IconsHolder.childCount /
          (IconsSize.IntColomnsCount * IconsSize.IntRowCount));
        _pages = new Toggle[_pagesCount];

        for (int i = 0; i < _pagesCount; i++)
        {
            Transform pageIcon = Instantiate(IconPagePrefab).transform;
            pageIcon.SetParent(IconsPages.content, false);

            // Copies i for the listener, because a lambda inside a for loop would otherwise see
            // the final value of the shared loop variable.
            int pageIndex = i;
            Toggle toggle = pageIcon.GetComponent<Toggle>();
            toggle.group = IconsPages.GetComponent<ToggleGroup>();
            if (i == 0)
            {
                toggle.isOn = true;
            }
            toggle.onValueChanged.AddListener(delegate (bool value)
            {
                // Only a toggle that switches on for a different page changes the page; toggles
                // that turn off within the group, and the current page's toggle, are ignored.
                if (value == true && pageIndex != _curPage)
                {
                    NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.ChangeIconPage);
                    ChangeIconsPage(pageIndex);
                }
            });
            _pages[i] = toggle;
        }
        // CheckIconArrows needs _pages to be filled, and ChangeIconsActivity needs GetAllIcons to
        // have run first.
        CheckIconArrows();

        GetAllIcons();
        ChangeIconsActivity();
    }

    protected override void GetAllIcons()
    {
        // Takes a snapshot of the IconsHolder children in sibling order, and that order decides
        // which page each icon falls on.
        _iconsObjects = new GameObject[IconsHolder.childCount];
        for (int i = 0; i < _iconsObjects.Length; i++)
        {
            _iconsObjects[i] = IconsHolder.GetChild(i).gameObject;
        }
    }

    protected override void ChangeIconsActivity()
    {
        int iconsOnPage = IconsSize.GetIntSize();
        for (int i = 0; i < _iconsObjects.Length; i++)
        {
            // Shows only the icons in the current page's slice; for example, with 12 per page,
            // page 1 shows indexes 12 to 23 and hides the rest.
            if (i >= _curPage * iconsOnPage && i < (_curPage * iconsOnPage) + iconsOnPage)
            {
                _iconsObjects[i].SetActive(true);
            }
            else
            {
                _iconsObjects[i].SetActive(false);
            }
        }
        if (_curPage == 0)
        {
            BigIconBtn.SetActive(true);
        }
        else
        {
            BigIconBtn.SetActive(false);
        }
    }
    #endregion
    #region Gifts

    public override void ShowGiftsPanel()
    {
        // Does nothing while the panel is already open, so repeat clicks send no extra analytics
        // or friends-data request.
        if (!GiftsPanel.IsActive())
        {
            NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.ShowGifts);
            NetworkConnection.Instance.GetFriendsData();
            GiftsPanel.OpenWindow();
        }
    }
    #endregion Gifts

    #region Friendpanel

    private void ShowFriendsPanel()
    {
        if (!FriendsPanel.activeSelf)
        {
            NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.ShowFriends);
            NetworkConnection.Instance.GetFriendsData();
            FriendsPanel.SetActive(true);
        }
    }

    #endregion Friendpanel

    #region IOS_COMING_SOON_POP_UP
    private void IOSButtonPointerEnter(UnityEngine.EventSystems.PointerEventData data)
    {
        IOSComingSoonActive(true, 0.5f);
    }
    private void IOSButtonPointerExit(UnityEngine.EventSystems.PointerEventData data)
    {
        IOSComingSoonActive(false, 0.5f);
    }

    private void IOSComingSoonActive(bool isShow, float duration)
    {
        if (isShow)
        {
            IOSComingSoon.DOFade(1f, duration);
            IOSComingSoonRect.DOLocalMoveY(0f, duration, true);
        }
        else
        {
            IOSComingSoon.DOFade(0f, duration);
            // The hidden position sits 0.4 heights below the shown one; for example, y = -20 for a
            // hint 50 units high.
            IOSComingSoonRect.DOLocalMoveY(IOSComingSoonRect.rect.height * -0.4f, duration, true);
        }
    }

    private void ShowDownloadMobilePopup(AnalyticAction action)
    {
        // Opens the download popup from a local object and logs which store button was clicked.
        PopupsController.Instance.ShowLocalPopup(PopupName.DownloadMobileVersions, DownloadMobilesPopup, false, null);
        NetworkConnection.Instance.SendAnalyticAction(action);
    }
    #endregion IOS_COMING_SOON_POP_UP
}
