/*
 * Checks a first device start: each of the five startup requests is made once, and the Facebook
 * panel offers 25 000 coins. After "later", the lobby has one icon per game in SlotsOrder, level 1
 * and no coins until the 50 000 registration bonus is collected.
 */
using Xunit;

public class MobileStartTests
{
    [Fact]
    public void DeviceSignInEntersTheLobby()
    {
        using (Game game = new Game())
        {
            game.Until(() => Touch.Find("FBConnectPanel") != null);
            Assert.Equal("CONNECT\n+ 25 000 coins", Game.Text("ConnectToFBText"));
            Assert.Equal(1, game.Received("users.join-to-game"));
            Assert.Equal(1, game.Received("users.payment-products"));
            Assert.Equal(1, game.Received("users.get-daily-bonus-data"));
            Assert.Equal(1, game.Received("users.all-gifts"));
            Assert.Equal(1, game.Received("users.get-adds"));

            Touch.Click("HideFBPanelBtn");
            game.Until(() => Touch.Find("RegistrationBonus(Clone)/Coins") != null && Game.Text("RegistrationBonus(Clone)/Coins") != "");
            Assert.Equal(MenuModel.Instance.SlotsOrder.Length, Game.Count("MobileIcon(Clone)"));
            Assert.Equal("1", Game.Text("MobileHeaderCanvas(Clone)/Level"));
            Assert.Equal("0", Game.Text("MobileHeaderCanvas(Clone)/Balance"));
            // The popup writes the amount with a leading $ and a comma, while the header uses a
            // space separator.
            Assert.Equal("$50,000", Game.Text("RegistrationBonus(Clone)/Coins"));

            Touch.Click("RegistrationBonus(Clone)/CollectBtn");
            game.Until(() => Game.Text("MobileHeaderCanvas(Clone)/Balance") == "50 000");
            Assert.Null(Touch.Find("RegistrationBonus(Clone)"));
        }
    }
}
