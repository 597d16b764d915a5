/*
 * Rewarded ads. The server orders the ad networks (MenuModel.MobileAdsPriority); the first one
 * with an ad ready shows it, and a fully watched ad is reported to the server, which pays the
 * reward. Unity Ads is the network this build carries; the others in the server's list have no
 * SDK here and are never ready.
 */
using UnityEngine.Advertisements;

public static class MobileAds
{
    private const string _unityAdsGameId = "YOUR_UNITY_ADS_GAME_ID";
    private const string _rewardedPlacement = "rewardedVideo";

    /// <summary>
    /// True when a network has an ad ready; the server's analytics learn which way it went.
    /// </summary>
    public static bool IsAdsReady()
    {
        bool isReady = GetReadyNetwork() != null;

        NetworkConnection.Instance.SendAnalyticAction(isReady ? AnalyticAction.MobileAdsReady : AnalyticAction.MobileAdsNotReady);

        return isReady;
    }

    public static void ShowRewardedAd(MobileAdsReward reward)
    {
        MobileAdsName? network = GetReadyNetwork();
        if (network == null)
            return;

        switch (network.Value)
        {
            case MobileAdsName.UnityAds:
                PlatformsHelper.IsPlatformDialogActive = true;

                Advertisement.Show(_rewardedPlacement, new ShowOptions
                {
                    resultCallback = result =>
                    {
                        PlatformsHelper.IsPlatformDialogActive = false;

                        if (result == ShowResult.Finished)
                            NetworkConnection.Instance.SendMobileAdsStatus(reward, MobileAdsName.UnityAds);
                    }
                });
                break;
        }
    }

    private static MobileAdsName? GetReadyNetwork()
    {
        if (!Advertisement.isInitialized)
            Advertisement.Initialize(_unityAdsGameId, false);

        if (MenuModel.Instance.MobileAdsPriority == null)
            return null;

        foreach (MobileAdsName network in MenuModel.Instance.MobileAdsPriority)
        {
            if (IsNetworkReady(network))
                return network;
        }

        return null;
    }

    private static bool IsNetworkReady(MobileAdsName network)
    {
        switch (network)
        {
            case MobileAdsName.UnityAds:
                return Advertisement.IsReady(_rewardedPlacement);

            default:
                return false;
        }
    }
}
