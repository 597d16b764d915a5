/*
 * Shows one received gift as a row with the sender's avatar and name, a sprite for the gift kind,
 * and a collect button. Init fills the row from known friends, or requests the sender's data and
 * waits on a per-sender delegate that SetData answers once. A click on any row raises the static
 * CollectGiftClick, which disables every row's button. When NetworkConnection raises
 * CollectGiftData, each row destroys itself if its gift id is gone from SocialLoginModel.Gifts,
 * and otherwise re-enables its button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GiftItem : MonoBehaviour
{
	public RawImage	SenderAvatar;
	public Text		SenderName;

	public Button	CollectBtn;

	public Image	GiftImage;
	public Sprite	BonusCoinsGift;
	public Sprite	BonusSpinsGift;

	/// <summary>
	/// Raised only for gifts that are not coins, after SelectedGiftId has been set.
	/// </summary>
	public static event CollectGiftHandler	CollectGiftEvent;

	public static event CollectGiftInProgressHandler	CollectGiftClick;

	private FacebookGiftType								_giftType;
	private String											_giftId;
	private String											_senderId;

	/// <summary>
	/// Static, so it is shared by all rows and holds the id of the last non-coin gift that was
	/// clicked.
	/// </summary>
	public static String									SelectedGiftId;

	// Use this for initialization
	void				Start()
	{
		CollectGiftClick += CollectGiftInProgress;
		NetworkConnection.CollectGiftData += CheckCollectedGift;
	}

	void				OnEnable()
	{
		CollectBtn.interactable = true;
	}

	void				OnDestroy()
	{
		CollectGiftClick -= CollectGiftInProgress;
		NetworkConnection.CollectGiftData -= CheckCollectedGift;
		// Removes a pending SetData handler in case the row is destroyed before the sender's data
		// arrives.
		if (FacebookController.SenderGiftsData != null && FacebookController.SenderGiftsData.ContainsKey(_senderId))
			FacebookController.SenderGiftsData[_senderId] -= SetData;
	}

	public void			Init(FacebookGiftType giftType, String giftId, String senderId)
	{
		// Puts the newest row at the top of its parent.
		transform.SetAsFirstSibling();

		_giftType = giftType;
		_giftId = giftId;
		_senderId = senderId;

		CollectBtn.onClick.AddListener(CollectGiftOnClick);

		if (SocialLoginModel.Friends.ContainsKey(_senderId))
		{
			SenderAvatar.texture = SocialLoginModel.Friends[_senderId].Picture;
			SenderName.text = SocialLoginModel.Friends[_senderId].Name;
		}

		else
		{
			FacebookController.Instance.GetSenderGiftData(_senderId);
			// SetData removes itself after its first call, so each row gets the data only once.
			FacebookController.SenderGiftsData[_senderId] += SetData;
		}

		SetCollectButtonSprite();
	}

	void				SetData(String name, Texture avatar)
	{
		SenderAvatar.texture = avatar;
		SenderName.text = name;

		FacebookController.SenderGiftsData[_senderId] -= SetData;
	}

	private void		SetCollectButtonSprite()
	{
		if (_giftType == FacebookGiftType.BonusCoins)
			GiftImage.sprite = BonusCoinsGift;

		else
			GiftImage.sprite = BonusSpinsGift;
	}

	private void		CollectGiftOnClick()
	{
		// Coin gifts are collected straight away through the network. Other gifts only record
		// their id and raise CollectGiftEvent for another handler to act on.
		if (_giftType == FacebookGiftType.BonusCoins)
		{
			NetworkConnection.Instance.CollectGift(_giftId, GameName.None);
			if (CollectGiftClick != null)
				CollectGiftClick();
		}

		else
		{
			SelectedGiftId = _giftId;

			if (CollectGiftClick != null)
				CollectGiftClick();

			if (CollectGiftEvent != null)
				CollectGiftEvent();
		}
	}

	void				CollectGiftInProgress()
	{
		CollectBtn.interactable = false;
	}

	void				CheckCollectedGift()
	{
		if (!SocialLoginModel.Gifts.ContainsKey(_giftId))
			Destroy(gameObject);

		else CollectBtn.interactable = true;
	}
}
