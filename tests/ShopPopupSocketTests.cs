/*
 * End-to-end tests that run the client against an in-process game server, click through Touch and
 * wait on UI paths with Game.Until. Each test checks both the rendered texts and how many requests
 * of each method the server received. EnterLobby brings a new device player to the lobby and runs
 * before any lobby click. Server data is edited inside Server.WithState, either directly or by
 * invoking private Server methods through Serve, so server pushes reach the views over the socket.
 * UnityPurchasing.Buyer decides whether a store purchase is paid.
 */
using System;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using GameServer;
using LitJson;
using UnityEngine.Purchasing;
using Xunit;

public class ShopPopupSocketTests
{
    /// <summary>
    /// Path prefixes joined to child names for Touch.Find and Game.Text: Shop for the instantiated
    /// offer popup, H for the instantiated mobile header.
    /// </summary>
    private const string Shop = "StandardOffer(Clone)/", H = "MobileHeaderCanvas(Clone)/";

    // Device sign-in, "later", the registration bonus collected: the lobby with 50 000 coins.
    private static void EnterLobby(Game game)
    {
        game.Until(() => Touch.Find("HideFBPanelBtn") != null);
        Touch.Click("HideFBPanelBtn");
        // The text is read only after Find succeeds, because && short-circuits, so the wait never
        // reads a missing object; a non-empty amount means the bonus is filled in before it is
        // collected.
        game.Until(() => Touch.Find("RegistrationBonus(Clone)/Coins") != null && Game.Text("RegistrationBonus(Clone)/Coins") != "");
        Touch.Click("RegistrationBonus(Clone)/CollectBtn");
        // The header groups digits with spaces, while the shop below uses commas ("20,000").
        game.Until(() => Game.Text(H + "Balance") == "50 000");
    }

    [Fact]
    public void ShopOffersAskAPaymentIdAndOnlyAPaidStoreCredits()
    {
        using (Game game = new Game())
        {
            EnterLobby(game);
            Touch.Click(H + "BuyBtn");
            game.Until(() => Touch.Find(Shop + "CoinsPanel") != null);
            // Gives the panel's offer entries time to fill before their Count texts are read.
            game.Wait(0.5f);
            Assert.Equal("20,000", Game.Text(Shop + "CoinsPanel/StandardOffer_0/Count"));
            Touch.Click(Shop + "GamesBtn");
            Assert.Equal("30,000", Game.Text(Shop + "GamesPanel/StandardGames_1/Count"));
            Touch.Click(Shop + "WoFBtn");
            Assert.NotNull(Touch.Find(Shop + "WoFPanel/WheelOfForune_2"));
            Touch.Click(Shop + "CoinsBtn");

            // The store stand-in answers unpaid: the dialog ends, nothing is credited.
            Touch.Click(Shop + "CoinsPanel/StandardOffer_0/BuyBtn");
            // The purchase counts as finished once exactly one preorder was received and the
            // platform dialog has closed.
            game.Until(() => game.Received("users.payment-preorder") == 1 && !PlatformsHelper.IsPlatformDialogActive);
            game.Wait(1);
            Assert.Null(Touch.Find("StandardOffer(Clone)"));
            Assert.Equal(0, game.Received("users.payment-verification"));
            Assert.Equal("50 000", Game.Text(H + "Balance"));

            // A test alone makes the store pay: verification, then refreshed data.
            UnityPurchasing.Buyer = id => true;
            // Baseline, so the wait below sees a new update-data request rather than one received
            // earlier.
            int updates = game.Received("users.update-data");
            Touch.Click(H + "BuyBtn");
            game.Until(() => Touch.Find(Shop + "CoinsPanel") != null);
            game.Wait(0.5f);
            Touch.Click(Shop + "CoinsPanel/StandardOffer_1/BuyBtn");
            game.Until(() => game.Received("users.payment-verification") == 1 && game.Received("users.update-data") > updates);
            // The balance rises from 50 000 to 110 000, so StandardOffer_1 credits 60 000 once
            // verified.
            game.Until(() => Game.Text(H + "Balance") == "110 000");
        }
    }

    private static Player Me(Game game)
    {
        // Returns the server-side Player held under the client's own session id, so tests can pass
        // it to server rules or edit it inside WithState.
        return game.Server.WithState(s => s.Sessions[MenuModel.Instance.SessionId]);
    }

    // Another player, signed in on the server under the token "ann".
    private static Player Ann(Game game)
    {
        // The chained assignment stores one new Player under both the players map and the sessions
        // map, and returns it.
        return game.Server.WithState(s => s.Players["ann-id"] = s.Sessions["ann"] = new Player { UserId = "ann-id", Name = "Ann" });
    }

    // Runs one of the server's own (private) rules, as another client's request would.
    private static void Serve(Game game, string method, params object[] args)
    {
        // If no private instance method has this name, rule is null and Invoke throws; if the name
        // is overloaded, GetMethod throws AmbiguousMatchException.
        MethodInfo rule = typeof(Server).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
        // Runs on the server state object, so args must match the rule's parameters in count,
        // order and type.
        game.Server.WithState(s => { rule.Invoke(s, args); });
    }

