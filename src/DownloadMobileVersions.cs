/*
 * Store buttons that each open a download page in a new browser window and report the matching
 * analytics action to the server.
 */
using UnityEngine;


public class DownloadMobileVersions : MonoBehaviour
{
    public UIButton AndroidStoreBtn;
    public UIButton IOSStoreBtn;

    private void Start()
	{
	    AndroidStoreBtn.onPointerDown.AddListener(() =>
	    {
            OpenWindow("http://downloads.example/android", AnalyticAction.DownloadAndroid);
        });
    
        IOSStoreBtn.onPointerDown.AddListener(() =>
        {
            OpenWindow("http://downloads.example/ios", AnalyticAction.DownloadIOS);
        });
    }

    /// <summary>
    /// Shared by both buttons: it opens the page first, then sends the analytics action.
    /// </summary>
    private void OpenWindow(string url, AnalyticAction action)
    {
        BrowserController.OpenUrlInNewWindow(url);
        NetworkConnection.Instance.SendAnalyticAction(action);
    }
}
