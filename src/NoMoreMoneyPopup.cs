/*
 * Popup shown when the player runs out of coins, offering a rewarded ad or the coin store. Each
 * button hides the popup after it acts.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NoMoreMoneyPopup : MonoBehaviour
{
	public TMP_Text		AdsReward;
    public Button       StoreBtn;
    public Button       ViewAdsBtn;

	void Awake()
	{
		ViewAdsBtn.onClick.AddListener(() =>
		{
			MobileAds.ShowRewardedAd(MobileAdsReward.NoMoreMoney);

			PopupsController.Instance.HideActivePopup();
		});

		StoreBtn.onClick.AddListener(() =>
		{
			HeaderController.ShowBuyCoinsPopup();
			PopupsController.Instance.HideActivePopup();
		});
	}

    void OnEnable()
    {
	    AdsReward.text = MenuModel.Instance.NoMoreMoneyMobileAdsReward.ToString("#,##0").Replace(',', ' ');
        // The ad button is enabled only if an ad is ready at the moment the popup opens.
        ViewAdsBtn.interactable = MobileAds.IsAdsReady();
    }
}
