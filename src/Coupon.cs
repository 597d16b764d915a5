/*
 * Shows the coupon's coin amount and, on collect, plays a coin sound, adds the coupon coins to the
 * header, closes the popup and, for Facebook logins only, shares the coupon.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Coupon : MonoBehaviour 
{
    public Text Coins;
    public Button CollectBtn;
    public AudioClip CoinsAudio;

    private void Start()
	{
        CollectBtn.onClick.AddListener(() =>
        {
            PopupsAudioController.Instance.PlayMusic(CoinsAudio);
            HeaderController.SetHeaderData(MenuModel.Instance.CouponCoins, true);
            PopupsController.Instance.HideActivePopup();
		    if (PlatformsHelper.CurrentPlatformLogin == MobilePlatformLogin.Facebook)
		    {
		        NetworkConnection.Instance.Share(FBShareType.Coupon);    
		    }
            
        });

		// "#,##0" groups thousands with the current culture's separator, so 12500 shows as 12,500.
		Coins.text = MenuModel.Instance.CouponCoins.ToString("#,##0");
	}
}
