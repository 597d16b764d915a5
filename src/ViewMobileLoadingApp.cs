/*
 * Mobile loading screen that loads the mobile main menu scene. Once StartPoint sees network and
 * Facebook both ready, it shows a connect panel if the user is not logged in, and otherwise
 * proceeds with the base entry. Dismissing the panel proceeds anyway. An UpdateApplication request
 * status swaps the loading panel for an update panel, whose button opens the store and quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ViewMobileLoadingApp : LoadingManager
{
	public GameObject	LoadingPanel;
	public GameObject	FBConnectPanel;
	public Button		ConnectToFBBtn;
	public Text			ConnectToFBText;
    public Button		HideFBPanelBtn;

	public GameObject	UpdateAppPanel;
	public Button		GoToStoreBtn;

	void Start ()
	{
		SceneManager.LoadScene("MobileMainMenu");

		ConnectToFBBtn.onClick.AddListener(() => PlatformsController.Instance.TryFacebookLogin());
		HideFBPanelBtn.onClick.AddListener(() => HideFBPanel());
		GoToStoreBtn.onClick.AddListener(() =>
		{
			Application.OpenURL("market://details?id=com.example.GoldenGame/");
			Application.Quit();
		});

		NetworkConnection.RequestStatusEvent += SetUpdateAppPanelActive;
	}

	void OnDestroy()
	{
		NetworkConnection.RequestStatusEvent -= SetUpdateAppPanelActive;
	}

	public override void StartPoint()
	{
	    if (MenuModel.Instance.IsNetworkConnect && MenuModel.Instance.IsFacebookConnect)
        {
            // If the panel is already showing, a repeated call goes on with the entry instead of
            // reopening it.
            if (!PlatformsHelper.IsFbLogIn() && !FBConnectPanel.activeSelf)
                SetFBPanelActive(true);
            else
                base.StartPoint();
        }
	}

	void SetUpdateAppPanelActive(NetworkConnection.RequestStatus requestStatus)
	{
		if (requestStatus == NetworkConnection.RequestStatus.UpdateApplication)
		{
			UpdateAppPanel.SetActive(true);
			LoadingPanel.SetActive(false);
		}
	}

	void SetFBPanelActive(bool active)
	{
		// The reward line is added to the button text only when the login reward is positive.
		SetFbText();
		FBConnectPanel.SetActive(active);
		LoadingPanel.SetActive(!active);
	}

	void SetFbText()
	{
		if (MenuModel.Instance.MobileFacebookLoginReward > 0)
			ConnectToFBText.text = string.Format("CONNECT\n+ {0} coins", MenuModel.Instance.MobileFacebookLoginReward.ToString("n0").Replace(',', ' '));
		else
			ConnectToFBText.text = "CONNECT";
	}

	void HideFBPanel()
	{
		// Skips login and continues through the base entry, which checks both connection flags
		// again and runs only once.
		base.StartPoint();
	}
}
