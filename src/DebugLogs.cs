/*
 * The app's debug lines. A line for the in-app debugger shows only while the server has the
 * player in debug mode; a log line always goes to the engine's log; an error line goes there as
 * an error.
 */
using UnityEngine;

public static class DebugLogs
{
    public static void DebuggerLineAdd(string line, bool isDebuggerLine, bool isLogLine = false, bool isError = false)
    {
        if (isError)
        {
            Debug.LogError(line);
            return;
        }

        if (isLogLine || (isDebuggerLine && MenuModel.Instance.DebugMode))
            Debug.Log(line);
    }
}
