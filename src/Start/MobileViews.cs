/*
 * The mobile program's scenes and items: "MobileStartPoint" (one root that NetworkConnection keeps
 * across scenes: the loading view, the network, socket, sign-in, push, popups and slot loading)
 * and "MobileMainMenu" (the lobby), the mobile header and the lobby's item prefabs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AlveMex.FX;

/// <summary>
/// Builds the mobile program's object trees. RegisterItems makes the header, lobby icon, friend and
/// gift item prefabs and keeps them in static fields. The scene builders BuildStartPoint and
/// BuildMainMenu later hand those same prefabs to the components that instantiate them.
/// BuildStartPoint registers the mobile slot variants, makes the start root and passes it to
/// Persistent, which attaches the network, popups, slot loading and login objects to that one root.
/// RegisterItems must run before either scene builder, since both read Header, Icon, Friend, Gift
/// and GiftFriend, which are null until then.
/// </summary>
internal static class MobileViews
{
    /// <summary>
    /// Each is set once by RegisterItems; BuildStartPoint, BuildMainMenu and Gifts read them
    /// without checking for null.
    /// </summary>
    public static GameObject Header, Icon, Friend, Gift, GiftFriend;

    public static void RegisterItems()
    {
        Header = V.Prefab("MobileHeaderCanvas", BuildHeader);
        // The icon's three badge sprites are loaded from Resources once, while the prefab is
        // built, so every icon copied from it holds the same sprite references instead of loading
        // its own.
        Icon = V.Prefab<MobileIcon>("MobileIcon", icon =>
        {
            icon.gameObject.AddComponent<Image>();
            icon.gameObject.AddComponent<Button>();
            V.Fill(icon.gameObject);
            V.Under(icon.JackpotPanel, icon.JackpotCounter);
            V.Under(icon.LockPanel, icon.LockText);
            V.Off(icon.IconType, icon.JackpotPanel);
            icon.NewGameImg = Resources.Load<Sprite>("Icons/NewGame");
            icon.FeaturesGameImg = Resources.Load<Sprite>("Icons/FeaturesGame");
            icon.BonusGameImg = Resources.Load<Sprite>("Icons/BonusGame");
        });
        Friend = V.Prefab<FriendItem>("FriendItem", item =>
        {
            V.Fill(item.gameObject);
            V.Off(item.Picture);
        });
        Gift = V.Prefab<GiftItem>("GiftItem", item =>
        {
            item.BonusCoinsGift = Resources.Load<Sprite>("Gifts/BonusCoinsGift");
            item.BonusSpinsGift = Resources.Load<Sprite>("Gifts/BonusSpinsGift");
        });
        GiftFriend = V.Prefab<GiftFriendItem>("GiftFriendItem", item =>
        {
            item.gameObject.AddComponent<UIToggle>();
            V.Fill(item.gameObject);
            V.Off(item.Timer);
        });
    }

    // The header the loading view instantiates: balance, level, experience, store buttons, lobby
    // and VIP buttons, the settings panel and the coins effects.
    private static void BuildHeader(GameObject root)
    {
        // ViewMobileHeader and the Canvas sit on the root object itself, and RootCanvas holds that
        // same root's Canvas.
        ViewMobileHeader header = root.AddComponent<ViewMobileHeader>();
        header.RootCanvas = root.AddComponent<Canvas>();
        ViewMobileSetting settings = V.Add<ViewMobileSetting>("Settings", root);
        CoinsAnimationsController coins = V.Add<CoinsAnimationsController>("CoinsAnimations", root);
        coins.CoinsMove = V.Add<FX_CoinsMove>("CoinsMove", coins);
        V.Fill(root);

        V.Under(header.X2Panel, header.X2TimeText);
        V.Off(header.X2Panel, header.LobbyBtn);
        V.Under(settings.SettingsPanel, settings.MusicTgl, settings.SoundTgl, settings.FacebookLogInBtn,
            settings.FacebookLogOutBtn, settings.ContactUsBtn, settings.RateUsBtn, settings.InboxBtn,
            settings.SettingsInboxCountBack);
        V.Under(settings.SettingsInboxCountBack, settings.SettingsInboxCount);
        V.Under(settings.InboxCountBackground, settings.InboxCount);
        V.Off(settings.SettingsTooltipMask);
        // This runs after V.Fill(root) and aims the coins' move effect at the object of the
        // header's balance.
        coins.CoinsMove.Target = header.Balance.gameObject;
        V.Off(coins.BigWinAnim, coins.JackpotAnim, coins.CoinsMove);
    }

    public static void BuildStartPoint()
    {
        // Runs on every build of the start scene, before its root exists. This points the slot
        // bundles and Prefabs/MobileSlotInterface at the mobile variants even if a web start
        // registered its own earlier. RegisterSlots caches the slots it has built, so a repeat
        // build of this scene rebuilds none.
        SlotViews.RegisterSlots(false);
        GameObject root = V.Go(Scenes.MobileStart);
        ViewMobileLoadingApp loading = V.Add<ViewMobileLoadingApp>("LoadingApp", root);
        // The loading view receives the shared Header prefab itself, not an instance of it.
        loading.HeaderPrefab = Header;
        // The loading view is passed in as the LoadingManager, and Persistent stores its object as
        // the popups' LoadingAppGO.
        Persistent(root, loading);

        V.Under(loading.FBConnectPanel, loading.ConnectToFBBtn, loading.HideFBPanelBtn);
        V.Under(loading.ConnectToFBBtn, loading.ConnectToFBText);
        V.Under(loading.UpdateAppPanel, loading.GoToStoreBtn);
        V.Off(loading.FBConnectPanel, loading.UpdateAppPanel);
    }

    // What a start scene keeps across scenes, on its one root: the network and its socket, sign-in,
    // push, popups, slot loading, timers, sounds and the jackpot winner's tooltip.
    public static void Persistent(GameObject root, LoadingManager loading)
    {
        NetworkConnection network = root.AddComponent<NetworkConnection>();
        PopupsController popups = root.AddComponent<PopupsController>();
        SlotInstantiate slots = root.AddComponent<SlotInstantiate>();
        PlatformsController platforms = root.AddComponent<PlatformsController>();
        root.AddComponent<PushNotifications>();
        root.AddComponent<AllTimersController>();
        root.AddComponent<AudioSource>();
        root.AddComponent<PopupsAudioController>();
        JackpotController jackpot = V.Add<JackpotController>("JackpotWinner", root);
        V.Add<AudioSource>("Music", root).gameObject.AddComponent<Music>();

        // The socket and each login platform get objects of their own, and the parent controllers
        // keep those objects rather than the components on them.
        network.SocketObject = V.Add<SocketController>("SocketObject", root).gameObject;
        platforms.FacebookLoginGO = V.Add<FacebookController>("FacebookLoginGO", platforms).gameObject;
        platforms.AndroidLoginGO = V.Add<AndroidController>("AndroidLoginGO", platforms).gameObject;
        platforms.IOSLoginGO = V.Add<IOSController>("IOSLoginGO", platforms).gameObject;

        popups.PopupsHolder = V.Add<Canvas>("PopupsHolder", root).gameObject;
        popups.LoadingAppGO = loading.gameObject;
        // PopupViews.Register sets these two prefabs; if it has not run, both are null here.
        popups.LostConnection = PopupViews.LostConnection;
        popups.AnotherDeviceConnection = PopupViews.AnotherDevice;
        // Slot loading and the popups share one holder object, and the slot loading panel is made
        // with that holder as its parent argument.
        slots.PopupsHolder = popups.PopupsHolder;
        slots.LoadingPanel = V.Go("SlotLoading", popups.PopupsHolder);
        slots.SlotIcon = V.Add<Image>("SlotIcon", slots.LoadingPanel);
        V.Clips(slots.SlotIcon.gameObject.AddComponent<Animation>(), "SlotIconAnim");
        V.Fill(root);

        V.Under(popups.PopupsHolder, popups.PopupsLoadingAnimGO, popups.WaitForLoading);
        V.Under(slots.LoadingPanel, slots.ProgressBar, slots.SlotBackground, slots.ProgressTxt);
        V.Under(jackpot.JackpotTooltip, jackpot.UserName, jackpot.JackpotCoins, jackpot.GameNameTxt);
        V.Off(network.SocketObject, platforms.FacebookLoginGO, platforms.AndroidLoginGO, platforms.IOSLoginGO,
            popups.PopupsHolder, popups.WaitForLoading, slots.LoadingPanel, jackpot.JackpotTooltip);
    }

    public static void BuildMainMenu()
    {
        GameObject root = V.Go("MobileMainMenu");
        Camera camera = V.Add<Camera>("Main Camera", root);
        // The MainCamera tag lets Camera.main find this lobby camera, and the root's Canvas also
        // uses it as its worldCamera.
        camera.tag = "MainCamera";
        root.AddComponent<Canvas>().worldCamera = camera;
        MobileMainMenu menu = root.AddComponent<MobileMainMenu>();
        menu.IconPrefab = Icon;
        // The lobby keeps the icon prefab as a GameObject, but the friend prefab as its FriendItem
        // component.
        menu.FriendPrefab = Friend.GetComponent<FriendItem>();
        menu.DailyBonusCoinsAnim = V.Clips(V.Add<Animation>("DailyBonusCoinsAnim", root), "DailyBonusCoins");
        menu.InboxCount = V.Add<TextMeshProUGUI>("InboxCount", root);
        HeaderAdds offers = V.Add<HeaderAdds>("OfferPanel", root);
        offers.IsMobile = true;
        // The cast throws InvalidCastException if the panel's object carries a plain Transform.
        menu.OfferPanel = (RectTransform)offers.transform;
        menu.FriendsPanel = (RectTransform)V.Add<MobileFriendsHolder>("FriendsPanel", root).transform;

        menu.GiftsPanel = Gifts(root);
        V.Fill(root);

        V.Under(menu.IconsScroll.content, menu.IconsHolder);
        menu.IconsHolder.gameObject.AddComponent<GridLayoutGroup>();
        V.Under(menu.TimerPanel, menu.WoFTime);
        V.Under(menu.FacebookActionsPanel, menu.FacebookInviteBtn);
        V.Under(menu.FriendsPanel, menu.FriendsScroll, menu.LeftFriendsArrowBtn, menu.RightFriendsArrowBtn);
        V.Under(menu.ShowGiftsBtn, menu.InboxCount);
        V.Off(menu.FriendsMask, menu.TimerPanel);
    }

    // The gifts window (inactive until opened): collect and send tabs and the game picker.
    public static GiftsHolder Gifts(GameObject parent)
    {
        GiftsHolder gifts = V.Add<GiftsHolder>("GiftsPanel", parent);
        // Both item prefabs come from RegisterItems, which must have run before the gifts window
        // is built.
        gifts.GiftPrefab = Gift;
        gifts.FriendGiftPrefab = GiftFriend;
        V.Fill(gifts.gameObject);
        V.Under(gifts.MainPanel, gifts.ShowCollectTab, gifts.ShowSendTab, gifts.CollectTab, gifts.SendTab, gifts.CloseBtn);
        V.Under(gifts.CollectTab, gifts.GiftsParent);
        V.Under(gifts.SendTab, gifts.SelectGiftTypePanel, gifts.FriendsGiftsPanel);
        V.Under(gifts.SelectGiftTypePanel, gifts.FreeCoinsBtn, gifts.FreeSpinsBtn);
        V.Under(gifts.FriendsGiftsPanel, gifts.FriendsParent, gifts.SendGiftsBtn, gifts.SelectAllFriends);
        V.Under(gifts.ChooseGamePanel, gifts.GamesScroll, gifts.RightArrow, gifts.LeftArrow, gifts.CloseGamePanelBtn);
        V.Off(gifts, gifts.ChooseGamePanel, gifts.FriendsGiftsPanel);
        return gifts;
    }
}
