/*
 * Exercises the web build from its start scene: the lobby, its headers and popups, each slot's web
 * interface, and a few library components driven directly. Lobby is the shared entry point. It
 * returns a Game already past the registration bonus, and the caller disposes it. Server state is
 * changed through WithState and answers are queued on game.Server. Requests are checked by count
 * with game.Received, so each wait targets a request that has not yet arrived.
 */
using System.Linq;
using Facebook.Unity.Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

public class WebTests
{
    // The web program from its start to the lobby, the registration bonus collected.
    internal static Game Lobby()
    {
        // The Game is created here but returned undisposed; every caller wraps it in using.
        Game game = new Game(Scenes.WebStart);
        game.Until(() => Touch.Find("RegistrationBonus(Clone)/Coins") != null && Game.Text("RegistrationBonus(Clone)/Coins") != "");
        Touch.Click("RegistrationBonus(Clone)/CollectBtn");
        // The web program's registration bonus leaves the header at 75 000, formatted with spaces.
        game.Until(() => Game.Text("LobbyHeader/Balance") == "75 000");
        return game;
    }

    // An icon, picked by its lock (all icons share one path).
    private static void Send<T>(bool locked, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
    {
        // Picks the first icon that has a lock panel whose active state matches locked. Icons with
        // no lock panel are skipped, and First throws if nothing matches.
        WebIcon icon = Object.FindObjectsOfType<WebIcon>().First(i => i.LockPanel != null && i.LockPanel.activeSelf == locked);
        ExecuteEvents.Execute(icon.gameObject, new PointerEventData(EventSystem.current), handler);
    }

    [Fact]
    public void WebLobbyAndHeaders()
    {
        using (Game game = Lobby())
        {
            // Icon pages: eight icons a page, the big icon on page one only.
            Assert.Equal((MenuModel.Instance.SlotsOrder.Length + 7) / 8, Game.Count("IconPage(Clone)"));
            Assert.Equal(8, Game.Count("WebIcon(Clone)"));
            Assert.NotNull(Touch.Find("BigIconBtn"));
            // On the first page the left arrow is disabled. One step right enables it and moves
            // the page toggle to child 1.
            Assert.False(Touch.Find("LeftIconArrow").GetComponent<Button>().interactable);
            Touch.Click("RightIconArrow");
            Assert.Null(Touch.Find("BigIconBtn"));
            Assert.True(Touch.Find("LeftIconArrow").GetComponent<Button>().interactable);
            Assert.True(Touch.Find("IconsPages/Content").transform.GetChild(1).GetComponent<Toggle>().isOn);
            // Setting the first toggle on jumps straight back to page one, where the big icon
            // shows again.
            Touch.Find("IconsPages/Content").transform.GetChild(0).GetComponent<Toggle>().isOn = true;
            Assert.NotNull(Touch.Find("BigIconBtn"));

            // Daily bonus: a step taken, the countdown, the wheel ready.
            Assert.Equal("TAKE YOUR BONUS", Game.Text("DailyBonusText"));
            Touch.Click("DailyBonusBtn");
            // Taking the daily bonus adds 2 000 to the 75 000 balance.
            game.Until(() => Game.Text("LobbyHeader/Balance") == "77 000");
            Assert.Null(Touch.Find("DailyBonusStep_4"));
            Assert.StartsWith("+1 COIN IN 23:59:", Game.Text("DailyBonusText"));
            Assert.Equal("4000$", Game.Text("DailyBonusCoins"));
            // The share popup opens after the bonus step. Once it is closed, the wheel shows one
            // game ready with a zero timer.
            game.Until(() => Touch.Find("DailyBonusStartShare(Clone)/CloseBtn") != null);
            Touch.Click("DailyBonusStartShare(Clone)/CloseBtn");
            Assert.Equal("1", Game.Text("WoFCountTxt"));
            Assert.Equal("00:00:00", Game.Text("WoFTimerTxt"));

            // Links and store buttons.
            Touch.Click("TickerBtn");
            Assert.Equal("https://www.facebook.com/SamplePage/", EngineHost.LastOpenedUrl);
            Touch.Click("SupportBtn");
            Assert.Equal("http://site.example/#contacts", EngineHost.LastOpenedUrl);
            Touch.Click("HeaderAdds/LikeBtn");
            Assert.Equal("https://www.facebook.com/ExampleStudioPage/", EngineHost.LastOpenedUrl);
            Touch.Click("MainMenu/AndroidStoreBtn");
            game.Until(() => Touch.Find("DownloadMobilesPopup(Clone)/CloseBtn") != null);
            Touch.Click("DownloadMobilesPopup(Clone)/IOSStoreBtn");
            Assert.Equal("http://downloads.example/ios", EngineHost.LastOpenedUrl);
            Touch.Click("DownloadMobilesPopup(Clone)/CloseBtn");
            Image comingSoon = Touch.Find("MainMenu/IOSComingSoon").GetComponent<Image>();
            // Touch.Run sends a hover and then a leave to the iOS store button. A second after
            // each, the coming-soon image is fully visible or fully transparent.
            Touch.Run("hover MainMenu/IOSStoreBtn", null);
            game.Wait(1);
            Assert.Equal(1f, comingSoon.color.a);
            Touch.Run("leave MainMenu/IOSStoreBtn", null);
            game.Wait(1);
            Assert.Equal(0f, comingSoon.color.a);

            // Friends and gifts panels, full screen, the header offers.
            // The Facebook stand-in's friends with their levels, and the invite through it.
            Touch.Click("ShowFriendsBtn");
            Assert.NotNull(Touch.Find("FriendsPanel/Mask/FriendsPanel/CloseBtn"));
            game.Until(() => Game.Count("FriendItem(Clone)") == 2 && Game.Text("FriendItem(Clone)/Level") == "1");
            // Logged captures output containing the marker while the invite button is clicked, and
            // the friend id must appear in it.
            Assert.Contains("10000000000002", game.Logged(() => Touch.Click("InviteFriendFacebook"), "Invite callback"));
            Touch.Click("ShowGiftsBtn");
            game.Until(() => Touch.Find("GiftsPanel") != null);
            Touch.Click("FullScreenTgl");
            // The toggle both switches the screen to full screen and shows itself as on.
            Assert.True(Screen.fullScreen);
            Assert.True(Touch.Find("FullScreenTgl").GetComponent<UIToggle>().isOn);
            Touch.Click("HeaderAdds/BuyGamesBtn");
            // The buy-games header button opens the standard offer on its games panel, without the
            // coins panel.
            game.Until(() => Touch.Find("StandardOffer(Clone)/GamesPanel") != null);
            Assert.Null(Touch.Find("StandardOffer(Clone)/CoinsPanel"));
            Touch.Click("HeaderAdds/GetGiftBtn");
            game.Until(() => Touch.Find("StandardOffer(Clone)/CloseBtn") != null);
            Touch.Click("StandardOffer(Clone)/CloseBtn");
            // Closing the gift offer is followed by the low-money level share popup.
            game.Until(() => Touch.Find("LowMoneyLevelShare(Clone)") != null);
        }
    }

    // Each slot with its own web interface: a spin, after which that interface gives the spin button back.
    [Fact]
    public void EveryWebSlotInterfaceGivesTheSpinBack()
    {
        using (Game game = new Game(Scenes.WebStart))
        {
            // Veteran gives a session that starts with 1 000 000 coins, enough for every slot.
            game.Veteran();
            game.Until(() => Touch.Find("LobbyHeader/Balance") != null && Game.Text("LobbyHeader/Balance") == "1 000 000");
            // Every subclass of WebSlotInterface is tested. The game name comes from the type name
            // with Interface removed, and Enum.Parse throws if no GameName matches.
            foreach (System.Type view in typeof(WebSlotInterface).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(WebSlotInterface))))
            {
                GameName name = (GameName)System.Enum.Parse(typeof(GameName), view.Name.Replace("Interface", ""));
                game.Until(() => Object.FindObjectsOfType<WebIcon>().Length > 0);
                while (Touch.Find("LeftIconArrow").GetComponent<Button>().interactable) Touch.Click("LeftIconArrow");
                WebIcon icon;
                while ((icon = Game.IconOf<WebIcon>(name)) == null)
                    Touch.Click("RightIconArrow");
                ExecuteEvents.Execute(icon.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                // The wait requires the loaded interface to be exactly this type, so a slot that
                // falls back to another interface fails here.
                game.Until(() => SlotInterface.Instance != null && SlotInterface.Instance.GetType() == view && Touch.Find("SpinBtn") != null);
                game.Wait(1);
                int spins = game.Received("users.sign_in_game");
                game.Server.SetNextStops(SlotTests.Stops(name, r => r.LineWin > 0 && r.LineWin < 1000 && r.Scatters < 3 && r.BonusSymbols < 3 && r.JackpotReels < 5));
                Touch.Click("SpinBtn");
                // The spin counts as finished when a new spin request arrives and the button is
                // interactable again.
                game.Until(() => game.Received("users.sign_in_game") > spins && Touch.Find("SpinBtn").GetComponent<Button>().interactable);
                Touch.Click("GameHeader/LobbyBtn");
                // Back in the lobby, the engine must be gone before the next slot is opened.
                game.Until(() => Touch.Find("LobbyHeader") != null && SlotsEngine.Instance == null);
                game.Wait(1);
            }
        }
    }

