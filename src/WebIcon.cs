/*
 * Slot icon that adds an animator keyed by game id and, for locked slots, a sliding tooltip and
 * sounds on hover.
 */
using DG.Tweening;
using AlveMex.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WebIcon : Icon
{
	[Header("Lock Variables")]
	public GameObject TooltipMask;
	public RectTransform TooltipPanel;
	public Text LockText;
	public AudioSource OnLockedHoverSound;
	public Animator IconAnim;

	protected override void OnEnable()
	{
		base.OnEnable();
		if (_iconGameName != GameName.None)
		{
			IconAnim.SetInteger("GameId", (int)_iconGameName);
		}
	}

	/// <summary>
	/// Returns true whatever the base returns. When the base reports false, the animator is
	/// disabled instead of being given a game id.
	/// </summary>
	public override bool SetInfo(GameName name)
	{
		if (base.SetInfo(name))
		{
			IconAnim.SetInteger("GameId", (int)_iconGameName);
		}
		else
		{
			IconAnim.enabled = false;
		}

		return true;
	}

	protected override void CheckIconLock()
	{
		if (_iconGameName == GameName.None || IsComingSoon()) return;
		base.CheckIconLock();

		if (!MenuModel.Instance.OpenedSlots.Contains(_iconGameName))
		{
			// Looks up the required level by the game's numeric id as a string, then snaps the
			// tooltip off to the left.
			LockText.text = $"Need Level {MenuModel.Instance.SlotsLevels[((int) _iconGameName).ToString()]}";
			TooltipPanel.DOLocalMoveX(TooltipPanel.rect.width * -1.2f, 0.0f, true);
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		if (_isLocked)
		{
			TooltipMask.SetActive(true);
			OnLockedHoverSound.Play();
			TooltipPanel.DOLocalMoveX(0.0f, 0.5f, true);
		}
		else
		{
			OnHoverSound.Play();
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		if (_isLocked)
		{
			// Hides the mask only if no newer tween is running, so re-entering during the slide
			// keeps it visible.
			TooltipPanel.DOLocalMoveX(TooltipPanel.rect.width * -1.2f, 0.5f, true).OnComplete(() =>
			{
				if (!DOTween.IsTweening(TooltipPanel, false))
				{
					TooltipMask.SetActive(false);
				}
			});
		}
	}
}
