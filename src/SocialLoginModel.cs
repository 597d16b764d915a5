/*
 * Static store of the logged-in user's identity, friends and pending gifts, shared by UI rows and
 * request payloads. Friends maps friend ids to name, picture, level and the seconds left before a
 * gift can be sent. List rows look up their data here by id and drop themselves when their id is
 * absent.
 */
using System.Collections.Generic;
using AlveMex.Payment;
using UnityEngine;

public static class SocialLoginModel
{
    public const int                                    GiftCoinsCount = 1000;
    public const int                                    GiftFreeSpinsCount = 7;
    public static string                                Id;
    public static string                                LastMobileId;
    public static string                                Name;
    public static string                                Email;

    public static Dictionary<string, FacebookFriend>    Friends = new Dictionary<string, FacebookFriend>();
    public static Dictionary<string, FacebookGift>      Gifts   = new Dictionary<string, FacebookGift>();


    /// <summary>
    /// Counts the entries in Gifts at the moment of reading.
    /// </summary>
    public static int GiftsCount
    {
        get
        {
            return Gifts.Count;
        }
    }
    

    public class FacebookGift
    {
        public string           GiftId;
        public string           SenderId;
        public FacebookGiftType GiftType;
    }


    public class FacebookFriend
    {
        public string           FirstName;
        public string           Name;
        public Texture          Picture;
        public string           Level;
        /// <summary>
        /// Seconds left; gift entries show a countdown while this is above zero and become
        /// selectable at zero.
        /// </summary>
        public int              TimeToSendGift;
    }
}
