/*
 * Popup whose connect button starts a Facebook login and then closes whichever popup is active.
 */
using AlveMex.Payment;
using UnityEngine;
using UnityEngine.UI;

public class ConnectToFBPopup : MonoBehaviour 
{
    public Button ConnectBtn;
	
	
	private void Awake()
	{
        ConnectBtn.onClick.AddListener(() =>
		{
            PlatformsController.Instance.TryFacebookLogin();
            PopupsController.Instance.HideActivePopup();
		});
	}
}
