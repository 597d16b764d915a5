/*
 * Logs the URL through DebugLogs, then hands it to Application.OpenURL.
 */
using UnityEngine;

public static class BrowserController
{
    public static void OpenUrlInNewWindow(string url)
    {
        OpenWindow(url);
    }

    static void OpenWindow(string url)
    {
        DebugLogs.DebuggerLineAdd("Open URL " + url, true, true, false);
        Application.OpenURL(url);
    }
}
