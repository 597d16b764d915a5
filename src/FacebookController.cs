/*
 * Handles Facebook sign-in and social features. It initializes the SDK and logs in, asking for
 * more permissions on WebGL, then loads the user's profile and friend list into SocialLoginModel,
 * starts loading friend pictures and opens the network connection. Later, server-supplied friend
 * levels and gift timers reconcile that list: unknown friends get a name and avatar lookup, and
 * add and delete events are raised. Sender-gift lookups fetch a sender's name and avatar for a
 * handler stored in SenderGiftsData. Shares go through either the share dialog or a feed POST, and
 * only dialog shares report the post id and share type back to the server.
 */
using Facebook.Unity;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using AlveMex.Models;


/// <summary>
/// Singleton component: Instance is assigned in OnEnable, so it stays null until this component has
/// been enabled once.
/// </summary>
public class FacebookController : MonoBehaviour {
    private static FacebookController _instance;
    /// <summary>
    /// Keyed by sender id. A null value marks a lookup in flight, and a caller may replace it with
    /// a handler that receives the sender's name and avatar texture. Each entry is removed once its
    /// lookup ends.
    /// </summary>
    public static Dictionary<string, SenderGiftHandler> SenderGiftsData;

    /// <summary>
    /// Remembered when Share starts so ShareCallback can report which kind of share finished. Only
    /// one is kept, so a second Share call before the first callback overwrites it.
    /// </summary>
    private FBShareType _shareType;

    /// <summary>
    /// Friends taken from server data whose name lookup is still pending. An entry is dropped when
    /// the lookup fails or after it is moved into SocialLoginModel.Friends.
    /// </summary>
    private Dictionary<string, SocialLoginModel.FacebookFriend> _newFriendsLevels;

    public static FacebookController Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Raised only after a newly added friend's avatar has finished downloading, not when the
    /// friend is first queued.
    /// </summary>
    public static event UpdateFriendHandler AddFriendEvent;
    /// <summary>
    /// Raised after the friend has been removed, and only for ids that were actually in the list.
    /// </summary>
    public static event UpdateFriendHandler DeleteFriendEvent;

    /// <summary>
    /// Awake runs before OnEnable, so these collections exist before FBInit can trigger any
    /// callback. The static gift dictionary is recreated each time a controller awakes.
    /// </summary>
    void Awake() {
        SenderGiftsData = new Dictionary<string, SenderGiftHandler>();
        _newFriendsLevels = new Dictionary<string, SocialLoginModel.FacebookFriend>();
    }
	
	/// <summary>
	/// Runs again on every enable, so each re-enable repeats the init or login flow.
	/// </summary>
	void OnEnable () {
	    _instance = this;
        FBInit();
	}

    public void FBInit()
    {
        if (!FB.IsInitialized)
        {          
            // FBLogin is passed as the init-complete callback, so login starts as soon as the SDK
            // is ready. OnHideUnity handles the SDK hiding the game.
            FB.Init("YOUR_FACEBOOK_APP_ID", null, true, true, true, false, true, null, "en_US", OnHideUnity, FBLogin);
            DebugLogs.DebuggerLineAdd("FB Init", true, true, false);
        } 
        else 
        {
            // The SDK is already set up (for example after a re-enable), so go straight to login.
            FBLogin();
        }
        
    }

