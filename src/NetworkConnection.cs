/*
 * Acts as the game client's single gateway to its HTTP backend, running each server call as a
 * Unity coroutine. Every call wraps an action name and query object into JSON and posts the
 * encoded result with a key and fingerprint. It then decodes and verifies the reply and hands the
 * inner JSON to a per-call callback, which writes into shared models such as MenuModel, SlotData,
 * SlotElements, WoFModel and SocialLoginModel and raises static events. Connect must come first:
 * its reply fills the menu model, then a batch of start-up requests runs.
 * MenuModel.IsNetworkConnect turns true only once every request in that batch has answered.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Purchasing;
using QuabeTo;
using QuabeTo.Models;
using LitJson;
using AlveMex.Menu;
using AlveMex.Models;
using AlveMex.Payment;
using QueryingClases;
using QuabeTo.PopUps;

/// <summary>
/// Unity component that owns all request coroutines; it must sit on a live GameObject, because
/// every public method starts its work with StartCoroutine on this instance.
/// </summary>
public class NetworkConnection : MonoBehaviour
{
    /// <summary>
    /// Server status codes read from the decoded reply. Only Success lets a callback run;
    /// DoNothing, LostConnection and UpdateApplication are routed through ShowErrorRequest.
    /// </summary>
    public enum RequestStatus
    {
        DoNothing = 100,
        LostConnection = 101,
        UpdateApplication = 102,
        Success = 1
    }

    /// <summary>
    /// Keys for the start-up batch; SendStartRequests waits until each added key has been removed
    /// by its reply handler.
    /// </summary>
    private enum Requests
    {
        Products,
        DailyBonus,
        Gifts,
        Friends,
        Adds,
        UpdateData
    }

    /// <summary>
    /// Set in Awake, so the last instance to wake becomes the one returned by Instance.
    /// </summary>
    private static NetworkConnection _instance;
    public GameObject SocketObject;
    public static NetworkConnection Instance { get { return _instance; } }

    /// <summary>
    /// Pending start-up requests, created fresh in SendStartRequests. Handlers remove their own key
    /// only if it is present, so they also work when called later outside the batch.
    /// </summary>
    private Dictionary<Requests, int> _requests;

    public static event UpdateDataHandler UpdateData;
    public static event UpdateDataHandler GetAddsData;
    public static event UpdateDataHandler DailyBonusData;
    public static event UpdateDataHandler GetAllGiftData;
    public static event UpdateDataHandler SendGiftData;
    public static event UpdateDataHandler CollectGiftData;
    public static event UpdateDataHandler FriendsData;
    public static event GetTextureHandler TextureFromServer;
    public static event RequestStatusHandler RequestStatusEvent;

    const string _serverURL = "https://slots-api.example/api/";
    /// <summary>
    /// Shared by all requests: each SendRequest sets it false on start and true one frame-end after
    /// its callback. A reply that fails CheckResponse exits early and leaves it false until another
    /// request completes.
    /// </summary>
    public static bool IsGetServerRequest { get; private set; }

    /// <summary>
    /// Marks the client as not yet connected until the start-up batch finishes. It also keeps the
    /// whole root object alive across scene loads so running coroutines and event wiring survive.
    /// </summary>
    void Awake()
    {
        _instance = this;
        MenuModel.Instance.IsNetworkConnect = false;
        DontDestroyOnLoad(transform.root.gameObject);
    }

    #region RequestMethods
    /// <summary>
    /// Sends the join request and copies the reply into the menu and wheel models. Only after all
    /// of that does it start the big icon download and the start-up batch.
    /// </summary>
    public void Connect()
    {
        DebugLogs.DebuggerLineAdd(_serverURL, true, true, false);

        StartCoroutine(SendRequest("users.join-to-game", new Query.MenuData(), (json) =>
        {
            MenuModel.Instance.SessionId = json["token"].ToString();
            MenuModel.Instance.Balance = int.Parse(json["balance"].ToString());

            MenuModel.Instance.Level = json["level"].ToString();
            MenuModel.Instance.ExpMin = int.Parse(json["current_level_start_exp"].ToString());
            MenuModel.Instance.ExpCurr = int.Parse(json["experience"].ToString());
            MenuModel.Instance.ExpMax = int.Parse(json["next_level_exp"].ToString());

            MenuModel.Instance.LevelUpBonusPrev = json["level_up_bonus"].ToString();
            MenuModel.Instance.LevelUpBonus = int.Parse(json["level_up_bonus"].ToString());

            MenuModel.Instance.CouponCoins = int.Parse(json["coupon_coins"].ToString());
            MenuModel.Instance.RegistrationCoins = int.Parse(json["start_coins"].ToString());
            MenuModel.Instance.WelcomeBackCoins = int.Parse(json["welcome_back_bonus"].ToString());
            MenuModel.Instance.NoMoreMoneyMobileAdsReward = int.Parse(json["nomoremoney"].ToString());

            WoFModel.Instance.WoFCount = int.Parse(json["wof_count"].ToString());
            WoFModel.Instance.TimeToWoF = int.Parse(json["time_to_wof"].ToString());

            // Any ban value other than the string "0" counts as banned; for example "1" or "2"
            // both set IsBanned true.
            MenuModel.Instance.IsBanned = json["ban"].ToString() == "0" ? false : true;

            MenuModel.Instance.SendAnaliticsAction = JsonMapper.ToObject<AnalyticAction[]>(
                json["send_analitics_actions"].ToJson());

            MenuModel.Instance.SlotsOrder = JsonMapper.ToObject<GameName[]>(
                json["slots_order"].ToJson());

            MenuModel.Instance.SlotsWithJackpot = JsonMapper.ToObject<int[]>(
                json["jackpot_games"].ToJson());

            MenuModel.Instance.OpenedSlots = JsonMapper.ToObject<List<GameName>>(
                json["opened_slots"].ToJson());

            MenuModel.Instance.ComingSoonSlots = JsonMapper.ToObject<GameName[]>(
                json["coming_soon_slots"].ToJson());

            MenuModel.Instance.StartPopups = JsonMapper.ToObject<int[]>(
                json["start_show_popups"].ToJson());
            MenuModel.Instance.MobileFacebookLoginReward = int.Parse(json["rewarded_coins_for_login_to_fb"].ToString());
            MenuModel.Instance.MobileAdsPriority = JsonMapper.ToObject<MobileAdsName[]>(json["ads_priority"].ToJson());

            // Cleared before adding so a repeated Connect does not hit duplicate keys in
            // Dictionary.Add.
            MenuModel.Instance.SlotsTypes.Clear();
            MenuModel.Instance.SlotsTypes.Add(GameType.New, JsonMapper.ToObject<GameName[]>(json["new_slots"].ToJson()));
            MenuModel.Instance.SlotsTypes.Add(GameType.Bonus, JsonMapper.ToObject<GameName[]>(json["bonus_game"].ToJson()));
            MenuModel.Instance.SlotsTypes.Add(GameType.Feature, JsonMapper.ToObject<GameName[]>(json["feature_slots"].ToJson()));

            MenuModel.Instance.DebugMode = bool.Parse(json["debug_mode"].ToString());

            MenuModel.Instance.SlotsLevels = JsonMapper.ToObject<Dictionary<string, int>>(
                json["slots_levels"].ToJson());
	    if (json.Keys.Contains("MiniGame"))
	    {
                JsonMapper.ToObject<MiniGame>(
                    json["MiniGame"].ToJson());
            }

	        // The big icon block is optional; when present, its texture is downloaded in its own
	        // coroutine and does not hold up the start-up batch.
	        if (json.Keys.Contains("big_icon"))
                StartCoroutine(GetBigIconFromServerCaroutine(json["big_icon"]["texture_url"].ToString(),
                int.Parse(json["big_icon"]["game_id"].ToString()),
                int.Parse(json["big_icon"]["game_type"].ToString()))
                 );

            // Started from inside the join callback, so the start-up requests go out only after
            // the join reply has been stored in MenuModel.
            StartCoroutine(SendStartRequests());
        }));
    }

    /// <summary>
    /// Re-enables the socket object, registers five start-up requests and fires them. It then waits
    /// until every reply handler has removed its key before declaring the network connected.
    /// </summary>
    private IEnumerator SendStartRequests()
    {
        SocketObject.SetActive(true);

        _requests = new Dictionary<Requests, int>();

        _requests.Add(Requests.Products, 0);
        GetProducts();

        _requests.Add(Requests.DailyBonus, 0);
        GetDailyBonusData();

        _requests.Add(Requests.Gifts, 0);
        GetAllGifts();

        // Each key is added before its call because GetFriendsData removes the key at once, with
        // no request, when the login is not Facebook. Adding afterwards would leave the key behind
        // and the wait below would never end.
        _requests.Add(Requests.Friends, 0);
        GetFriendsData();

        _requests.Add(Requests.Adds, 0);
        GetAdds();

        // Polled each frame; a request whose reply fails CheckResponse never removes its key, so
        // IsNetworkConnect then stays false.
        yield return new WaitWhile(() => { return _requests.Count > 0; });

        MenuModel.Instance.IsNetworkConnect = true;
    }

    /// <summary>
    /// Downloads an image from the given URL and passes it with the game id and type to
    /// TextureFromServer subscribers.
    /// </summary>
    private IEnumerator GetBigIconFromServerCaroutine(string textureUrl, int gameId, int gameType)
    {
        using (WWW www = new WWW(textureUrl))
        {
            yield return www;

            // The texture is forwarded only when someone listens, the download had no error and a
            // texture was produced; otherwise it is dropped without notice.
            if (TextureFromServer != null && www.error == null && www.texture != null)
            {
                TextureFromServer(www.texture, gameId, gameType);
            }
        }
    }
    #region Push Notifications
    public void SendPushNotificationId(string id)
    {
        StartCoroutine(SendRequest("users.push-notification", new Query.PushNotificationId(id)));
    }

    /// <summary>
    /// Reports a received push message. The reply's balance and coupon coins are stored before the
    /// coupon prize popup is shown, so the popup can read the new values.
    /// </summary>
    public void SendPushNotificationReceive(Dictionary<string, string> data)
    {
        StartCoroutine(SendRequest("users.push-notification-message", new Query.PushNotificationMessage(data), (json) =>
        {
            MenuModel.Instance.Balance = int.Parse(json["balance"].ToString());
            MenuModel.Instance.CouponCoins = int.Parse(json["coupon_coins"].ToString());

            PopupsController.Instance.ShowPopup(PopupName.CouponPrize);
        }));
    }
    #endregion
    #region Slots
    /// <summary>
    /// Loads per-slot settings: bets, reel strips for normal and free spins, perks and the pending
    /// action and free-spin count.
    /// </summary>
    public void GetSlotData()
    {
        // Cleared before the request, so SlotElements stays empty from now until the reply
        // arrives.
        SlotElements.Instance.ClearData();

        StartCoroutine(SendRequest("users.info-by-slot", new Query.SlotInfoData(), (json) =>
        {
            SlotData.Instance.StartBetIndex = int.Parse(json["start_bet_index"].ToString());
            SlotData.Instance.TotalLines = int.Parse(json["total_lines"].ToString());
            SlotData.Instance.Bets = JsonMapper.ToObject<List<int>>(json["multipliers"].ToJson());
            SlotData.Instance.DrumsDefault = JsonMapper.ToObject<int[][]>(json["lenti"].ToJson());
            SlotData.Instance.DrumsFreeSpins = JsonMapper.ToObject<int[][]>(json["lenti_free_spin"].ToJson());

            SlotData.Instance.Perks = JsonMapper.ToObject<Perks[]>(json["perks"].ToJson());

            SlotData.Instance.IsBonusSpins = bool.Parse(json["is_bonus_spins"].ToString());

            SlotElements.Instance.action = (Actions)int.Parse(json["action"].ToString());
            SlotElements.Instance.freespinCount = int.Parse(json["count_free_spiin"].ToString());
        }));
    }

    /// <summary>
    /// Sends a spin and applies the result: wins, action, balance, experience, perks, piggy bank,
    /// level-up state, newly opened slots, extra bets, grid elements and win lines.
    /// </summary>
    public void SendSpinRequest()
    {
        StartCoroutine(SendRequest("users.sign_in_game", new Query.SpinData(), (json) =>
        {
            SlotElements.Instance.win = int.Parse(json["coins_win"].ToString());
            SlotElements.Instance.action = (Actions)int.Parse(json["action"].ToString());
            SlotElements.Instance.freespinCount = int.Parse(json["freespin_count"].ToString());
            SlotElements.Instance.resultWin = int.Parse(json["coins_win_free_spin"].ToString());
            SlotElements.Instance.BigWinAdsMultiplier = float.Parse(json["bigwin_ads_multiplier"].ToJson());

            MenuModel.Instance.Balance = int.Parse(json["balance"].ToString());
            MenuModel.Instance.ExpMin = int.Parse(json["current_level_start_exp"].ToString());
            MenuModel.Instance.ExpCurr = int.Parse(json["exp_current"].ToString());
            MenuModel.Instance.ExpMax = int.Parse(json["next_level_exp"].ToString());

            SlotData.Instance.Perks = JsonMapper.ToObject<Perks[]>(json["perks"].ToJson());

            // Indexes Products without a key check, so GetProducts must already have filled
            // PigMoneyBox and PigX2 or this throws inside the callback.
            MenuModel.Instance.Products[OfferName.PigMoneyBox][0].Quantity = json["piggy_bank"].ToString();
            MenuModel.Instance.Products[OfferName.PigX2][0].Quantity = json["piggy_bank"].ToString();

            // Level is compared as a string before it is overwritten. For stored "4" and reply
            // "5", IsLevelUp becomes true and LevelUpBonusPrev keeps the older bonus for display.
            // With an equal level, the previous bonus just follows the reply.
            if (MenuModel.Instance.Level != json["level"].ToString())
            {
                MenuModel.Instance.IsLevelUp = true;
            }
            else
            {
                MenuModel.Instance.IsLevelUp = false;
                MenuModel.Instance.LevelUpBonusPrev = json["level_up_bonus"].ToString();
            }
            MenuModel.Instance.Level = json["level"].ToString();
            MenuModel.Instance.LevelUpBonus = int.Parse(json["level_up_bonus"].ToString());

            MenuModel.Instance.OpenedSlotIndex = 0;
            // A value of "0" means nothing new opened. Otherwise each id is appended and
            // OpenedSlotIndex ends on the last one: for [7, 9], OpenedSlots gains 7 and 9 and
            // OpenedSlotIndex is 9.
            if (json["opened_slots"].ToString() != "0")
            {
                for (int i = 0; i < json["opened_slots"].Count; i++)
                {
                    MenuModel.Instance.OpenedSlotIndex = int.Parse(json["opened_slots"][i].ToString());
                    MenuModel.Instance.OpenedSlots.Add((GameName)MenuModel.Instance.OpenedSlotIndex);
                }
            }

            // Extra multipliers are appended to the existing bet list, not replacing it.
            if (json["multipliers"].Count > 0)
                SlotData.Instance.Bets.AddRange(JsonMapper.ToObject<List<int>>(json["multipliers"].ToJson()));

            if (json.Keys.Contains("data"))
            {
                // The grid is indexed row first: each element is stored at [y, x] from the reply's
                // coordinates.
                for (int i = 0; i < json["data"].Count; i++)
                    SlotElements.Instance.elements[int.Parse(json["data"][i]["y"].ToString()),
                        int.Parse(json["data"][i]["x"].ToString())] = new Element(
                            json["data"][i]["x"].ToString(),
                            json["data"][i]["y"].ToString(),
                            json["data"][i]["element_id"].ToString(),
                            json["data"][i]["animated"].ToString(),
                            json["data"][i]["djokerTransform"].ToString(),
                            json["data"][i]["shield"].ToString()
                    );
            }

            if (json.Keys.Contains("line_lenti"))
                SlotElements.Instance.StopIndex = JsonMapper.ToObject<int[]>(json["line_lenti"].ToJson());

            // Win lines are cleared on every spin. The other win arrays are only replaced when
            // win_lines is present, so after a losing spin they still hold the previous values.
            SlotElements.Instance.winLines.Clear();
            if (json.Keys.Contains("win_lines"))
            {
                SlotElements.Instance.winLines = JsonMapper.ToObject<List<int[]>>(json["win_lines"].ToJson());
                SlotElements.Instance.WinElementsCountInLine = JsonMapper.ToObject<int[][]>(json["win_elements_count"].ToJson());
                SlotElements.Instance.WinLinesNumber = JsonMapper.ToObject<int[]>(json["win_lines_numbers"].ToJson());
                SlotElements.Instance.WildsAnimations = JsonMapper.ToObject<bool[]>(json["wild_animation"].ToJson());
            }

            // Flags whether the mini game should start, based only on whether the key is present.
            SlotElements.StartMiniGame = json.Keys.Contains("MiniGame");
            if (json.Keys.Contains("MiniGame"))
            {
                JsonMapper.ToObject<MiniGame>(
                    json["MiniGame"].ToJson());
            }
        }));
    }

    /// <summary>
    /// Plays the bonus game; the whole reply is mapped onto a new SlotBonus, which replaces the
    /// static instance.
    /// </summary>
    public void SendBonusGameRequest()
    {
        StartCoroutine(SendRequest("users.play-bonus-game", new Query.BonusGameData(), (json) =>
        {
            MenuModel.Instance.Balance = int.Parse(json["Balance"].ToString());
            SlotBonus.Instance = JsonMapper.ToObject<SlotBonus>(json.ToJson());
        }));
    }

    public void SendMiniGameRequest()
    {
        StartCoroutine(SendRequest("users.mini_game", new Query.TokenData(), (json) =>
        {
            MenuModel.Instance.Balance = int.Parse(json["balance"].ToString());
            JsonMapper.ToObject<MiniGame>(
                json["MiniGame"].ToJson());
        }));
    }
    #endregion

    #region Updates
    // Update data is asked for once the products are in, as their answer clears the popups list
    // and would drop the popups that update data queues.
    public void UpdatePopupsData()
    {
        GetProducts(() => GetUpdatedData());
        GetAdds();
    }

    /// <summary>
    /// Turns popup activity on and starts the leaderboard popup download before the request. The
    /// popup is shown only once all four tabs have been rebuilt from the reply.
    /// </summary>
    public void SendLeaderboard()
    {
        PopupsController.Instance.SetPopupsActivity(true);
        PopupsController.Instance.DownloadPopup(PopupName.Leaderboard);
        StartCoroutine(SendRequest("users.leader-board", new Query.TokenData(), (json) =>
        {
            MenuModel.Instance.Leaderboard.Clear();
            MenuModel.Instance.Leaderboard.Add(LeaderboardTabs.Day, JsonMapper.ToObject<LeaderboardItem[]>(json["day"].ToJson()));
            MenuModel.Instance.Leaderboard.Add(LeaderboardTabs.Week, JsonMapper.ToObject<LeaderboardItem[]>(json["week"].ToJson()));
            MenuModel.Instance.Leaderboard.Add(LeaderboardTabs.Month, JsonMapper.ToObject<LeaderboardItem[]>(json["month"].ToJson()));
            MenuModel.Instance.Leaderboard.Add(LeaderboardTabs.Top, JsonMapper.ToObject<LeaderboardItem[]>(json["top"].ToJson()));

            PopupsController.Instance.ShowPopup(PopupName.Leaderboard);
        }));
    }

    /// <summary>
    /// Rebuilds the whole product catalogue and the popup address table from the reply, then runs
    /// the optional continuation last, after all model writes.
    /// </summary>
    public void GetProducts(System.Action then = null)
    {
        StartCoroutine(SendRequest("users.payment-products", new Query.ProductsData(), (json) =>
        {
            // A new dictionary replaces the old one, so offers absent from this reply disappear.
            MenuModel.Instance.Products = new Dictionary<OfferName, ProductItem[]>();
            MenuModel.Instance.IsSale = bool.Parse(json["sale"].ToString());

            MenuModel.Instance.Products.Add(OfferName.StandardOffer, JsonMapper.ToObject<ProductItem[]>(json["standart_coins"].ToJson()));
            MenuModel.Instance.Products.Add(OfferName.StandardGames, JsonMapper.ToObject<ProductItem[]>(json["standart_games"].ToJson()));
            MenuModel.Instance.Products.Add(OfferName.WheelOfForune, JsonMapper.ToObject<ProductItem[]>(json["wheel_of_fortune"].ToJson()));
            MenuModel.Instance.Products.Add(OfferName.SpecialOffer, JsonMapper.ToObject<ProductItem[]>(json["special"].ToJson()));
            MenuModel.Instance.Products.Add(OfferName.DailyOffer, JsonMapper.ToObject<ProductItem[]>(json["daily"].ToJson()));
            // Single offers are wrapped in one-element arrays so every entry can be read the same
            // way, through index 0.
            MenuModel.Instance.Products.Add(OfferName.OneTimeOffer, new ProductItem[] { JsonMapper.ToObject<ProductItem>(json["one_time"].ToJson()) });
            MenuModel.Instance.Products.Add(OfferName.OpenGameOffer, new ProductItem[] { JsonMapper.ToObject<ProductItem>(json["open_game"].ToJson()) });
            MenuModel.Instance.Products.Add(OfferName.PigMoneyBox, new ProductItem[] { JsonMapper.ToObject<ProductItem>(json["pig_money_box"].ToJson()) });
            MenuModel.Instance.Products.Add(OfferName.BigWinDouble, new ProductItem[] { JsonMapper.ToObject<ProductItem>(json["big_win"].ToJson()) });
            MenuModel.Instance.Products.Add(OfferName.VipX2, new ProductItem[] { JsonMapper.ToObject<ProductItem>(json["vip_x2"].ToJson()) });
            MenuModel.Instance.Products.Add(OfferName.VipBomb, new ProductItem[] { JsonMapper.ToObject<ProductItem>(json["vip_bomb"].ToJson()) });
            MenuModel.Instance.Products.Add(OfferName.PigX2, new ProductItem[] { JsonMapper.ToObject<ProductItem>(json["pig_x2"].ToJson()) });
            MenuModel.Instance.Products.Add(OfferName.HotPrice, new ProductItem[] { JsonMapper.ToObject<ProductItem>(json["hot_price"].ToJson()) });

            MenuModel.Instance.PopupsManifestUrl = json["PopupsManifest"].ToString();

            MenuModel.Instance.PopupsAddress = new Dictionary<PopupName, string>();

            // Popup addresses arrive keyed by numeric strings; for example key "3" is stored under
            // (PopupName)3.
            foreach (string key in json["PopupsAddress"].Keys)
                MenuModel.Instance.PopupsAddress.Add((PopupName) int.Parse(key), json["PopupsAddress"][key].ToString());

            // During the start-up batch IsNetworkConnect is still false, so payments are set up
            // and start popups shown only then. Later calls clear the popup list instead.
            if (!MenuModel.Instance.IsNetworkConnect)
            {
                Payments.Init();

                PopupsController.Instance.ShowStartPopups(true);
            }
            else
                PopupsController.Instance.ClearPopupsList();

            if (_requests.ContainsKey(Requests.Products))
                 _requests.Remove(Requests.Products);

            if (then != null)
                then();
        }));
    }

    /// <summary>
    /// Loads ad timing and offer popup data, then notifies GetAddsData subscribers.
    /// </summary>
    public void GetAdds()
    {
        StartCoroutine(SendRequest("users.get-adds", new Query.TokenData(), (json) =>
        {
            AddsData.Instance.GiftTime = int.Parse(json["time_to_gift"].ToJson());
            AddsData.Instance.OfferAddsPopups = JsonMapper.ToObject<PopupName[]>(json["offer_popups"].ToJson());
            AddsData.Instance.OfferAddsUrls = JsonMapper.ToObject<string[]>(json["offer_adds_urls"].ToJson());

            if (GetAddsData != null)
                GetAddsData();

            if (_requests.ContainsKey(Requests.Adds))
                _requests.Remove(Requests.Adds);
        }));
    }

    /// <summary>
    /// Refreshes balance, daily bonus, wheel counters, piggy bank, opened games and queued popups.
    /// exitFromSlot is passed through in the query.
    /// </summary>
    public void GetUpdatedData(bool exitFromSlot = false)
    {
        // Popup activity is switched on before sending. It is switched off half a second after the
        // reply, not at once, leaving the queued popups that delay.
        PopupsController.Instance.SetPopupsActivity(true);

        StartCoroutine(SendRequest("users.update-data", new Query.UpdateData(exitFromSlot), (json) =>
        {
            MenuModel.Instance.Balance = int.Parse(json["balance"].ToString());
            MenuModel.Instance.DailyBonusTime = int.Parse(json["daily_bonus_time"].ToString());
            MenuModel.Instance.DailyBonus = int.Parse(json["daily_bonus_sum"].ToString());

            WoFModel.Instance.WoFCount = int.Parse(json["wof_count"].ToString());
            WoFModel.Instance.TimeToWoF = int.Parse(json["time_to_wof"].ToString());

            // Unlike SendSpinRequest, these writes check for the offers first, so they are skipped
            // when products are not loaded.
            if (MenuModel.Instance.Products.ContainsKey(OfferName.PigMoneyBox))
                MenuModel.Instance.Products[OfferName.PigMoneyBox][0].Quantity = json["piggy_bank"].ToString();
            if (MenuModel.Instance.Products.ContainsKey(OfferName.PigX2))
                MenuModel.Instance.Products[OfferName.PigX2][0].Quantity = json["piggy_bank"].ToString();

            MenuModel.Instance.OpenedSlots = JsonMapper.ToObject<List<GameName>>(json["open_games"].ToJson());

            PopupsController.Instance.ShowPopups(JsonMapper.ToObject<PopupName[]>(json["show_popups"].ToJson()));

            if (UpdateData != null)
                UpdateData();

            StartCoroutine(DelayAction(() =>
            {
                PopupsController.Instance.SetPopupsActivity(false);
            }, 0.5f));

            if (_requests.ContainsKey(Requests.UpdateData))
                _requests.Remove(Requests.UpdateData);
        }));
    }

    /// <summary>
    /// Start-up only: loads daily bonus amount, step and time, then raises DailyBonusData.
    /// </summary>
    private void GetDailyBonusData()
    {
        StartCoroutine(SendRequest("users.get-daily-bonus-data", new Query.TokenData(), (json) =>
        {
            MenuModel.Instance.DailyBonus = int.Parse(json["daily_bonus"].ToString());
            MenuModel.Instance.DailyBonusStep = int.Parse(json["daily_bonus_step"].ToString());
            MenuModel.Instance.DailyBonusTime = int.Parse(json["daily_bonus_time"].ToString());

            if (DailyBonusData != null) DailyBonusData();

            if (_requests.ContainsKey(Requests.DailyBonus))
                _requests.Remove(Requests.DailyBonus);
        }));
    }

    /// <summary>
    /// Claims the daily bonus and stores the new balance and next bonus state. It raises the same
    /// DailyBonusData event as the start-up load, so one listener covers both.
    /// </summary>
    public void CollectDailyBonus()
    {
        StartCoroutine(SendRequest("users.daily-bonus-get-coins", new Query.TokenData(), (json) =>
        {
            MenuModel.Instance.Balance = int.Parse(json["balance"].ToString());
            MenuModel.Instance.DailyBonus = int.Parse(json["daily_bonus"].ToString());
            MenuModel.Instance.DailyBonusStep = int.Parse(json["daily_bonus_step"].ToString());
            MenuModel.Instance.DailyBonusTime = int.Parse(json["daily_bonus_time"].ToString());

            if (DailyBonusData != null)
                DailyBonusData();
        }));
    }

    /// <summary>
    /// Loads friends' levels and gift timers into the Facebook controller when logged in through
    /// Facebook.
    /// </summary>
    public void GetFriendsData()
    {
        // For any other login there is nothing to ask, so the start-up key is removed at once to
        // let the batch finish.
        if (PlatformsHelper.CurrentPlatformLogin != MobilePlatformLogin.Facebook)
        {
            if (_requests.ContainsKey(Requests.Friends))
                _requests.Remove(Requests.Friends);
            return;
        }

        StartCoroutine(SendRequest("users.get-friends-data", new Query.TokenData(), (json) =>
        {
            FacebookController.Instance.UpdateFriends(JsonMapper.ToObject<Dictionary<string, int>>(json["friends_levels"].ToJson()), JsonMapper.ToObject<Dictionary<string, int>>(json["time_to_gift"].ToJson()));

            if (FriendsData != null)
                FriendsData();

            if (_requests.ContainsKey(Requests.Friends))
                _requests.Remove(Requests.Friends);
        }));
    }

    /// <summary>
    /// Rebuilds the gift collection from scratch, one JSON array per gift type.
    /// </summary>
    public void GetAllGifts()
    {
        StartCoroutine(SendRequest("users.all-gifts", new Query.TokenData(), (json) =>
        {
            SocialLoginModel.Gifts.Clear();

            // Each enum value is looked up by its number as a string; for value 2 the key is "2".
            foreach (int item in System.Enum.GetValues(typeof(FacebookGiftType)))
            {
                SocialLoginModel.FacebookGift[] gifts = JsonMapper.ToObject<SocialLoginModel.FacebookGift[]>(json[item.ToString()].ToJson());

                for (int i = 0; i < gifts.Length; i++)
                {
                    gifts[i].GiftType = (FacebookGiftType)item;
                    // Gifts are keyed by GiftId; an id repeated in the reply makes Add throw and
                    // ends the callback before the event.
                    SocialLoginModel.Gifts.Add(gifts[i].GiftId, gifts[i]);
                }
            }

            if (GetAllGiftData != null) GetAllGiftData();

            if (_requests.ContainsKey(Requests.Gifts))
                _requests.Remove(Requests.Gifts);
        }));
    }

    /// <summary>
    /// Collects a gift, then rebuilds the gift collection exactly as GetAllGifts does from the
    /// reply.
    /// </summary>
    public void CollectGift(string giftId, GameName gameName = GameName.None)
    {
        StartCoroutine(SendRequest("users.collect-gift", new Query.CollectGift(giftId, gameName), (json) =>
        {
            MenuModel.Instance.Balance = int.Parse(json["balance"].ToString());

            SocialLoginModel.Gifts.Clear();

            foreach (int item in System.Enum.GetValues(typeof(FacebookGiftType)))
            {
                SocialLoginModel.FacebookGift[] gifts = JsonMapper.ToObject<SocialLoginModel.FacebookGift[]>(json[item.ToString()].ToJson());

                for (int i = 0; i < gifts.Length; i++)
                {
                    gifts[i].GiftType = (FacebookGiftType)item;
                    SocialLoginModel.Gifts.Add(gifts[i].GiftId, gifts[i]);
                }
            }

            if (CollectGiftData != null)
                CollectGiftData();

            // When the gift is tied to a game, that slot's asset is loaded after the gift data is
            // refreshed.
            if (gameName != GameName.None)
                SlotInstantiate.Instance.LoadAsset(gameName);
        }));
    }

    /// <summary>
    /// Sends a gift to the listed friends and updates their resend timers from the reply.
    /// </summary>
    public void SendGift(FacebookGiftType type, List<string> friendsIds)
    {
        StartCoroutine(SendRequest("users.send-gift", new Query.SendGift(type, friendsIds), (json) =>
        {
            if (json["time_to_gift"].Count > 0)
            {
                foreach (string key in json["time_to_gift"].Keys)
                {
                    // Only friends already in SocialLoginModel are updated; ids unknown to the
                    // model are ignored.
                    if (SocialLoginModel.Friends.ContainsKey(key))
                        SocialLoginModel.Friends[key].TimeToSendGift = int.Parse(json["time_to_gift"][key].ToString());
                }
            }

            if (SendGiftData != null)
                SendGiftData();
        }));
    }

    /// <summary>
    /// Marks a platform dialog as active before asking the server for a payment request id. That id
    /// and the store product id are then handed to Payments.Pay.
    /// </summary>
    public void GetPaymentId(string offerId, string productId, string arg)
    {
        PlatformsHelper.IsPlatformDialogActive = true;

        StartCoroutine(SendRequest("users.payment-preorder", new Query.PaymentIdData(offerId, arg), (json) =>
        {
            Payments.Pay(json["request_id"].ToJson(), productId);
        }));
    }

    /// <summary>
    /// Sends store purchase data for checking. A VIP x2 result also resends the session id over the
    /// socket and reloads products. Update data is refreshed in every successful case.
    /// </summary>
    public void SendPaymentVerification(Dictionary<string, object> paymentData)
    {
        StartCoroutine(SendRequest("users.payment-verification", new Query.PaymentCheckData(paymentData), (json) =>
        {
            if (json["vip_x2"].ToString() == "1")
            {
                SocketController.SendSessionId();
                GetProducts();
            }

            GetUpdatedData();
        }));
    }

    /// <summary>
    /// Does nothing unless logged in to Facebook; otherwise it fetches share data from the server
    /// and opens the share through the Facebook controller.
    /// </summary>
    public void Share(FBShareType type)
    {
        if (!PlatformsHelper.IsFbLogIn()) return;

        PlatformsHelper.IsPlatformDialogActive = true;

        StartCoroutine(SendRequest("users.get-sharelink", new Query.ShareLinkData(((int) type).ToString()), (json) =>
        {
            FacebookController.Instance.Share(type, JsonMapper.ToObject<FacebookShareData>(json["ShareData"].ToJson()));
        }));
    }

    /// <summary>
    /// Reports a completed share post, stores the reward balance and refreshes the header with it.
    /// </summary>
    public void SendSharePostId(string postId, int typeId)
    {
        StartCoroutine(SendRequest("users.share-coins", new Query.ShareData(postId, typeId.ToString()), (json) =>
        {
            MenuModel.Instance.Balance = int.Parse(json["balance"].ToString());
            HeaderController.SetHeaderData(MenuModel.Instance.Balance);
            
            // A low-money share also reloads ad data.
            if (typeId == (int)FBShareType.LowMoneyLevel)
                GetAdds();
        }));
    }

    /// <summary>
    /// Spins the wheel of fortune on the server and stores the result, counters and balance. This
    /// reply uses capitalised keys for most fields.
    /// </summary>
    public void GetWofData()
    {
        StartCoroutine(SendRequest("users.wof-data", new Query.TokenData(), (json) =>
        {
            WoFModel.Instance.Action = (Actions)int.Parse(json["Action"].ToString());
            WoFModel.Instance.Win = int.Parse(json["Win"].ToString());
            WoFModel.Instance.TotalWin = int.Parse(json["TotalWin"].ToString());
            WoFModel.Instance.Index = int.Parse(json["Index"].ToString());
            WoFModel.Instance.Step = int.Parse(json["step"].ToString());

            WoFModel.Instance.WoFCount = int.Parse(json["wof_count"].ToString());
            WoFModel.Instance.TimeToWoF = int.Parse(json["time_to_wof"].ToString());

            MenuModel.Instance.Balance = int.Parse(json["Balance"].ToString());
        }));
    }

    /// <summary>
    /// Sent with no callback: the reply is still decoded and checked, so error statuses are
    /// reported, but nothing is stored.
    /// </summary>
    public void WoFCollect()
    {
        StartCoroutine(SendRequest("users.wof-collect", new Query.TokenData()));
    }
    #endregion

    public void SendFeedback(string message, string email)
    {
        StartCoroutine(SendRequest("users.feedback", new Query.Feedback(message, email)));
    }

    public void SendMobileAdsStatus(MobileAdsReward reward, MobileAdsName adsName)
    {
        StartCoroutine(SendRequest("users.ads-reward", new Query.AdsReward(reward, adsName), (json) =>
        {
            MenuModel.Instance.Balance = int.Parse(json["balance"].ToString());
            MenuModel.Instance.MobileAdsPriority = JsonMapper.ToObject<MobileAdsName[]>(json["ads_priority"].ToJson());
            HeaderController.SetHeaderData();
        }));
    }

    public void SendRateUsStatus(int mark)
    {
        StartCoroutine(SendRequest("users.rateus-mark", new Query.RateUs(mark)));
    }

    /// <summary>
    /// Sends an analytics action only when the join reply listed it. Before Connect has answered
    /// the list is null and nothing is sent.
    /// </summary>
    public void SendAnalyticAction(AnalyticAction action)
    {
        if (MenuModel.Instance.SendAnaliticsAction != null && MenuModel.Instance.SendAnaliticsAction.Contains(action))
            StartCoroutine(SendAnaliticsRoutine(action));
    }

    /// <summary>
    /// Posts the action as plain JSON without key or fingerprint fields. The reply is only logged,
    /// never decoded or checked.
    /// </summary>
    private IEnumerator SendAnaliticsRoutine(AnalyticAction action)
    {
        WWWForm form = new WWWForm();
        form.AddField("data", JsonMapper.ToJson(new Query("users.analytics", new AnalyticsData(action))));

        using (WWW www = new WWW(_serverURL, form))
        {
            yield return www;
            DebugLogs.DebuggerLineAdd(string.Format("RECEIVE: {0}: {1}; Error: {2}", action, www.text, www.error), true, true, false);
        }
    }

    /// <summary>
    /// Core request path. It builds the JSON query, takes the encoded data, key and fingerprint
    /// from RequestCryptography and posts them as a form. It then waits for the reply, verifies it
    /// in CheckResponse and passes the decoded JSON to the callback.
    /// </summary>
    private IEnumerator SendRequest(string action, object requestObj, System.Action<JsonData> callback = null)
    {
        IsGetServerRequest = false;
        var json = JsonMapper.ToJson(new Query(action, requestObj));
        
        var decryptKey = new byte[0];
        var form = new WWWForm();

        // The form is filled only inside this callback, and the returned key is kept so
        // CheckResponse can decode the reply with it.
        RequestCryptography.EncryptionQuery(json, (data, key, hash) =>
        {
            form.AddField("data", System.Convert.ToBase64String(data));
            form.AddField("key", System.Convert.ToBase64String(key));
            form.AddField("finger_print", System.Convert.ToBase64String(hash));
            decryptKey = key;
        });
        DebugLogs.DebuggerLineAdd(string.Format("SEND: {0}: {1}", action, json), true, true, false);

        using (WWW www = new WWW(_serverURL, form))
        {
           yield return www;
           DebugLogs.DebuggerLineAdd(string.Format("RECEIVE: {0}: {1}; Error: {2}", action, www.text, www.error), true, true, !string.IsNullOrEmpty(www.error));
           // On a transport error data is left null; CheckResponse rejects that case in its first
           // check, before data is indexed.
           JsonData data = string.IsNullOrEmpty(www.error) ? JsonMapper.ToObject(www.text) : null;
           // On failure the coroutine ends here, so the callback is skipped and IsGetServerRequest
           // is not set back to true.
           if (!CheckResponse(www, decryptKey, ref data)) yield break;
           if (callback != null) callback(data);
        }

        // Waits for the end of the frame so work triggered by the callback runs before the flag
        // reports the request done.
        yield return new WaitForEndOfFrame();
        IsGetServerRequest = true;
    }

    /// <summary>
    /// Validates a reply and, through ref, replaces the outer JSON with the decoded inner JSON.
    /// Callbacks therefore only ever see the decoded data.
    /// </summary>
    private bool CheckResponse(WWW www, byte[] decryptKey, ref JsonData data)
    {
        // An empty body, an error or a size that differs from the bytes downloaded all count as a
        // lost connection.
        if (string.IsNullOrEmpty(www.text) || !string.IsNullOrEmpty(www.error) || (www.size != www.bytesDownloaded))
        {
            ShowErrorRequest(RequestStatus.LostConnection);
            return false;
        }

        // The outer reply carries the fingerprint and encoded payload; the payload is decoded with
        // the key sent with this request.
        var fingerPrint = data["finger_print"].ToString();
        var jsonCrypt = RequestCryptography.DecryptionQuery(data["data"].ToString(), decryptKey);
        // data is replaced before the fingerprint check, but on a mismatch false is returned, so
        // the caller never uses it.
        data = JsonMapper.ToObject(jsonCrypt);
        var isFingerPrintValid = RequestCryptography.CheckFingerPrint(jsonCrypt, fingerPrint);

        if (!isFingerPrintValid)
        {
            ShowErrorRequest(RequestStatus.LostConnection);
            return false;
        }

        // Any status other than Success blocks the callback; codes outside the enum, such as 5,
        // reach ShowErrorRequest and match no case, so nothing is shown.
        var status = (RequestStatus) int.Parse(data["status"].ToString());

        if (status != RequestStatus.Success)
        {
            ShowErrorRequest(status);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Raises RequestStatusEvent for LostConnection and UpdateApplication only; DoNothing is
    /// silent.
    /// </summary>
    private void ShowErrorRequest(RequestStatus status)
    {
        switch (status)
        {
            case RequestStatus.DoNothing:
                break;

            case RequestStatus.LostConnection:
                if (RequestStatusEvent != null)
                    RequestStatusEvent(RequestStatus.LostConnection);
                break;

            case RequestStatus.UpdateApplication:
                if (RequestStatusEvent != null)
                    RequestStatusEvent(RequestStatus.UpdateApplication);
                break;
        }
    }

    /// <summary>
    /// Runs the callback after the delay, measured in Unity's scaled time by WaitForSeconds.
    /// </summary>
    IEnumerator DelayAction(System.Action callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        callback();
    }
    #endregion
}
