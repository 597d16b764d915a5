/*
 * The web program's views: the start scene "WebStartPoint" (ViewWebLoadingApp on the same kept
 * root as the mobile start), the lobby scene "MainMenu" (WebMainMenu with icon pages, daily bonus
 * steps, links, store buttons, friends and gifts panels) and its header prefab (the lobby header
 * with settings, offers and tooltips, the game header with its timers).
 */
using UnityEngine;
using UnityEngine.UI;

internal static class WebViews
{
    /// <summary>
    /// RegisterItems fills these three prefabs, and BuildStartPoint and BuildMainMenu read them, so
    /// RegisterItems has to run first or HeaderPrefab, IconPrefab and IconPagePrefab are left null.
    /// </summary>
    public static GameObject Header, Icon, IconPage;

    // The popups whose time left the game header cycles through.
    private static readonly PopupName[] Timed =
    {
        PopupName.OneTimeOffer, PopupName.SpecialOffer, PopupName.DailyOffer, PopupName.VipBomb, PopupName.HotPrice,
    };

    public static void RegisterItems()
    {
        Header = V.Prefab("WebHeaderCanvas", BuildHeader);
        Icon = V.Prefab<WebIcon>("WebIcon", icon =>
        {
            icon.gameObject.AddComponent<Image>();
            icon.gameObject.AddComponent<Button>();
            // Fill runs before the nesting and hiding below because JackpotPanel, TooltipMask and
            // the other fields those lines read stay null until Fill makes their blank objects,
            // and V.Under and V.Off skip nulls without a word.
            V.Fill(icon.gameObject);
            V.Under(icon.JackpotPanel, icon.JackpotCounter);
            V.Under(icon.TooltipMask, icon.TooltipPanel);
            V.Under(icon.TooltipPanel, icon.LockText);
            // Hiding TooltipMask also hides TooltipPanel and LockText, since both were just nested
            // under it.
            V.Off(icon.IconType, icon.JackpotPanel, icon.TooltipMask);
        });
        // The build step adds nothing, so the page is a bare Toggle whose null object fields are
        // filled by the Fill inside V.Prefab.
        IconPage = V.Prefab<Toggle>("IconPage", page => { });
    }

    public static void BuildStartPoint()
    {
        // The web program is the Facebook build: it signs in through Facebook.
        PlatformsHelper.SetPlatformLogin(MobilePlatformLogin.Facebook);
        // The web program's slots carry the game's own interface.
        SlotViews.RegisterSlots(true);
        GameObject root = V.Go(Scenes.WebStart);
        ViewWebLoadingApp loading = V.Add<ViewWebLoadingApp>("LoadingApp", root);
        // Header comes from RegisterItems, so it has to have run before this point.
        loading.HeaderPrefab = Header;
        MobileViews.Persistent(root, loading);
    }

    private static void BuildHeader(GameObject root)
    {
        root.AddComponent<Canvas>();
        CoinsAnimationsController coins = V.Add<CoinsAnimationsController>("CoinsAnimations", root);
        // CoinsMove gets its object here, but its Target is set only after V.Fill(root), because
        // lobby.Balance is blank until then.
        coins.CoinsMove = V.Add<AlveMex.FX.FX_CoinsMove>("CoinsMove", coins);

        ViewWebLobbyHeader lobby = V.Add<ViewWebLobbyHeader>("LobbyHeader", root);
        ViewWebSetting settings = V.Add<ViewWebSetting>("Settings", lobby);
        V.Add<HeaderAdds>("HeaderAdds", lobby);
        V.Add<TooltipLevel>("LevelTooltip", lobby);
        V.Add<TooltipPigMoneyBox>("PigTooltip", lobby);

        ViewWebGameHeader game = V.Add<ViewWebGameHeader>("GameHeader", root);
        // One timer per entry of Timed, in the same order, named after the popup, such as
        // "OneTimeOfferTimer"; each TimerController is bound to its popup by Name.
        game.Timers = new HeaderTimerItem[Timed.Length];
        for (int i = 0; i < Timed.Length; i++)
        {
            HeaderTimerItem item = V.Add<HeaderTimerItem>(Timed[i] + "Timer", game);
            item.gameObject.AddComponent<CanvasGroup>();
            item.gameObject.AddComponent<Tooltip>();
            item.Timer = item.gameObject.AddComponent<TimerController>();
            item.Timer.Name = Timed[i];
            item.Timer.TimeOnly = false;
            game.Timers[i] = item;
        }
        // One Fill for the whole header: it runs after every component built here, so it blanks
        // only the fields still null, and before every line below that reads filled fields.
        V.Fill(root);

        coins.CoinsMove.Target = lobby.Balance.gameObject;
        V.Off(coins.BigWinAnim, coins.JackpotAnim, coins.CoinsMove, lobby.X2Panel, settings.SettingsTooltipMask);
        V.Under(lobby.X2Panel, lobby.X2TimeText);
        V.Under(settings.SettingsPanel, settings.MusicTgl, settings.SoundTgl, settings.FullScreenTgl, settings.InboxBtn,
            settings.SettingsInboxCountBack);
        V.Under(settings.SettingsInboxCountBack, settings.FriendsGiftsCount);
        V.Under(settings.InboxCountBackground, settings.InboxCount);
        // Passing true also finds tooltips inside objects that are already inactive, such as those
        // under items hidden above; the five timer items each carry a Tooltip from the loop above,
        // so they are handled here too.
        foreach (Tooltip tooltip in root.GetComponentsInChildren<Tooltip>(true))
        {
            V.Under(tooltip.Mask, tooltip.Panel);
            V.Off(tooltip.Mask);
        }
        // All five timers start hidden.
        foreach (HeaderTimerItem item in game.Timers) item.gameObject.SetActive(false);
    }

