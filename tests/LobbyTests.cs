/*
 * Lobby tests driven through Game: each test starts the program on a fresh in-process server,
 * signs in with DeviceLobby (device login, registration bonus taken) or FacebookLobby (the panel's
 * connect button, which reloads into a Facebook join), then clicks paths with Touch and waits with
 * game.Until while server state is changed through WithState. Names and Click reach rows, icons
 * and gift buttons whose names repeat. A Facebook sign-in leaves statics and the platform login
 * set past EngineHost.Reset, so those tests end in SignedOut inside finally, which runs even when
 * an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
    /// <summary>
    /// Path prefixes for Touch.Find, joined by concatenation, so Menu keeps its trailing slash.
    /// </summary>
    private const string Menu = "MobileMainMenu/";
    private const string Balance = "MobileHeaderCanvas(Clone)/Balance";

    // Device sign-in, "later" on the Facebook panel, the registration bonus collected: the lobby.
    private static void DeviceLobby(Game game)
    {
        game.Until(() => Touch.Find("FBConnectPanel") != null);
        Touch.Click("HideFBPanelBtn");
        // The popup can show before its amount is filled, so the wait also needs non-empty text
        // before Collect is clicked.
        game.Until(() => Touch.Find("RegistrationBonus(Clone)/Coins") != null && Game.Text("RegistrationBonus(Clone)/Coins") != "");
        Touch.Click("RegistrationBonus(Clone)/CollectBtn");
        // Both conditions must hold: the popup is gone and MainMenuController reports Loaded, so
        // later icon and menu lookups find the built lobby.
        game.Until(() => Touch.Find("RegistrationBonus(Clone)") == null && MainMenuController.Loaded);
    }

    // Device sign-in, then the panel's connect button: the program reloads into Facebook login.
    private static void FacebookLobby(Game game)
    {
        game.Until(() => Touch.Find("FBConnectPanel") != null);
        Touch.Click("ConnectToFBBtn");
        // Two joins: the device sign-in, then the Facebook one after the reload. The wait also
        // needs the friends request answered and a friend's name drawn, so tests can read friend
        // rows right away.
        game.Until(() => game.Received("users.join-to-game") == 2 && Touch.Find(Menu + "FacebookActionsPanel") != null
            && game.Received("users.get-friends-data") > 0 && Names("FriendItem(Clone)/Name").Contains("Alex Friend"));
    }

    // The state a Facebook sign-in leaves behind the engine (statics, the platform setting), undone for the next test.
    private static void SignedOut()
    {
        // The login kind and the model's friends and gifts are statics that EngineHost.Reset
        // keeps, and FACEBOOK_CANCEL is read process-wide; left set, they would carry into the
        // next test.
        PlatformsHelper.SetPlatformLogin(MobilePlatformLogin.Android);
        SocialLoginModel.Friends.Clear();
        SocialLoginModel.Gifts.Clear();
        Environment.SetEnvironmentVariable("FACEBOOK_CANCEL", null);
    }

    private static string[] Names(string path)
    {
        // Matches by path suffix, so FriendItem(Clone)/Name returns the text of every active
        // friend row wherever its parent sits; inactive rows are skipped.
        return UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.gameObject.activeInHierarchy && Touch.Path(t).EndsWith(path))
            .Select(t => Touch.Text(t.gameObject)).ToArray();
    }

    private static void Click(GameObject go)
    {
        // Sends the click straight to one object, for icons, gift buttons and list entries whose
        // names repeat, so Touch.Click by name can't single them out.
        ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    private static MobileIcon IconOf(GameName name)
    {
        // Relies on IconsHolder's children being in SlotsOrder's order; a game absent from
        // SlotsOrder gives -1, which is not a valid child index.
        int index = Array.IndexOf(MenuModel.Instance.SlotsOrder, name);
        return MainMenuController.Instance.IconsHolder.GetChild(index).GetComponent<MobileIcon>();
    }

    [Fact]
    public void FacebookSignInSignOutAndCancel()
    {
        // One try covers both runs, so SignedOut runs whichever run fails.
        try
        {
            using (Game game = new Game())
            {
                FacebookLobby(game);
                // Index 1 is the second join, made after the reload into Facebook login; it
                // carries the Facebook token, the user id and the two friends the Facebook side
                // lists.
                var join = game.Server.RequestsOf("users.join-to-game")[1].Data;
                Assert.Equal("stand-in-token-sam", join["fb_access_token"].ToString());
                Assert.Equal("10000000000001", join["user_id"].ToString());
                Assert.Equal(2, join["friends"].Count);
                Assert.Equal("75 000", Game.Text(Balance));
                // Friend levels may be drawn after the names, hence the wait; both friends' level
                // rows read 1.
                game.Until(() => Names("FriendItem(Clone)/Level").Count(l => l == "1") == 2);
                Assert.Equal(2, Names("FriendItem(Clone)/Picture").Length);

                // Sign-out: the device joins without the Facebook profile, and the Facebook friends are gone.
                Touch.Click("SettingsBtn");
                Touch.Click("FacebookLogOutBtn");
                // Logging out makes a third join on the device: login kind 2, no email in its
                // data, and the platform login back to Android.
                game.Until(() => game.Received("users.join-to-game") == 3 && Touch.Find("FBConnectPanel") != null);
                join = game.Server.RequestsOf("users.join-to-game")[2].Data;
                Assert.Equal("2", join["mobile_platform_login"].ToString());
                Assert.Null(join["email"]);
                Assert.Equal(MobilePlatformLogin.Android, PlatformsHelper.CurrentPlatformLogin);
                Touch.Click("HideFBPanelBtn");
                game.Until(() => Touch.Find("FBConnectPanel") == null && MainMenuController.Loaded);
                // A second of frames lets the friend list redraw before checking that the Facebook
                // friends are gone from the model and from the rows.
                game.Wait(1);
                Assert.Empty(SocialLoginModel.Friends);
                Assert.DoesNotContain("Alex Friend", Names("FriendItem(Clone)/Name"));
            }
            // With FACEBOOK_CANCEL set, the Facebook login is cancelled: the program still rejoins
            // (the second join), but with device login kind 2 and the connect panel back.
            Environment.SetEnvironmentVariable("FACEBOOK_CANCEL", "1");
            using (Game game = new Game())
            {
                game.Until(() => Touch.Find("FBConnectPanel") != null);
                Touch.Click("ConnectToFBBtn");
                game.Until(() => game.Received("users.join-to-game") == 2 && Touch.Find("FBConnectPanel") != null);
                Assert.Equal("2", game.Server.RequestsOf("users.join-to-game")[1].Data["mobile_platform_login"].ToString());
                Assert.Equal(MobilePlatformLogin.Android, PlatformsHelper.CurrentPlatformLogin);
            }
        }
        finally
        {
            SignedOut();
        }
    }

    [Fact]
    public void LobbyIconsLockComingSoonBadgesAndJackpots()
    {
        using (Game game = new Game())
        {
            DeviceLobby(game);
            // The first game in lobby order that is neither open nor coming soon, which is locked
            // for the new level-1 player.
            MobileIcon locked = IconOf(MenuModel.Instance.SlotsOrder.First(g => !MenuModel.Instance.OpenedSlots.Contains(g)
                && !MenuModel.Instance.ComingSoonSlots.Contains(g)));
            // Recovers the chosen game's name from its icon, for the lookups below.
            GameName lockedGame = MenuModel.Instance.SlotsOrder.First(g => IconOf(g) == locked);
            Assert.True(locked.LockPanel.activeSelf);
            Assert.False(locked.GetComponent<Button>().interactable);
            // The lock text shows the level from SlotsLevels, keyed by the game's numeric id as a
            // string; an id of 5 would be looked up as "5".
            Assert.Equal(MenuModel.Instance.SlotsLevels[((int)lockedGame).ToString()].ToString(), locked.LockText.text);
            // Clicking the lock panel opens the buy offer and records the game in BuyGame.
            Click(locked.LockPanel);
            game.Until(() => Touch.Find("OpenGameOffer(Clone)") != null);
            Assert.Equal(lockedGame, MenuModel.Instance.BuyGame);

            MobileIcon open = IconOf(MenuModel.Instance.OpenedSlots[0]);
            Assert.False(open.LockPanel.activeSelf);
            Assert.True(open.GetComponent<Button>().interactable);

            MobileIcon soon = IconOf(MenuModel.Instance.ComingSoonSlots[0]);
            Assert.False(soon.GetComponent<Button>().interactable);
            // Unity's == also returns true for destroyed objects, so this holds whether the
            // coming-soon icon never had a lock panel or removed it.
            Assert.True(soon.LockPanel == null);

            // A game listed under more than one type in SlotsTypes, coming-soon ones excluded, has
            // a badge that cycles between its type sprites; the change must come within 10 s, with
            // 0.1 s slack for frame timing.
            GameName typed = MenuModel.Instance.SlotsOrder.First(g => MenuModel.Instance.SlotsTypes.Values.Count(t => t.Contains(g)) > 1
                && !MenuModel.Instance.ComingSoonSlots.Contains(g));
            MobileIcon badged = IconOf(typed);
            string first = badged.IconType.sprite.name;
            Assert.True(badged.IconType.gameObject.activeSelf);
            float shown = Time.time;
            game.Until(() => badged.IconType.sprite.name != first);
            Assert.True(Time.time - shown <= 10.1f);

            int jackpotGame = MenuModel.Instance.SlotsWithJackpot[0];
            MobileIcon jackpot = IconOf((GameName)jackpotGame);
            Assert.True(jackpot.JackpotPanel.activeSelf);
            // The new jackpot reaches the icon without any click, and the counter formats 123456
            // with a space group separator and a trailing $.
            game.Server.WithState(s => s.Jackpots[jackpotGame] = 123456);
            game.Until(() => jackpot.JackpotCounter.text == "123 456$");

            // The lock follows OpenedSlots: a level that opens the game unlocks its icon on the next update.
            int level = MenuModel.Instance.SlotsLevels[((int)lockedGame).ToString()];
            // Raises the single stored player to the locked game's level, with experience at that
            // level's start, then asks for updated data.
            game.Server.WithState(s => { GameServer.Player p = s.Players.Values.First(); p.Level = level; p.Experience = GameServer.Server.LevelStart(level); });
            NetworkConnection.Instance.GetUpdatedData();
            game.Until(() => MenuModel.Instance.OpenedSlots.Contains(lockedGame) && locked.GetComponent<Button>().interactable);
            // The icon counts as unlocked whether its lock panel was destroyed or only hidden.
            Assert.True(locked.LockPanel == null || !locked.LockPanel.activeInHierarchy);
        }
    }

    [Fact]
    public void DailyBonusCollectCountdownAndRefresh()
    {
        using (Game game = new Game())
        {
            DeviceLobby(game);
            // A fresh player's first daily bonus is 2000$; collecting it gives 50 000 + 2 000 = 52
            // 000 and opens the step-1 share popup.
            Assert.Equal("2000$", Game.Text(Menu + "DailyBonusText"));
            Assert.True(Touch.Find(Menu + "DailyBonusBtn").GetComponent<Button>().interactable);
            Touch.Click(Menu + "DailyBonusBtn");
            game.Until(() => Touch.Find("DailyBonusStartShare(Clone)") != null && Game.Text(Balance) == "52 000");
            Assert.Equal(1, MenuModel.Instance.DailyBonusStep);
            // After step 1 the bar fills to 0.2, compared to 3 decimal places; the text then
            // counts down about 24 h to the next 4000 coins, and the button turns off.
            Assert.Equal(0.2f, Touch.Find(Menu + "DailyBonusFilling").GetComponent<Image>().fillAmount, 3);
            game.Until(() => Game.Text(Menu + "DailyBonusText").StartsWith("4000 COIN IN 23:59:"));
            Assert.False(Touch.Find(Menu + "DailyBonusBtn").GetComponent<Button>().interactable);

            // The countdown's end asks the server for fresh data, which makes the bonus due again.
            int updates = game.Received("users.update-data");
            // The server clock moves a day ahead so the bonus is due there; DailyBonusTime = 1
            // cuts the client countdown short, its end sends users.update-data, and the answer
            // shows 4000$ with the button enabled again.
            game.Server.TimeOffset = TimeSpan.FromHours(24);
            MenuModel.Instance.DailyBonusTime = 1;
            game.Until(() => game.Received("users.update-data") > updates && Game.Text(Menu + "DailyBonusText") == "4000$");
            Assert.True(Touch.Find(Menu + "DailyBonusBtn").GetComponent<Button>().interactable);
        }
    }

    [Fact]
    public void DailyBonusFromTheStandardOffer()
    {
        using (Game game = new Game())
        {
            DeviceLobby(game);
            Touch.Click("MobileHeaderCanvas(Clone)/BuyBtn");
            // The offer's daily bonus button carries the same 2000$ as the lobby's.
            game.Until(() => Touch.Find("StandardOffer(Clone)/DailyBonusBtn/DailyBonusSum") != null && Game.Text("StandardOffer(Clone)/DailyBonusBtn/DailyBonusSum") == "2000$");
            game.Wait(0.5f);
            Touch.Click("StandardOffer(Clone)/DailyBonusBtn");
            // Collecting from the offer makes one daily-bonus request, brings the balance to 52
            // 000 and replaces the button with a countdown to 4000$.
            game.Until(() => Game.Text(Balance) == "52 000" && Touch.Find("StandardOffer(Clone)/DailyBonusTimer") != null
                && Game.Text("StandardOffer(Clone)/DailyBonusTimer").StartsWith("4000$ IN 23:59:"));
            Assert.Equal(1, game.Received("users.daily-bonus-get-coins"));
            Assert.Null(Touch.Find("StandardOffer(Clone)/DailyBonusBtn"));

            // The step-1 share popup waits for the offer to close.
            Touch.Click("StandardOffer(Clone)/CloseBtn");
            game.Until(() => Touch.Find("DailyBonusStartShare(Clone)") != null);
        }
    }

    [Fact]
    public void LeaderboardShowsTheFourTabs()
    {
        using (Game game = new Game())
        {
            // Ten players ahead in every tab: the player's own row comes eleventh.
            DateTime now = game.Server.Now;
            // Ten players with 100000 experience in every period, with keys set to the server's
            // current day, ISO year and week, and month, so each tab ranks them first.
            game.Server.WithState(s =>
            {
                for (int i = 0; i < 10; i++)
                    s.Players["best" + i] = new GameServer.Player
                    {
                        UserId = "best" + i, Name = "Best " + i, Experience = 100000, DayExp = 100000, WeekExp = 100000, MonthExp = 100000,
                        DayKey = now.ToString("yyyy-MM-dd"), WeekKey = ISOWeek.GetYear(now) + "-" + ISOWeek.GetWeekOfYear(now), MonthKey = now.ToString("yyyy-MM"),
                    };
            });
            DeviceLobby(game);
            Touch.Click(Menu + "LeaderBoardBtn");
            game.Until(() => Touch.Find("Leaderboard(Clone)") != null);
            Assert.Equal(1, game.Received("users.leader-board"));
            foreach (string tab in new[] { "Day", "Week", "Month", "Top" })
            {
                // Row indexes start at 0: Row_0 holds rank 1 (one of the ten), and Row_10 holds
                // rank 11, the signed-in player.
                Assert.StartsWith("Best ", Game.Text("Leaderboard(Clone)/" + tab + "/Row_0/Name"));
                Assert.Equal("1", Game.Text("Leaderboard(Clone)/" + tab + "/Row_0/Rank"));
                Assert.Equal(SocialLoginModel.Name, Game.Text("Leaderboard(Clone)/" + tab + "/Row_10/Name"));
                Assert.Equal("11", Game.Text("Leaderboard(Clone)/" + tab + "/Row_10/Rank"));
            }
        }
    }

    private static GiftItem GiftFrom(string sender)
    {
        // Gift views are found by their sender text; the result is null once the gift is collected
        // and its view is gone.
        return UnityEngine.Object.FindObjectsOfType<GiftItem>().FirstOrDefault(g => g.SenderName.text == sender);
    }

    [Fact]
    public void GiftsCollectAndSend()
    {
        try
        {
            using (Game game = new Game())
            {
                FacebookLobby(game);
                // With no gifts the inbox badge shows +; the two gifts given on the server then
                // show as 2 without any click.
                Assert.Equal("+", Game.Text("ShowGiftsBtn/InboxCount"));
                // GiveGift's last argument is the gift kind: 1 shows the coins sprite, 2 the spins
                // sprite, as asserted below.
                game.Server.WithState(s => s.GiveGift("10000000000001", "10000000000002", 1));
                game.Server.WithState(s => s.GiveGift("10000000000001", "10000000000003", 2));
                game.Until(() => Game.Text("ShowGiftsBtn/InboxCount") == "2" && SocialLoginModel.GiftsCount == 2);

                Touch.Click("ShowGiftsBtn");
                game.Until(() => GiftFrom("Alex Friend") != null && GiftFrom("Maria Friend") != null);
                Assert.Equal("BonusCoinsGift", GiftFrom("Alex Friend").GiftImage.sprite.name);
                Assert.Equal("BonusSpinsGift", GiftFrom("Maria Friend").GiftImage.sprite.name);
                // Collecting the coins gift adds 1 000, so 75 000 becomes 76 000, and the badge
                // drops to 1.
                Click(GiftFrom("Alex Friend").CollectBtn.gameObject);
                game.Until(() => Game.Text(Balance) == "76 000" && GiftFrom("Alex Friend") == null);
                Assert.Equal("1", Game.Text("ShowGiftsBtn/InboxCount"));

                // A reload drops the views of gifts the server no longer holds.
                string kept = SocialLoginModel.Gifts.Keys.Single();
                // The server's gifts are replaced by a new spins gift; the reload keeps only gifts
                // the server returns, so the kept key goes and a single GiftItem remains.
                game.Server.WithState(s => { s.Gifts["10000000000001"].Clear(); s.GiveGift("10000000000001", "10000000000003", 2); });
                game.Until(() => SocialLoginModel.Gifts.Count == 1 && !SocialLoginModel.Gifts.ContainsKey(kept));
                Assert.Single(UnityEngine.Object.FindObjectsOfType<GiftItem>());

                // Send: coins to the selected friends; none selected sends nothing; sent ones wait for their timers.
                Touch.Click("ShowSendTab");
                Touch.Click("FreeCoinsBtn");
                Assert.Equal(2, Game.Count("GiftFriendItem(Clone)"));
                // The first SelectAllFriends click leaves none selected, so the send makes no
                // request; the second click selects both friends.
                Touch.Click("SelectAllFriends");
                Touch.Click("SendGiftsBtn");
                game.Wait(1f);
                Assert.Equal(0, game.Received("users.send-gift"));
                Touch.Click("SelectAllFriends");
                Touch.Click("SendGiftsBtn");
                game.Until(() => Names("GiftFriendItem(Clone)/Timer").Length == 2);
                // The send carries kind 1 and both friend ids, and the server stores one gift for
                // the recipient checked here.
                var sent = game.Server.RequestsOf("users.send-gift")[0].Data;
                Assert.Equal("1", sent["type"].ToString());
                Assert.Equal(2, sent["friendsIds"].Count);
                Assert.Equal(1, game.Server.WithState(s => s.Gifts["10000000000002"].Count));
                // Each sent friend shows a timer starting at 23:59; after 2 s its text has
                // changed, and a further send while the timers run makes no second request.
                string timer = Names("GiftFriendItem(Clone)/Timer")[0];
                Assert.StartsWith("23:59:", timer);
                game.Wait(2f);
                Assert.NotEqual(timer, Names("GiftFriendItem(Clone)/Timer")[0]);
                Touch.Click("SendGiftsBtn");
                game.Wait(1f);
                Assert.Equal(1, game.Received("users.send-gift"));

                // A spins gift asks for a game among the opened slots and loads it.
                Touch.Click("ShowCollectTab");
                // A spins gift asks for a game: the panel lists one entry per opened slot, and
                // picking the first sends the second collect-gift with that game's id and starts
                // loading it.
                Click(GiftFrom("Maria Friend").CollectBtn.gameObject);
                game.Until(() => Touch.Find("ChooseGamePanel") != null);
                Transform games = UnityEngine.Object.FindObjectsOfType<GiftsHolder>()[0].GamesScroll.content;
                Assert.Equal(MenuModel.Instance.OpenedSlots.Count, games.childCount);
                Click(games.GetChild(0).gameObject);
                game.Until(() => game.Received("users.collect-gift") == 2 && Touch.Find("SlotLoading") != null);
                var collect = game.Server.RequestsOf("users.collect-gift")[1].Data;
                Assert.Equal(((int)MenuModel.Instance.OpenedSlots[0]).ToString(), collect["game_id"].ToString());
                Assert.Equal((int)MenuModel.Instance.OpenedSlots[0], AlveMex.Models.SlotData.Instance.GameId);
            }
        }
        finally
        {
            SignedOut();
        }
    }

    [Fact]
    public void FriendsListWithLevelsAndInvite()
    {
        try
        {
            using (Game game = new Game())
            {
                // Stored before sign-in, so this friend has a player record at level 7.
                game.Server.WithState(s => s.Players["10000000000003"] = new GameServer.Player { UserId = "10000000000003", Level = 7 });
                FacebookLobby(game);
                Touch.Click(Menu + "FacebookFriendsTgl");
                // The friends toggle asks for friend data again (the second request).
                game.Until(() => game.Received("users.get-friends-data") == 2 && Names("FriendItem(Clone)/Level").Contains("7"));
                // Five rows, three of them with empty names; the level-7 friend comes first in the
                // model, because friends are ordered by level.
                Assert.Equal(5, Game.Count("FriendItem(Clone)"));
                Assert.Equal(3, Names("FriendItem(Clone)/Name").Count(n => n == ""));
                Assert.Equal("Maria Friend", SocialLoginModel.Friends.Values.First().Name);

                // Logged captures stderr until the invite callback line appears, and the log must
                // hold the id of the friend with no stored player.
                Assert.Contains("10000000000002", game.Logged(() => Touch.Click("FacebookInviteBtn"), "Invite callback"));

                // UpdateFriends drops friends the server no longer lists, updates the others and orders them by level.
                const string alex = "10000000000002", maria = "10000000000003";
                // UpdateFriends takes levels and gift timers by id: a list with only one friend
                // drops the other, whose row then disappears.
                FacebookController.Instance.UpdateFriends(new Dictionary<string, int> { { alex, 9 } }, new Dictionary<string, int> { { alex, 60 } });
                Assert.Equal(new[] { alex }, SocialLoginModel.Friends.Keys.ToArray());
                Assert.Equal("9", SocialLoginModel.Friends[alex].Level);
                Assert.Equal(60, SocialLoginModel.Friends[alex].TimeToSendGift);
                game.Until(() => !Names("FriendItem(Clone)/Name").Contains("Maria Friend"));
                Dictionary<string, int> levels = new Dictionary<string, int> { { alex, 10 }, { maria, 9 } };
                // A timer missing from the second map resets to 0; the friend the server lists
                // again comes back only later, hence the wait.
                FacebookController.Instance.UpdateFriends(levels, new Dictionary<string, int>());
                Assert.Equal(0, SocialLoginModel.Friends[alex].TimeToSendGift);
                game.Until(() => SocialLoginModel.Friends.ContainsKey(maria));
                // A third call with both friends present orders them by level, 10 before 9.
                FacebookController.Instance.UpdateFriends(levels, new Dictionary<string, int>());
                Assert.Equal(new[] { alex, maria }, SocialLoginModel.Friends.Keys.ToArray());
            }
        }
        finally
        {
            SignedOut();
        }
    }
}
