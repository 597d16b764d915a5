/*
 * Web settings panel that adds a full-screen toggle and a gift badge to Settings. The toggle
 * changes full-screen mode on pointer down, then on click it resyncs its state from
 * Screen.fullScreen through the CheckFullScreen override. Settings also calls that override on
 * enable and after each slide. The gift badge follows the same static events as the mobile panel,
 * with the count capped at "9+".
 */
using UnityEngine;
using UnityEngine.UI;

public class ViewWebSetting : Settings
{
    [Header("Web Variables")]
    public UIToggle FullScreenTgl;

    [Header("Friends Gifts")]
    public Text FriendsGiftsCount;
    public GameObject SettingsInboxCountBack;

    public GameObject InboxCountBackground;
    public Text InboxCount;

    public Button InboxBtn;

    protected override void Awake()
    {
        base.Awake();
        // These are static events, so OnDestroy removes these handlers again.
        NetworkConnection.GetAllGiftData += SetFacebookGifts;
        NetworkConnection.CollectGiftData += SetFacebookGifts;
        SocketController.FacebookGifts += SetFacebookGifts;

        SetFacebookGifts();
    }

    void Start()
    {
        FullScreenTgl.onPointerDown.AddListener(ChangeFullScreenMode);
        FullScreenTgl.onClick.AddListener(CheckFullScreen);
        InboxBtn.onClick.AddListener(() => { MainMenuController.Instance.ShowGiftsPanel(); });
    }

    void OnDestroy()
    {
        NetworkConnection.GetAllGiftData -= SetFacebookGifts;
        NetworkConnection.CollectGiftData -= SetFacebookGifts;
        SocketController.FacebookGifts -= SetFacebookGifts;
    }

    void ChangeFullScreenMode()
    {
        Screen.fullScreen = !Screen.fullScreen;
    }

    protected override void CheckFullScreen()
    {
        FullScreenTgl.isOn = Screen.fullScreen;
    }

    private void SetFacebookGifts()
    {
        SetFacebookGifts(SocialLoginModel.GiftsCount);
    }

    /// <summary>
    /// A count of zero clears the text and hides both backgrounds; 12 shows as "9+" and 4 shows as
    /// "4".
    /// </summary>
    private void SetFacebookGifts(int count)
    {
        if (count == 0)
        {
            FriendsGiftsCount.text = string.Empty;
        }
        else
        {
            if (count > 9)
            {
                FriendsGiftsCount.text = "9+";
            }
            else
            {
                FriendsGiftsCount.text = count.ToString();
            }
        }
        InboxCount.text = FriendsGiftsCount.text;
        InboxCountBackground.SetActive(count != 0);
        SettingsInboxCountBack.SetActive(count != 0);
    }
}