    public static void BuildMainMenu()
    {
        GameObject root = V.Go("MainMenu");
        Camera camera = V.Add<Camera>("Main Camera", root);
        // The tag lets Camera.main find this camera; the canvas then renders through it.
        camera.tag = "MainCamera";
        root.AddComponent<Canvas>().worldCamera = camera;
        WebMainMenu menu = root.AddComponent<WebMainMenu>();
        menu.IconPrefab = Icon;
        menu.IconPagePrefab = IconPage;
        menu.IconsScroll = V.Add<ScrollRect>("IconsScroll", root);
        menu.IconsSize = menu.IconsScroll.gameObject.AddComponent<ScrollSizeController>();
        menu.IconsSize.IntRowCount = 2;
        menu.IconsSize.IntColomnsCount = 4;
        // V.Go gives every object a RectTransform, so this cast holds; the grid becomes the scroll
        // view's content.
        menu.IconsHolder = (RectTransform)V.Add<GridLayoutGroup>("IconsHolder", menu.IconsScroll).transform;
        menu.IconsScroll.content = menu.IconsHolder;
        menu.DailyBonusCoinsAnim = V.Clips(V.Add<Animation>("DailyBonusCoinsAnim", root), "DailyBonusCoins");
        menu.DailyBonusSteps = new GameObject[5];
        // V.Go is used rather than V.Many because the steps carry no component; the names run from
        // DailyBonusStep_0 to DailyBonusStep_4.
        for (int i = 0; i < 5; i++) menu.DailyBonusSteps[i] = V.Go("DailyBonusStep_" + i, root);
        menu.IOSStoreBtn = V.Add<Button>("IOSStoreBtn", root);
        menu.IOSStoreBtn.gameObject.AddComponent<PointerOnObject>();
        menu.IOSComingSoon = V.Add<Image>("IOSComingSoon", root);
        menu.IOSComingSoonRect = menu.IOSComingSoon.rectTransform;
        menu.IOSComingSoon.gameObject.AddComponent<IOSAvailable>();
        menu.GiftsPanel = MobileViews.Gifts(root);

        WebFriendsHolder friends = V.Add<WebFriendsHolder>("FriendsPanel", root);
        // This reads MobileViews.Friend, so that prefab has to exist before BuildMainMenu runs.
        friends.FriendPrefab = MobileViews.Friend.GetComponent<FriendItem>();
        menu.FriendsPanel = friends.gameObject;
        // The popup PopupsController copies into its holder: active, kept under a hidden parent.
        GameObject localPopups = V.Go("LocalPopups", root);
        DownloadMobileVersions download = V.Add<DownloadMobileVersions>("DownloadMobilesPopup", localPopups);
        download.gameObject.AddComponent<PopupClose>();
        menu.DownloadMobilesPopup = download.gameObject;
        // Fill comes after every explicit field, and before IconsPages and the friends fields are
        // used below, since Fill is what creates them.
        V.Fill(root);

        menu.IconsPages.gameObject.AddComponent<ToggleGroup>();
        V.Under(friends.Mask, friends.FriendsPanel);
        // Close buttons, scroll and invite go inside FriendsPanel, which itself sits inside Mask.
        V.Under(friends.FriendsPanel, friends.FriendsScroll, friends.CloseBtn, friends.CloseBtnCross, friends.InviteFriendFacebook);
        V.Off(friends, localPopups);
    }
}
