/*
 * Request payloads for the game server. Query pairs an action name with a data object. Each nested
 * class is a field bag whose constructor reads current global state: the MenuModel session token
 * for most of them, social login data for MenuData. An object therefore reflects the state at the
 * moment it is built. The public fields, mostly snake_case, are the payload's content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

namespace QueryingClases
{
    /// <summary>
    /// Envelope for a server call: action names the call, and data is one of the payload objects
    /// below or any other object.
    /// </summary>
    public class Query  
    {
		public string  action;
		public object  data;

		public Query(string actionStr, object obj)
		{
			action = actionStr;
			data = obj;
		}

        /// <summary>
        /// Login payload built from SocialLoginModel rather than a session token. The Facebook
        /// token and friend list are filled only for Facebook logins and stay null otherwise.
        /// </summary>
        public class MenuData
        {
            public string user_id;
            public string name;
            public string email;
            public string fb_access_token;
            public List<string> friends;
            public int platform;
            public int mobile_platform_login;
			public int last_mobile_platform_login;
			public string last_mobile_login_id;
			public string coupon_id;
			/// <summary>
			/// Always replaced by Application.version in the constructor.
			/// </summary>
			public string build_version = "0";

			public MenuData()
			{
				user_id = SocialLoginModel.Id;
				name = SocialLoginModel.Name;
				email = SocialLoginModel.Email;
				if (PlatformsHelper.CurrentPlatformLogin == MobilePlatformLogin.Facebook)
                {
					// CurrentAccessToken is read directly, so it must be set whenever the login is
					// Facebook.
					fb_access_token = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
					// ToList copies the keys, so later changes to Friends do not alter this
					// payload.
					friends = SocialLoginModel.Friends.Keys.ToList();
				}
				// Enums are sent as their numeric values; renumbering those enums changes what is
				// sent.
				platform = (int)PlatformsHelper.BuildPlatfrom;
				mobile_platform_login = (int)PlatformsHelper.CurrentPlatformLogin;
				last_mobile_platform_login = (int) PlatformsHelper.LastPlatformLogin;
				last_mobile_login_id = SocialLoginModel.LastMobileId;
				build_version = Application.version;
				// coupon_id receives the full Application.absoluteURL, not a separate coupon id.
				coupon_id = Application.absoluteURL;
			}
		}
    

		/// <summary>
		/// The spin, bonus and free-spin payloads carry the same three values, the current GameId
		/// and Bet, so build one after the bet is chosen.
		/// </summary>
		public class SpinData 
		{
			public string  token;
			public int     bet_coins;
			public int     id_game;
			
			public SpinData()
			{
				token = MenuModel.Instance.SessionId;
				id_game = AlveMex.Models.SlotData.Instance.GameId;
				bet_coins = AlveMex.Models.SlotData.Instance.Bet;
			}
		}
		

		/// <summary>
		/// Same values as SpinData, with the fields in a different order.
		/// </summary>
		public class BonusGameData
		{
			public string  token;
			public int     id_game;
			public int     bet_coins;
			
			public BonusGameData()
			{
				token = MenuModel.Instance.SessionId;
				id_game = AlveMex.Models.SlotData.Instance.GameId;
				bet_coins = AlveMex.Models.SlotData.Instance.Bet;
			}
		}
		
		/// <summary>
		/// Same values as BonusGameData.
		/// </summary>
		public class FreeSpinData
		{
			public string  token;
			public int     id_game;
			public int     bet_coins;

			public FreeSpinData()
			{
				token = MenuModel.Instance.SessionId;
				id_game = AlveMex.Models.SlotData.Instance.GameId;
				bet_coins = AlveMex.Models.SlotData.Instance.Bet;
			}
		}

		/// <summary>
		/// id_slot takes the current GameId.
		/// </summary>
		public class SlotInfoData
		{
			public int id_slot;
			public string  token;

			public SlotInfoData()
			{
				this.id_slot = AlveMex.Models.SlotData.Instance.GameId;
				this.token = MenuModel.Instance.SessionId;
			}
		}
		
		
        /// <summary>
        /// Platform and login kind are sent as enum integers, as in MenuData.
        /// </summary>
        public class ProductsData
        {
            public string token;
            public int platform;
            public int mobile_platform_login;

            public ProductsData()
            {
                this.token = MenuModel.Instance.SessionId;
                this.platform = (int) PlatformsHelper.BuildPlatfrom;
                this.mobile_platform_login = (int) PlatformsHelper.CurrentPlatformLogin;
            }
        }

		/// <summary>
		/// Payload with the session token only.
		/// </summary>
		public class TokenData
		{
			public string token;
			
			public TokenData()
			{
				token = MenuModel.Instance.SessionId;
			}
		}
		
                
		/// <summary>
		/// exit_from_slot comes from the caller; the Facebook token is added only for Facebook
		/// logins.
		/// </summary>
		public class UpdateData
		{
			public string token;
            public string fb_access_token;
			public bool exit_from_slot;

		    public UpdateData(bool exitFromSlot)
            {
                token = MenuModel.Instance.SessionId;
                if (PlatformsHelper.CurrentPlatformLogin == MobilePlatformLogin.Facebook)
                {
                    fb_access_token = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
                }
                exit_from_slot = exitFromSlot;
			}
		}


		/// <summary>
		/// The caller's paymentId is stored as product_id.
		/// </summary>
		public class PaymentIdData
		{
			public string token;
			public string product_id;
			public string slot_id;

			public PaymentIdData(string paymentId, string slotId)
			{
				product_id = paymentId;
				slot_id = slotId;
				token = MenuModel.Instance.SessionId;
			}
		}


        /// <summary>
        /// info holds the caller's dictionary by reference, for example the pay result from
        /// FacebookPayments.
        /// </summary>
        public class PaymentCheckData
        {
            public string token;
            public int platform;
            public Dictionary<string, object> info;

            public PaymentCheckData(Dictionary<string, object> data)
            {
                token = MenuModel.Instance.SessionId;
                info = data;
                platform = (int) PlatformsHelper.BuildPlatfrom;
            }
        }
		
		
		/// <summary>
		/// type is passed through as a string id.
		/// </summary>
		public class ShareLinkData
		{
			public string  token;
			public string  type;
			
			public ShareLinkData(string typeId)
			{
				token = MenuModel.Instance.SessionId;
				type = typeId;
			}
		}
		
		
		/// <summary>
		/// The post id and type come from the caller; the Facebook token is filled only for
		/// Facebook logins.
		/// </summary>
		public class ShareData
		{
			public string  token;
		    public string  fb_access_token;
            public string  fb_post_id;
			public string  type;
		    
			public ShareData(string postId, string typeId)
			{
                token = MenuModel.Instance.SessionId;
                if (PlatformsHelper.CurrentPlatformLogin == MobilePlatformLogin.Facebook)
                {
                    fb_access_token = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
                }
				fb_post_id = postId;
				type = typeId;
			}
		}
        
        public class PushNotificationId
        {
            public string token;
            public string id;

            public PushNotificationId(string pushId)
            {
                token = MenuModel.Instance.SessionId;
                id = pushId;
            }
        }

        public class PushNotificationMessage
        {
            public string token;
            public Dictionary<string, string> data;

            /// <summary>
            /// The message dictionary is stored by reference.
            /// </summary>
            public PushNotificationMessage(Dictionary<string, string> _data)
            {
                token = MenuModel.Instance.SessionId;
                data = _data;
            }
        }


		/// <summary>
		/// game_id keeps the GameName enum itself rather than casting it to int as other payloads
		/// do.
		/// </summary>
		public class CollectGift
		{
			public string       token;
			public string       giftId;
			public GameName     game_id;

			public CollectGift(string id, GameName gameName)
			{
				token = MenuModel.Instance.SessionId;
				giftId = id;
				game_id = gameName;
			}
		}


		/// <summary>
		/// friendsIds is the caller's list, stored by reference, so changing it before sending
		/// changes the payload.
		/// </summary>
		public class SendGift
		{
			public string                       token;
			public FacebookGiftType             type;
			public List<string>                 friendsIds;

			public SendGift(FacebookGiftType giftType, List<string> ids)
			{
				token = MenuModel.Instance.SessionId;
				type = giftType;
				friendsIds = ids;
			}
		}
		
		
        public class Feedback
        {
            public string token;
            public string message;
            public string email;

            public Feedback(string m_message, string m_email)
            {
                token = MenuModel.Instance.SessionId;
                message = m_message;
                email = m_email;
            }
        }


        /// <summary>
        /// The reward and ads_name fields hold enum values without an int cast.
        /// </summary>
        public class AdsReward
        {
            public string token;
            public MobileAdsReward reward;
            public MobileAdsName ads_name;

            public AdsReward(MobileAdsReward m_reward, MobileAdsName adsName)
            {
                token = MenuModel.Instance.SessionId;
                reward = m_reward;
                ads_name = adsName;
            }
        }


        public class RateUs
        {
            public string token;
            public int mark;

            /// <summary>
            /// mark is taken as given, with no range check.
            /// </summary>
            public RateUs(int _mark)
            {
                token = MenuModel.Instance.SessionId;
                mark = _mark;
            }
        }
    }


	/// <summary>
	/// Declared outside Query, but built the same way: the session token plus one analytics action.
	/// </summary>
	public class AnalyticsData
	{
		public string token;
		public AnalyticAction actionId;
		public AnalyticsData(AnalyticAction action)
		{
			token = MenuModel.Instance.SessionId;
			actionId = action;
		}
	}
}
