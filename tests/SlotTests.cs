/*
 * Drives the mobile slot screens end to end against the in-process game server. OpenSlot gets a
 * fresh device from sign-in to a loaded slot, raising the server's player level when the slot
 * needs it. Stops searches random reel positions, using the server's own SpinResult rules, until
 * one gives the wanted outcome. The tests queue those positions with SetNextStops, so each spin's
 * result is known before the button is pressed. Helpers count received requests before acting and
 * then wait for the count to grow, so a wait cannot be met by an earlier request.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SlotTests
{
    private const string Balance = "MobileHeaderCanvas(Clone)/Balance";

    // Signs in on the device, collects the registration bonus and clicks the lobby icon of the game.
    private static void OpenSlot(Game game, GameName name, bool signIn = true)
    {
        // Only the first slot opened on a fresh Game goes through sign-in. Later calls in the same
        // session pass false, because the panel and bonus are already gone.
        if (signIn)
        {
            game.Until(() => Touch.Find("FBConnectPanel") != null);
            Touch.Click("HideFBPanelBtn");
            game.Until(() => Touch.Find("RegistrationBonus(Clone)/Coins") != null && Game.Text("RegistrationBonus(Clone)/Coins") != "");
            Touch.Click("RegistrationBonus(Clone)/CollectBtn");
            // The balance label uses a space as the thousands separator; 50 000 is the
            // registration bonus credited to a new player.
            game.Until(() => Game.Text(Balance) == "50 000");
        }
        int level = SlotConfig.Levels[(int)name];
        // A slot whose required level is above the client's level stays locked, so both the server
        // player and the client model are raised before the icon is clicked.
        if (level > int.Parse(MenuModel.Instance.Level))
        {
            // The player has reached the slot's level; the lobby learns it from users.update-data.
            game.Server.WithState(s => { Player p = s.Players.Values.First(); p.Level = level; p.Experience = Server.LevelStart(level); });
            MenuModel.Instance.Level = level.ToString();
            // The count is taken before GetUpdatedData is called. Waiting for a larger count then
            // proves the answer to this request arrived, not an older one.
            int updates = game.Received("users.update-data");
            NetworkConnection.Instance.GetUpdatedData();
            game.Until(() => game.Received("users.update-data") > updates && MenuModel.Instance.OpenedSlots.Contains(name));
            game.Wait(0.5f);
        }
        // The icon is clicked through the EventSystem's pointer-click handler rather than
        // Touch.Click, because the icon is found by game name and not by path.
        ExecuteEvents.Execute(Game.IconOf<MobileIcon>(name).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        // The slot counts as loaded only when the engine exists, the loading screen is gone and
        // the spin button is present. The wait that follows lets the reels settle.
        game.Until(() => SlotsEngine.Instance != null && Touch.Find("SlotLoading") == null && Touch.Find("SpinBtn") != null);
        game.Wait(1);
    }

    // Stops of the slot whose spin (bet 5 a line) gives what is asked, found by the server's own rules.
    internal static int[] Stops(GameName name, Func<SpinResult, bool> wanted, bool free = false)
    {
        // Searches reel positions whose spin gives the wanted result. The seed of 1 makes the
        // search repeatable, so the same predicate always yields the same stops. Each strip gets
        // one index in its own length, and at most 200000 tries are made before the search gives
        // up with an exception.
        SlotConfig g = SlotConfig.All[(int)name];
        System.Random random = new System.Random(1);
        for (int i = 0; i < 200000; i++)
        {
            int[] stops = g.Strips.Select(s => random.Next(s.Length)).ToArray();
            // free selects the free-spin evaluation, and 5 is the per-line bet the tests always
            // play, so the predicate sees the same result the server will compute.
            if (wanted(SpinResult.Evaluate(g, stops, free, 5))) return stops;
        }
        throw new InvalidOperationException("no such stops");
    }

    // Spins at the stops given and waits until the reels have stopped and the spin button is back.
    private static void Spin(Game game, int[] stops)
    {
        // Queues the stops on the server before the click, so the next spin request is answered
        // with them.
        game.Server.SetNextStops(stops);
        int spins = game.Received("users.sign_in_game");
        Touch.Click("SpinBtn");
        // A spin is done when a new users.sign_in_game request has been received and the spin
        // button is interactable again, which happens only after the reels stop.
        game.Until(() => game.Received("users.sign_in_game") > spins && Touch.Find("SpinBtn").GetComponent<Button>().interactable);
    }

    private static int[,] ShownSymbols()
    {
        // Reads the engine's private _activeTiles grid by reflection, indexed [row, column]. The
        // copy of ids has the same shape, so it can be compared cell by cell with a SpinResult or
        // Window grid.
        Tile[,] tiles = (Tile[,])typeof(SlotsEngine).GetField("_activeTiles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SlotsEngine.Instance);
        int[,] ids = new int[tiles.GetLength(0), tiles.GetLength(1)];
        for (int r = 0; r < ids.GetLength(0); r++)
            for (int c = 0; c < ids.GetLength(1); c++) ids[r, c] = tiles[r, c].GetId();
        return ids;
    }

    private static int ServerBalance(Game game)
    {
        // Tests run with a single server player, so the first player in the state is the one
        // playing.
        return game.Server.WithState(s => s.Players.Values.First().Balance);
    }

    [Fact]
    public void OpenBetSpinWinAndBackToLobby()
    {
        using (Game game = new Game())
        {
            OpenSlot(game, GameName.Pirates);
            Assert.Equal(1, game.Received("users.info-by-slot"));
            Assert.NotNull(Touch.Find("MobileHeaderCanvas(Clone)/LobbyBtn"));
            Assert.Null(Touch.Find("MobileMainMenu"));
            // The starting bet is shown as 100 in total, while the spin request carries 5 a line.
            Assert.Equal("100", Game.Text("BetText"));

            Touch.Click("AddBetBtn");
            Touch.Click("AddBetBtn");
            // Two steps up from 100 reach 400, the highest bet, so the add button is disabled
            // there.
            Assert.Equal("400", Game.Text("BetText"));
            Assert.False(Touch.Find("AddBetBtn").GetComponent<Button>().interactable);
            for (int i = 0; i < 4; i++) Touch.Click("RemoveBetBtn");
            // Four steps down from 400 reach 20, the lowest bet, where the remove button is
            // disabled. Two steps up from 20 then return to 100, so the spin below plays the
            // starting bet.
            Assert.Equal("20", Game.Text("BetText"));
            Assert.False(Touch.Find("RemoveBetBtn").GetComponent<Button>().interactable);
            Touch.Click("AddBetBtn");
            Touch.Click("AddBetBtn");

            // A small line win with too few scatters or bonus symbols to start a feature keeps the
            // spin free of popups, so the win text and balance can be read directly.
            int[] stops = Stops(GameName.Pirates, r => r.LineWin > 0 && r.LineWin < 1000 && r.Scatters < 3 && r.BonusSymbols < 3);
            SpinResult result = SpinResult.Evaluate(SlotConfig.All[3], stops, false, 5);
            Spin(game, stops);
            Assert.Equal(5, (int)game.Server.RequestsOf("users.sign_in_game")[0].Data["bet_coins"]);
            game.Until(() => Game.Text("WinText") == result.LineWin.ToString("#,##0"));
            // The server balance is the bonus less the 100 total bet plus the line win. For
            // example, a win of 250 gives 50000 - 100 + 250 = 50150.
            Assert.Equal(50000 - 100 + result.LineWin, ServerBalance(game));
            // The same value formatted with commas, which are then replaced by spaces to match the
            // header label.
            Assert.Equal((50000 - 100 + result.LineWin).ToString("#,##0").Replace(',', ' '), Game.Text(Balance));
            // One spin at this bet is expected to fill the level bar to 20%.
            Assert.Equal("20%", Game.Text("ExpPercent"));
            int[,] shown = ShownSymbols();
            for (int c = 0; c < 5; c++)
                for (int r = 0; r < 3; r++) Assert.Equal(result.Cells[r, c], shown[r, c]);

            // Stops at the strips' start: the rows above wrap round to the strips' end.
            int[] first = { 0, 1, 0, 1, 0 };
            Spin(game, first);
            int[,] wrapped = SlotConfig.All[3].Window(first, false);
            shown = ShownSymbols();
            for (int c = 0; c < 5; c++)
                for (int r = 0; r < 3; r++) Assert.Equal(wrapped[r, c], shown[r, c]);

            Touch.Click("LobbyBtn");
            // Going back to the lobby sends users.update-data with exit_from_slot set, and the
            // wait needs both the lobby and that request.
            game.Until(() => Touch.Find("MobileMainMenu") != null && game.Received("users.update-data") > 0);
            Assert.True((bool)game.Server.RequestsOf("users.update-data").Last().Data["exit_from_slot"]);
            game.Wait(1);
            // After the exit, the slot's scene objects and the engine instance must all be gone.
            Assert.Null(Touch.Find("Pirates(Clone)"));
            Assert.Null(Touch.Find("MobileSlotInterface(Clone)"));
            Assert.Null(SlotsEngine.Instance);

            // The slots' manifest fails to download: the lost-connection popup.
            game.Server.FailNext = "/Games/Games";
            ExecuteEvents.Execute(Game.IconOf<MobileIcon>(GameName.Pirates).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            game.Until(() => Touch.Find("LostConnection(Clone)") != null);
        }
    }

    [Fact]
    public void BigWinCollectDoubleAndAd()
    {
        using (Game game = new Game())
        {
            OpenSlot(game, GameName.Pirates);
            // A line win of 1000 or more brings up the big-win popup, while the scatter and bonus
            // limits keep other features out of the way.
            int[] stops = Stops(GameName.Pirates, r => r.LineWin >= 1000 && r.Scatters < 3 && r.BonusSymbols < 3);
            int win = SpinResult.Evaluate(SlotConfig.All[3], stops, false, 5).LineWin;
            // The same stops are spun three times, and each round closes the popup with a
            // different button: Double, then Watch Ads, then Collect.
            for (int i = 0; i < 3; i++)
            {
                game.Server.SetNextStops(stops);
                Touch.Click("SpinBtn");
                game.Until(() => Touch.Find("BigWinPopup") != null && Game.Text("BigWinCoins") == win.ToString("#,##0"));
                Touch.Click(new[] { "BigWinDoubleBtn", "BigWinWatchAddsBtn", "BigWinCollectBtn" }[i]);
                game.Until(() => Touch.Find("BigWinPopup") == null && Touch.Find("SpinBtn").GetComponent<Button>().interactable);
            }
            // Across the three closings, exactly one payment preorder and one ad reward must have
            // been requested, plus one spin request per round.
            Assert.Equal(1, game.Received("users.payment-preorder"));
            Assert.Equal(1, game.Received("users.ads-reward"));
            Assert.Equal(3, game.Received("users.sign_in_game"));
        }
    }

    [Fact]
    public void FreeSpinsRunAndShowTheirWin()
    {
        using (Game game = new Game())
        {
            OpenSlot(game, GameName.Pirates);
            // Eleven outcomes are queued in order: the spin that awards 10 free spins, then ten
            // winning free spins evaluated with free set.
            game.Server.SetNextStops(Stops(GameName.Pirates, r => r.FreeSpinsWon == 10 && r.BonusSymbols < 3));
            for (int i = 0; i < 10; i++) game.Server.SetNextStops(Stops(GameName.Pirates, r => r.LineWin > 0 && r.Scatters < 3, true));
            Touch.Click("SpinBtn");
            game.Until(() => Touch.Find("FreeSpinStartPopup") != null);
            Assert.Equal("10", Game.Text("FreeSpinStartText"));
            // The balance is read after the trigger spin but before the free spins start. The
            // difference afterwards is exactly what the free spins paid.
            int balance = ServerBalance(game);
            Touch.Click("FreeSpinStartBtn");
            game.Until(() => Touch.Find("FreeSpinsWonPopup") != null);
            // 1 trigger spin plus 10 free spins gives 11 spin requests.
            Assert.Equal(11, game.Received("users.sign_in_game"));
            Assert.Equal((ServerBalance(game) - balance).ToString("#,##0"), Game.Text("FreeSpinsWonText"));
            Touch.Click("FreeSpinColectBtn");
            // The spin button's label returning to SPIN shows that free-spin mode has ended.
            game.Until(() => Touch.Find("FreeSpinsWonPopup") == null && Game.Text("SpinBtn/Text") == "SPIN");
        }
    }

    [Fact]
    public void LevelUpThenOpenGame()
    {
        using (Game game = new Game())
        {
            OpenSlot(game, GameName.Pirates);
            // Experience is set to 450 so that the experience from one more spin carries the
            // player into level 2.
            game.Server.WithState(s => { s.Players.Values.First().Experience = 450; });
            // A losing spin is used so that no win popup comes before the level-up popup.
            game.Server.SetNextStops(Stops(GameName.Pirates, r => r.LineWin == 0 && r.Scatters < 3 && r.BonusSymbols < 3));
            Touch.Click("SpinBtn");
            game.Until(() => Touch.Find("LevelUp(Clone)") != null);
            game.Wait(1);
            Assert.Equal("2", Game.Text("MobileHeaderCanvas(Clone)/Level"));
            game.Wait(0.5f);
            Touch.Click("LevelUp(Clone)/ContinueBtn");
            game.Until(() => Touch.Find("OpenGame(Clone)") != null);
            // Reaching level 2 must open FrozenQueen in the client model, which is what the
            // OpenGame popup announces.
            Assert.Contains(GameName.FrozenQueen, MenuModel.Instance.OpenedSlots);
        }
    }

    [Fact]
    public void MiniGamePopupFollowsTheSpinThatStartsIt()
    {
        using (Game game = new Game())
        {
            OpenSlot(game, GameName.Pirates);
            // The server marks the next spin as starting the mini game.
            game.Server.NextMiniGame = true;
            game.Server.SetNextStops(Stops(GameName.Pirates, r => r.LineWin == 0 && r.Scatters < 3 && r.BonusSymbols < 3));
            Touch.Click("SpinBtn");
            game.Until(() => Touch.Find("MiniGame(Clone)/CloseBtn") != null);
            // Once the popup is showing, the start flag is already cleared, which is why the next
            // spin below must not bring it up again.
            Assert.False(SlotElements.StartMiniGame);
            Touch.Click("MiniGame(Clone)/CloseBtn");
            game.Until(() => Touch.Find("MiniGame(Clone)") == null && Touch.Find("SpinBtn").GetComponent<Button>().interactable);
            Spin(game, Stops(GameName.Pirates, r => r.LineWin == 0 && r.Scatters < 3 && r.BonusSymbols < 3));
            Assert.Null(Touch.Find("MiniGame(Clone)"));
        }
    }

    [Fact]
    public void JackpotPopupInTheJackpotSlots()
    {
        // Each jackpot slot gets its own fresh Game, so every slot starts from sign-in.
        foreach (GameName name in new[] { GameName.Dragons, GameName.Elves, GameName.Farm, GameName.Vampires })
        {
            using (Game game = new Game())
            {
                OpenSlot(game, name);
                // The jackpot is read before the spin. The popup's counted-up amount must reach at
                // least this value.
                int jackpot = game.Server.Jackpots[(int)name];
                // All five reels showing the jackpot symbol is the jackpot outcome.
                game.Server.SetNextStops(Stops(name, r => r.JackpotReels == 5 && r.Scatters < 3 && r.BonusSymbols < 3));
                Touch.Click("SpinBtn");
                game.Until(() => Touch.Find("JackpotPopup") != null);
                // The count-up: 100 steps of 0.1 s.
                game.Wait(15);
                // The popup text uses spaces as thousands separators; they are removed before
                // parsing. The slot name is the failure message, so a failure shows which slot
                // failed.
                Assert.True(int.Parse(Game.Text("JackpotPopupText").Replace(" ", "")) >= jackpot, name.ToString());
                Touch.Click("JackpotPopupBtn");
                game.Until(() => Touch.Find("JackpotPopup") == null);
            }
        }
    }

    [Fact]
    public void EverySlotOpensSpinsAndStopsWhereTheServerSaid()
    {
        // Sorting by required level means each OpenSlot call raises the player at most to the next
        // slot's level, never lowering it for a later slot.
        GameName[] games = SlotConfig.All.Keys.Select(id => (GameName)id).OrderBy(g => SlotConfig.Levels[(int)g]).ToArray();
        // Console.Error is saved and pointed at a StringWriter while the slots run. The finally
        // block puts it back even when an assertion fails.
        TextWriter error = Console.Error;
        StringWriter log = new StringWriter();
        using (Game game = new Game())
        {
            try
            {
                Console.SetError(log);
                for (int i = 0; i < games.Length; i++)
                {
                    // Only the first slot signs in; every later slot is opened from the lobby of
                    // the same session.
                    OpenSlot(game, games[i], i == 0);
                    SlotConfig g = SlotConfig.All[(int)games[i]];
                    // The filter also excludes five jackpot reels, since jackpot slots are in the
                    // list and a jackpot popup would block the spin button.
                    int[] stops = Stops(games[i], r => r.LineWin > 0 && r.LineWin < 1000 && r.Scatters < 3 && r.BonusSymbols < 3 && r.JackpotReels < 5);
                    Spin(game, stops);
                    // Window(stops, false) gives the grid the reels must show for these stops in a
                    // normal, non-free spin.
                    int[,] shown = ShownSymbols(), cells = g.Window(stops, false);
                    for (int c = 0; c < 5; c++)
                        for (int r = 0; r < 3; r++) Assert.True(cells[r, c] == shown[r, c], games[i] + " reel " + c);
                    Touch.Click("LobbyBtn");
                    // The next slot is opened only once the lobby is back and the engine instance
                    // is gone.
                    game.Until(() => Touch.Find("MobileMainMenu") != null && SlotsEngine.Instance == null);
                    game.Wait(1);
                }
            }
            finally
            {
                Console.SetError(error);
            }
        }
        // Any exception text written to standard error by any slot fails the test after the game
        // is disposed.
        Assert.DoesNotContain("Exception", log.ToString());
    }

    // Farm's last reel waits for the others and, on a win, accelerates; no acceleration sound is set.
    [Fact]
    public void AcceleratedLastReelStopsWithoutItsSound()
    {
        using (Game game = new Game())
        {
            OpenSlot(game, GameName.Farm);
            // Acceleration is forced on the engine before the spin, so the final reel takes the
            // accelerated path.
            SlotsEngine.Instance.MovementType = MoveType.DefaultWithAcceleration;
            int[] stops = Stops(GameName.Farm, r => r.LineWin > 0 && r.LineWin < 1000 && r.Scatters < 3 && r.JackpotReels < 5);
            Spin(game, stops);
            int[,] shown = ShownSymbols(), cells = SlotConfig.All[(int)GameName.Farm].Window(stops, false);
            // Only column 4, the last reel, is compared: it is the one that accelerates.
            for (int r = 0; r < 3; r++) Assert.Equal(cells[r, 4], shown[r, 4]);
        }
    }

    [Fact]
    public void TooFewCoinsOpensNoMoreMoney()
    {
        using (Game game = new Game())
        {
            OpenSlot(game, GameName.Pirates);
            // 99 coins is less than the 100 total bet, so the spin is refused on the client
            // without a request to the server.
            MenuModel.Instance.Balance = 99;
            Touch.Click("SpinBtn");
            game.Until(() => Touch.Find("NoMoreMoney(Clone)") != null);
            Assert.Equal(0, game.Received("users.sign_in_game"));
            // The button remains usable after the refusal.
            Assert.True(Touch.Find("SpinBtn").GetComponent<Button>().interactable);
        }
    }
}
