/*
 * Checks the loading screen: the bar starts at 0.03 and reaches 0.53 after half a second, a tap
 * made while it shows opens nothing, and after two seconds the saved coins, bills and high score
 * are on the menu.
 */
using Xunit;

public class LoadingTests {
	[Fact]
	public void TheMenuShowsTheSavedTotalsOnceLoadedAndTapsBeforeDoNothing () {
		using (Player player = new Player(false, "i\tCoin\t120", "i\tBill\t7", "i\tHighscore\t950")) {
			player.Do("tap OpenOptions");
			Assert.True(player.Shows("panelLoad"));
			Assert.Contains("loadingBar: 0.03", player.Screen);
			player.Do("wait 0.5");
			Assert.Contains("loadingBar: 0.53", player.Screen);
			player.Do("wait 1.5");
			Assert.False(player.Shows("panelLoad"));
			Assert.False(player.Shows("panelOptions"));
			Assert.Equal("120", player.Label("totalCoins[0]"));
			Assert.Equal("7", player.Label("totalBills[0]"));
			Assert.Equal("950", player.Label("highScoreIni"));
		}
	}
}
