/*
 * Shows a fading tooltip that announces another player's jackpot win, driven by
 * SocketController.JackpotWinner while the object is enabled. Each announcement waits until no
 * popup is showing, fills in the name, coins and game title, fades in over half a second, stays
 * for LifeTime seconds, then fades out and hides.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class JackpotController : MonoBehaviour
{
	[Range(1,5)]
	public int		LifeTime = 3;

	public GameObject	JackpotTooltip;
	public Text		UserName;
	public Text		JackpotCoins;
	public Text		GameNameTxt;

	private CanvasGroup	_jackpotCanvasGroup;

	void			Awake ()
	{
		_jackpotCanvasGroup = JackpotTooltip.GetComponent<CanvasGroup>();
	}

	void			OnEnable()
	{
		_jackpotCanvasGroup.alpha = 0f;
		SocketController.JackpotWinner += ShowJackpotPopup;
	}

	void			OnDisable()
	{
		SocketController.JackpotWinner -= ShowJackpotPopup;
	}

	void			ShowJackpotPopup(int coins, string name, int gameId, string userId)
	{
		// Wins by the current session's own user are ignored.
		if (userId == MenuModel.Instance.SessionId)
			return;

		StartCoroutine(ShowPopup(coins, name, gameId));
	}

	IEnumerator		ShowPopup(int coins, string name, int gameId)
	{
		while (PopupsController.Instance.Showing)
			yield return null;

		UserName.text = name;
		// Example: 1234567 formats as 1,234,567 and is shown as 1 234 567.
		JackpotCoins.text = coins.ToString("#,##0").Replace(',',' ');

		// Game ids not listed here keep the previous title text.
		switch ((GameName)gameId)
		{
			case GameName.Vampires:
				GameNameTxt.text = "VAMPIRES";
				break;

			case GameName.WheelOfFortune:
				GameNameTxt.text = "WHEEL OF FORTUNE";
				break;

			case GameName.Elves:
				GameNameTxt.text = "THE LEGENDARY FOREST";
				break;
		}

		JackpotTooltip.SetActive(true);
		_jackpotCanvasGroup.DOFade(1f, 0.5f);
		yield return new WaitForSeconds(LifeTime);
		_jackpotCanvasGroup.DOFade(0f, 0.5f).OnComplete(() => JackpotTooltip.SetActive(false));
	}
}
