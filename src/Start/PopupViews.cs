/*
 * One popup view per PopupName that has a script, each registered as the asset of the bundle the
 * server serves under /Popups/ (the bundle's body is the PopupName), with PopupClose where the popup
 * closes by a close button; and the lost-connection and another-device popups PopupsController
 * instantiates itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds each popup prefab with its script and the clips and offer items it holds, then registers
/// it as an asset under the popup's name. Register calls Popup once for each PopupName it covers.
/// Popup names the prefab after the enum value, runs the given builder on its root and, unless told
/// otherwise, adds PopupClose with the close sound. Offer and Offers give offer popups their
/// OffersHolder and items, and TimedOffer adds a TimerController on top. The lost-connection and
/// another-device prefabs are kept in fields rather than registered as assets.
/// </summary>
internal static class PopupViews
{
    /// <summary>
    /// Set by Register and read by MobileViews.Persistent; both stay null until Register runs.
    /// </summary>
    public static GameObject LostConnection, AnotherDevice;

    public static void Register()
    {
        // The empty builders add nothing beyond the ReloadApp component that the call is typed
        // with.
        LostConnection = V.Prefab<ReloadApp>("LostConnection", reload => { });
        AnotherDevice = V.Prefab<ReloadApp>("AnotherDeviceConnection", reload => { });

        // Passing false skips PopupClose: these five popups, and RateUs, set a clip on their own
        // script instead.
        Popup(PopupName.RegistrationBonus, go => go.AddComponent<RegistrationBonus>().CoinsAudio = V.Sound("Coins"), false);
        Popup(PopupName.WelcomeBackBonus, go => go.AddComponent<WelcomeBack>().CoinsAudio = V.Sound("Coins"), false);
        Popup(PopupName.CouponPrize, go => go.AddComponent<Coupon>().CoinsAudio = V.Sound("Coins"), false);
        Popup(PopupName.LevelUp, go => go.AddComponent<LevelUp>().ContinueClip = V.Sound("Continue"), false);
        Popup(PopupName.OpenGame, go => go.AddComponent<OpenGame>().OnClickAudio = V.Sound("Click"), false);
        // Four popups share SharePopups and differ only in their FBShareType, the mini game's
        // popup among them.
        Popup(PopupName.DailyBonusStartShare, go => Share(go, FBShareType.DailyBonusStart));
        Popup(PopupName.DailyBonusEndShare, go => Share(go, FBShareType.DailyBonusEnd));
        Popup(PopupName.LowMoneyLevelShare, go => Share(go, FBShareType.LowMoneyLevel));
        Popup(PopupName.MiniGame, go => Share(go, FBShareType.MiniGame));
        Popup(PopupName.WheelOfFortunePopup, go => go.AddComponent<WoFPopup>());
        Popup(PopupName.NoMoreMoney, go => go.AddComponent<NoMoreMoneyPopup>());
        Popup(PopupName.ConnectToFB, go => go.AddComponent<ConnectToFBPopup>());
        Popup(PopupName.DownloadMobileVersions, go => go.AddComponent<DownloadMobileVersions>());
        Popup(PopupName.ContactUs, BuildFeedback);
        Popup(PopupName.RateUs, go => go.AddComponent<RateUsPopup>().StarsBtns = V.Many<Button>("Star", go, 5), false);
        Popup(PopupName.Leaderboard, BuildLeaderboard);
        Popup(PopupName.StandardOffer, BuildStandardOffer);
        // The last argument is how many offer items the popup holds: one for the one-time,
        // VIP-bomb and hot-price offers, and three for the special and daily ones.
        Popup(PopupName.OneTimeOffer, go => TimedOffer(go, PopupName.OneTimeOffer, OfferName.OneTimeOffer, 1));
        Popup(PopupName.SpecialOffer, go => TimedOffer(go, PopupName.SpecialOffer, OfferName.SpecialOffer, 3));
        Popup(PopupName.DailyOffer, go => TimedOffer(go, PopupName.DailyOffer, OfferName.DailyOffer, 3));
        Popup(PopupName.VipBomb, go => TimedOffer(go, PopupName.VipBomb, OfferName.VipBomb, 1));
        Popup(PopupName.HotPrice, go => TimedOffer(go, PopupName.HotPrice, OfferName.HotPrice, 1));
        Popup(PopupName.PigMoneyBox, go => Offers(go, Offer(OfferName.PigMoneyBox, 1, go), Offer(OfferName.PigX2, 1, go)));
        Popup(PopupName.OpenGameOffer, go =>
        {
            go.AddComponent<OpenGameOffer>();
            Offers(go, Offer(OfferName.OpenGameOffer, 1, go));
        });
        Popup(PopupName.VipX2, go =>
        {
            Offer vip = Offer(OfferName.VipX2, 1, go);
            Offers(go, vip);
            V.Fill(go);
            // VipInfo's buy button is the object of the single item in the VipX2 offer, read after
            // V.Fill(go) has run.
            go.AddComponent<VipInfo>().BuyBtn = vip.Items[0].BuyBtn.gameObject;
        });
    }

    /// <summary>
    /// The enum value's name serves as both the prefab's name and its asset key, so
    /// PopupName.LevelUp becomes "LevelUp". Because close defaults to true, only the calls that
    /// pass false go without PopupClose. PopupClose is added after build, so it sits beside the
    /// popup's own script.
    /// </summary>
    private static void Popup(PopupName name, Action<GameObject> build, bool close = true)
    {
        GameObject prefab = V.Prefab(name.ToString(), go =>
        {
            build(go);
            if (close) go.AddComponent<PopupClose>().CloseAudio = V.Sound("Close");
        });
        AssetBundle.RegisterAsset(name.ToString(), prefab);
    }

    private static void Share(GameObject go, FBShareType type)
    {
        SharePopups share = go.AddComponent<SharePopups>();
        share.ShareType = type;
        share.ShareAudio = V.Sound("Share");
    }

    /// <summary>
    /// Makes count items named after the offer type, each with the description flag and the buy
    /// sound, and pairs them with the type. For example, BuildStandardOffer's call with 6 yields
    /// the six coin items under the coins panel.
    /// </summary>
    private static Offer Offer(OfferName type, int count, Object parent)
    {
        OfferItem[] items = V.Many<OfferItem>(type.ToString(), parent, count);
        foreach (OfferItem item in items)
        {
            item.IsHasDescription = true;
            item.BuyBtnAudio = V.Sound("Buy");
        }
        return new Offer { Type = type, Items = items };
    }

    private static void Offers(GameObject go, params Offer[] offers)
    {
        go.AddComponent<OffersHolder>().Offers = offers;
    }

    // An offer whose time left the socket sends (the popup's timer, with its days and time fields).
    private static void TimedOffer(GameObject go, PopupName popup, OfferName offer, int count)
    {
        Offers(go, Offer(offer, count, go));
        TimerController timer = go.AddComponent<TimerController>();
        timer.Name = popup;
        timer.TimeOnly = false;
    }

    private static void BuildStandardOffer(GameObject go)
    {
        StandardOfferPopup popup = go.AddComponent<StandardOfferPopup>();
        popup.CoinsAnim = V.Clips(V.Add<Animation>("CoinsAnim", go), "DailyBonusCoins");
        V.Fill(go);
        // The three panels are read only after V.Fill(go) has run. The popup ends up with six coin
        // items, three game items and three wheel items, one offer per panel.
        Offers(go, Offer(OfferName.StandardOffer, 6, popup.CoinsPanel), Offer(OfferName.StandardGames, 3, popup.GamesPanel),
            Offer(OfferName.WheelOfForune, 3, popup.WoFPanel));
        V.Under(popup.DailyBonusBtn, popup.DailyBonusSum);
        V.Off(popup.GamesPanel, popup.WoFPanel, popup.GamesActiveBtn, popup.WoFActiveBtn);
    }

    private static void BuildLeaderboard(GameObject go)
    {
        // Makes one holder for each LeaderboardTabs value, in the order Enum.GetValues returns
        // them (by underlying value), each with 11 rows. Each tab button is named after the value
        // plus "Tab" and takes go, not the holder, as its parent argument.
        foreach (LeaderboardTabs tab in Enum.GetValues(typeof(LeaderboardTabs)))
        {
            LeaderboardPartHolder holder = V.Add<LeaderboardPartHolder>(tab.ToString(), go);
            holder.Tab = tab;
            holder.Parts = V.Many<LeaderboardPart>("Row", holder, 11);
            holder.TabBtn = V.Add<Button>(tab + "Tab", go);
        }
    }

    private static void BuildFeedback(GameObject go)
    {
        FeedbackPopup feedback = go.AddComponent<FeedbackPopup>();
        V.Fill(go);
        V.Under(feedback.FeedbackPanel, feedback.Message, feedback.Email, feedback.SendBtn);
        V.Under(feedback.ThanksPanel, feedback.OkBtn);
        // Message and Email each receive one Text for the typed text and another as the
        // placeholder; the placeholder field accepts a Text because Text is a Graphic.
        foreach (InputField field in new[] { feedback.Message, feedback.Email })
        {
            field.textComponent = V.Add<Text>("Text", field);
            field.placeholder = V.Add<Text>("Placeholder", field);
        }
        V.Off(feedback.ThanksPanel);
    }
}