    [Fact]
    public void ServerPopupsShowOneAtATimeAndErrorsShowTheirPanels()
    {
        using (Game game = new Game())
        {
            // A separate Game is used so that the forced status on join-to-game is the first
            // answer the client gets; this one never reaches the lobby.
            game.Server.ForceStatus(102, "users.join-to-game");
            game.Until(() => Touch.Find("UpdateAppPanel/GoToStoreBtn") != null);
        }
        using (Game game = new Game())
        {
            EnterLobby(game);
            // The popups data is downloaded during lobby entry, before any popup is asked for.
            Assert.Contains(game.Server.Downloads, d => d.StartsWith("/Popups/Popups"));

            // HotPrice runs out: the socket's "update" refreshes the popups data, whose update-data
            // names VipBomb, Tutorial (no address: skipped) and HotPrice, shown one after the other.
            Player me = Me(game);
            game.Server.WithState(s => me.PendingPopups.AddRange(new[] { 19, 13 }));
            // Baseline for the products request that the popups refresh is expected to make.
            int products = game.Received("users.payment-products");
            game.Server.TimeOffset = TimeSpan.FromHours(6);
            game.Until(() => Touch.Find("VipBomb(Clone)/CloseBtn") != null);
            Assert.True(game.Received("users.payment-products") > products);
            // While VipBomb is open, HotPrice is held back; it appears only after VipBomb's close
            // button is clicked.
            Assert.Null(Touch.Find("HotPrice(Clone)"));
            Touch.Click("VipBomb(Clone)/CloseBtn");
            game.Until(() => Touch.Find("HotPrice(Clone)/CloseBtn") != null);
            Assert.Null(Touch.Find("VipBomb(Clone)"));
            Touch.Click("HotPrice(Clone)/CloseBtn");
            // Showing goes false only after the last queued popup is closed.
            game.Until(() => !PopupsController.Instance.Showing);

            game.Server.ForceStatus(101, "users.leader-board");
            Touch.Click("LeaderBoardBtn");
            game.Until(() => Touch.Find("LostConnection(Clone)") != null);

            // The same player connects from another device.
            game.Server.WithState(s => s.Sessions["other-device"] = me);
            using (ClientWebSocket other = new ClientWebSocket())
            {
                other.ConnectAsync(new Uri(game.Server.Address.Replace("http", "ws")), default).Wait();
                byte[] connect = Encoding.UTF8.GetBytes("{\"eventId\":1,\"id\":\"other-device\"}");
                other.SendAsync(new ArraySegment<byte>(connect), WebSocketMessageType.Text, true, default).Wait();
                // The panel is awaited while the second socket is still open inside its using
                // block.
                game.Until(() => Touch.Find("AnotherDeviceConnection(Clone)") != null);
            }
        }
    }

    [Fact]
    public void SocketEventsReachTheViews()
    {
        using (Game game = new Game())
        {
            EnterLobby(game);
            game.Until(() => Touch.Find("JackpotCounter") != null && Game.Text("JackpotCounter") != "");
            Assert.Equal("100 000$", Game.Text("JackpotCounter"));

            // A jackpot of this player shows no tooltip; another's does.
            Serve(game, "JackpotWon", Me(game), MenuModel.Instance.SessionId, 201, 60000);
            // A fixed wait, because the absence of the tooltip cannot be awaited.
            game.Wait(1);
            Assert.Null(Touch.Find("JackpotTooltip"));
            // Ann(game) also creates the "ann" session that the gift request below uses as its
            // token.
            Serve(game, "JackpotWon", Ann(game), "ann", 201, 70000);
            game.Until(() => Touch.Find("JackpotTooltip") != null);
            Assert.Equal("Ann", Game.Text("JackpotTooltip/UserName"));
            // The 70000 passed to the rule is shown with space grouping.
            Assert.Equal("70 000", Game.Text("JackpotTooltip/JackpotCoins"));
            Assert.Equal("WHEEL OF FORTUNE", Game.Text("JackpotTooltip/GameNameTxt"));

            // A friend's gift: the inbox is refreshed.
            int gifts = game.Received("users.all-gifts");
            // Dispatch takes a method name and a JsonData body; the body names Ann's token and
            // this client's UserId as the single recipient.
            Serve(game, "Dispatch", "users.send-gift", JsonMapper.ToObject("{\"token\":\"ann\",\"type\":1,\"friendsIds\":[\"" + Me(game).UserId + "\"]}"));
            // The count is read only after a new all-gifts request, so it reflects the refreshed
            // inbox.
            game.Until(() => game.Received("users.all-gifts") > gifts && Game.Text("ShowGiftsBtn/InboxCount") == "1");

            // VIP x2 bought (the store made to pay): the socket's x2 time reaches the model and the header.
            UnityPurchasing.Buyer = id => true;
            Touch.Click(H + "VipBtn");
            game.Until(() => Touch.Find("VipX2(Clone)/VipX2_0/BuyBtn") != null);
            game.Wait(0.5f);
            Touch.Click("VipX2(Clone)/VipX2_0/BuyBtn");
            game.Until(() => MenuModel.Instance.IsVipX2 && Touch.Find("X2Panel/X2TimeText") != null);
            // Only the prefix is checked, because the seconds keep counting down.
            Assert.StartsWith("7 Days 00:00:", Game.Text("X2Panel/X2TimeText"));
            Assert.Contains(game.Server.SocketMessages, m => m.Contains("\"eventId\":2"));

            // After an error the socket connects again.
            int connects = game.Server.SocketMessages.Count(m => m.Contains("\"eventId\":1"));
            game.Server.CloseSockets();
            game.Until(() => game.Server.SocketMessages.Count(m => m.Contains("\"eventId\":1")) > connects);
        }
    }

