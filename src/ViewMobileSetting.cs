/*
 * Mobile settings panel that adds Facebook login and logout, contact, rating and inbox buttons to
 * Settings. It shows either the login button or the logout button, depending on the stored
 * platform. It keeps two inbox badges in step with the gift count through static events that are
 * subscribed in Awake and removed in OnDestroy. Header events disable the inbox button in the game
 * view and enable it again in the lobby view.
 */
using UnityEngine;
using UnityEngine.UI;

public class ViewMobileSetting : Settings
{
    [Header("Mobile Variables")]

    public Button FacebookLogInBtn;
    public Button FacebookLogOutBtn;
    public Button ContactUsBtn;
    public Button RateUsBtn;

    [Header("Inbox")]
    public Text SettingsInboxCount;
    public GameObject SettingsInboxCountBack;
    public Text InboxCount;
    public GameObject InboxCountBackground;
    public Button InboxBtn;

    protected override void Awake()
    {
        base.Awake();
        FacebookLogInBtn.gameObject.SetActive(PlatformsHelper.CurrentPlatformLogin != MobilePlatformLogin.Facebook);
        FacebookLogOutBtn.gameObject.SetActive(PlatformsHelper.CurrentPlatformLogin == MobilePlatformLogin.Facebook);
        FacebookLogInBtn.onClick.AddListener(() => { PlatformsController.Instance.TryFacebookLogin(); });
        FacebookLogOutBtn.onClick.AddListener(() => { PlatformsController.Instance.FacebookLogOut(); });
        ContactUsBtn.onClick.AddListener(() => { PopupsController.Instance.ShowPopup(PopupName.ContactUs, null); });
        RateUsBtn.onClick.AddListener(() => { PopupsController.Instance.ShowPopup(PopupName.RateUs, null); });
        InboxBtn.onClick.AddListener(() => { MainMenuController.Instance.ShowGiftsPanel(); });

        // These are static events, so the handlers are removed in OnDestroy to keep calls from
        // reaching a destroyed panel.
        HeaderController.OnSetGameView += DisableInboxBtn;
        HeaderController.OnSetLobbyView += EnableInboxBtn;
        NetworkConnection.GetAllGiftData += SetInboxCount;
        NetworkConnection.CollectGiftData += SetInboxCount;
        SocketController.FacebookGifts += SetInboxCount;

        // Fills the badges from the current count before any event arrives.
        SetInboxCount();
    }

    void OnDestroy()
    {
        NetworkConnection.GetAllGiftData -= SetInboxCount;
        NetworkConnection.CollectGiftData -= SetInboxCount;
        SocketController.FacebookGifts -= SetInboxCount;
        HeaderController.OnSetGameView -= DisableInboxBtn;
        HeaderController.OnSetLobbyView -= EnableInboxBtn;
    }

    private void EnableInboxBtn()
    {
        InboxBtn.interactable = true;
    }

    private void DisableInboxBtn()
    {
        InboxBtn.interactable = false;
    }
    private void SetInboxCount()
    {
        SetInboxCount(SocialLoginModel.GiftsCount);
    }
    /// <summary>
    /// A count of zero clears the text and hides both badge backgrounds; counts above 99 show as
    /// "99+", so 150 reads "99+" and 7 reads "7".
    /// </summary>
    private void SetInboxCount(int count)
    {
        if (count == 0)
        {
            SettingsInboxCount.text = string.Empty;
        }
        else
        {
            if (count > 99)
            {
                SettingsInboxCount.text = "99+";
            }
            else
            {
                SettingsInboxCount.text = count.ToString();
            }
        }
        // The second badge copies the text of the first one.
        InboxCount.text = SettingsInboxCount.text;
        InboxCountBackground.SetActive(count != 0);
        SettingsInboxCountBack.SetActive(count != 0);
    }
}
