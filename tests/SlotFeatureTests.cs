/*
 * Slot feature tests that open a game as a level-20 returning player, steer the server's next reel
 * stops, click through the client and compare its texts, buttons and animators with the server's
 * player. Open builds the Game, lets an optional setup edit the server Player, clicks the game's
 * lobby icon and waits for the reels. Land picks reel stops from SlotConfig strips so that a
 * symbol lands in the top row of chosen reels; SpinIntoBonus adds queued bonus picks and spins. Me
 * and Balance read the server's player, so the header balance can be checked against the server.
 * Spins are counted by the server's users.sign_in_game requests.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class SlotFeatureTests
{
    // A returning device player of level 20 (every slot of that level open), in the lobby;
    // then the lobby icon of the game clicked, as the Player would, until its reels wait for a spin.
    private static Game Open(GameName name, Action<GameServer.Player> setup = null)
    {
        Game game = new Game();
        // setup runs on the server-side Player before the client signs in, so perks set there are
        // loaded with the game.
        game.Veteran(setup);
        game.Until(() => Touch.Find("FBConnectPanel") != null);
        Touch.Click("HideFBPanelBtn");
        // The veteran's 1 000 000 balance in the header shows the lobby has loaded the player.
        game.Until(() => Touch.Find("MobileHeaderCanvas(Clone)/Balance") != null && Game.Text("MobileHeaderCanvas(Clone)/Balance") == "1 000 000");
        // The click is sent straight to the icon's GameObject, since the icon is found by its
        // component and game name, not by a path.
        ExecuteEvents.Execute(Game.IconOf<MobileIcon>(name).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        // Ready once the engine exists, five Tile_05 objects are present and the spin button is
        // shown; a second's wait follows to let the reels settle.
        game.Until(() => SlotsEngine.Instance != null && Game.Count("Tile_05") == 5 && Touch.Find("SpinBtn") != null);
        game.Wait(1);
        return game;
    }

    // A spin that lands the bonus symbol on the reels given; the bonus's first pick wins, the second loses.
    private static void SpinIntoBonus(Game game, GameName name, params int[] reels)
    {
        Land(game, name, 12, reels);
        // Queued before the spin click, so the picks are in place when the bonus rounds are
        // played; queue order is pick order.
        game.Server.NextBonusPicks.Enqueue(true);
        game.Server.NextBonusPicks.Enqueue(false);
        Touch.Click("SpinBtn");
    }

    // Stops that show symbol in the top row of the reels given.
    private static void Land(Game game, GameName name, int symbol, params int[] reels)
    {
        // The GameName value, cast to int, indexes SlotConfig.All.
        GameServer.SlotConfig slot = GameServer.SlotConfig.All[(int)name];
        // Among the stops that show symbol on top where asked, the one with the fewest other special symbols.
        Func<int[], int, int, int> specials = (strip, c, k) => Enumerable.Range(0, 3).Count(r =>
            !(r == 0 && reels.Contains(c)) && strip[((k - r) % strip.Length + strip.Length) % strip.Length] >= 11);
        // specials counts, for strip c at stop k, the rows r = 0..2 showing a symbol of 11 or
        // more; row r shows strip[k - r] wrapped into range (length 10, k = 0, r = 2 gives index
        // 8), and the top row of a requested reel is not counted. Each requested reel keeps only
        // stops whose top symbol is the one asked for; other reels may use any stop. The fewest
        // specials wins, with ties going to the lowest k. If a requested strip never holds the
        // symbol, First throws.
        int[] stops = slot.Strips.Select((strip, c) => Enumerable.Range(0, strip.Length)
            .Where(k => !reels.Contains(c) || strip[k] == symbol).OrderBy(k => specials(strip, c, k)).First()).ToArray();
        // The server uses these stops for the next spin.
        game.Server.SetNextStops(stops);
    }

    private static GameServer.Player Me(Game game)
    {
        // Open's veteran is keyed by the device's unique identifier.
        return game.Server.WithState(s => s.Players[SystemInfo.deviceUniqueIdentifier]);
    }

    private static string Balance(Game game)
    {
        // Formats like the header, e.g. 1000000 becomes "1 000 000", so it can be compared with
        // the header text.
        return UtilsHelper.NumberWithSpaces(Me(game).Balance);
    }

    private static bool Interactable(string name)
    {
        // Throws if the object is missing or has no Selectable.
        return Touch.Find(name).GetComponent<UnityEngine.UI.Selectable>().interactable;
    }

    [Fact]
    public void MobileAutoSpinRunsUntilTurnedOff()
    {
        using (Game game = Open(GameName.Pirates))
        {
            Touch.Click("AutoSpinTgl");
            // Waits for at least three spins, then checks that the spin button is disabled while
            // auto spin runs.
            game.Until(() => game.Received("users.sign_in_game") >= 3);
            Assert.False(Interactable("SpinBtn"));
            Touch.Click("AutoSpinTgl");
            game.Until(() => Interactable("SpinBtn"));
            int spins = game.Received("users.sign_in_game");
            // Ten seconds with no new spin request show auto spin has stopped.
            game.Wait(10);
            Assert.Equal(spins, game.Received("users.sign_in_game"));
            Assert.Equal(Balance(game), Game.Text("MobileHeaderCanvas(Clone)/Balance"));

            // A popup breaks it: the big win turns the toggle off.
            Land(game, GameName.Pirates, 9, 0, 1, 2, 3, 4);
            Touch.Click("AutoSpinTgl");
            game.Until(() => Touch.Find("BigWinCollectBtn") != null);
            Assert.False(Touch.Find("AutoSpinTgl").GetComponent<UnityEngine.UI.Toggle>().isOn);
            Touch.Click("BigWinCollectBtn");
            game.Until(() => Interactable("SpinBtn"));
            game.Wait(5);
            // Only one spin followed the toggle, since the popup turned auto spin off.
            Assert.Equal(spins + 1, game.Received("users.sign_in_game"));
        }
    }

    private static string AutoText()
    {
        // Reads the first Text found under the button.
        return Touch.Find("AutoSpinBtn").GetComponentInChildren<UnityEngine.UI.Text>().text;
    }

    [Fact]
    public void WebAutoSpinCountPanel()
    {
        using (Game game = WebTests.Lobby())
        {
            ExecuteEvents.Execute(Game.IconOf<WebIcon>(GameName.Pirates).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            game.Until(() => SlotsEngine.Instance != null && Game.Count("Tile_05") == 5 && Touch.Find("ShowAutoSpinsBtn") != null);
            game.Wait(1);

            Touch.Click("ShowAutoSpinsBtn");
            // The panel opens at 100; a hundred clicks up stop at 990 and disable the add button,
            // a hundred down stop at 10 and disable the remove button.
            Assert.Equal("100", Game.Text("AutoSpinsCount"));
            for (int i = 0; i < 100; i++) Touch.Click("AddAutoSpinsBtn");
            Assert.Equal("990", Game.Text("AutoSpinsCount"));
            Assert.False(Interactable("AddAutoSpinsBtn"));
            for (int i = 0; i < 100; i++) Touch.Click("RemoveAutoSpinsBtn");
            Assert.Equal("10", Game.Text("AutoSpinsCount"));
            Assert.False(Interactable("RemoveAutoSpinsBtn"));

            // A plain spin closes the panel and keeps the floor; the pay table hides the panel's button.
            Touch.Click("SpinBtn");
            game.Until(() => Interactable("SpinBtn"));
            Touch.Click("ShowPayTableBtn");
            game.Wait(0.1f);
            // The pay table hides the auto-spins button until the player is back in the game.
            Assert.Null(Touch.Find("ShowAutoSpinsBtn"));
            Touch.Click("BackToGameBtn");
            Touch.Click("ShowAutoSpinsBtn");
            // The panel reopens at 10, so the floor set before the plain spin is kept.
            Assert.Equal("10", Game.Text("AutoSpinsCount"));
            Assert.False(Interactable("RemoveAutoSpinsBtn"));

            Touch.Click("AutoSpinBtn");
            Assert.Equal("STOP", AutoText());
            game.Until(() => game.Received("users.sign_in_game") == 4);
            // By the fourth spin request the counter reads 7, three below the 10 it started from.
            Assert.Equal("7", Game.Text("AutoSpinsCount"));
            Touch.Click("AutoSpinBtn");
            game.Until(() => Interactable("SpinBtn"));
            int spins = game.Received("users.sign_in_game");
            game.Wait(8);
            Assert.Equal(spins, game.Received("users.sign_in_game"));
            // Stopping auto spin also closes the count panel.
            Assert.Null(Touch.Find("AutoSpinsCount"));
        }
    }

    [Fact]
    public void PickBonusPlaysRoundsAndCollects()
    {
        using (Game game = Open(GameName.Pirates))
        {
            // The bonus symbol is landed on reels 0, 1 and 2.
            SpinIntoBonus(game, GameName.Pirates, 0, 1, 2);
            game.Until(() => Touch.Find("PiratesBonus(Clone)/Choice_2") != null);
            game.Wait(0.5f);
            // The slot camera is gone while the bonus scene is shown.
            Assert.False(Touch.Find("Pirates(Clone)/SlotCamera") != null);
            // Entering the bonus makes the first play-bonus-game request.
            Assert.Equal(1, game.Received("users.play-bonus-game"));

            // The round's data, read before the pick sends for the next round's.
            SlotBonus round = SlotBonus.Instance;
            Touch.Click("Choice_2");
            Assert.Equal("+" + round.Coins, Game.Text("Choice_2/Coins"));
            // The round's data decides each reveal: an unpicked choice shows its OtherCoins entry,
            // or "Game\nOver" when that entry is 0.
            Assert.Equal(round.OtherCoins[2] > 0 ? "+" + round.OtherCoins[2] : "Game\nOver", Game.Text("Choice_3/Coins"));
            // All choices are disabled straight after a pick.
            Assert.False(Interactable("Choice_0"));
            // Cleared coin texts mark the next round, which has made the second request and
            // enabled the choices again.
            game.Until(() => Game.Text("Choice_2/Coins") == "");
            Assert.Equal(2, game.Received("users.play-bonus-game"));
            Assert.True(Interactable("Choice_0"));

            Touch.Click("Choice_0");
            // The second queued pick loses, which ends the bonus.
            Assert.Equal("Game\nOver", Game.Text("Choice_0/Coins"));
            game.Until(() => Touch.Find("BonusWinPopup") != null);
            // "{0:n0}" groups digits by the current culture; with a comma separator 12345 becomes
            // "12,345" and then "12 345".
            Assert.Equal(string.Format("{0:n0}", SlotBonus.Instance.Result).Replace(',', ' '), Game.Text("BonusWinCoins"));
            Touch.Click("BonusWinPopup/CollectBtn");
            // The bonus scene is destroyed and the slot camera returns before the balance is
            // compared.
            game.Until(() => Touch.Find("PiratesBonus(Clone)") == null && Touch.Find("Pirates(Clone)/SlotCamera") != null);
            game.Until(() => Game.Text("MobileHeaderCanvas(Clone)/Balance") == Balance(game));
        }
    }

    [Fact]
    public void FullBulletsOpenTheBonusWhoseFifthWinEndsIt()
    {
        using (Game game = Open(GameName.WildWest, me => me.Perks[11] = new[] { new GameServer.PerkState { Count = 4 } }))
        {
            // The queued true pick below is the only one, as a single pick ends this bonus.
            Land(game, GameName.WildWest, 13, 1);
            game.Server.NextBonusPicks.Enqueue(true);
            Touch.Click("SpinBtn");
            // Waits until the server has created the bonus, then sets its Step to 4 so the
            // client's first pick is judged at that step.
            game.Until(() => Me(game).Bonus != null);
            game.Server.WithState(s => s.Players[SystemInfo.deviceUniqueIdentifier].Bonus.Step = 4);
            game.Until(() => Touch.Find("WildWestBonus(Clone)/Choice_4") != null);
            game.Wait(0.5f);

            Touch.Click("Choice_4");
            // The action is set as soon as the choice is clicked.
            Assert.Equal(Actions.LASTWIN, SlotBonus.Instance.Action);
            Assert.Equal("+" + SlotBonus.Instance.Coins, Game.Text("Choice_4/Coins"));
            game.Until(() => Touch.Find("BonusWinPopup") != null);
            // No further round is requested after the last win; the one request is the bonus's
            // start.
            Assert.Equal(1, game.Received("users.play-bonus-game"));
            Touch.Click("BonusWinPopup/CollectBtn");
            game.Until(() => Touch.Find("WildWest(Clone)/SlotCamera") != null && Game.Text("MobileHeaderCanvas(Clone)/Balance") == Balance(game));
        }
    }

    [Fact]
    public void ChicagoPerkBarFillsAndCollects()
    {
        // Two perk states drive the left and right bars: 19/20 with 5 000$ and 3/20 with 300.
        using (Game game = Open(GameName.Chicago, me => me.Perks[16] = new[]
        {
            new GameServer.PerkState { Count = 19, Money = 5000 }, new GameServer.PerkState { Count = 3, Money = 300 },
        }))
        {
            Assert.Equal("19/20", Game.Text("LeftToolbarText"));
            Assert.Equal("5 000$", Game.Text("LeftToolbarMoney"));
            Assert.Equal("3/20", Game.Text("RightToolbarText"));
            Land(game, GameName.Chicago, 13, 1);
            Touch.Click("SpinBtn");
            game.Until(() => Touch.Find("LeftToolbarPopup") != null);
            // The popup shows the filled bar's money: 5 000 before this spin, 5 100 after it.
            Assert.Equal("5 100 COINS", Game.Text("LeftToolbarDescription"));
            Assert.Equal("20/20", Game.Text("LeftToolbarText"));
            Touch.Click("LeftCollectBtn");
            Assert.Null(Touch.Find("LeftToolbarPopup"));
            // Collecting empties the left bar and its money; the right bar keeps 3/20.
            Assert.Equal("0/20", Game.Text("LeftToolbarText"));
            Assert.Equal("0$", Game.Text("LeftToolbarMoney"));
            Assert.Equal("3/20", Game.Text("RightToolbarText"));
            game.Until(() => Game.Text("MobileHeaderCanvas(Clone)/Balance") == Balance(game) && Interactable("SpinBtn"));
            // The wilds check runs on the same game after the balance has caught up.
            Wilds(game, GameName.Chicago);
        }
    }

    // Wilds on the first three reels' top row: the wilds show on those reels only.
    private static void Wilds(Game game, GameName name)
    {
        // Symbol 10 is landed in the top row of reels 0, 1 and 2.
        Land(game, name, 10, 0, 1, 2);
        Touch.Click("SpinBtn");
        game.Until(() => Touch.Find("Wilds_0") != null);
        Assert.NotNull(Touch.Find("Wilds_2"));
        // Wilds_2 is found but Wilds_3 is not, so wilds cover only the three reels landed.
        Assert.Null(Touch.Find("Wilds_3"));
    }

    [Fact]
    public void CandyBarFillsAndCollects()
    {
        using (Game game = Open(GameName.CreepyHalloween, me => me.Perks[20] = new[] { new GameServer.PerkState { Count = 19, Money = 5000 } }))
        {
            Assert.Equal("19/20", Game.Text("ToolbarCount"));
            // This bar puts the dollar sign first, unlike Chicago's "5 000$".
            Assert.Equal("$5 000", Game.Text("ToolbarMoney"));
            Land(game, GameName.CreepyHalloween, 13, 1);
            Touch.Click("SpinBtn");
            game.Until(() => Touch.Find("ToolbarPopup") != null);
            Assert.Equal("5 100", Game.Text("ToolbarDescription"));
            Assert.Equal("20/20", Game.Text("ToolbarCount"));
            Touch.Click("ToolbarPopup/CollectBtn");
            Assert.Null(Touch.Find("ToolbarPopup"));
            Assert.Equal("0/20", Game.Text("ToolbarCount"));
            game.Until(() => Game.Text("MobileHeaderCanvas(Clone)/Balance") == Balance(game) && Interactable("SpinBtn"));
            Wilds(game, GameName.CreepyHalloween);
        }
    }

    // The index of the card face a choice shows (-1 face down).
    private static int Card(ChicagoBonus bonus, int choice)
    {
        // IndexOf gives -1 when the choice's sprite is none of the card faces, which is how a
        // face-down card reads.
        return Array.IndexOf(bonus.CardsSprites, bonus.ChoicesBtn[choice].GetComponent<UnityEngine.UI.Image>().sprite);
    }

    [Fact]
    public void CardDuelDealsCardsByAction()
    {
        using (Game game = Open(GameName.Chicago))
        {
            SpinIntoBonus(game, GameName.Chicago, 0, 1, 2);
            // The exact dialog text marks the start of the player's turn.
            game.Until(() => Touch.Find("Dialog_1/Text") != null && Game.Text("Dialog_1/Text") == "Your turn.\nChoose 1 of 5 cards.");
            game.Until(() => Interactable("Choice_1"));
            // Single throws unless there is exactly one ChicagoBonus in the scene.
            ChicagoBonus bonus = UnityEngine.Object.FindObjectsOfType<ChicagoBonus>().Single();

            // WIN: the player's card beats the dealer's, which lies on another choice.
            int coins = SlotBonus.Instance.Coins;
            Touch.Click("Choice_1");
            game.Until(() => Game.Text("Choice_1/Coins") != "");
            // The dealer is the only choice other than 1 showing a face; Single throws if there is
            // not exactly one.
            int dealer = Enumerable.Range(0, 5).Single(i => i != 1 && Card(bonus, i) >= 0);
            // The check relies on the order of CardsSprites: the player's face index is at least 4
            // above the dealer's.
            Assert.True(Card(bonus, 1) >= Card(bonus, dealer) + 4);
            Assert.Contains(coins + "</color></b> coins.", Game.Text("Dialog_1/Text"));

            // The next round deals again; LOSE: the dealer's card is higher, then the win popup.
            game.Until(() => Interactable("Choice_0") && Enumerable.Range(0, 5).All(i => Card(bonus, i) < 0));
            Assert.Equal(2, game.Received("users.play-bonus-game"));
            // The text uses a typographic apostrophe and must match it exactly.
            Assert.Equal("Don’t try to cheat!\nChoose 1 of 5 cards.", Game.Text("Dialog_0/Text"));
            Touch.Click("Choice_0");
            game.Until(() => Enumerable.Range(0, 5).Count(i => Card(bonus, i) >= 0) == 2);
            // Range(1, 4) covers choices 1 to 4, leaving out the player's choice 0.
            dealer = Enumerable.Range(1, 4).Single(i => Card(bonus, i) >= 0);
            Assert.True(Card(bonus, dealer) >= Card(bonus, 0) + 4);
            game.Until(() => Touch.Find("BonusWinPopup") != null);
            Assert.Equal("Game\nOver", Game.Text("Choice_0/Coins"));
            Touch.Click("BonusWinPopup/CollectBtn");
            game.Until(() => Touch.Find("Chicago(Clone)/SlotCamera") != null);
        }
    }

    [Fact]
    public void PumpkinsShowTheirCoins()
    {
        using (Game game = Open(GameName.CreepyHalloween))
        {
            // This game's bonus is landed on reels 2, 3 and 4.
            SpinIntoBonus(game, GameName.CreepyHalloween, 2, 3, 4);
            game.Until(() => Touch.Find("CreepyHalloweenBonus(Clone)/Dialog") != null
                && Game.Text("CreepyHalloweenBonus(Clone)/Dialog") == "Choose one of the holiday pumpkins and have a look what's inside.");
            Assert.True(Interactable("Pumpkin_2/ItemBtn"));

            int coins = SlotBonus.Instance.Coins;
            Touch.Click("Pumpkin_2/ItemBtn");
            // The picked pumpkin shows its coins with space grouping, and its neighbour stays
            // empty.
            Assert.Equal("+" + UtilsHelper.NumberWithSpaces(coins), Game.Text("Pumpkin_2/Coins"));
            Assert.Equal("", Game.Text("Pumpkin_3/Coins"));
            game.Until(() => Game.Text("CreepyHalloweenBonus(Clone)/Dialog") == "Try again.");
            // The picked pumpkin stays disabled and the others can still be picked.
            Assert.False(Interactable("Pumpkin_2/ItemBtn"));
            Assert.True(Interactable("Pumpkin_0/ItemBtn"));

            Touch.Click("Pumpkin_0/ItemBtn");
            // This bonus writes "GAME\nOVER" in capitals, unlike the others' "Game\nOver".
            Assert.Equal("GAME\nOVER", Game.Text("Pumpkin_0/Coins"));
            game.Until(() => Touch.Find("BonusWinPopup") != null);
            Assert.Equal(2, game.Received("users.play-bonus-game"));
            Touch.Click("BonusWinPopup/CollectBtn");
            game.Until(() => Touch.Find("CreepyHalloween(Clone)/SlotCamera") != null);
            game.Until(() => Game.Text("MobileHeaderCanvas(Clone)/Balance") == Balance(game));
        }
    }

    // Two candies fly to the bar at once: their spin ends once, so auto spin spins once more.
    [Fact]
    public void TwoCandiesEndTheirSpinOnce()
    {
        using (Game game = Open(GameName.CreepyHalloween))
        {
            // The stops give at least two of the first perk's items, no line win and fewer than
            // three bonus symbols and scatters, so nothing interrupts auto spin.
            game.Server.SetNextStops(SlotTests.Stops(GameName.CreepyHalloween, r => r.PerkCounts[0] >= 2 && r.LineWin == 0 && r.BonusSymbols < 3 && r.Scatters < 3));
            Touch.Click("AutoSpinTgl");
            game.Until(() => game.Received("users.sign_in_game") >= 2);
            Touch.Click("AutoSpinTgl");
            game.Until(() => Interactable("SpinBtn"));
            game.Wait(3);
            // Exactly two spin requests: turning auto spin off after the second spin leaves no
            // third.
            Assert.Equal(2, game.Received("users.sign_in_game"));
        }
    }

    [Fact]
    public void WildsBulletsAndPayTablePages()
    {
        using (Game game = Open(GameName.WildWest, me => me.Perks[11] = new[] { new GameServer.PerkState { Count = 2 } }))
        {
            // The perk count of 2 shows as text and as two bullet objects among Bullets_0 to
            // Bullets_2.
            Assert.Equal("2", Game.Text("BulletsCountText"));
            Assert.Equal(2, Game.Count("Bullets_0") + Game.Count("Bullets_1") + Game.Count("Bullets_2"));
            Land(game, GameName.WildWest, 13, 1);
            Touch.Click("SpinBtn");
            // Landing on reel 1 raises the count from 2 to 3, shown by Bullets_2 and no Bullets_3.
            game.Until(() => Game.Text("BulletsCountText") == "3");
            Assert.NotNull(Touch.Find("Bullets_2"));
            Assert.Null(Touch.Find("Bullets_3"));
            game.Until(() => Interactable("SpinBtn"));

            // Pay table: three pages, the arrows stop at either end, back to the game.
            Touch.Click("ShowPayTableBtn");
            // A short wait for the pay table to build before its pages are looked up.
            game.Wait(0.1f);
            Assert.NotNull(Touch.Find("Page_0"));
            Assert.False(Interactable("PrevPage"));
            Touch.Click("NextPage");
            Touch.Click("NextPage");
            Assert.NotNull(Touch.Find("Page_2"));
            Assert.Null(Touch.Find("Page_0"));
            // Two clicks on NextPage reach the last page, which disables it.
            Assert.False(Interactable("NextPage"));
            Touch.Click("PrevPage");
            Assert.NotNull(Touch.Find("Page_1"));
            Assert.True(Interactable("NextPage") && Interactable("PrevPage"));
            Touch.Click("BackToGameBtn");
            Assert.Null(Touch.Find("PayTablePanel"));
            Assert.NotNull(Touch.Find("SpinBtn"));
        }
        // A second Game, opened after the first is disposed.
        using (Game game = Open(GameName.NightRiders))
        {
            Wilds(game, GameName.NightRiders);
        }
    }

    [Fact]
    public void TreeFlagAndMayaShowAWin()
    {
        // Each game runs in its own Game, which is disposed before the next opens.
        foreach (GameName name in new[] { GameName.Cats, GameName.Knights, GameName.Maya })
        {
            using (Game game = Open(name))
            {
                // Symbol 0 is landed on the first three reels; the wait needs a positive LastWin
                // on the server.
                Land(game, name, 0, 0, 1, 2);
                Touch.Click("SpinBtn");
                game.Until(() => Interactable("SpinBtn") && Me(game).LastWin > 0);
                SlotsEngine engine = SlotsEngine.Instance;
                if (engine is CatsEngine cats)
                {
                    Assert.True(cats.TreeAnim.GetBool("Show"));
                    // "#,##0" groups by the current culture, e.g. 1500 becomes "1,500" when the
                    // separator is a comma.
                    Assert.Equal(Me(game).LastWin.ToString("#,##0"), cats.TreeCoins.text);
                }
                if (engine is KnightsEngine knights)
                {
                    Assert.True(knights.FlagAnim.GetBool("Show"));
                    Assert.Equal(Me(game).LastWin.ToString("#,##0"), knights.FlagCoins.text);
                }
                // Maya shows its win only through the animator's "Win" flag, with no coin text to
                // check.
                if (engine is MayaEngine maya) Assert.True(maya.WinAnim.GetBool("Win"));
            }
        }
    }
}