    [Fact]
    public void EveryFaultOfARequestOrDownloadShowsLostConnection()
    {
        using (Game game = new Game())
        {
            EnterLobby(game);
            game.Server.ForceStatus(100, "users.leader-board");
            Touch.Click("LeaderBoardBtn");
            // The request is awaited, then one second passes, to show that this status opens no
            // panel.
            game.Until(() => game.Received("users.leader-board") == 1);
            game.Wait(1);
            Assert.Equal(0, Game.Count("LostConnection(Clone)"));

            // The next leader-board answer fails its fingerprint check, which opens the first
            // LostConnection panel.
            game.Server.BadFingerPrint = "users.leader-board";
            Touch.Click("LeaderBoardBtn");
            game.Until(() => Game.Count("LostConnection(Clone)") == 1);

            // Points RateUs at a path the server does not serve; the counts keep rising because
            // earlier panels stay open.
            MenuModel.Instance.PopupsAddress[PopupName.RateUs] = game.Server.Address + "/Popups/Missing";
            PopupsController.Instance.ShowPopup(PopupName.RateUs);
            game.Until(() => Game.Count("LostConnection(Clone)") == 2);

            // With the server stopped, the data request fails and opens the third panel.
            game.Server.Stop();
            NetworkConnection.Instance.GetUpdatedData();
            game.Until(() => Game.Count("LostConnection(Clone)") == 3);
        }
    }

    /// <summary>
    /// Waits for the popup to be gone as well, so the next step cannot find the old clone.
    /// </summary>
    private static void Close(Game game, string popup)
    {
        game.Until(() => Touch.Find(popup + "(Clone)/CloseBtn") != null);
        Touch.Click(popup + "(Clone)/CloseBtn");
        game.Until(() => Touch.Find(popup + "(Clone)") == null);
    }

    [Fact]
    public void StoreButtonsAndTheOfferBannerOpenTheirOffers()
    {
        using (Game game = new Game())
        {
            // Set before entering the lobby; the header then shows SaleBtn in place of BuyBtn.
            game.Server.Sale = true;
            EnterLobby(game);
            Assert.Null(Touch.Find(H + "BuyBtn"));
            Touch.Click(H + "SaleBtn");
            game.Until(() => Touch.Find(Shop + "CoinsPanel/StandardOffer_5/Count") != null);
            Close(game, "StandardOffer");

            // The market: the standard offer, then the special offer.
            Touch.Click("MarketBtn");
            // Closing the standard offer opened from the market is what brings up the special
            // offer.
            Close(game, "StandardOffer");
            // A two-day offer that has just started shows "1 Day" and a timer just under 24 hours,
            // e.g. "23:59:58".
            game.Until(() => Touch.Find("SpecialOffer(Clone)/Time") != null && Game.Text("SpecialOffer(Clone)/Time").StartsWith("23:59:"));
            Assert.Equal("1 Day", Game.Text("SpecialOffer(Clone)/Days"));
            Assert.Equal("800,000", Game.Text("SpecialOffer(Clone)/SpecialOffer_1/Count"));
            Close(game, "SpecialOffer");

            Touch.Click(H + "PigMoneyBoxBtn");
            Close(game, "PigMoneyBox");

            Touch.Click(H + "VipBtn");
            Close(game, "VipX2");

            // The banner: SpecialOffer (two days) first, DailyOffer (one day) 7 s later, with their timers.
            game.Until(() => Game.Text("OfferPanel/OfferTimer").StartsWith("1 Day\n23:59:"));
            float shown = UnityEngine.Time.time;
            game.Until(() => Game.Text("OfferPanel/OfferTimer").StartsWith("23:59:"));
            // Allows the 7 s switch plus slack for frame timing.
            Assert.True(UnityEngine.Time.time - shown <= 9f);
            // The banner opens the offer it is showing at the time, here DailyOffer.
            Touch.Click("OfferPanel/OfferBtn");
            game.Until(() => Touch.Find("DailyOffer(Clone)/DailyOffer_0/Count") != null);
        }
    }
}
