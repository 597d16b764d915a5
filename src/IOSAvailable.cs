/*
 * Opens the iOS store page in a new browser window and reports a DownloadIOS analytic action when
 * the store button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class IOSAvailable : MonoBehaviour
{
	public UIButton	IOSStoreBtn;

	// Use this for initialization
	void		Start ()
	{
		IOSStoreBtn.onPointerDown.AddListener(delegate
		{
			OpenWindow("http://links.example/golden11", AnalyticAction.DownloadIOS);
		});
	}

	private void		OpenWindow(string url, AnalyticAction action)
	{
		BrowserController.OpenUrlInNewWindow(url);
		NetworkConnection.Instance.SendAnalyticAction(action);
	}
}
