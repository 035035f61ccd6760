/*
 * Drives a fresh Player through the menu, the shop and their panels, checking labels, which panels
 * are active, what the game printed and, in places, the prefs file itself. State is set up as
 * saved prefs lines. A player built by OnMenu has already taken today's reward and waited out the
 * loading screen. Restart runs a new game over the same file, so what comes back afterwards shows
 * what was saved. The android flag switches purchases, store prices and free coins onto their
 * store and rewarded-ad paths. One test calls CalculateAngle directly, with no scene.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The menu, the shop and their panels (jobs 2-10), the angle call (18) and what a restart keeps (19).
public class MenuTests {
	/// <summary>
	/// Put first in every OnMenu player's prefs, so those tests start as a returning player.
	/// </summary>
	const string NotFirstPlay = "s\tFirstPlay\tFalse";

	// The daily reward last taken that many days ago (0: today, so its panel stays away).
	static string RewardTaken (double days) {
		// Stored as UtcNow ticks minus the gap. For 1.5 days that is 1.5 × 864,000,000,000 =
		// 1,296,000,000,000 ticks earlier; the cast to long drops any fraction of a tick.
		return "s\tDailyRewardTime\t" + (DateTime.UtcNow.Ticks - (long)(days * TimeSpan.TicksPerDay));
	}

	// A returning player on the loaded menu.
	static Player OnMenu (bool android, params string[] saved) {
		// Two slots come before the caller's lines. OnMenu(false, "i\tCoin\t600") gives three
		// lines: NotFirstPlay, today's reward, then the coins.
		string[] lines = new string[saved.Length + 2];
		lines[0] = NotFirstPlay;
		lines[1] = RewardTaken(0);
		saved.CopyTo(lines, 2);
		Player player = new Player(android, lines);
		// Loading takes two seconds, as LoadingTests shows, and taps made before then do nothing,
		// so every OnMenu test starts here.
		player.Do("wait 2");
		return player;
	}

	/// <summary>
	/// Reads the z position of the scene's main camera, which is how the swipe test measures how
	/// far the view moved.
	/// </summary>
	static float CameraZ () {
		return Camera.main.transform.position.z;
	}

	/// <summary>
	/// A swipe right from Compact selects Coupe and moves the camera more than 5 units toward
	/// negative z. The locked Coupe shows its price of 500. Swiping back returns the camera to
	/// within 1 unit of where it started, and the unlocked Compact shows no price label.
	/// </summary>
	[Fact]
	public void SwipesMoveTheSelectionAndTheCameraAndShowALockedCarsPrice () {
		using (Player player = OnMenu(false)) {
			float z = CameraZ();
			Assert.Equal("Compact", player.Label("titleIni"));
			Assert.Contains("sound: Swap", player.Do("swipe right", "wait 1"));
			Assert.Equal("Coupe", player.Label("titleIni"));
			Assert.Equal("500", player.Label("carPrice"));
			Assert.True(z - CameraZ() > 5);
			Assert.Contains("sound: Swap", player.Do("swipe left", "wait 1"));
			Assert.Null(player.Label("carPrice"));
			Assert.True(Math.Abs(CameraZ() - z) < 1);
		}
	}

	/// <summary>
	/// On the locked Coupe, Next leaves panelInicio up; on the unlocked Compact it opens
	/// panelTienda in its place.
	/// </summary>
	[Fact]
	public void NextGoesToTheShopOnlyFromAnUnlockedCar () {
		using (Player player = OnMenu(false)) {
			player.Do("swipe right", "wait 1", "tap MMNext");
			Assert.True(player.Shows("panelInicio"));
			Assert.False(player.Shows("panelTienda"));
			player.Do("swipe left", "wait 1", "tap MMNext");
			Assert.True(player.Shows("panelTienda"));
			Assert.False(player.Shows("panelInicio"));
		}
	}

	/// <summary>
	/// 600 coins − 500 = 100. The third car costs 20 bills, so 25 − 20 = 5. Its "bills" label marks
	/// the currency. A null carPrice after each purchase shows that the car is unlocked.
	/// </summary>
	[Fact]
	public void BuyingACarPaysItsPriceInCoinsOrBills () {
		using (Player player = OnMenu(false, "i\tCoin\t600", "i\tBill\t25")) {
			player.Do("swipe right", "wait 1");
			Assert.Contains("sound: BuyClic", player.Do("tap MMBuyCar"));
			Assert.Equal("100", player.Label("totalCoins[0]"));
			Assert.Null(player.Label("carPrice"));
			player.Do("swipe right", "wait 1");
			Assert.Equal("20", player.Label("carPrice"));
			Assert.Equal("bills", player.Label("carBillPrice"));
			Assert.Contains("sound: BuyClic", player.Do("tap MMBuyCar"));
			Assert.Equal("5", player.Label("totalBills[0]"));
			Assert.Null(player.Label("carPrice"));
		}
	}

	/// <summary>
	/// 50 coins is short of 500 and 5 bills is short of 20. Each refusal is dismissed with "answer
	/// ok". Next on the still-locked third car does not open the shop, and both totals stay as they
	/// were.
	/// </summary>
	[Fact]
	public void ShortOfCoinsOrBillsACarOffersAPackAndStaysLocked () {
		using (Player player = OnMenu(false, "i\tCoin\t50", "i\tBill\t5")) {
			player.Do("swipe right", "wait 1");
			Assert.Contains("message: Not enough coins", player.Do("tap MMBuyCar"));
			player.Do("answer ok", "swipe right", "wait 1");
			Assert.Contains("message: Not enough bills", player.Do("tap MMBuyCar"));
			player.Do("answer ok", "tap MMNext");
			Assert.Equal("50", player.Label("totalCoins[0]"));
			Assert.Equal("5", player.Label("totalBills[0]"));
			Assert.Equal("20", player.Label("carPrice"));
			Assert.False(player.Shows("panelTienda"));
		}
	}

	/// <summary>
	/// A store that answers paid turns "answer yes" into 50 + 1000 = 1050 coins. The dialog's 450
	/// is 500 − 50. The car stays locked until bought, so carPrice still reads 500.
	/// </summary>
	[Fact]
	public void WithAStoreThatAnswersPaidTheOfferedPackIsBoughtAndItsCoinsAdded () {
		using (Player player = OnMenu(true, "i\tCoin\t50")) {
			AndroidInAppPurchaseManager.instance.AnswerPaidForTests(true);
			player.Do("swipe right", "wait 1");
			Assert.Contains("dialog: Not enough coins | You need 450 more coins. Buy a pack of 1000 coins for", player.Do("tap MMBuyCar"));
			player.Do("answer yes");
			Assert.Equal("1050", player.Label("totalCoins[0]"));
			Assert.Equal("500", player.Label("carPrice"));
		}
	}

	/// <summary>
	/// Shop labels carry index [1]. Nitro goes from 0 to 1 for 100 coins (1100 → 1000), and its
	/// next price is 250. The saved multiplier level 3 goes to 4 for 1000 coins, and its next price
	/// is 10 bills. The saved magnet level 4 goes to 5 for 10 bills (10 → 0). Level 5 of 5 disables
	/// that button.
	/// </summary>
	[Fact]
	public void UpgradesPayTheirPriceMoveTheBarAndTheLastLevelDisablesTheButton () {
		using (Player player = OnMenu(false, "i\tCoin\t1100", "i\tBill\t10", "i\tMagnet_0\t4", "i\tMultScore_0\t3")) {
			player.Do("tap MMNext", "tap MMUpgradeNitro");
			Assert.Equal("1000", player.Label("totalCoins[1]"));
			Assert.Equal("250", player.Label("nitroPrice"));
			Assert.Contains("1: nitro level 1/5", player.Screen);
			Assert.Contains("3: multiplier level 3/5", player.Screen);
			player.Do("tap MMUpgradeMultScore");
			Assert.Equal("0", player.Label("totalCoins[1]"));
			Assert.Equal("10", player.Label("multScorePrice"));
			Assert.Equal("bills", player.Label("multScoreBillPrice"));
			Assert.Contains("4: multiplier level 4/5", player.Screen);
			player.Do("tap MMUpgradeMagnet");
			Assert.Equal("0", player.Label("totalBills[1]"));
			Assert.Contains("5: magnet level 5/5", player.Screen);
			Assert.Contains("[MMUpgradeMagnet (disabled)]", player.Screen);
		}
	}

	/// <summary>
	/// Nitro saved at 6, past the last level of 5, shows the last price of 10. A tap prints no
	/// message or sound and leaves the 50 bills alone.
	/// </summary>
	[Fact]
	public void ASavedLevelPastTheLastShowsTheLastPriceAndATapBuysNothing () {
		using (Player player = OnMenu(false, "i\tBill\t50", "i\tNitro_0\t6")) {
			player.Do("tap MMNext");
			Assert.Equal("10", player.Label("nitroPrice"));
			string tapped = player.Do("tap MMUpgradeNitro");
			Assert.DoesNotContain("message:", tapped);
			Assert.DoesNotContain("BuyClic", tapped);
			Assert.Equal("50", player.Label("totalBills[1]"));
			Assert.Equal("10", player.Label("nitroPrice"));
		}
	}

	/// <summary>
	/// Buying the first mission costs 200 coins (250 → 50) and marks it done. After that one
	/// purchase the label reads 33% and the bar 0.33. The second mission costs more than 50. After
	/// a Restart and two seconds of loading, the done mark, 33% and 50 coins all come back.
	/// </summary>
	[Fact]
	public void MissionsPanelShowsTheGroupAndSellsAMissionThatStaysDone () {
		using (Player player = OnMenu(false, "i\tCoin\t250")) {
			player.Do("tap OpenMissions");
			Assert.Equal("Run 500 m in one race", player.Label("buyMissionLabelsMM[0]"));
			Assert.Equal("1", player.Label("numberArrowMissionsMM[0]"));
			Assert.Equal("0%", player.Label("progressLbMissionsMM"));
			Assert.Contains("sound: BuyClic", player.Do("tap MMBuyMission0"));
			Assert.Equal("50", player.Label("totalCoins[0]"));
			Assert.Equal("done", player.Label("symbolArrowMissionsMM[0]"));
			Assert.Equal("33%", player.Label("progressLbMissionsMM"));
			Assert.Contains("progressBarMissionsMM: 0.33", player.Screen);
			Assert.Contains("message: Not enough coins", player.Do("tap MMBuyMission1"));
			Assert.Equal("2", player.Label("numberArrowMissionsMM[1]"));
			player.Do("answer ok", "tap CloseMissions");
			Assert.False(player.Shows("panelMissions"));
			player.Restart();
			player.Do("wait 2", "tap OpenMissions");
			Assert.Equal("done", player.Label("symbolArrowMissionsMM[0]"));
			Assert.Equal("33%", player.Label("progressLbMissionsMM"));
			Assert.Equal("50", player.Label("totalCoins[0]"));
		}
	}

	/// <summary>
	/// With no saved lines this is a first play. The reward panel shows after loading with slot 0
	/// marked today, and collecting it adds 50 to 0 coins. A restart on the same day does not show
	/// the panel again. The count is read from the prefs file itself.
	/// </summary>
	[Fact]
	public void TheFirstDailyRewardAddsItsCoinsAndIsNotDueAfterARestart () {
		using (Player player = new Player(false)) {
			player.Do("wait 2");
			Assert.True(player.Shows("panelDailyReward"));
			Assert.Equal("today", player.Label("dailyRewardActiveIcon[0]"));
			player.Do("tap DoDailyReward");
			Assert.Equal("50", player.Label("totalCoins[0]"));
			Assert.False(player.Shows("panelDailyReward"));
			player.Restart();
			player.Do("wait 2");
			Assert.False(player.Shows("panelDailyReward"));
			Assert.Contains("i\tNumReward\t1", File.ReadAllLines(player.prefs));
		}
	}

	/// <summary>
	/// Taken 1.5 days ago with a count of 1: slot 1 is due, and it adds 100 to 0 coins. Taken 3
	/// days ago with a count of 3: no panel shows and the file's count is back to 0.
	/// </summary>
	[Fact]
	public void TheNextDailyRewardIsDueADayLaterAndTwoDaysAwayResetTheStreak () {
		using (Player player = new Player(false, RewardTaken(1.5), "i\tNumReward\t1")) {
			player.Do("wait 2");
			Assert.Equal("today", player.Label("dailyRewardActiveIcon[1]"));
			player.Do("tap DoDailyReward");
			Assert.Equal("100", player.Label("totalCoins[0]"));
		}
		using (Player player = new Player(false, RewardTaken(3), "i\tNumReward\t3")) {
			player.Do("wait 2");
			Assert.False(player.Shows("panelDailyReward"));
			Assert.Contains("i\tNumReward\t0", File.ReadAllLines(player.prefs));
		}
	}

	/// <summary>
	/// Options replaces the menu panel. Rate, feedback and leaderboard are checked only by the
	/// lines they print, and Close brings panelInicio back.
	/// </summary>
	[Fact]
	public void OptionsOpenAndCloseAndOfferRatingFeedbackAndTheLeaderboard () {
		using (Player player = OnMenu(false)) {
			player.Do("tap OpenOptions");
			Assert.True(player.Shows("panelOptions"));
			Assert.False(player.Shows("panelInicio"));
			Assert.Contains("rate us:", player.Do("tap OMRateUs"));
			Assert.Contains("mail: to support@studio.example", player.Do("tap OMSendFeedback"));
			Assert.Contains("leaderboard shown", player.Do("tap OMLeaderboard"));
			player.Do("tap CloseOptions");
			Assert.False(player.Shows("panelOptions"));
			Assert.True(player.Shows("panelInicio"));
		}
	}

	/// <summary>
	/// The ON and OFF labels swap, and an inactive label reads as null. With sound off, a swipe
	/// prints no "sound:" line, both before and after a restart.
	/// </summary>
	[Fact]
	public void SoundOffSilencesTheGameAndIsKeptAfterARestart () {
		using (Player player = OnMenu(false)) {
			player.Do("tap OpenOptions");
			Assert.Equal("sound on", player.Label("ON"));
			player.Do("tap MMSound");
			Assert.Equal("sound off", player.Label("OFF"));
			Assert.Null(player.Label("ON"));
			player.Do("tap CloseOptions");
			Assert.DoesNotContain("sound:", player.Do("swipe right", "wait 1"));
			player.Restart();
			Assert.DoesNotContain("sound:", player.Do("wait 2", "swipe right", "wait 1"));
			player.Do("tap OpenOptions");
			Assert.Equal("sound off", player.Label("OFF"));
		}
	}

	/// <summary>
	/// One tap moves from English to Spanish, and the mission text follows the new language. The
	/// next tap comes back to English.
	/// </summary>
	[Fact]
	public void ChangeLanguageCyclesAndTheMissionsFollow () {
		using (Player player = OnMenu(false)) {
			player.Do("tap OpenOptions");
			Assert.Equal("English", player.Label("language"));
			player.Do("tap MMChangeLanguage");
			Assert.Equal("Spanish", player.Label("language"));
			player.Do("tap CloseOptions", "tap OpenMissions");
			Assert.Equal("Corre 500 m en una carrera", player.Label("buyMissionLabelsMM[0]"));
			player.Do("tap CloseMissions", "tap OpenOptions", "tap MMChangeLanguage");
			Assert.Equal("English", player.Label("language"));
		}
	}

	/// <summary>
	/// The store panel opens over the menu and over the shop, and closing it returns to the panel
	/// it was opened from. Without android, each pack answers "Store not available". The totals
	/// with index [2] keep 70 and 3, and the coins ×2 and no-ads labels stay BUY.
	/// </summary>
	[Fact]
	public void TheStorePanelOpensOverMenuAndShopAndItsPurchasesGoUnpaid () {
		using (Player player = OnMenu(false, "i\tCoin\t70", "i\tBill\t3")) {
			player.Do("tap OpenCoinsAndBills");
			Assert.True(player.Shows("panelCoinsAndBills"));
			Assert.False(player.Shows("panelInicio"));
			player.Do("tap CloseCoinsAndBills");
			Assert.True(player.Shows("panelInicio"));
			player.Do("tap MMNext", "tap OpenCoinsAndBills");
			Assert.False(player.Shows("panelTienda"));
			foreach (string pack in new[] { "PackCoins0", "PackBills0", "GPCoinsx2", "MMNoAds" }) {
				Assert.Contains("message: Store not available", player.Do("tap " + pack));
			}
			Assert.Equal("70", player.Label("totalCoins[2]"));
			Assert.Equal("3", player.Label("totalBills[2]"));
			Assert.Equal("BUY", player.Label("coinsx2BuyCoins"));
			Assert.Equal("BUY", player.Label("noAdsBuyCoins"));
			player.Do("tap CloseCoinsAndBills");
			Assert.True(player.Shows("panelTienda"));
			Assert.False(player.Shows("panelCoinsAndBills"));
		}
	}

	/// <summary>
	/// On android with no store answer, the first coin and bill prices keep the BUY text.
	/// </summary>
	[Fact]
	public void OnAndroidTheStorePanelKeepsBuyWithoutAStore () {
		using (Player player = OnMenu(true)) {
			player.Do("tap OpenCoinsAndBills");
			Assert.Equal("BUY", player.Label("buyCoinsPrice[0]"));
			Assert.Equal("BUY", player.Label("buyBillsPrice[0]"));
		}
	}

	/// <summary>
	/// On desktop the tap adds 100 coins at once (5 → 105). On android it shows a rewarded ad
	/// tagged free-coins instead, and the 105 is checked only after one more second.
	/// </summary>
	[Fact]
	public void FreeCoinsAreGivenAtOnceOnDesktopAndAfterARewardedAdOnAndroid () {
		using (Player player = OnMenu(false, "i\tCoin\t5")) {
			player.Do("tap MMNext");
			Assert.Contains("sound: BuyClic", player.Do("tap MMFreeCoins"));
			Assert.Equal("105", player.Label("totalCoins[1]"));
		}
		using (Player player = OnMenu(true, "i\tCoin\t5")) {
			player.Do("tap MMNext");
			Assert.Contains("ad shown: incentivized free-coins", player.Do("tap MMFreeCoins"));
			player.Do("wait 1");
			Assert.Equal("105", player.Label("totalCoins[1]"));
		}
	}

	/// <summary>
	/// From (0,0,0) to (2,2,0) the rise and run are both 2, so atan(1) gives 45 degrees, compared
	/// to 3 decimal places.
	/// </summary>
	[Fact]
	public void GetAngleIsTheSlopeOfTheLineInDegrees () {
		Assert.Equal(45f, CalculateAngle.GetAngle(new Vector3(0, 0, 0), new Vector3(2, 2, 0)), 3);
	}

	/// <summary>
	/// Coupe costs 500 coins (600 → 100) and its first nitro level costs 100 more (→ 0). The third
	/// car costs 20 bills (25 → 5). After the restart the title is Coupe, the car Next was last
	/// tapped on, not the third car swiped to afterwards. Nitro levels are kept per car: Coupe
	/// shows 1, the third car 0.
	/// </summary>
	[Fact]
	public void BoughtCarsLevelsTotalsAndTheSelectionComeBackAfterARestart () {
		using (Player player = OnMenu(false, "i\tCoin\t600", "i\tBill\t25")) {
			player.Do("swipe right", "wait 1", "tap MMBuyCar", "tap MMNext", "tap MMUpgradeNitro", "tap MMBack");
			player.Do("swipe right", "wait 1", "tap MMBuyCar");
			player.Restart();
			player.Do("wait 2");
			Assert.Equal("0", player.Label("totalCoins[0]"));
			Assert.Equal("5", player.Label("totalBills[0]"));
			Assert.Equal("Coupe", player.Label("titleIni"));
			Assert.Contains("1: nitro level 1/5", player.Screen);
			Assert.Null(player.Label("carPrice"));
			player.Do("swipe right", "wait 1");
			Assert.Null(player.Label("carPrice"));
			Assert.Contains("0: nitro level 0/5", player.Screen);
		}
	}
}
