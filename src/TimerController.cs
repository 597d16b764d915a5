/*
 * Shows the remaining seconds for the popup Name, taken from a dictionary that SocketController
 * supplies. It subscribes in Awake and unsubscribes in OnDestroy, so updates arrive even while it
 * is disabled. OnEnable pulls the current values at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AlveMex;

public class TimerController : MonoBehaviour
{
    public PopupName Name;

    public Text Timer;
    public Text Time;
    public Text Days;
    public bool TimeOnly = true;

    private void Awake()
    {
        SocketController.UpdateTimers += ShowTimer;
    }

    private void OnEnable()
    {
        ShowTimer(SocketController.GetPopupsTimers());
    }

    private void OnDestroy()
    {
        SocketController.UpdateTimers -= ShowTimer;
    }

    private void ShowTimer(Dictionary<PopupName, int> timers)
    {
        if(timers == null || !timers.ContainsKey(Name))
            return;

        // A missing key or a negative value leaves the texts as they were.
        if(timers[Name] >= 0)
        {
            if(TimeOnly)
                Timer.text = string.Format("{0:HH:mm:ss}", new System.DateTime(System.TimeSpan.FromSeconds(timers[Name]).Ticks));
            else
            {
                Time.text = string.Format("{0:HH:mm:ss}", new System.DateTime(System.TimeSpan.FromSeconds(timers[Name]).Ticks));
                // 1 gives "1 Day"; 0 or 2 give "0 Days" or "2 Days".
                Days.text = string.Format("{0} {1}", System.TimeSpan.FromSeconds(timers[Name]).Days, System.TimeSpan.FromSeconds(timers[Name]).Days != 1 ? "Days" : "Day");
            }
        }
    }
}
