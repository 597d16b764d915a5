/*
 * Shows the VIP x2 status from SocketController timers. While the VipX2 timer is above zero, the
 * buy button is hidden and the remaining time is shown; otherwise the button is shown. OnEnable
 * sets the button from the current timers, and UpdateTimers events keep it current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VipInfo : MonoBehaviour
{
    public Text X2Timer;
    public GameObject BuyBtn;

    private void OnEnable()
    {
        SocketController.UpdateTimers += ShowX2Info;
        if (SocketController.GetPopupsTimers().ContainsKey(PopupName.VipX2) && SocketController.GetPopupsTimers()[PopupName.VipX2] > 0)
            BuyBtn.SetActive(false);
        else
            BuyBtn.SetActive(true);
    }
    private void OnDisable()
    {
        SocketController.UpdateTimers -= ShowX2Info;
    }
    void ShowX2Info(Dictionary<PopupName, int> timers)
    {
        if (timers.ContainsKey(PopupName.VipX2) && timers[PopupName.VipX2] > 0)
        {
            if (BuyBtn.activeSelf)
                BuyBtn.SetActive(false);
            // For example, 90061 seconds shows "1 Day 01:01:01". The day count comes from
            // TimeSpan, and HH holds only the hours within the last day.
            X2Timer.text = string.Format("{1} {2} {0:HH:mm:ss}", new DateTime(TimeSpan.FromSeconds(timers[PopupName.VipX2]).Ticks), TimeSpan.FromSeconds(timers[PopupName.VipX2]).Days, TimeSpan.FromSeconds(timers[PopupName.VipX2]).Days != 1 ? "Days" : "Day");
        }
        else
            BuyBtn.SetActive(true);
    }
}