    [Fact]
    public void WebHeadersInLobbyAndGame()
    {
        using (Game game = Lobby())
        {
            // A locked icon shows the level it needs on hover.
            Send(true, ExecuteEvents.pointerEnterHandler);
            Assert.StartsWith("Need Level ", Game.Text("WebIcon(Clone)/TooltipMask/TooltipPanel/LockText"));

            // The level tooltip stays while the pointer comes back within its hide delay.
            Tooltip level = Touch.Find("LobbyHeader/LevelTooltip").GetComponent<Tooltip>();
            // Enter, exit, then enter again one second later. Four seconds after that the mask
            // must still be active, so the pending hide did not close it.
            level.OnPointerEnter(null);
            level.OnPointerExit(null);
            game.Wait(1);
            level.OnPointerEnter(null);
            game.Wait(4);
            Assert.True(level.Mask.activeSelf);

            // VIP x2 time from the socket shows in the lobby header.
            game.Server.WithState(s => s.Sessions.Values.First().VipX2Until = s.Now.AddDays(1).AddSeconds(30));
            game.Until(() => Touch.Find("LobbyHeader/X2Panel/X2TimeText") != null);
            Assert.StartsWith("1 Day 00:00:", Game.Text("X2TimeText"));

            // A slot: the game header replaces the lobby header, its timers cycle, a spin plays the piggy.
            Send(false, ExecuteEvents.pointerClickHandler);
            game.Until(() => Touch.Find("GameHeader/LobbyBtn") != null && SlotInterface.Instance != null);
            Assert.Null(Touch.Find("LobbyHeader"));
            game.Wait(2);
            // Right after the slot opens, the special-offer timer shows either a full 2 days or a
            // value just under it, depending on whether a second has ticked.
            Assert.Matches(@"^(2 Days 00:00:00|1 Day 23:59:\d\d)$", Game.Text("SpecialOfferTimer/Days") + " " + Game.Text("SpecialOfferTimer/Time"));
            game.Wait(10);
            // Ten seconds later the special-offer timer has been cycled away and the daily-offer
            // timer is showing in hh:mm:ss form.
            Assert.Null(Touch.Find("SpecialOfferTimer"));
            Assert.Matches(@"^\d\d:\d\d:\d\d$", Game.Text("DailyOfferTimer/Time"));
            Touch.Click("SpinBtn");
            // The piggy animation flag is checked right after the click, before the spin request
            // has been answered.
            Assert.True(Touch.Find("GameHeader/PigCoinsAnim").GetComponent<Animator>().GetBool("Play"));
            game.Until(() => game.Received("users.sign_in_game") == 1);
        }
    }

