/*
 * Tests for the running game, driven through a Player harness that takes scripted commands
 * ("wait", "tap", "swipe", "key", "answer", "background", "foreground"), reports what was printed,
 * and exposes the screen text and labels, while the tests also read and change the game's
 * singletons directly. Each test builds its own Player from tab-separated saved entries inside a
 * using block, and Restart is used to check what survived on disk. The helpers enter a run (Play),
 * read the screen (Score, Line), map positions to lanes (Lane, Clear) and steer the car (Drive).
 * Drive only acts once Play has started the run, because it waits for isPlaying and for the car to
 * sit centred in a lane.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RunTests {
	// A player past the first play and the tutorial, with today's daily reward taken.
	static string[] Saved (params string[] more) {
		// Entries passed in are appended after the three defaults.
		return new[] { "s\tFirstPlay\tFalse", "s\tTutorial\tFalse", "s\tDailyRewardTime\t" + DateTime.UtcNow.Ticks }.Concat(more).ToArray();
	}

	// From the menu into a run, until the intro is over and the pause button works.
	static void Play (Player p) {
		// With FirstPlay False, MMNext leads to the shop, and MMPlay starts the run from there.
		p.Do("wait 2", "tap MMNext", "tap MMPlay");
		// The run counts as started once the pause button's text "[GPPause]" appears, within 10.
		Assert.True(p.WaitFor(() => p.Screen.Contains("[GPPause]"), 10));
	}

	static int Score (Player p) {
		// int.Parse throws on a missing or non-numeric label, so a missing score fails the test.
		return int.Parse(p.Label("score"));
	}

	// The screen's line for that name, without the name.
	static string Line (Player p, string name) {
		// On no match, Groups[1].Value is the empty string; ".*" stops at the end of the line.
		return Regex.Match(p.Screen, "  " + Regex.Escape(name) + ": (.*)").Groups[1].Value;
	}

	static int Lane (float x) {
		// Lanes are x divided by laneWidth, rounded: x = -0.95 laneWidth gives lane -1, and 0.4
		// laneWidth gives 0, so the middle lane is 0.
		return Mathf.RoundToInt(x / PatternSystem.instance.laneWidth);
	}

	// How far the lane is clear ahead of the car: metres to the nearest obstacle, 2.5 for a police car
	// coming up from less than 'behind' metres.
	static float Clear (int lane, Controller car, float behind, out Item.ItemType type) {
		// Gap starts at 99, which is the result when nothing is found; type stays Bus unless an
		// obstacle sets it.
		float front = car.GetBoxMax().z, back = car.GetBoxMin().z, gap = 99;
		type = Item.ItemType.Bus;
		foreach (Item item in PatternSystem.instance.GetActiveItems())
			if (item.type >= Item.ItemType.Low && Lane(item.transform.position.x) == lane && item.GetBoxMax().z > back - 0.5f && item.GetBoxMin().z - front < gap) {
				gap = item.GetBoxMin().z - front;
				type = item.type;
			}
		foreach (ControllerEnemyRandom police in GameController.instace.GetEnemyRandomController())
			if (police.gameObject.activeSelf && !police.isAvailable() && Lane(police.transform.position.x) == lane && police.GetBoxMax().z > back - behind && police.GetBoxMin().z < front + 2 && gap > 2.5f) {
				gap = 2.5f;
				type = Item.ItemType.Bus;
			}
		return gap;
	}

	// Plays as a careful player reading the road: out of a lane with an obstacle coming into a clearer
	// lane beside it (or toward a bill), else under a high barrier or over a low one.
	static void Drive (Player p, float seconds, Func<bool> until = null) {
		// One step per 0.1 s, so Drive(p, 8) takes up to 80 steps; 'until' is checked before each
		// step.
		for (int f = 0; f < seconds * 10 && (until == null || !until()); f++) {
			Controller car = GameController.instace.GetPlayerController();
			int lane = car == null ? 0 : Lane(car.transform.position.x);
			// The car must be within 0.01 of its lane's centre, so no swipe is sent while a lane
			// change is still under way.
			if (car != null && GameAttribute.gameAttribute.isPlaying && Mathf.Abs(car.transform.position.x - lane * PatternSystem.instance.laneWidth) < 0.01f) {
				// True for a bill in lane l whose near end is more than 2 m past the car's front
				// and less than d.
				Func<int, float, bool> bill = (l, d) => PatternSystem.instance.GetActiveItems().Any(i => i.type == Item.ItemType.Bill
					&& Lane(i.transform.position.x) == l && i.GetBoxMin().z > car.GetBoxMax().z + 2 && i.GetBoxMin().z < car.GetBoxMax().z + d);
				Item.ItemType type, other;
				// Own lane looks 5 m back for police; neighbours look 15 m back, so a police car
				// coming up blocks a change into its lane.
				float gap = Clear(lane, car, 5, out type);
				// With the road clear for now (or a bill before the obstacle), move only toward a bill; else into a
				// lane clear further on, unless it is too late to change lanes.
				bool far = gap >= 25 || gap >= 14 && bill(lane, gap);
				// Example: gap 10 gives best = max(10, 6) + 6 = 16, so a neighbour must be clear
				// beyond 16 m; gap 3 gives 12; gap 2 gives 999, so no lane qualifies. With far,
				// the 25 threshold plus the bill check only lets the car move toward a bill.
				float best = far ? 25 : gap < 2.5f ? 999 : Mathf.Max(gap, 6) + 6;
				string move = null;
				// Left is tried first; right replaces it only when strictly clearer.
				foreach (int next in new[] { lane - 1, lane + 1 })
					if (next >= -1 && next <= 1 && Clear(next, car, 15, out other) > best && (!far || bill(next, 25))) {
						best = Clear(next, car, 15, out other);
						move = next < lane ? "left" : "right";
					}
				// Ducking is for a High obstacle within 4 m, and jumping for a Low one between 2
				// and 3.1 m. Neither is done if a lane change was chosen.
				if (move == null && type == Item.ItemType.High && gap < 4) move = "down";
				if (move == null && type == Item.ItemType.Low && gap < 3.1f && gap >= 2) move = "up";
				if (move != null) p.Do("swipe " + move);
			}
			p.Do("wait 0.1");
		}
	}

	static bool PoliceRunning () {
		// Same running test as in Clear: the object is active and isAvailable is false.
		return GameController.instace.GetEnemyRandomController().Any(e => e.gameObject.activeSelf && !e.isAvailable());
	}

	[Fact]
	public void AFirstPlayRunsTheIntroThenTheTutorialAndSpeedsUpWithPoliceJoining () {
		// No FirstPlay or Tutorial entries, so the game treats this as a first play.
		using (Player p = new Player(false, "s\tDailyRewardTime\t" + DateTime.UtcNow.Ticks)) {
			// On a first play, MMNext goes straight to the run, not to the shop.
			p.Do("wait 2", "tap MMNext");
			Assert.True(p.Shows("panelPlay"));
			Assert.False(p.Shows("panelTienda"));
			Assert.Contains("sound: InicioDerrape", p.Do("wait 4"));
			Assert.False(p.Shows("panelTienda"));
			Assert.Equal("0", p.Label("score"));
			Assert.True(p.WaitFor(() => p.Label("tutorialSteps[0]") != null, 10));
			Assert.Equal("Swipe left", p.Label("tutorialSteps[0]"));
			int score = Score(p);
			p.Do("wait 2");
			// About 10 points per second at the start.
			Assert.InRange(Score(p) - score, 19, 21);
			Assert.True(p.WaitFor(() => p.Label("coins") != "0", 10));
			Assert.True(p.WaitFor(PoliceRunning, 20));
			// A police car overtakes beside the player: move over once it is gone.
			Assert.True(p.WaitFor(() => !PoliceRunning(), 20));
			p.Do("swipe left", "wait 1");
			Assert.Null(p.Label("tutorialSteps[0]"));
			Assert.Equal("Swipe right", p.Label("tutorialSteps[1]"));
			Assert.True(p.WaitFor(() => GameAttribute.gameAttribute.speed > 10, 40));
			score = Score(p);
			p.Do("wait 2");
			// Once speed is above 10, 2 s give 20 to 22 points.
			Assert.InRange(Score(p) - score, 20, 22);
			Assert.False(p.Shows("panelSaveMe"));
		}
	}

	[Fact]
	public void PauseAndTheBackgroundFreezeTheRunUntilTheCountdownIsOver () {
		using (Player p = new Player(false, Saved())) {
			Play(p);
			Drive(p, 1);
			string score = p.Label("score");
			p.Do("tap GPPause");
			// The buildings line is taken as a snapshot; it must not change while paused.
			string buildings = Line(p, "buildings");
			p.Do("wait 2");
			Assert.Equal(buildings, Line(p, "buildings"));
			Assert.True(p.Shows("panelPause"));
			Assert.False(p.Shows("panelPlay"));
			Assert.Contains("sound: CountDown", p.Do("tap GPResume"));
			Assert.True(p.Shows("countDownAnim"));
			// After 3.5 s of countdown the score is unchanged, and by 4 s it has grown.
			p.Do("wait 3.5");
			Assert.Equal(score, p.Label("score"));
			p.Do("wait 0.5");
			Assert.True(Score(p) > int.Parse(score));

			Drive(p, 1);
			score = p.Label("score");
			p.Do("background", "wait 2");
			Assert.Equal(score, p.Label("score"));
			p.Do("foreground");
			Assert.True(p.Shows("countDownAnim"));
			p.Do("wait 3.5");
			Assert.Equal(score, p.Label("score"));
			p.Do("wait 0.5");
			Assert.True(Score(p) > int.Parse(score));

			// A bus beside the car, its near end behind the car's front, is still on the road view.
			Controller car = GameController.instace.GetPlayerController();
			// A car in the middle lane gets the bus in the right lane; otherwise the bus goes in
			// the middle lane.
			int beside = Lane(car.transform.position.x) == 0 ? 1 : 0;
			// An inactive bus is taken from the pool, so enabling it puts a new obstacle on the
			// road.
			Item bus = PatternSystem.instance.items.Select(o => o.GetComponent<Item>()).First(i => i.type == Item.ItemType.Bus && !i.itemActive);
			bus.transform.position = new Vector3(beside * PatternSystem.instance.laneWidth, 0, car.transform.position.z);
			bus.Enable();
			// The lane's screen line shows the bus at a negative distance.
			Assert.Matches("Bus -[1-9]", Line(p, beside == 1 ? "right" : "middle"));
		}
	}

	[Fact]
	public void TheFirstReviveIsFreeAndShortOfBillsTheNextOffersBillsThenEndsTheRun () {
		using (Player p = new Player(false, Saved())) {
			Play(p);
			// Left undriven, the car crashes within 10 s.
			Assert.True(p.WaitFor(() => p.Shows("panelSaveMe"), 10));
			Assert.Equal("FREE", p.Label("saveMeCostBills"));
			p.Do("tap GPSaveMe");
			Assert.True(p.Shows("panelPlay"));
			Assert.False(p.Shows("panelSaveMe"));
			int score = Score(p);
			p.Do("wait 1");
			Assert.True(Score(p) > score);

			Assert.True(p.WaitFor(() => p.Shows("panelSaveMe"), 20));
			Assert.Equal("1", p.Label("saveMeCostBills"));
			Assert.Equal("0", p.Label("saveMeTotalBills"));
			// Short by more than the largest pack: nothing is offered and the countdown runs on.
			GameAttribute.gameAttribute.saveMeCount = 200;
			float fill = GUIControllerGP.instance.saveMeCountDown.fillAmount;
			Assert.DoesNotContain("message", p.Do("tap GPSaveMe", "wait 0.5"));
			Assert.True(GUIControllerGP.instance.saveMeCountDown.fillAmount < fill);
			GameAttribute.gameAttribute.saveMeCount = 0;
			Assert.Contains("message: Not enough bills", p.Do("tap GPSaveMe"));
			string left = p.Label("saveMeCountDownText");
			// The countdown text stays the same while the message is open.
			p.Do("wait 5");
			Assert.Equal(left, p.Label("saveMeCountDownText"));
			Assert.True(p.Shows("panelSaveMe"));
			// Dismissing the message with the countdown over ends the run.
			p.Do("answer ok", "wait 1");
			Assert.True(p.Shows("panelScore"));
		}
	}

	[Fact]
	public void ARevivePaysWithSavedBillsFirstThenWithTheRunsBills () {
		// UsedSaveMe True removes the free revive, and 2 bills are saved.
		using (Player p = new Player(false, Saved("i\tBill\t2", "s\tUsedSaveMe\tTrue"))) {
			Play(p);
			Assert.True(p.WaitFor(() => p.Shows("panelSaveMe"), 10));
			Assert.Equal("1", p.Label("saveMeCostBills"));
			Assert.Equal("2", p.Label("saveMeTotalBills"));
			p.Do("tap GPSaveMe");
			// The first revive's cost of 1 comes from the saved bills, leaving the run's count at
			// 0.
			Assert.Equal("0", p.Label("bills"));
			// Drive for up to 80 s until a bill is picked up.
			Drive(p, 80, () => p.Label("bills") != "0");
			Assert.Equal("1", p.Label("bills"));

			Assert.True(p.WaitFor(() => p.Shows("panelSaveMe"), 20));
			Assert.Equal("2", p.Label("saveMeCostBills"));
			// The total of 2 is the 1 saved bill left plus the 1 from the run.
			Assert.Equal("2", p.Label("saveMeTotalBills"));
			p.Do("tap GPSaveMe");
			Assert.Equal("0", p.Label("bills"));
			p.Restart();
			p.Do("wait 2");
			// After the second revive and a restart, the saved total is 0, so both bills were
			// spent.
			Assert.Equal("0", p.Label("totalBills[0]"));
		}
	}

	[Fact]
	public void TheScoreScreenCountsUpTheRunAndSavesANewHighScoreAndTheTotals () {
		using (Player p = new Player(false, Saved("i\tHighscore\t10", "i\tCoin\t100", "i\tBill\t5"))) {
			Play(p);
			Drive(p, 8);
			Assert.True(p.WaitFor(() => p.Shows("panelSaveMe"), 20));
			// The save-me panel stays up for at least 2 s without an answer, then gives way to the
			// score by 3.5 s.
			p.Do("wait 2");
			Assert.True(p.Shows("panelSaveMe"));
			p.Do("wait 1.5");
			Assert.True(p.Shows("panelScore"));
			p.Do("wait 4");
			GameAttribute run = GameAttribute.gameAttribute;
			// The final score is the run's distance truncated to an integer.
			string score = "" + (int)run.distance;
			Assert.Equal(score, p.Label("finalScore"));
			// A new high score is shown with a colour suffix.
			Assert.Equal(score + " (RGBA(1.000, 0.922, 0.016, 1.000))", Line(p, "highScore"));
			Assert.Equal("" + run.coin, p.Label("finalCoins"));
			Assert.NotEqual("0", p.Label("finalCoins"));
			// Index 3 of the totals shows the saved amount plus what the run gained.
			Assert.Equal("" + (100 + run.coin), p.Label("totalCoins[3]"));
			Assert.Equal("" + (5 + run.bill), p.Label("totalBills[3]"));

			// Replay goes the way of the menu's Next: to the shop, then into a run.
			p.Do("tap GPReplay");
			Assert.True(p.Shows("panelTienda"));
			p.Do("tap MMPlay");
			// Undriven, the run ends through a crash and an unanswered save-me within 30 s.
			Assert.True(p.WaitFor(() => p.Shows("panelScore"), 30));
			p.Do("wait 4");
			string coins = p.Label("totalCoins[3]"), bills = p.Label("totalBills[3]"), high = p.Label("highScore");
			p.Do("tap GPHome");
			Assert.True(p.Shows("panelInicio"));
			Assert.Equal(coins, p.Label("totalCoins[0]"));

			// After a restart, the high score and totals read back as saved.
			p.Restart();
			p.Do("wait 2");
			Assert.Equal(high, p.Label("highScoreIni"));
			Assert.Equal(coins, p.Label("totalCoins[0]"));
			Assert.Equal(bills, p.Label("totalBills[0]"));
		}
	}

	[Fact]
	public void AScoreBelowTheHighScoreKeepsTheHighScoreAndItsColour () {
		using (Player p = new Player(false, Saved("i\tHighscore\t100000"))) {
			Play(p);
			Assert.True(p.WaitFor(() => p.Shows("panelScore"), 20));
			p.Do("wait 4");
			// A score that is not a new high score shows the saved value with no colour suffix.
			Assert.Equal("100000", Line(p, "highScore"));
			p.Do("tap GPNext");
			Assert.True(p.Shows("panelInicio"));
			Assert.Equal("100000", p.Label("highScoreIni"));
		}
	}

	[Fact]
	public void OnAndroidThePlayerIsSignedInShownAdsOnTheMenuAndRemindedAway () {
		// The first argument is true in the Android tests; a saved high score of 3000 unlocks one
		// achievement but not the other.
		using (Player p = new Player(true, Saved("i\tHighscore\t3000"))) {
			Assert.Contains("google play: signed in as local player", p.Printed);
			Assert.Contains("achievement unlocked: achievement_slow_fiance", p.Printed);
			Assert.DoesNotContain("achievement_regular_fiance", p.Printed);
			Assert.Contains("ad shown: interstitial main-menu", p.Do("wait 1"));
			// The interstitial comes again only after more than 25 s.
			Assert.DoesNotContain("ad shown", p.Do("wait 25"));
			Assert.Contains("ad shown: interstitial main-menu", p.Do("wait 10"));
			Assert.Contains("ad shown: interstitial main-menu", p.Do("tap MMGift"));

			// Splitting on the phrase gives one piece more than its count, so this counts seven
			// scheduled notifications.
			Assert.Equal(7, p.Do("background").Split("notification scheduled").Length - 1);
			p.Do("foreground");
			// Coming back to the foreground clears the scheduled notifications.
			Assert.Empty(AndroidNotificationManager.scheduled);
			Assert.Contains("dialog: Quit", p.Do("key escape"));
			string quit = p.Do("answer yes");
			Assert.Contains("notification scheduled", quit);
			Assert.Contains("application quits", quit);
		}
	}

	[Fact]
	public void OnAndroidANewHighScoreGoesToTheLeaderboardAndAnInterstitialFollowsEverySecondRace () {
		using (Player p = new Player(true, Saved())) {
			Play(p);
			Assert.True(p.WaitFor(() => p.Shows("panelScore"), 20));
			Assert.Contains("score submitted: " + AppEventHandler.LeaderboardId + " ", p.Printed);
			// The first race's score screen shows no interstitial; the second race's does.
			Assert.DoesNotContain("score-menu", p.Do("wait 2"));
			p.Do("tap GPNext");
			Play(p);
			Assert.True(p.WaitFor(() => p.Shows("panelScore"), 20));
			Assert.Contains("ad shown: interstitial score-menu", p.Do("wait 2"));
		}
	}

	[Fact]
	public void APowerUpsBarShowsOnceTakenAndRunsDownWhileItLasts () {
		using (Player p = new Player(false, Saved())) {
			Play(p);
			// The car moves left so that the magnet is placed in its new lane.
			p.Do("swipe left", "wait 0.5");
			Controller car = GameController.instace.GetPlayerController();
			Item magnet = PatternSystem.instance.items.Select(o => o.GetComponent<Item>()).First(i => i.type == Item.ItemType.Magnet && !i.itemActive);
			// The magnet is placed 2 m ahead of the car's front in its lane, so it is picked up in
			// the next second.
			magnet.transform.position = new Vector3(car.transform.position.x, 0, car.GetBoxMax().z + 2);
			magnet.Enable();
			Assert.DoesNotContain("itemBar", p.Screen);
			p.Do("wait 1");
			// Invariant culture makes "0.5" parse the same on any machine locale.
			float first = float.Parse(Line(p, "itemBar1"), CultureInfo.InvariantCulture);
			p.Do("wait 1");
			// The bar drops by at least 0.1 in one second and is still above 0.1.
			Assert.InRange(float.Parse(Line(p, "itemBar1"), CultureInfo.InvariantCulture), 0.1f, first - 0.1f);
		}
	}

	[Fact]
	public void OnlyAnObstacleThePlayerHasNotPassedStopsAPoliceCar () {
		using (Player p = new Player(false, Saved())) {
			Play(p);
			Controller car = GameController.instace.GetPlayerController();
			Assert.True(p.WaitFor(PoliceRunning, 10));
			ControllerEnemyRandom police = GameController.instace.GetEnemyRandomController().First(e => !e.isAvailable());
			Item[] lows = PatternSystem.instance.items.Select(o => o.GetComponent<Item>()).Where(i => i.type == Item.ItemType.Low && !i.itemActive).ToArray();
			// An obstacle at z in the police car's lane, the police car 5 m behind it.
			Action<Item, float> place = (obstacle, z) => {
				// The police car is put in its own lane at height 1.1, 5 m behind the obstacle.
				police.transform.position = new Vector3(police.transform.position.x, 1.1f, z - 5);
				obstacle.transform.position = new Vector3(police.transform.position.x, 0, z);
				obstacle.Enable();
			};
			int hits = Missions.instance.totalPoliceHits;
			// An obstacle 7 m behind the player is already passed: the police car keeps running
			// and no hit is counted.
			place(lows[0], car.transform.position.z - 7);
			p.Do("wait 0.5");
			Assert.False(police.isAvailable());
			Assert.Equal(hits, Missions.instance.totalPoliceHits);

			float score = GameAttribute.gameAttribute.distance;
			// An obstacle 3 m ahead of the player stops the police car, counts one hit and adds at
			// least 500 to the distance.
			place(lows[1], car.transform.position.z + 3);
			p.Do("wait 1");
			Assert.Equal(hits + 1, Missions.instance.totalPoliceHits);
			Assert.True(GameAttribute.gameAttribute.distance - score >= 500);
		}
	}

	[Fact]
	public void TheBackKeyAsksBeforeQuitting () {
		using (Player p = new Player(false, Saved())) {
			p.Do("wait 2");
			Assert.Contains("dialog: Quit | Do you want to quit the game?", p.Do("key escape"));
			Assert.DoesNotContain("application quits", p.Do("answer no", "wait 1"));
			Assert.True(p.Shows("panelInicio"));
			p.Do("key escape");
			Assert.Contains("application quits", p.Do("answer yes"));
		}
	}

	[Fact]
	public void ABusAheadInThePlayersLaneHonksAndFlashesItsLights () {
		using (Player p = new Player(false, Saved())) {
			Play(p);
			string heard = "";
			// Output is collected for up to 10 s until the horn is heard.
			for (int i = 0; i < 100 && !heard.Contains("sound: BusHorn"); i++) {
				heard += p.Do("wait 0.1");
			}
			Controller car = GameController.instace.GetPlayerController();
			Assert.Contains(PatternSystem.instance.GetActiveItems(), i => i.type == Item.ItemType.Bus
				&& Lane(i.transform.position.x) == Lane(car.transform.position.x) && i.GetBoxMin().z > car.GetBoxMax().z);
			heard += p.Do("wait 1");
			// Within that output plus one more second, each light flashes twice.
			Assert.Equal(2, Regex.Matches(heard, "light: LeftLight").Count);
			Assert.Equal(2, Regex.Matches(heard, "light: RightLight").Count);
		}
	}

	[Fact]
	public void BuildingsArePlacedAroundThePlayerAndRecycled () {
		using (Player p = new Player(false, Saved())) {
			Play(p);
			Building[] buildings = PatternSystem.instance.buildings.Select(b => b.GetComponent<Building>()).ToArray();
			int placed = buildings.Max(b => b.buildIndex);
			for (int i = 0; i < 10; i++) {
				Drive(p, 1);
				float z = GameController.instace.GetPlayerController().transform.position.z;
				Building[] active = buildings.Where(b => b.buildingActive).ToArray();
				Assert.NotEmpty(active);
				// The buildings line starts with the number of active buildings.
				Assert.StartsWith(active.Length + ", ", Line(p, "buildings"));
				// Active buildings stay between 40 m behind and 140 m ahead of the car.
				Assert.All(active, b => Assert.InRange(b.transform.position.z, z - 40, z + 140));
			}
			// buildIndex rising past the pool's size shows that buildings are placed again and
			// reused.
			Assert.True(buildings.Max(b => b.buildIndex) >= placed + 8);
			Assert.True(buildings.Max(b => b.buildIndex) >= buildings.Length);
		}
	}

	[Fact]
	public void FiveHundredMetresInOneRaceFinishTheMissionGroupAndRaiseTheMultiplier () {
		// Missions 1 and 2 are saved, so the 500 m mission is the one in play.
		using (Player p = new Player(false, Saved("i\tMission1\t1", "i\tMission2\t1"))) {
			Play(p);
			Drive(p, 70, () => p.Shows("missionRewardHub"));
			Assert.True(p.Shows("missionRewardHub"));
			Assert.Equal("x2", p.Label("x2score"));
			p.Restart();
			p.Do("wait 2", "tap OpenMissions");
			// After the reward, the next mission offered is 1500 m.
			Assert.Equal("Run 1500 m in one race", p.Label("buyMissionLabelsMM[0]"));
		}
	}
}
