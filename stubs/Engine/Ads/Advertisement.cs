// Stand-in for an ad network SDK (UnityEngine.Advertisements, Unity Ads): every placement is always
// ready; Show plays the ad and, on the next engine frame, calls back Finished (the rewarded ad watched
// to the end). EngineHost.Reset forgets Initialize.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static Advertisement()
        {
            EngineHost.Resetting += () => isInitialized = false;
        }

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId = null)
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions showOptions = null)
        {
            EngineHost.Later(() =>
            {
                if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Finished);
            });
        }
    }
}
