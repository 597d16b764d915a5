/*
 * Tests of settings, feedback, rating, return and level-up bonuses, Facebook login from settings,
 * the out-of-coins popup, push messages, analytics and connection errors, each run through Game.
 * EnterLobby signs in on the device; Tap and Shown wait for an object and one more frame before
 * clicking it. Restart reloads the scenes while Game's server keeps its players, so state set
 * through WithState, FailNext, ForceStatus, MinBuildVersion or AnalyticActions shapes the next
 * sign-in. The Facebook test resets the platform login in finally, because that setting outlives
 * the test.
 */
using System;
using System.Linq;
using AlveMex.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SettingsRewardsTests
{
    private const string Header = "MobileHeaderCanvas(Clone)/";

    // Device sign-in, "later", the registration bonus collected: the lobby with 50 000 coins.
    private static void EnterLobby(Game game, string balance = "50 000")
    {
        Tap(game, "HideFBPanelBtn");
        // Only a new player gets the registration bonus; a returning player passes its balance and
        // just waits for it with no popup showing.
        if (balance == "50 000")
        {
            Tap(game, "RegistrationBonus(Clone)/CollectBtn");
        }
        game.Until(() => Game.Text(Header + "Balance") == balance && !PopupsController.Instance.Showing);
    }

    // Clicks name once it shows and its view has started (popups wire their buttons in Start).
    private static void Tap(Game game, string name)
    {
        Shown(game, name);
        Touch.Click(name);
    }

    private static void Shown(Game game, string name)
    {
        game.Until(() => Touch.Find(name) != null);
        // One more frame after the object appears, so its Start has run and its buttons are wired
        // before the click.
        EngineHost.RunFrame();
    }

    // The player closes the app and opens it again (the same device, the same server).
    private static void Restart()
    {
        // Game's server keeps running with its stored players, so the reloaded scene signs the
        // same device back in.
        EngineHost.Reset();
        Scenes.Register();
        SceneManager.LoadScene(Scenes.MobileStart);
    }

    // Clicks the lobby icon of one game (the icons all bear one name).
    private static void OpenSlot(Game game, GameName slot)
    {
        // Icons are told apart by the GameId integer on their animator; the wait covers the slot
        // scene loading and any popup closing.
        MobileIcon icon = UnityEngine.Object.FindObjectsOfType<MobileIcon>().First(i => i.IconAnim.GetInteger("GameId") == (int)slot);
        ExecuteEvents.Execute(icon.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        game.Until(() => SlotsEngine.Instance != null && Touch.Find("SpinBtn") != null && !PopupsController.Instance.Showing);
    }

    private static Color Placeholder(string field)
    {
        // The placeholder's color shows the field's state: red when rejected, white once accepted.
        return Touch.Find("ContactUs(Clone)/FeedbackPanel/" + field + "/Placeholder").GetComponent<Text>().color;
    }

    [Fact]
    public void SettingsTogglesPanelContactUsRateUsAndInbox()
    {
        using (Game game = new Game())
        {
            EnterLobby(game);
            Transform panel = Touch.Find("Settings/SettingsPanel").transform;
            // The panel rests at y 120 until opened; one second of frames brings it to 0.
            Assert.Equal(120f, panel.localPosition.y);
            Touch.Click("SettingsBtn");
            game.Wait(1);
            Assert.Equal(0f, panel.localPosition.y);

            Touch.Click("MusicTgl");
            Touch.Click("SoundTgl");
            // The toggles change MenuModel at once, and music off mutes the lobby's music source.
            Assert.False(MenuModel.Instance.IsMusicOn);
            Assert.False(MenuModel.Instance.IsSoundOn);
            Assert.True(Touch.Find("MobileStartPoint/Music").GetComponent<AudioSource>().mute);

            Touch.Click("ContactUsBtn");
            game.Until(() => Touch.Find("ContactUs(Clone)/FeedbackPanel/SendBtn") != null);
            Touch.Type("Message", "Reels stop late");
            Touch.Type("Email", "player@example.com");
            Touch.Click("SendBtn");
            game.Until(() => game.Received("users.feedback") == 1);
            Assert.Contains("Reels stop late", game.Server.RequestsOf("users.feedback")[0].Json);
            Assert.NotNull(Touch.Find("ContactUs(Clone)/ThanksPanel"));
            Touch.Click("ContactUs(Clone)/ThanksPanel/OkBtn");
            game.Until(() => Touch.Find("ContactUs(Clone)") == null);

            // Under four stars: the mark, then contact us; four or more: the store link.
            Touch.Click("RateUsBtn");
            // Tap waits a frame so the star's handler is wired; Star_2 gives mark 3, as the sent
            // JSON shows.
            Tap(game, "RateUs(Clone)/Star_2");
            Assert.Equal(1f, Touch.Find("RateUs(Clone)/Star_2").GetComponent<Image>().color.a);
            Touch.Click("RateUs(Clone)/RateUsBtn");
            // A mark under four sends the mark and opens the feedback form; Star_4 below sends a
            // second mark and opens the store URL.
            game.Until(() => Touch.Find("ContactUs(Clone)/FeedbackPanel/SendBtn") != null && game.Received("users.rateus-mark") == 1);
            Assert.Contains("\"mark\":3", game.Server.RequestsOf("users.rateus-mark")[0].Json);
            Tap(game, "ContactUs(Clone)/CloseBtn");
            game.Until(() => Touch.Find("ContactUs(Clone)") == null);
            Touch.Click("RateUsBtn");
            Tap(game, "RateUs(Clone)/Star_4");
            Touch.Click("RateUs(Clone)/RateUsBtn");
            game.Until(() => game.Received("users.rateus-mark") == 2);
            Assert.Contains("play.google.com", EngineHost.LastOpenedUrl);

            Touch.Click("InboxBtn");
            game.Until(() => Touch.Find("GiftsPanel") != null);
        }
    }

    [Fact]
    public void FeedbackMarksAnEmptyMessageOrABadEmailRedAndSendsNothing()
    {
        using (Game game = new Game())
        {
            EnterLobby(game);
            Touch.Click("SettingsBtn");
            Touch.Click("ContactUsBtn");
            game.Until(() => Touch.Find("ContactUs(Clone)/FeedbackPanel/SendBtn") != null);

            Touch.Type("Email", "player@example.com");
            Touch.Click("SendBtn");
            Assert.Equal(Color.red, Placeholder("Message"));
            Touch.Type("Message", "Hello");
            Assert.Equal(Color.white, Placeholder("Message"));

            // Each address is rejected: empty, with no domain, with no dot in the domain, and with
            // a space; both the placeholder and the typed text turn red.
            foreach (string email in new[] { "", "player@", "player@example", "pla yer@example.com" })
            {
                Touch.Type("Email", email);
                Touch.Click("SendBtn");
                Assert.Equal(Color.red, Placeholder("Email"));
                Assert.Equal(Color.red, Touch.Find("ContactUs(Clone)/FeedbackPanel/Email/Text").GetComponent<Text>().color);
            }
            game.Wait(1);
            // No rejected attempt sent anything, and the form stays open.
            Assert.Equal(0, game.Received("users.feedback"));
            Assert.NotNull(Touch.Find("ContactUs(Clone)/FeedbackPanel"));
        }
    }

    [Fact]
    public void WelcomeBackThenLevelUpContinueAndOpenGameGoesToTheNewSlot()
    {
        using (Game game = new Game())
        {
            EnterLobby(game);
            // Moving LastSeen four days back makes the restart a return after absence: the
            // welcome-back bonus pays 10 000, so 50 000 becomes 60 000.
            game.Server.WithState(s => s.Players.Values.First().LastSeen -= TimeSpan.FromDays(4));
            Restart();
            Tap(game, "HideFBPanelBtn");
            Shown(game, "WelcomeBackBonus(Clone)/CollectBtn");
            Assert.Equal("10 000 coins", Game.Text("WelcomeBackBonus(Clone)/Coins"));
            Touch.Click("WelcomeBackBonus(Clone)/CollectBtn");
            game.Until(() => Game.Text(Header + "Balance") == "60 000" && !PopupsController.Instance.Showing);

            // One spin reaches level 2: its bonus, then the game it opens.
            OpenSlot(game, GameName.Knights);
            // Set on the server so the next spin reaches level 2; level up pays $2000 and then
            // offers the game that level opens, FrozenQueen here.
            game.Server.WithState(s => s.Players.Values.First().Experience = 490);
            Touch.Click("SpinBtn");
            Shown(game, "LevelUp(Clone)/ContinueBtn");
            Assert.Equal("2", Game.Text("LevelUp(Clone)/Level"));
            Assert.Equal("$2000", Game.Text("LevelUp(Clone)/Revard"));
            Touch.Click("LevelUp(Clone)/ContinueBtn");
            Tap(game, "OpenGame(Clone)/GoToNewGame");
            game.Until(() => SlotsEngine.Instance != null && SlotData.Instance.GameId == (int)GameName.FrozenQueen && Touch.Find("SpinBtn") != null);
        }
    }

    [Fact]
    public void SettingsFacebookLogInSharesThenLogsOut()
    {
        using (Game game = new Game())
        {
            try
            {
                EnterLobby(game);
                Touch.Click("Settings/SettingsPanel/FacebookLogInBtn");
                // Facebook login from settings rejoins (the second join); the balance is 50 000
                // plus the 25 000 the connect panel offers, so 75 000.
                game.Until(() => game.Received("users.join-to-game") == 2 && Touch.Find(Header + "Balance") != null
                    && Game.Text(Header + "Balance") == "75 000" && !PopupsController.Instance.Showing);
                Assert.Null(Touch.Find("Settings/SettingsPanel/FacebookLogInBtn"));

                // The daily bonus's first step offers its share, which pays once posted.
                Touch.Click("MobileMainMenu/DailyBonusBtn");
                Tap(game, "DailyBonusStartShare(Clone)/ShareBtn");
                // Sharing first asks for a link, then posts share-coins of kind 3; the payout
                // brings 75 000 to 78 000.
                game.Until(() => game.Received("users.share-coins") == 1);
                Assert.Equal(1, game.Received("users.get-sharelink"));
                Assert.Equal("3", game.Server.RequestsOf("users.share-coins")[0].Data["type"].ToString());
                game.Until(() => Game.Text(Header + "Balance") == "78 000");

                Touch.Click("Settings/SettingsPanel/FacebookLogOutBtn");
                game.Until(() => game.Received("users.join-to-game") == 3 && Touch.Find("HideFBPanelBtn") != null);
                // Logging out rejoins on the device (the third join) with login kind 2 and the
                // connect panel back.
                Assert.Contains("\"mobile_platform_login\":2", game.Server.RequestsOf("users.join-to-game")[2].Json);
            }
            finally
            {
                // The sign-in kind is kept on the device (PlayerPrefs); the next test starts on the device login.
                PlatformsHelper.SetPlatformLogin(MobilePlatformLogin.Android);
            }
        }
    }

    [Fact]
    public void NoMoreMoneyAdRewardsAndItsStoreButtonOpensTheStore()
    {
        using (Game game = new Game())
        {
            EnterLobby(game);
            // A stored balance of 50 makes the next spin open the out-of-coins popup, which offers
            // 5 000 for an ad.
            game.Server.WithState(s => s.Players.Values.First().Balance = 50);
            Restart();
            EnterLobby(game, "50");
            OpenSlot(game, GameName.Knights);
            Touch.Click("SpinBtn");
            game.Until(() => Touch.Find("NoMoreMoney(Clone)/StoreBtn") != null);
            Assert.Equal("5 000", Game.Text("NoMoreMoney(Clone)/AdsReward"));
            Touch.Click("NoMoreMoney(Clone)/StoreBtn");
            game.Until(() => Touch.Find("StandardOffer(Clone)/CoinsPanel") != null);
            Tap(game, "StandardOffer(Clone)/CloseBtn");
            game.Until(() => !PopupsController.Instance.Showing);

            Touch.Click("SpinBtn");
            game.Until(() => Touch.Find("NoMoreMoney(Clone)/ViewAdsBtn") != null);
            Assert.True(Touch.Find("NoMoreMoney(Clone)/ViewAdsBtn").GetComponent<Button>().interactable);
            // Watching the ad pays 5 000, so 50 becomes 5 050, with one ads-reward request.
            Touch.Click("NoMoreMoney(Clone)/ViewAdsBtn");
            game.Until(() => Game.Text(Header + "Balance") == "5 050");
            Assert.Equal(1, game.Received("users.ads-reward"));
        }
    }

    [Fact]
    public void PushTokenAndOpenedMessageShowTheCouponPrize()
    {
        using (Game game = new Game())
        {
            EnterLobby(game);
            // The push token is sent during sign-in; Touch.Run with a push command then delivers
            // an opened message carrying 3000 coins.
            Assert.StartsWith("stand-in-fcm-", game.Server.RequestsOf("users.push-notification")[0].Data["id"].ToString());
            Touch.Run("push coins=3000", text => { });
            Shown(game, "CouponPrize(Clone)/CollectBtn");
            Assert.Equal("3000", game.Server.RequestsOf("users.push-notification-message")[0].Data["data"]["coins"].ToString());
            Assert.Equal("3,000", Game.Text("CouponPrize(Clone)/Coins"));
            Touch.Click("CouponPrize(Clone)/CollectBtn");
            // Collecting adds 3 000, so 50 000 becomes 53 000.
            game.Until(() => Game.Text(Header + "Balance") == "53 000" && Touch.Find("CouponPrize(Clone)") == null);
        }
    }

    [Fact]
    public void AnalyticsGoOnlyForActionsTheServerListed()
    {
        using (Game game = new Game())
        {
            // Set before sign-in so the list reaches the program with its first data; VipClick is
            // the only action listed.
            game.Server.AnalyticActions = new[] { (int)AnalyticAction.VipClick };
            EnterLobby(game);
            Touch.Click(Header + "BuyBtn");
            Touch.Click(Header + "VipBtn");
            game.Until(() => game.Received("users.analytics") > 0);
            // The extra second lets any further analytics request arrive before the check that
            // exactly one was sent.
            game.Wait(1);
            var sent = game.Server.RequestsOf("users.analytics");
            Assert.Single(sent);
            Assert.Equal((int)AnalyticAction.VipClick, (int)sent[0].Data["actionId"]);
        }
    }

    [Fact]
    public void LostConnectionReloadsAndAnOldBuildGoesToTheStore()
    {
        using (Game game = new Game())
        {
            // The popups' manifest fails to download: the lost-connection panel.
            game.Server.FailNext = "/Popups/Popups";
            Tap(game, "HideFBPanelBtn");
            Tap(game, "ReloadBtn");
            game.Until(() => game.Received("users.join-to-game") == 2 && Touch.Find("HideFBPanelBtn") != null);
            // With the status forced to 101, opening the leaderboard shows the same panel, and
            // reloading rejoins a third time.
            game.Server.ForceStatus(101);
            Touch.Click("MobileMainMenu/LeaderBoardBtn");
            Tap(game, "ReloadBtn");
            game.Until(() => game.Received("users.join-to-game") == 3 && Touch.Find("HideFBPanelBtn") != null);

            // An error page instead of an answer shows the same panel.
            game.Server.FailNext = "/api";
            Touch.Click("MobileMainMenu/LeaderBoardBtn");
            Tap(game, "ReloadBtn");
            game.Until(() => game.Received("users.join-to-game") == 4 && Touch.Find("HideFBPanelBtn") != null);

            // A build older than the server takes: the update panel.
            game.Server.MinBuildVersion = "99";
            Restart();
            Tap(game, "GoToStoreBtn");
            Assert.StartsWith("market://details?id=", EngineHost.LastOpenedUrl);
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
