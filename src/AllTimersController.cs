/*
 * Runs two one-second countdowns that network and friend events start. One lowers
 * MenuModel.Instance.DailyBonusTime. The other lowers each tracked friend's TimeToSendGift. Each
 * countdown starts only when its Coroutine field is null, so repeated events never stack a second
 * countdown. GiftTimers lets other code attach a per-friend handler that is called after each gift
 * tick. When no gift countdown is left, the controller asks NetworkConnection for fresh friends
 * data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllTimersController : MonoBehaviour
{
    /// <summary>
    /// Keyed by friend id. CheckGiftsTimers adds a null entry for every friend, so the gift loop
    /// can index any tracked id. Only non-null entries are invoked.
    /// </summary>
    public static Dictionary<string, GiftTimerHandler> GiftTimers;

    /// <summary>
    /// Ids whose TimeToSendGift was above zero when scanned. The Contains check keeps each id in
    /// the list once, and the gift coroutine runs while the list is not empty.
    /// </summary>
    static List<string> _friendsTimersIds;

    Coroutine _dailyBonusTimer;
    Coroutine _giftsTimer;

    void Start()
    {
        _friendsTimersIds = new List<string>();

        GiftTimers = new Dictionary<string, GiftTimerHandler>();
    }
    void OnEnable()
    {
        NetworkConnection.UpdateData += StartDailyBonusTimer;
        NetworkConnection.DailyBonusData += StartDailyBonusTimer;

        NetworkConnection.FriendsData += CheckGiftsTimers;
        FacebookController.AddFriendEvent += CheckGiftsTimersAfterAddFriend;
        NetworkConnection.SendGiftData += CheckGiftsTimers;

    }
    void OnDisable()
    {
        NetworkConnection.UpdateData -= StartDailyBonusTimer;
        NetworkConnection.DailyBonusData -= StartDailyBonusTimer;

        NetworkConnection.FriendsData -= CheckGiftsTimers;
        FacebookController.AddFriendEvent -= CheckGiftsTimersAfterAddFriend;
        NetworkConnection.SendGiftData -= CheckGiftsTimers;

        // Clearing the handles lets the next event start a new countdown after the object is
        // enabled again.
        _dailyBonusTimer = null;
        _giftsTimer = null;
    }

    void StartDailyBonusTimer()
    {
        if (_dailyBonusTimer == null)
            _dailyBonusTimer = StartCoroutine(DailyBonusTimer());
    }

    IEnumerator DailyBonusTimer()
    {
        //data will be come from network connection after 0 timer
        while (MenuModel.Instance.DailyBonusTime >= 0)
        {
            MenuModel.Instance.DailyBonusTime--;
            yield return new WaitForSeconds(1);
        }
        _dailyBonusTimer = null;
    }

    /// <summary>
    /// The friend id is ignored, and all friends are scanned again.
    /// </summary>
    void CheckGiftsTimersAfterAddFriend(string id)
    {
        CheckGiftsTimers();
    }
    void CheckGiftsTimers()
    {
        foreach (string id in SocialLoginModel.Friends.Keys)
        {
            if (!GiftTimers.ContainsKey(id))
            {
                GiftTimers.Add(id, null);
            }
            if (SocialLoginModel.Friends[id].TimeToSendGift > 0 && !_friendsTimersIds.Contains(id))
                _friendsTimersIds.Add(id);
        }
        if (_friendsTimersIds.Count > 0 && _giftsTimer == null)
            _giftsTimer = StartCoroutine(FriendsGiftsTimer());
    }
    IEnumerator FriendsGiftsTimer()
    {
        while (_friendsTimersIds.Count > 0)
        {
            // The loop walks backwards so that removing the current id does not shift the ids
            // still to visit.
            for (int i = _friendsTimersIds.Count - 1; i >= 0; i--)
            {
                if (!SocialLoginModel.Friends.ContainsKey(_friendsTimersIds[i]))
                {
                    _friendsTimersIds.Remove(_friendsTimersIds[i]);
                    continue;
                }
                SocialLoginModel.Friends[_friendsTimersIds[i]].TimeToSendGift--;
                // The handler runs after the decrement, so it sees the new value.
                if (GiftTimers[_friendsTimersIds[i]] != null)
                    GiftTimers[_friendsTimersIds[i]]();
                // An id leaves the list when its count reaches exactly zero.
                if (SocialLoginModel.Friends[_friendsTimersIds[i]].TimeToSendGift == 0)
                {
                    _friendsTimersIds.Remove(_friendsTimersIds[i]);
                }
            }
            yield return new WaitForSeconds(1);
        }
        _giftsTimer = null;
        // FriendsData events are wired to CheckGiftsTimers, which rebuilds the list from the
        // refreshed friend times.
        NetworkConnection.Instance.GetFriendsData();
    }
}