    [Fact]
    public void LibraryParts()
    {
        using (Game game = new Game(Scenes.WebStart))
        {
            game.Until(() => Touch.Find("RegistrationBonus(Clone)/Coins") != null);

            // switchToRectTransform: the anchored position that puts one rect over another in another panel.
            RectTransform from = (RectTransform)new GameObject("From", typeof(RectTransform)).transform;
            RectTransform panel = (RectTransform)new GameObject("Panel", typeof(RectTransform)).transform;
            RectTransform to = (RectTransform)new GameObject("To", typeof(RectTransform)).transform;
            to.SetParent(panel, false);
            from.sizeDelta = new Vector2(20, 10);
            from.position = new Vector3(100, 50, 0);
            panel.position = new Vector3(30, 20, 0);
            // From is at (100, 50) and Panel at (30, 20). The anchored position returned for To
            // must put To's world position exactly on From's.
            to.anchoredPosition = from.switchToRectTransform(to);
            Assert.Equal(new Vector3(100, 50, 0), to.position);

            // VRCursor follows the mouse, scaled, and tells VRInputModule.
            VRCursor cursor = new GameObject("Cursor").AddComponent<VRCursor>();
            cursor.xSens = 2;
            cursor.ySens = 0.5f;
            Input.mousePosition = new Vector3(100, 40, 0);
            // Two frames let the cursor read the mouse. The x coordinate is the mouse x of 100
            // times xSens 2, giving 200.
            EngineHost.RunFrames(2);
            Assert.Equal(new Vector3(200, 19, 0), cursor.transform.position);
            Assert.Equal(new Vector3(200, 19, 0), VRInputModule.cursorPosition);

            // The example's Pay row: the Facebook stand-in answers unpaid.
            MenuBase pay = (MenuBase)new GameObject("Pay").AddComponent(typeof(WebMainMenu).Assembly.GetType("Facebook.Unity.Example.Pay"));
            pay.Enter("Product: ", "coins_1");
            pay.Press("Call Pay");
            game.Until(() => pay.LastResponse != null);
            Assert.Contains("User canceled the order.", pay.LastResponse);

            // FacebookPayments: the unpaid answer is sent for verification and credits nothing.
            game.Server.WithState(s => s.Preorders.Add(new GameServer.Preorder { RequestId = 77, ProductId = "coins_1", Buyer = s.Sessions.Values.First() }));
            // The flag is set before Pay so that waiting for it to be cleared shows the payment
            // flow has finished.
            PlatformsHelper.IsPlatformDialogActive = true;
            new AlveMex.Payment.FacebookPayments().Pay("77", "coins_1");
            game.Until(() => game.Received("users.payment-verification") == 1 && !PlatformsHelper.IsPlatformDialogActive);
            Assert.Equal("1383010", game.Server.RequestsOf("users.payment-verification")[0].Data["info"]["error_code"].ToString());
            // The preorder stays unpaid after verification.
            Assert.False(game.Server.WithState(s => s.Preorders[0].Paid));
        }
    }

    // A slot without the count panel's button (a scene may leave it out) spins all the same.
    [Fact]
    public void SlotWithoutTheAutoSpinsButtonSpins()
    {
        using (Game game = Lobby())
        {
            ExecuteEvents.Execute(Game.IconOf<WebIcon>(GameName.Pirates).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            // Five Tile_05 objects and a spin button mark the slot as loaded.
            game.Until(() => SlotsEngine.Instance != null && Game.Count("Tile_05") == 5 && Touch.Find("SpinBtn") != null);
            game.Wait(1);
            ((WebSlotInterface)SlotInterface.Instance).ShowAutoSpinsBtn = null;
            Touch.Click("SpinBtn");
            game.Until(() => game.Received("users.sign_in_game") == 1 && Touch.Find("SpinBtn").GetComponent<Button>().interactable);
        }
    }
}