    /// <summary>
    /// Pauses scaled game time while the SDK hides the game (timeScale 0) and restores normal speed
    /// (1) when it is shown again.
    /// </summary>
    private void OnHideUnity(bool isGameShown) {
        if (!isGameShown) {
            Time.timeScale = 0;
        } else {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Only the email and friend list are cleared; SocialLoginModel.Id and Name keep their values.
    /// </summary>
    public void LogOut()
    {
        FB.LogOut();
        SocialLoginModel.Email = null;
        SocialLoginModel.Friends.Clear();
    }

    /// <summary>
    /// Chooses one of three paths. WebGL always requests login with four permissions, even when
    /// already logged in. Other platforms request only publish_actions when not logged in. If
    /// already logged in, the token is refreshed and the profile is fetched.
    /// </summary>
    private void FBLogin()
    {
        // FBInit calls back into this method once init completes, so returning here does not lose
        // the login.
        if (!FB.IsInitialized)
        {         
            FBInit();
            return;
        }

        if (PlatformsHelper.BuildPlatfrom == Platform.WebGL)
        {
            DebugLogs.DebuggerLineAdd("Init callback", true, true, false);
            List<string> perms = new List<string>();
            perms.Add("publish_actions");
            perms.Add("user_friends");
            perms.Add("email");
            perms.Add("public_profile");

            FB.LogInWithPublishPermissions(perms, FBLoginCallback);
        }
        else if (!FB.IsLoggedIn)
        {
            DebugLogs.DebuggerLineAdd("Init callback", true, true, false);
            List<string> perms = new List<string>();
            perms.Add("publish_actions");

            FB.LogInWithPublishPermissions(perms, FBLoginCallback);
        }
        else
        {
            // The refresh result is not inspected; the profile request follows in either case.
            FB.Mobile.RefreshCurrentAccessToken(delegate(IAccessTokenRefreshResult result)
            {
                GetFBInfo();
            });
        }
    }

    /// <summary>
    /// A cancel is reported to PlatformsController. Success moves on to the profile request. A
    /// non-cancel failure retries login on WebGL and does nothing more on other platforms.
    /// </summary>
    private void FBLoginCallback(ILoginResult result)
    {
        DebugLogs.DebuggerLineAdd("Login callback; error: " + result.Error, true, true, false);
        if (result.Cancelled)
        {
            PlatformsController.Instance.FacebookLoginCanceled();
            return;
        }
        if (FB.IsLoggedIn)
        {
            GetFBInfo();
        }
        else
        {
            if (PlatformsHelper.BuildPlatfrom == Platform.WebGL)
            {
                FBLogin();
            }
        }
    }

    /// <summary>
    /// If the active login platform is not Facebook, it asks PlatformsController to switch and
    /// returns without sending the profile request.
    /// </summary>
    private void GetFBInfo()
    {
        if (PlatformsHelper.CurrentPlatformLogin != MobilePlatformLogin.Facebook)
        {
            PlatformsController.Instance.ChangePlatformToFacebook();
            return;
        }

        // A single Graph request returns email, name and the friend list, with id, name and
        // first_name for each friend.
        FB.API("/me?fields=email,name,friends.fields(id,name,first_name)", HttpMethod.GET, FBAPICallback);
    }

    /// <summary>
    /// Any Graph error is treated like a cancelled login. Profile fields come from
    /// ResultDictionary, with an empty string for any missing field. The friend list is rebuilt
    /// from the raw JSON with LitJson and keyed by friend id.
    /// </summary>
    private void FBAPICallback(IGraphResult result)
    {
        DebugLogs.DebuggerLineAdd("api: " + result.RawResult + " error: " + result.Error, true, true, false);
        if (!string.IsNullOrEmpty(result.Error))
        {
            PlatformsController.Instance.FacebookLoginCanceled();
            return;
        }
        JsonData infoFB = JsonMapper.ToObject(result.RawResult);

        SocialLoginModel.Id = result.ResultDictionary.ContainsKey("id") ? result.ResultDictionary["id"].ToString() : string.Empty;
        SocialLoginModel.Name = result.ResultDictionary.ContainsKey("name") ? result.ResultDictionary["name"].ToString() : string.Empty;
        SocialLoginModel.Email = result.ResultDictionary.ContainsKey("email") ? result.ResultDictionary["email"].ToString() : string.Empty;

        // Cleared first so friends from an earlier login do not remain alongside the new list.
        SocialLoginModel.Friends.Clear();

        // A substring test on the raw JSON; a response without friend data skips the loop and
        // leaves the list empty.
        if (result.RawResult.Contains("friends"))
        {
            for (int i = 0; i < infoFB["friends"]["data"].Count; i++)
            {
                SocialLoginModel.FacebookFriend friend = new SocialLoginModel.FacebookFriend();
                friend.Name = infoFB["friends"]["data"][i]["name"].ToString();
                friend.FirstName = infoFB["friends"]["data"][i]["first_name"].ToString();
                SocialLoginModel.Friends.Add(infoFB["friends"]["data"][i]["id"].ToString(), friend);
            }
        }

        // Pictures load in the background. Connect below runs immediately, while MenuModel's
        // connect flag is set only after all pictures have loaded.
        StartCoroutine(GetFBFriendsPictures());

        NetworkConnection.Instance.Connect();
    }

    /// <summary>
    /// Downloads pictures one friend at a time. The keys are copied first because the dictionary
    /// may be changed or replaced during the yields. After each download it checks the id again,
    /// since the friend may have been deleted in the meantime. The connect flag is set even when
    /// there are no friends or the user is not logged in.
    /// </summary>
    private IEnumerator GetFBFriendsPictures()
    {
        if (FB.IsLoggedIn && SocialLoginModel.Friends.Count > 0)
        {
            List<string> ids = SocialLoginModel.Friends.Keys.ToList();
            foreach (var friendId in ids)
            {
                string url = ("https://graph.facebook.com/" + friendId + "/picture");
                url += "?access_token=" + AccessToken.CurrentAccessToken.TokenString;
                var www = new WWW(url);
                yield return www;
                if (SocialLoginModel.Friends.ContainsKey(friendId))
                {
                    SocialLoginModel.Friends[friendId].Picture = www.texture;
                }
            }
        }
        MenuModel.Instance.IsFacebookConnect = true;
    }

    /// <summary>
    /// Reconciles the local friends with the server's id-to-level map. Missing friends are deleted,
    /// known friends are updated and unknown ids are queued through AddFriend. Then the list is
    /// reordered by level. An empty server map deletes every local friend and skips the reorder.
    /// </summary>
    public void UpdateFriends(Dictionary<string, int> friends, Dictionary<string, int> timeToGifts)
    {
        // Iterates over a copy of the keys because DeleteFriend removes entries from the
        // dictionary.
        foreach (var friendId in new List<string>(SocialLoginModel.Friends.Keys))
        {
            if (!friends.ContainsKey(friendId))
            {
                DeleteFriend(friendId);
            }
        }

        if (friends.Count > 0)
        {
            foreach (var friendId in friends.Keys)
            {
                if (SocialLoginModel.Friends.ContainsKey(friendId))
                {
                    SocialLoginModel.Friends[friendId].Level = friends[friendId].ToString();
                    // A missing or non-positive gift time is stored as 0.
                    if (timeToGifts.ContainsKey(friendId) && timeToGifts[friendId] > 0)
                    {
                        SocialLoginModel.Friends[friendId].TimeToSendGift = timeToGifts[friendId];
                    }
                    else
                    {
                        SocialLoginModel.Friends[friendId].TimeToSendGift = 0;
                    }
                }
                else
                {
                    SocialLoginModel.FacebookFriend friend = new SocialLoginModel.FacebookFriend();
                    friend.Level = friends[friendId].ToString();
                    friend.TimeToSendGift = timeToGifts.ContainsKey(friendId) ? timeToGifts[friendId] : 0;
                    // AddFriend only queues a name lookup, so this friend is not yet in Friends
                    // and the reorder below does not include it.
                    AddFriend(friendId, friend);
                }
            }

            // An ascending sort followed by Reverse puts the highest level first. For example,
            // levels {a:3, b:10} become b, a. ToDictionary builds a new dictionary that replaces
            // the model's reference. Friends with equal levels end up in the reverse of their
            // previous order.
            SocialLoginModel.Friends = SocialLoginModel.Friends.OrderBy(p => int.Parse(p.Value.Level)).Reverse().ToDictionary(p => p.Key, p => p.Value);
        }
    }

    /// <summary>
    /// Works only while logged in. For a given id the latest friend object wins. A successful name
    /// lookup hands the friend to FriendsCallback, and an error discards the pending entry.
    /// </summary>
    public void AddFriend(string id, SocialLoginModel.FacebookFriend newFriend)
    {
        if (FB.IsLoggedIn)
        {
            if (!_newFriendsLevels.ContainsKey(id))
            {
                _newFriendsLevels.Add(id, newFriend);
            }
            else
            {
                _newFriendsLevels[id] = newFriend;
            }

            FB.API(string.Format("/{0}?fields=id,name", id), HttpMethod.GET, result =>
            {
                if (string.IsNullOrEmpty(result.Error)) FriendsCallback(result);
                else _newFriendsLevels.Remove(id);
            });
        }
    }

    public void DeleteFriend(string id)
    {
        if (SocialLoginModel.Friends.ContainsKey(id))
        {
            SocialLoginModel.Friends.Remove(id);
            if (DeleteFriendEvent != null)
            {
                DeleteFriendEvent(id);
            }
        }
    }

    /// <summary>
    /// Does nothing if the id is already in Friends. Otherwise it copies the fetched name into the
    /// pending friend, moves that friend into Friends and starts the avatar download.
    /// </summary>
    private void FriendsCallback(IGraphResult result)
    {
        if (!SocialLoginModel.Friends.ContainsKey(result.ResultDictionary["id"].ToString()))
        {
            string id = result.ResultDictionary["id"].ToString();
                
            _newFriendsLevels[id].Name = result.ResultDictionary["name"].ToString();
            SocialLoginModel.Friends.Add(id, _newFriendsLevels[id]);

            StartCoroutine(GetFBFriendAvatar(id));

            _newFriendsLevels.Remove(id);
        }
    }

    /// <summary>
    /// Sets the downloaded texture on the friend and only then raises AddFriendEvent, so listeners
    /// see the friend with its picture.
    /// </summary>
    private IEnumerator GetFBFriendAvatar(string id)
    {
        if (SocialLoginModel.Friends.ContainsKey(id))
        {
            string url = ("https://graph.facebook.com/" + id + "/picture");
            url += "?access_token=" + AccessToken.CurrentAccessToken.TokenString;
            var www = new WWW(url);
            yield return www;

            SocialLoginModel.Friends[id].Picture = www.texture;

            if (AddFriendEvent != null)
            {
                AddFriendEvent(id);
            }
        }
    }

    /// <summary>
    /// An id that is already present means a lookup is in flight, so repeated calls send no new
    /// request. The null placeholder can be replaced by a handler while the request runs. A failed
    /// lookup removes the placeholder.
    /// </summary>
    public void GetSenderGiftData(string id)
    {
        if (!SenderGiftsData.ContainsKey(id))
        {
            SenderGiftsData.Add(id, null);
            FB.API(string.Format("/{0}?fields=id,name", id), HttpMethod.GET, result =>
            {
                if (string.IsNullOrEmpty(result.Error)) SenderGiftCallback(result);
                else SenderGiftsData.Remove(id);
            });
        }
    }

    private void SenderGiftCallback(IGraphResult result)
    {
        StartCoroutine(GetSenderAvatar(result.ResultDictionary["id"].ToString(), result.ResultDictionary["name"].ToString()));
    }

    /// <summary>
    /// After the download, the handler is invoked only if a caller assigned one. The entry is then
    /// removed, so a later GetSenderGiftData for the same id fetches again.
    /// </summary>
    private IEnumerator GetSenderAvatar(string id, string name)
    {
        string url = ("https://graph.facebook.com/" + id + "/picture");
        url += "?access_token=" + AccessToken.CurrentAccessToken.TokenString;
        var www = new WWW(url);
        yield return www;

        if (SenderGiftsData[id] != null)
        {
            SenderGiftsData[id](name, www.texture);
        }

        SenderGiftsData.Remove(id);
    }

    /// <summary>
    /// Opens an app request dialog with a fixed message, only while logged in; the callback only
    /// logs the result.
    /// </summary>
    public void SendInvite()
    {
        if (FB.IsLoggedIn)
        {
            FB.AppRequest("Come play this great game!", null, null, null, null, string.Empty, string.Empty, InviteCallback);
        }
    }

    private void InviteCallback(IAppRequestResult result)
    {
        DebugLogs.DebuggerLineAdd("Invite callback: " + result.RawResult + " error: " + result.Error, true, true, false);
    }

    /// <summary>
    /// BigWin, Coupon, LevelUp, DailyBonusStart, DailyBonusEnd and LowMoneyLevel open the share
    /// dialog, which ends in ShareCallback. The two wheel types and MiniGame post to /me/feed,
    /// which ends in FeedCallback. LevelUp inserts MenuModel.Instance.Level into the title. Any
    /// other type sends nothing.
    /// </summary>
    public void Share(FBShareType shareType, string link, string pictureUrl)
    {
        if (FB.IsLoggedIn)
        {
            _shareType = shareType;
            switch (shareType)
            {
                case FBShareType.BigWin:
                    FB.ShareLink(new Uri(link), "First 5 clickers get 1.000 coins!", "Сome in and check the best new slots application with many amazing games and different drums. Click here and see for your own.", new Uri(pictureUrl), ShareCallback);
                    break;
                case FBShareType.Coupon:
                    FB.ShareLink(new Uri(link), "First 5 clickers get 1.000 coins!", "Сome in and check the best new slots application with many amazing games and different drums. Click here and see for your own.", new Uri(pictureUrl), ShareCallback);
                    break;
                case FBShareType.LevelUp:
                    FB.ShareLink(new Uri(link), string.Format("Wow I just leveled up {0} level in Good Game Slots!", MenuModel.Instance.Level), "Сome in and check the best new slots application with many amazing games and different drums. Click here and see for your own.", new Uri(pictureUrl), ShareCallback);
                    break;
                case FBShareType.DailyBonusStart:
                    FB.ShareLink(new Uri(link), string.Format("First 5 clickers get 1.500 coins!"), "Сome in and check the best new slots application with many amazing games and different drums. Click here and see for your own.", new Uri(pictureUrl), ShareCallback);
                    break;
                case FBShareType.DailyBonusEnd:
                    FB.ShareLink(new Uri(link), string.Format("First 5 clickers get 1.000 coins!"), "Сome in and check the best new slots application with many amazing games and different drums. Click here and see for your own.", new Uri(pictureUrl), ShareCallback);
                    break;
                case FBShareType.LowMoneyLevel:
                    FB.ShareLink(new Uri(link), string.Format("First 5 clickers get 1.000 coins!"), "Сome in and check the best new slots application with many amazing games and different drums. Click here and see for your own.", new Uri(pictureUrl), ShareCallback);
                    break;

                case FBShareType.WheelOfFortune:
                    // A Graph POST with the token and post fields as parameters. FeedCallback does
                    // not report to the server, so only dialog shares reach SendSharePostId.
                    FB.API("/me/feed", HttpMethod.POST, FeedCallback,
                        new Dictionary<string, string>()
                        {
                            { "access_token", AccessToken.CurrentAccessToken.TokenString },
                            { "link", new Uri(link).ToString() },
                            { "name", "Good Game Slots" },
                            { "caption", string.Format("First 5 clickers get 1.000 coins!") },
                            { "description", "Сome in and check the best new slots application with many amazing games and different drums. Click here and see for your own." },
                            { "picture", new Uri(pictureUrl).ToString() }
                        });
                    break;
                case FBShareType.WheelOfFortuneJackpot:
                    FB.API("/me/feed", HttpMethod.POST, FeedCallback,
                        new Dictionary<string, string>()
                        {
                            { "access_token", AccessToken.CurrentAccessToken.TokenString },
                            { "link", new Uri(link).ToString() },
                            { "name", "I WON A JACKPOT" },
                            { "caption", string.Format("First 5 clickers get 1.000 coins!") },
                            { "description", "Сome in and check the best new slots application with many amazing games and different drums. Click here and see for your own." },
                            { "picture", new Uri(pictureUrl).ToString() },                          
                        });
                    break;

                case FBShareType.MiniGame:
                    FB.API("/me/feed", HttpMethod.POST, FeedCallback,
                        new Dictionary<string, string>()
                        {
                            { "access_token", AccessToken.CurrentAccessToken.TokenString },
                            { "link", new Uri(link).ToString() },
                            { "name", "Good Game Slots" },
                            { "caption", string.Format("First 5 clickers get 1.000 coins!") },
                            { "description", "Сome in and check the best new slots application with many amazing games and different drums. Click here and see for your own." },
                            { "picture", new Uri(pictureUrl).ToString() }
                        });
                    break;
            }
        }
    }

    /// <summary>
    /// Here ShareMethod alone selects the dialog or the feed. shareType is only stored for
    /// ShareCallback, and Title is used only by the feed path.
    /// </summary>
    public void Share(FBShareType shareType, FacebookShareData shareData)
    {
        if (FB.IsLoggedIn)
        {
            _shareType = shareType;
            switch (shareData.ShareMethod)
            {
                case FacebookShareData.eShareMethod.ShareLink:
                    FB.ShareLink(new Uri(shareData.Link), shareData.Caption, shareData.Description, new Uri(shareData.PictureUrl), ShareCallback);
                    break;
                case FacebookShareData.eShareMethod.Feed:
                    FB.API("/me/feed", HttpMethod.POST, FeedCallback,
                        new Dictionary<string, string>()
                        {
                            { "access_token", AccessToken.CurrentAccessToken.TokenString },
                            { "link", new Uri(shareData.Link).ToString() },
                            { "name", shareData.Title },
                            { "caption", shareData.Caption },
                            { "description", shareData.Description },
                            { "picture", new Uri(shareData.PictureUrl).ToString() }
                        });
                    break;
            }
        }
    }

    /// <summary>
    /// A cancel or error only clears the dialog flag. On success, a LowMoneyLevel share also sets
    /// AddsData's GiftTime. Then the post id and the share type as an int are sent to the server.
    /// </summary>
    private void ShareCallback(IShareResult result)
    {
        DebugLogs.DebuggerLineAdd("Share callback: " + result, true, true, false);
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            PlatformsHelper.IsPlatformDialogActive = false;
            return;
        }
        if (_shareType == FBShareType.LowMoneyLevel)
        {
            AddsData.Instance.GiftTime = 86400;
        }
        NetworkConnection.Instance.SendSharePostId(result.PostId, (int)_shareType);

        PlatformsHelper.IsPlatformDialogActive = false;
    }

    /// <summary>
    /// Logs the result and clears the dialog flag whether or not the post succeeded.
    /// </summary>
    private void FeedCallback(IGraphResult result)
    {
        DebugLogs.DebuggerLineAdd("Feed callback: " + result.RawResult, true, true, false);
        PlatformsHelper.IsPlatformDialogActive = false;
    }
}

/// <summary>
/// Input for the second Share overload: which posting method to use and the link, text and picture
/// to post.
/// </summary>
public class FacebookShareData
{
    public enum eShareMethod
    {
        /// <summary>
        /// The values start at 1, so an unset field (0) would match no case in Share. This is why
        /// the constructor sets ShareLink.
        /// </summary>
        ShareLink = 1,
        Feed = 2
    }

    public eShareMethod ShareMethod;
    public string Link;
    public string Title;
    public string Caption;
    public string Description;
    public string PictureUrl;

    public FacebookShareData()
    {
        ShareMethod = eShareMethod.ShareLink;
    }
}
