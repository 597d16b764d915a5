/*
 * Shows the lobby header while the lobby view is active and hides it in the game view. The VIP
 * button sends an analytics action and opens the VipX2 popup. Each timer update from
 * SocketController shows or hides the X2 panel along with its remaining time.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ViewWebLobbyHeader : ViewHeaderBase
{
	public Button VipBtn = default;

	[Header("X2 Info")] 
	public GameObject X2Panel = default;
	public Text X2TimeText = default;



	#region Subscriptions

	protected override void Awake()
	{
		base.Awake();
		VipBtn.onClick.AddListener(() => { NetworkConnection.Instance.SendAnalyticAction(AnalyticAction.VipClick); PopupsController.Instance.ShowPopup(PopupName.VipX2, null); });

		HeaderController.OnSetGameView += Disable;
		HeaderController.OnSetLobbyView += Enable;
		
		SocketController.UpdateTimers += ShowX2Info;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		HeaderController.OnSetGameView -= Disable;
		HeaderController.OnSetLobbyView -= Enable;
		
		SocketController.UpdateTimers -= ShowX2Info;
	}

	#endregion



	private void Enable()
	{
		gameObject.SetActive(true);
	}

	private void Disable()
	{
		gameObject.SetActive(false);
	}



	private void ShowX2Info(Dictionary<PopupName, int> timers)
	{
		if (timers.ContainsKey(PopupName.VipX2) && timers[PopupName.VipX2] > 0)
		{
			if (!X2Panel.activeSelf)
			{
				X2Panel.SetActive(true);
			}
			
			// Splits the seconds into whole days and a clock time. For example, 90061 seconds
			// shows as "1 Day 01:01:01" and 3600 shows as "0 Days 01:00:00".
			X2TimeText.text = string.Format("{1} {2} {0:HH:mm:ss}", new DateTime(TimeSpan.FromSeconds(timers[PopupName.VipX2]).Ticks), TimeSpan.FromSeconds(timers[PopupName.VipX2]).Days, TimeSpan.FromSeconds(timers[PopupName.VipX2]).Days != 1 ? "Days" : "Day");
		}
		else
		{
			if (X2Panel.activeSelf)
			{
				X2Panel.SetActive(false);
			}
		}
	}
}
