/*
 * A selectable friend entry in the gift-sending list. Init binds it to a friend id, fills avatar
 * and name, and hooks the friend's gift timer and the delete-friend event. Toggle clicks raise a
 * static event with no arguments, so listeners re-read entries through Active and GetFriendId.
 * While the friend's TimeToSendGift is positive, the entry is disabled and shows a countdown; at
 * zero it becomes available and checked.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GiftFriendItem : MonoBehaviour
{
    private UIToggle            _giftTgl;
    /// <summary>
    /// This stays empty until Init. SetTimer returns early on empty, which covers OnEnable running
    /// before Init.
    /// </summary>
    private string              _friendId = string.Empty;
    
    public RawImage             Avatar;
    public Text                 Name;
    public GameObject           CheckPanel;
    public Text                 Timer;
    [HideInInspector]
    public bool                 Available { get; private set; }


    public static event ChangeFriendGiftStatusHandler ChangeFriendGiftStatus;


    private void OnEnable()
    {
        SetTimer();
    }

    private void OnDestroy()
    {
        AllTimersController.GiftTimers[_friendId] -= SetTimer;
        FacebookController.DeleteFriendEvent -= SelfDestroy;
    }

    public void Init(string friendId)
    {
        _giftTgl = GetComponent<UIToggle>();
        _friendId = friendId;
        Available = true;
        _giftTgl.onClick.AddListener(() =>
        {
            if (ChangeFriendGiftStatus != null)
            {
                ChangeFriendGiftStatus();
            }
        });

        Avatar.texture = SocialLoginModel.Friends[_friendId].Picture;
        Name.text = SocialLoginModel.Friends[_friendId].Name;
        AllTimersController.GiftTimers[_friendId] += SetTimer;
        FacebookController.DeleteFriendEvent += SelfDestroy;
        SetTimer();
    }

    private void SetTimer()
    {
        if (string.IsNullOrEmpty(_friendId))
        {
            return;
        }

        if (SocialLoginModel.Friends[_friendId].TimeToSendGift > 0)
        {
            // The entry is disabled only on the change from available, not again on every timer
            // tick.
            if (Available)
            {
                SetActivity(false);
            }
            // The seconds become DateTime ticks, and only the time of day is printed. For example,
            // 3725 gives "1:02:05"; 90000 seconds (25 hours) would wrap to "1:00:00".
            Timer.text = String.Format("{0:H:mm:ss}", new DateTime(TimeSpan.FromSeconds(SocialLoginModel.Friends[_friendId].TimeToSendGift).Ticks));
        }
        else
        {
            // With no time left, every call also switches the toggle on, so an available entry
            // shows as checked.
            SetActivity(true);
        }
    }


    /// <summary>
    /// Keeps timer visibility, check panel, toggle interactivity, toggle state and Available in
    /// step; active hides the timer.
    /// </summary>
    private void SetActivity(bool isActive)
    {
        Timer.gameObject.SetActive(!isActive);
        CheckPanel.SetActive(isActive);
        _giftTgl.interactable = isActive;
        _giftTgl.isOn = isActive;
        Available = isActive;
    }


    /// <summary>
    /// Ignored while a countdown runs, so an entry that cannot send is never ticked.
    /// </summary>
    public void ActivateItem(bool isActive)
    {
        if (Available)
        {
            _giftTgl.isOn = isActive;
        }
    }


    /// <summary>
    /// Reads the toggle state, which counts as selection for sending.
    /// </summary>
    public bool Active()
    {
        return _giftTgl.isOn;
    }


    public string GetFriendId()
    {
        return _friendId;
    }


    private void SelfDestroy (string id)
    {
        if (_friendId == id)
        {
            Destroy(gameObject);
        }
    }
}
