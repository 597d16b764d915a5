/*
 * Plays the mobile wheel of fortune through the lobby, with the server choosing each stopping cell
 * through NextWheelIndex. OpenWheel signs in, collects the bonus and opens the wheel's start
 * popup. Spin sets the index, clicks, and waits for whatever element that outcome brings up. Ok
 * closes a win so the next spin can start. The tests read cell values, bankrupt marks, running
 * totals and wheel angles between those calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WheelTests
{
    private const string Wheel = "WheelOfFortune(Clone)/";

    // Signs in on the device, collects the registration bonus and opens the wheel from the lobby.
    private static string OpenWheel(Game game)
    {
        game.Until(() => Touch.Find("HideFBPanelBtn") != null);
        Touch.Click("HideFBPanelBtn");
        game.Until(() => Touch.Find("RegistrationBonus(Clone)/Coins") != null && Game.Text("RegistrationBonus(Clone)/Coins") != "");
        Touch.Click("RegistrationBonus(Clone)/CollectBtn");
        game.Until(() => Game.Text("MobileHeaderCanvas(Clone)/Balance") == "50 000" && Touch.Find("WoFPlayBtn") != null);
        // The wheel-game count is read before the wheel opens and returned, so callers can check
        // how many games the lobby offered.
        string count = Game.Text("WoFCountTxt");
        Touch.Click("WoFPlayBtn");
        game.Until(() => Touch.Find(Wheel + "StartPopup/PlayBtn") != null);
        return count;
    }

    // Spins with the server stopping on cell index; returns once the wheel stands still.
    private static void Spin(Game game, int index, string until)
    {
        // The server's index is set before the click, so the spin request answers with that cell.
        game.Server.NextWheelIndex = index;
        Touch.Click(Wheel + "SpinBtn");
        game.Until(() => Touch.Find(until) != null);
    }

    private static void Ok(Game game)
    {
        Touch.Click(Wheel + "OkBtn");
        game.Until(() => Touch.Find(Wheel + "SpinBtn") != null);
    }

    private static string Cell(int i)
    {
        return Game.Text(Wheel + "Wheel/Cell_" + i + "/Coins");
    }

    private static bool Bankrupt(int i)
    {
        // A cell's Image is enabled only while that cell is marked bankrupt.
        return Touch.Find(Wheel + "Wheel/Cell_" + i).GetComponent<Image>().enabled;
    }

    [Fact]
    public void WinCollectAndBackToTheLobby()
    {
        using (Game game = new Game())
        {
            Assert.Equal("1", OpenWheel(game));
            Touch.Click(Wheel + "StartPopup/TutorialBtn");
            Assert.NotNull(Touch.Find(Wheel + "TutorialPage_0"));

            Spin(game, 2, Wheel + "OkBtn");
            Assert.Equal(1, game.Received("users.wof-data"));
            Assert.Null(Touch.Find(Wheel + "TutorialPage_0"));
            // Cells are 18 degrees apart, so stopping on index 2 leaves the wheel at 36 degrees.
            Assert.Equal(36f, Touch.Find(Wheel + "Wheel").transform.localRotation.eulerAngles.z, 0);
            Assert.Equal("LAST WIN: 100$", Game.Text(Wheel + "LastWin"));

            Ok(game);
            Assert.NotNull(Touch.Find(Wheel + "TutorialPage_1"));
            Assert.Equal("TOTAL WIN: 100$", Game.Text(Wheel + "TotalWin"));
            // Winning on cell 2 marks cells 2 and 8 bankrupt, while cell 0 triples from 50 to 150.
            Assert.True(Bankrupt(2) && Bankrupt(8) && !Bankrupt(0));
            Assert.Equal("150", Cell(0));

            Touch.Click(Wheel + "CollectBtn");
            Assert.Equal("YOU WON\n100 COINS!", Game.Text(Wheel + "CollectPopup/WonCoins"));
            Touch.Click(Wheel + "CollectPopup/CollectAndExitBtn");
            game.Until(() => Touch.Find("WoFBuyBtn") != null && Touch.Find("WheelOfFortune(Clone)") == null
                && Game.Text("MobileHeaderCanvas(Clone)/Balance") == "50 100");
            Assert.Equal(1, game.Received("users.wof-collect"));
            Assert.Equal("0", Game.Text("WoFCountTxt"));
            Assert.Matches("^0[34]:[0-5][0-9]:[0-5][0-9]$", Game.Text("TimerPanel/WoFTime"));

            Touch.Click("WoFBuyBtn");
            game.Until(() => Touch.Find("WoFPanel") != null);
            Assert.NotNull(Touch.Find("WoFActiveBtn"));
        }
    }

    // Four wins on untouched cells: the hit type goes bankrupt, the others triple, the 1000 cell turns
    // into the jackpot from step 4; landing there pays the jackpot, counted up while the wheel turns.
    [Fact]
    public void CellsTripleThenTheJackpotCellPays()
    {
        using (Game game = new Game())
        {
            OpenWheel(game);
            Touch.Click(Wheel + "StartPopup/PlayBtn");
            // The wheel's jackpot is seeded in server state, and the label must show 60,000$
            // before spinning.
            game.Server.WithState(s => s.Jackpots[201] = 60000);
            game.Until(() => Game.Text(Wheel + "Jackpot") == "60,000$");

            Spin(game, 0, Wheel + "OkBtn");
            Ok(game);
            Assert.True(Bankrupt(0) && Bankrupt(6) && !Bankrupt(1));
            // After a win on cell 0, cell 1 triples from 75 to 225 and the 1000 cell becomes 3000.
            Assert.Equal("225", Cell(1));
            Assert.Equal("3000", Cell(5));
            for (int i = 1; i <= 3; i++)
            {
                Spin(game, i, Wheel + "OkBtn");
                Ok(game);
            }
            Assert.Equal("LAST WIN: 4,050$", Game.Text(Wheel + "LastWin"));
            Assert.Equal("TOTAL WIN: 5,225$", Game.Text(Wheel + "TotalWin"));
            // After four wins, on cells 0 to 3, the untouched cell 4 has tripled four times: 250 ×
            // 81 = 20250.
            Assert.Equal("20250", Cell(4));
            Assert.Equal("Jackpot", Cell(5));
            Assert.Equal("50", Cell(0));

            Spin(game, 5, Wheel + "Jackpot");
            game.Until(() => Game.Text(Wheel + "Jackpot") == "60,005$");
            // The jackpot popup pays the 60,000 jackpot plus the 5,225 won so far, which is
            // 65,225.
            game.Until(() => Touch.Find(Wheel + "JackpotPopup") != null && Game.Text(Wheel + "JackpotPopup/JackpotCoins") == "65,225$");
            Touch.Click(Wheel + "JackpotPopup/JackpotCollect");
            game.Until(() => Touch.Find("WoFBuyBtn") != null);
            // Adding 65 225 to the 50 000 bonus gives 115 225.
            game.Until(() => Game.Text("MobileHeaderCanvas(Clone)/Balance") == "115 225");
        }
    }

    // A lose offers another round while games are left, which resets the cells; with none left it
    // opens the offer on its wheel tab.
    [Fact]
    public void LoseTriesAgainWhileGamesLastThenOffers()
    {
        using (Game game = new Game())
        {
            OpenWheel(game);
            // Each player is given two wheel games, so the first lose still offers another round
            // and the second does not.
            game.Server.WithState(s => { foreach (var p in s.Players.Values) p.WheelCount = 2; });
            Touch.Click(Wheel + "StartPopup/PlayBtn");
            Spin(game, 0, Wheel + "OkBtn");
            Ok(game);
            Spin(game, 6, Wheel + "LosePopup");
            Touch.Click(Wheel + "LosePopup/TryAgainBtn");
            Assert.Null(Touch.Find(Wheel + "LosePopup"));
            Assert.False(Bankrupt(0));
            // Trying again resets the cells, with cell 1 back to 75 and no bankrupt marks, and the
            // total returns to 0.
            Assert.Equal("75", Cell(1));
            Assert.Equal("TOTAL WIN: 0$", Game.Text(Wheel + "TotalWin"));

            Spin(game, 1, Wheel + "OkBtn");
            Ok(game);
            Spin(game, 7, Wheel + "LosePopup");
            Touch.Click(Wheel + "LosePopup/TryAgainBtn");
            game.Until(() => Touch.Find("WoFPanel") != null);
            // Four spins were played, one wof-data request each.
            Assert.Equal(4, game.Received("users.wof-data"));
        }
    }

    // Five wins end the game: the last collects at once. Each spin stops on its cell's angle.
    [Fact]
    public void LastWinCollectsAndEachSpinStopsOnItsCell()
    {
        using (Game game = new Game())
        {
            OpenWheel(game);
            Touch.Click(Wheel + "StartPopup/PlayBtn");
            int[] cells = { 5, 0, 19, 14, 9 };
            foreach (int i in cells)
            {
                // Cell 9 is the fifth win, so it goes straight to the collect popup instead of the
                // OK button.
                Spin(game, i, i == 9 ? Wheel + "CollectPopup" : Wheel + "OkBtn");
                // Each stop must land within 0.3 degrees above the cell's angle, which is its
                // index times 18.
                Assert.InRange(Touch.Find(Wheel + "Wheel").transform.localRotation.eulerAngles.z, i * 18f, i * 18f + 0.3f);
                if (i != 9) Ok(game);
            }
            Assert.Equal("YOU WON\n16,675 COINS!", Game.Text(Wheel + "CollectPopup/WonCoins"));
            game.Until(() => game.Received("users.wof-collect") == 1);
        }
    }
}
