/*
 * Shows the in-game header: it appears with the game view and hides with the lobby view, and it
 * wires the lobby button and piggy-bank animation to HeaderController events. SocketController
 * pushes the latest popup-to-seconds map through SetTimers and announces new timers through
 * StartTimers. StartTimers clears every item and restarts a single coroutine, which shows a
 * requested timer for ten seconds and then cycles through the items that still have seconds left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewWebGameHeader : ViewHeaderBase
{
	public Button LobbyBtn = default;
	public Animator PigCoinsAnim = default;
	public HeaderTimerItem[] Timers = default;
	
	/// <summary>
	/// Remaining seconds per popup. SetTimers replaces the whole map, so it stays empty until the
	/// first update.
	/// </summary>
	private Dictionary<PopupName, int> _timers;
	private Coroutine _timersRoutine;
	private int _timerIndex;



	#region Subcriptions

	protected override void Awake()
	{
		base.Awake();
		
		_timers = new Dictionary<PopupName, int>();
		
		LobbyBtn.onClick.AddListener(HeaderController.BackToMenu);

		for (int i = 0; i < Timers.Length; i++)
		{
			Timers[i].Init();
		}
		
		HeaderController.OnDisableLobbyBtn += DisableLobbyBtn;
		HeaderController.OnPlayPigAnim += ShowPigMoneyBoxCoinsAnim;
		
		HeaderController.OnSetGameView += Enable;
		HeaderController.OnSetLobbyView += Disable;

		SocketController.UpdateTimers += SetTimers;
		SocketController.NewPopupTimer += StartTimers;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		HeaderController.OnDisableLobbyBtn -= DisableLobbyBtn;
		HeaderController.OnPlayPigAnim -= ShowPigMoneyBoxCoinsAnim;
		
		HeaderController.OnSetGameView -= Enable;
		HeaderController.OnSetLobbyView -= Disable;
		
		SocketController.UpdateTimers -= SetTimers;
		SocketController.NewPopupTimer -= StartTimers;
	}

	#endregion
	

	
	private void Enable()
	{
		gameObject.SetActive(true);
		
		StartTimers();
	}

	private void Disable()
	{
		gameObject.SetActive(false);
	}



	#region Timers
	private void SetTimers(Dictionary<PopupName, int> timers)
	{
		_timers = timers;
	}
	
	private void StartTimers()
	{
		StartTimers(PopupName.None);
	}

	private void StartTimers(PopupName StartTimer)
	{
		// After this reset, the first GetNextTimerIndex step moves to index 1, or wraps back to 0
		// when there is only one item.
		_timerIndex = 0;
		
		for (int i = 0; i < Timers.Length; i++)
		{
			Timers[i].Deactivate(0);
		}

		// Only one cycling coroutine may run, so two of them never toggle the same items.
		if (_timersRoutine != null) 
			StopCoroutine(_timersRoutine);

		// Unity cannot start a coroutine on an inactive object, so a hidden header only clears its
		// items and Enable restarts the cycle.
		if (!gameObject.activeSelf)
		{
			return;
		}
		
		_timersRoutine = StartCoroutine(StartTimersRoutine(StartTimer));
	}

	private IEnumerator StartTimersRoutine(PopupName StartTimer)
	{
		if (StartTimer != PopupName.None)
		{
			if (GetTimerIndex(StartTimer))
			{
				Timers[_timerIndex].Activate(1, true);
				yield return new WaitForSecondsRealtime(10);
				Timers[_timerIndex].Deactivate(1);
			}
		}
		
		yield return new WaitForEndOfFrame();
		
		while (Timers.Length > 0)
		{
			// Steps one item per frame until it finds one with seconds left.
			while (!GetNextTimerIndex())
			{
				yield return null;
			}

			Timers[_timerIndex].Activate(1, false);
			yield return new WaitForSecondsRealtime(10);
			// When a single timer is running and still has time, its item stays active rather than
			// being switched off and on again.
			if (GetTimersCount() > 1 || !_timers.TryGetValue(Timers[_timerIndex].GetTimerName(), out int timeLeft) || timeLeft <= 0)
			{
				Timers[_timerIndex].Deactivate(1);
			}
		}
	}

	bool GetNextTimerIndex()
	{
		_timerIndex ++;

		if (_timerIndex >= Timers.Length)
		{
			_timerIndex = 0;
		}

		// Example: with three items and index 2, the index wraps to 0 and that item's popup must
		// have a positive count.
		return _timers.ContainsKey(Timers[_timerIndex].GetTimerName()) && _timers[Timers[_timerIndex].GetTimerName()] > 0;
	}

	int GetTimersCount()
	{
		int count = 0;
		
		for (int i = 0; i < Timers.Length; i++)
		{
			if(_timers.ContainsKey(Timers[i].GetTimerName()) && _timers[Timers[i].GetTimerName()] > 0)
				count++;
		}

		return count;
	}

	/// <summary>
	/// Stores the position of the first item for this popup that still has seconds left.
	/// </summary>
	bool GetTimerIndex(PopupName name)
	{
		for (int i = 0; i < Timers.Length; i++)
		{
			if (Timers[i].GetTimerName() == name && _timers.ContainsKey(name) && _timers[name] > 0)
			{
				_timerIndex = i;
				return true;
			}
		}

		return false;
	}
	#endregion
	

	#region Permissions

	public void DisableLobbyBtn(bool isInteractable)
	{
		LobbyBtn.interactable = isInteractable;
	}

	#endregion

	#region Pig Animation

	public void ShowPigMoneyBoxCoinsAnim()
	{
		PigCoinsAnim.SetTrigger("Play");
	}

	#endregion
}
