/*
 * Build creates the game's objects one at a time through small helpers. Each helper makes a named
 * GameObject, parents it and adds a component with its inspector values. The finished groups
 * (cars, police, pooled road items, buildings) then go to the components that hold them, such as
 * PatternSystem and ShopCharacter. BuildGui then makes the UI Root and its panels, stores each
 * widget in the matching GUIControllerGP field and wires each button to a GUICallbacks handler.
 * uiRoot keeps that root for Commands.Screen, which walks its direct children as panels. Each call
 * to Build makes a fresh set of objects and replaces uiRoot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The scene Unity would load: every object, component and inspector value the game reaches.
// Widgets are named after their field, buttons after their GUICallbacks handler without "OnClick".
// Art is a blank placeholder: a picture that a player must read (a currency, a mark) carries a
// UILabel beside its UISprite, so the screen command can print it.
public static class Scene {
	// The UI root: its direct children are the panels.
	public static GameObject uiRoot;

	/// <summary>
	/// Makes a named object, puts it under parent's transform when one is given, and deactivates it
	/// when asked. Unity treats the children of a deactivated object as inactive in the hierarchy,
	/// so a hidden parent also hides everything built under it.
	/// </summary>
	static GameObject Obj (string name, GameObject parent = null, bool active = true) {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		if (!active) go.SetActive(false);
		return go;
	}
	/// <summary>
	/// Each component gets its own child object, named by the caller, so GetComponent on that child
	/// finds it and Commands.Describe prints it under that name.
	/// </summary>
	static T Add<T> (GameObject parent, string name) where T : Component, new() {
		return Obj(name, parent).AddComponent<T>();
	}
	static UILabel Label (GameObject parent, string name, string text = "") {
		UILabel label = Add<UILabel>(parent, name);
		label.text = text;
		return label;
	}
	/// <summary>
	/// The default size is 100 by 40; only the mission backgrounds pass another size, 600 by 60.
	/// </summary>
	static UISprite Sprite (GameObject parent, string name, int width = 100, int height = 40) {
		UISprite sprite = Add<UISprite>(parent, name);
		sprite.width = width;
		sprite.height = height;
		return sprite;
	}
	// A picture with its meaning written beside it.
	static UISprite Icon (GameObject parent, string name, string text) {
		// The label sits on the sprite's own object, so Describe prints "name: text" for the icon
		// itself.
		UISprite sprite = Sprite(parent, name);
		sprite.gameObject.AddComponent<UILabel>().text = text;
		return sprite;
	}
	static UISlider Slider (GameObject parent, string name) {
		return Add<UISlider>(parent, name);
	}
	static UIButton Button (GameObject parent, string name, Action handler) {
		UIButton button = Add<UIButton>(parent, name);
		button.onClick.Add(handler);
		return button;
	}
	static AudioSource Audio (GameObject go, float volume = 1f) {
		AudioSource source = go.AddComponent<AudioSource>();
		source.volume = volume;
		return source;
	}
	// A price: the amount and the two currency icons, one shown at a time.
	static UILabel Price (GameObject parent, string name, out UISprite coin, out UISprite bill) {
		UILabel label = Label(parent, name);
		// Both icons are siblings of the amount label under the same parent. For example,
		// "carPrice" gives "carCoinPrice" and "carBillPrice".
		coin = Icon(parent, name.Replace("Price", "CoinPrice"), "coins");
		bill = Icon(parent, name.Replace("Price", "BillPrice"), "bills");
		return label;
	}
	// An upgrade's level bars: children "0".."levels", the one of the saved level shown.
	static GameObject Bars (GameObject parent, string name, string powerUp, int levels) {
		GameObject go = Obj(name, parent);
		GameObject bars = Obj("Bars", go);
		// The loop runs from 0 to levels inclusive, so BuildGui's levels of 5 makes six labels,
		// "0" to "5", such as "nitro level 3/5".
		for (int i = 0; i <= levels; i++)
			Label(bars, "" + i, powerUp + " level " + i + "/" + levels);
		return go;
	}
	static ShopCharacter.ItemData[] Levels () {
		// Builds five entries: four coin prices (100, 250, 500, 1000), then a last one costing 10
		// bills. Each call returns a new array, so the three upgrade tables set by Build are
		// separate objects.
		int[] coins = { 100, 250, 500, 1000 };
		ShopCharacter.ItemData[] levels = new ShopCharacter.ItemData[coins.Length + 1];
		for (int i = 0; i < coins.Length; i++)
			levels[i] = new ShopCharacter.ItemData { price = coins[i], isCoinPrice = true };
		levels[coins.Length] = new ShopCharacter.ItemData { price = 10, isBillPrice = true };
		return levels;
	}
	// A car: the controller, its shadow, its engine sound, the start skid and the animated body.
	static GameObject Car (string name, Vector3 position) {
		GameObject car = Obj(name);
		car.transform.position = position;
		// Besides the shadow, the car carries an engine AudioSource at half volume. DerrapeInicial
		// is created inactive, and the body is tagged and given an Animator.
		car.AddComponent<Controller>().shadow = Obj("Shadow", car);
		Audio(car, 0.5f);
		ParticlesSystem particles = car.AddComponent<ParticlesSystem>();
		particles.derrapeInicial = Obj("DerrapeInicial", car, false);
		GameObject body = Obj("Body", car);
		body.tag = "IdleAnimIni";
		body.AddComponent<Animator>();
		return car;
	}

	public static void Build () {
		// Cameras: the one that follows the car, and the one that frames it on the score screen.
		GameObject mainCamera = Obj("Main Camera");
		// The "MainCamera" tag is what Unity's Camera.main looks up; cameraScore has no tag, so it
		// is never returned there.
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		CameraFollow cameraFollow = mainCamera.AddComponent<CameraFollow>();
		GameObject cameraScore = Obj("cameraScore");
		cameraScore.AddComponent<Camera>();

		// Game state and rules.
		GameObject gameObj = Obj("GameController");
		GameController game = gameObj.AddComponent<GameController>();
		gameObj.AddComponent<GameAttribute>();
		// Both arrays have three entries: the minimums are 20, 60 and 120, and the maximums 40, 90
		// and 180.
		game.moreEnemiesTimeMin = new float[] { 20, 60, 120 };
		game.moreEnemiesTimeMax = new float[] { 40, 90, 180 };
		game.enemyFollowDistance = 9;
		game.posStart = new Vector3(0, 1.1f, 0);
		// The save-me start matches posStart except that it lies 10 units further back along z.
		game.posStartSaveMe = new Vector3(0, 1.1f, -10);
		game.cameraFol = cameraFollow;
		game.enemyRandom = new List<ControllerEnemyRandom>();

		GameObject sounds = Obj("SoundManager");
		sounds.AddComponent<SoundManager>();
		// Each sound is a child AudioSource of SoundManager, named as listed, at full volume.
		foreach (string sound in new[] { "BuyClic", "Swap", "Go", "InicioDerrape", "InicioDerrapeBang", "SaveMe", "Score", "CountDown" })
			Audio(Obj(sound, sounds));

		Missions missions = Obj("Missions").AddComponent<Missions>();
		// Six missions of four types; the shop's missionPrice, set further down, also has six
		// entries.
		missions.missions = new Missions.Mission[] {
			new Missions.Mission { key = "MISIONES/MISION_01", type = Missions.MissionType.Distance, goal = 500 },
			new Missions.Mission { key = "MISIONES/MISION_02", type = Missions.MissionType.PoliceHits, goal = 3 },
			new Missions.Mission { key = "MISIONES/MISION_03", type = Missions.MissionType.TotalDistance, goal = 2000 },
			new Missions.Mission { key = "MISIONES/MISION_04", type = Missions.MissionType.Distance, goal = 1500 },
			new Missions.Mission { key = "MISIONES/MISION_05", type = Missions.MissionType.SaveMe, goal = 1 },
			new Missions.Mission { key = "MISIONES/MISION_06", type = Missions.MissionType.PoliceHits, goal = 10 },
		};

		DailyReward daily = Obj("DailyReward").AddComponent<DailyReward>();
		// Five amounts, one for each of the five day slots that BuildGui makes in
		// panelDailyReward.
		int[] rewards = { 50, 100, 150, 200, 300 };
		daily.rewards = new DailyReward.Reward[rewards.Length];
		for (int i = 0; i < rewards.Length; i++)
			daily.rewards[i] = new DailyReward.Reward { amount = rewards[i] };

		Obj("SettingMaterial").AddComponent<SettingMaterial>();
		Obj("ColliderSpawnCheck").AddComponent<ColliderSpawnCheck>();

		// The four characters, lined up by ShopCharacter.Init.
		string[] carNames = { "Compact", "Coupe", "Pickup", "Roadster" };
		// Indexed with carNames: Compact costs 0 and is the only car unlocked at start. Coupe
		// (500) and Roadster (3000) are paid in coins, and Pickup (20) in bills. The cars stand at
		// z = 12 - 6i, that is 12, 6, 0 and -6, which matches the shop's startPosZ 12 and diffPosZ
		// 6.
		int[] carPrices = { 0, 500, 20, 3000 };
		ShopCharacter.CharacterData[] players = new ShopCharacter.CharacterData[carNames.Length];
		for (int i = 0; i < players.Length; i++) {
			players[i] = new ShopCharacter.CharacterData {
				player = Car("Player" + i, new Vector3(0, 0, 12 - i * 6)),
				name = carNames[i], price = carPrices[i], isUnLock = i == 0,
				isCoinPrice = i == 1 || i == 3, isBillPrice = i == 2,
			};
		}

		// Police: the one that follows the player, and the ones that come from behind.
		GameObject enemyFollow = Obj("EnemyFollow");
		// The following police car starts 30 units behind the origin. Its siren is a child
		// AudioSource at full volume, and its own AudioSource plays at half volume.
		enemyFollow.transform.position = new Vector3(0, 0, -30);
		GameObject siren = Obj("Siren", enemyFollow);
		Audio(siren);
		enemyFollow.AddComponent<ControllerEnemyFollow>().siren = siren;
		Audio(enemyFollow, 0.5f);
		GameObject[] police = new GameObject[4];
		// Four police cars, all placed at z -20 and at the same 1.1 height as posStart.
		for (int i = 0; i < police.Length; i++) {
			police[i] = Obj("Police" + i);
			police[i].transform.position = new Vector3(0, 1.1f, -20);
			police[i].AddComponent<ControllerEnemyRandom>();
			Audio(police[i], 0.5f);
		}

		// The road's pools.
		GameObject[] buildings = new GameObject[16];
		// Sixteen buildings are made; Commands.Road later counts those whose buildingActive is
		// set.
		for (int i = 0; i < buildings.Length; i++) {
			buildings[i] = Obj("Building" + i);
			buildings[i].AddComponent<Building>();
		}
		List<GameObject> items = new List<GameObject>();
		// The pool totals 68 objects: 40 coins, 4 bills, 2 each of the three power-ups and ramps,
		// 6 each of low and high obstacles, and 4 buses. Pickups get a unit box, and every other
		// kind is 2.6 wide.
		var pool = new (Item.ItemType type, int count, Vector3 size)[] {
			(Item.ItemType.Coin, 40, Vector3.one), (Item.ItemType.Bill, 4, Vector3.one),
			(Item.ItemType.Nitro, 2, Vector3.one), (Item.ItemType.Magnet, 2, Vector3.one),
			(Item.ItemType.Multiply, 2, Vector3.one), (Item.ItemType.Ramp, 2, new Vector3(2.6f, 0.5f, 3)),
			(Item.ItemType.Low, 6, new Vector3(2.6f, 0.8f, 0.6f)), (Item.ItemType.High, 6, new Vector3(2.6f, 3, 0.6f)),
			(Item.ItemType.Bus, 4, new Vector3(2.6f, 3, 10)),
		};
		foreach (var kind in pool) {
			for (int i = 0; i < kind.count; i++) {
				// Concatenating the enum with "" gives names such as "Coin0" to "Coin39" and
				// "Bus0" to "Bus3"; each kind's numbering starts again at 0.
				GameObject go = Obj(kind.type + "" + i);
				Item item = go.AddComponent<Item>();
				item.type = kind.type;
				item.boxSize = kind.size;
				// Only buses get a horn. The BusHorn object and both LensFlare lights are children
				// of the bus itself, so all of them move with it.
				if (kind.type == Item.ItemType.Bus) {
					GameObject hornObj = Obj("BusHorn", go);
					Audio(hornObj);
					BusHorn horn = hornObj.AddComponent<BusHorn>();
					horn.leftLight = Obj("LeftLight", go);
					horn.leftLight.AddComponent<LensFlare>();
					horn.rightLight = Obj("RightLight", go);
					horn.rightLight.AddComponent<LensFlare>();
				}
				items.Add(go);
			}
		}
		PatternSystem patterns = Obj("PatternSystem").AddComponent<PatternSystem>();
		patterns.buildings = buildings;
		// The items reach PatternSystem in the order the pool lists them, with all the coins first
		// and the buses last.
		patterns.items = items.ToArray();
		patterns.enemyFollow = enemyFollow;
		patterns.enemiesRandom = police;

		// The shop's catalogue and the menu's camera.
		ShopCharacter shop = Obj("ShopCharacter").AddComponent<ShopCharacter>();
		shop.players = players;
		shop.enemyFollow = enemyFollow;
		shop.charactersWithBones = false;
		// Each upgrade gets its own array from Levels, with identical prices.
		shop.nitroLevels = Levels();
		shop.magnetLevels = Levels();
		shop.multScoreLevels = Levels();
		shop.missionPrice = new int[] { 200, 400, 600, 800, 1000, 1200 };
		shop.freeCoins = 100;
		// Three amounts each, one for each of the three coin and three bill pack buttons in
		// panelCoinsAndBills.
		shop.buyCoinsAmount = new int[] { 1000, 5000, 15000 };
		shop.buyBillsAmount = new int[] { 10, 50, 150 };
		shop.startPosZ = 12;
		shop.diffPosZ = 6;
		shop.camRotX = 15;
		shop.camRotY = 0;
		shop.camDistIni = 8;
		shop.camDistInc = 0.5f;
		shop.camHeight = 3;
		// Both animator controllers are blank objects that carry only a name.
		shop.animacionIni = new RuntimeAnimatorController { name = "AnimacionIni" };
		shop.animacionRace = new RuntimeAnimatorController { name = "AnimacionRace" };

		BuildGui(game, cameraScore);

		Obj("AppEventHandler").AddComponent<AppEventHandler>();
	}

	static void BuildGui (GameController game, GameObject cameraScore) {
		uiRoot = Obj("UI Root");
		// The GUI controller and the callbacks share the UI Root object. Every button handler
		// below is a delegate bound to this one GUICallbacks instance.
		GUIControllerGP gui = uiRoot.AddComponent<GUIControllerGP>();
		GUICallbacks cb = uiRoot.AddComponent<GUICallbacks>();
		gui.cameraScore = cameraScore;
		int levels = 5;

		// Panels are listed by Commands.Screen in creation order, so panelLoad comes first
		// whenever it is active.
		gui.panelLoad = Obj("panelLoad", uiRoot);
		Label(gui.panelLoad, "loading", "Loading...");
		gui.loadingBar = Slider(gui.panelLoad, "loadingBar");

		// Four slots, filled by the menu [0], shop [1], score [3] and store [2] panels, in that
		// order of building.
		gui.totalCoins = new UILabel[4];
		gui.totalBills = new UILabel[4];

		// Main menu: the character carousel, its price and the ways out.
		GameObject menu = gui.panelInicio = Obj("panelInicio", uiRoot);
		gui.titleIni = Label(menu, "titleIni", "Choose your car");
		gui.highScoreIni = Label(menu, "highScoreIni");
		gui.totalCoins[0] = Label(menu, "totalCoins[0]");
		gui.totalBills[0] = Label(menu, "totalBills[0]");
		gui.nitroIni = Bars(menu, "nitroIni", "nitro", levels);
		gui.magnetIni = Bars(menu, "magnetIni", "magnet", levels);
		gui.multScoreIni = Bars(menu, "multScoreIni", "multiplier", levels);
		gui.buyCar = Sprite(menu, "buyCar");
		// The price label, its two currency icons and the MMBuyCar button are all children of the
		// buyCar sprite, so deactivating buyCar hides them together.
		gui.carPrice = Price(gui.buyCar.gameObject, "carPrice", out gui.carCoinPrice, out gui.carBillPrice);
		Button(gui.buyCar.gameObject, "MMBuyCar", cb.OnClickMMBuyCar);
		// "OpenCoinsAndBills" is also made on the shop and score panels. Commands.FindButton takes
		// the first active object with that name, so a tap by name reaches whichever of them is
		// shown.
		Button(menu, "OpenOptions", cb.OnClickOpenOptions);
		Button(menu, "OpenMissions", cb.OnClickOpenMissions);
		Button(menu, "OpenCoinsAndBills", cb.OnClickOpenCoinsAndBills);
		GameObject gift = Button(menu, "MMGift", cb.OnClickMMGift).gameObject;
		// One-element arrays; the badge sprite and label are children of the gift button.
		gui.badgeSprite = new GameObject[] { Sprite(gift, "badgeSprite[0]").gameObject };
		gui.badgeLabel = new GameObject[] { Label(gift, "badgeLabel[0]").gameObject };
		Button(menu, "MMNext", cb.OnClickMMNext);

		// Shop: upgrades, free coins, double coins, no ads, and the way into a run.
		GameObject shop = gui.panelTienda = Obj("panelTienda", uiRoot);
		gui.titleShop = Label(shop, "titleShop", "Shop");
		gui.totalCoins[1] = Label(shop, "totalCoins[1]");
		gui.totalBills[1] = Label(shop, "totalBills[1]");
		gui.nitroShop = Bars(shop, "nitroShop", "nitro", levels);
		// The upgrade button is the price's parent, so the label and the "nitroCoinPrice" and
		// "nitroBillPrice" icons sit inside it.
		gui.nitroPrice = Price(Button(shop, "MMUpgradeNitro", cb.OnClickMMUpgradeNitro).gameObject, "nitroPrice", out gui.nitroCoinPrice, out gui.nitroBillPrice);
		gui.magnetShop = Bars(shop, "magnetShop", "magnet", levels);
		gui.magnetPrice = Price(Button(shop, "MMUpgradeMagnet", cb.OnClickMMUpgradeMagnet).gameObject, "magnetPrice", out gui.magnetCoinPrice, out gui.magnetBillPrice);
		gui.multScoreShop = Bars(shop, "multScoreShop", "multiplier", levels);
		gui.multScorePrice = Price(Button(shop, "MMUpgradeMultScore", cb.OnClickMMUpgradeMultScore).gameObject, "multScorePrice", out gui.multScoreCoinPrice, out gui.multScoreBillPrice);
		gui.freeCoinsBtt = Button(shop, "MMFreeCoins", cb.OnClickMMFreeCoins);
		gui.freeCoins = Label(gui.freeCoinsBtt.gameObject, "freeCoins");
		// GPCoinsx2 and MMNoAds are built again in panelCoinsAndBills with the same names and
		// handlers; each copy is kept in its own gui field.
		gui.coinsx2BttShop = Button(shop, "GPCoinsx2", cb.OnClickGPCoinsx2);
		gui.coinsx2Shop = Label(gui.coinsx2BttShop.gameObject, "coinsx2Shop");
		gui.noAdsBttShop = Button(shop, "MMNoAds", cb.OnClickMMNoAds);
		gui.noAdsShop = Label(gui.noAdsBttShop.gameObject, "noAdsShop");
		Button(shop, "OpenCoinsAndBills", cb.OnClickOpenCoinsAndBills);
		Button(shop, "MMBack", cb.OnClickMMBack);
		Button(shop, "MMPlay", cb.OnClickMMPlay);

		// The run's HUD.
		GameObject play = gui.panelPlay = Obj("panelPlay", uiRoot);
		gui.score = Label(play, "score");
		gui.coins = Label(play, "coins");
		gui.bills = Label(play, "bills");
		gui.x2score = Label(play, "x2score");
		UISlider[] bars = new UISlider[3];
		UISprite[] fores = new UISprite[3], backs = new UISprite[3], icons = new UISprite[3];
		// The bars are anchored at offsets 0.1, 0.2 and 0.3, and all their sprites start disabled.
		// Describe prints a slider only when it has no sprites or at least one enabled sprite, so
		// these bars stay out of the screen listing until one of them is enabled.
		for (int i = 0; i < 3; i++) {
			bars[i] = Slider(play, "itemBar" + (i + 1));
			bars[i].gameObject.AddComponent<UIAnchor>().relativeOffset = new Vector2(0, 0.1f * (i + 1));
			fores[i] = Sprite(bars[i].gameObject, "itemForeground" + (i + 1));
			backs[i] = Sprite(bars[i].gameObject, "itemBackground" + (i + 1));
			icons[i] = Sprite(play, "itemIcon" + (i + 1));
			fores[i].enabled = backs[i].enabled = icons[i].enabled = false;
		}
		gui.itemBar1 = bars[0]; gui.itemForeground1 = fores[0]; gui.itemBackground1 = backs[0]; gui.itemIcon1 = icons[0];
		gui.itemBar2 = bars[1]; gui.itemForeground2 = fores[1]; gui.itemBackground2 = backs[1]; gui.itemIcon2 = icons[1];
		gui.itemBar3 = bars[2]; gui.itemForeground3 = fores[2]; gui.itemBackground3 = backs[2]; gui.itemIcon3 = icons[2];
		gui.nitroIconName = "nitro";
		gui.magnetIconName = "magnet";
		gui.multScoreIconName = "multiplier";
		// For each power-up, the background colour is the foreground colour at half intensity,
		// with alpha kept at 1.
		gui.nitroColorFore = new Color(1f, 0.5f, 0f, 1f);
		gui.nitroColorBack = new Color(0.5f, 0.25f, 0f, 1f);
		gui.magnetColorFore = new Color(0f, 0.5f, 1f, 1f);
		gui.magnetColorBack = new Color(0f, 0.25f, 0.5f, 1f);
		gui.multScoreColorFore = new Color(0f, 1f, 0f, 1f);
		gui.multScoreColorBack = new Color(0f, 0.5f, 0f, 1f);
		// Describe prints a label's colour whenever it is not white, so a yellow high score shows
		// up in the listing.
		gui.newHighScoreColor = Color.yellow;
		gui.scoreAdd = Label(play, "scoreAdd");
		gui.scoreAdd.gameObject.AddComponent<UIAnchor>().relativeOffset = new Vector2(0, 0.2f);
		gui.missionRewardHub = Icon(play, "missionRewardHub", "Missions done: score multiplier up");
		gui.missionRewardHub.gameObject.AddComponent<UIAnchor>();
		gui.countDownAnim = Label(play, "countDownAnim", "3 2 1").gameObject;
		gui.goAnim = Label(play, "goAnim", "GO!").gameObject;
		gui.pauseBtt = Button(play, "GPPause", cb.OnClickGPPause);
		// These two children are plain sprites without labels, so the screen listing shows nothing
		// for them.
		Sprite(gui.pauseBtt.gameObject, "Background");
		Sprite(gui.pauseBtt.gameObject, "Icon");
		string[] steps = { "left", "right", "jump", "roll" };
		string[] hints = { "Swipe left", "Swipe right", "Swipe up to jump", "Swipe down to roll" };
		// Steps and hints are paired by index. Each step object is created inactive under
		// panelPlay, and Describe skips inactive children, so a hint appears only once something
		// activates it.
		game.tutorialSteps = new GameController.TutorialStep[steps.Length];
		for (int i = 0; i < steps.Length; i++) {
			GameObject step = Obj("tutorialSteps[" + i + "]", play, false);
			step.AddComponent<UILabel>().text = hints[i];
			step.AddComponent<UIAnchor>();
			game.tutorialSteps[i] = new GameController.TutorialStep { id_NeverChange = steps[i], gui = step };
		}

		// Save me: the countdown and the price of a revive.
		GameObject saveMe = gui.panelSaveMe = Obj("panelSaveMe", uiRoot);
		gui.saveMeCountDown = Sprite(saveMe, "saveMeCountDown");
		gui.saveMeCountDownText = Label(saveMe, "saveMeCountDownText");
		gui.saveMeTotalBills = Label(saveMe, "saveMeTotalBills");
		gui.saveMeCostBills = Label(saveMe, "saveMeCostBills");
		// Unlike the other panels, panelSaveMe has no way out but the revive button.
		Button(saveMe, "GPSaveMe", cb.OnClickGPSaveMe);

		// Pause: the current missions, sound, resume and home.
		GameObject pause = gui.panelPause = Obj("panelPause", uiRoot);
		gui.backMissionGP = Sprite(pause, "backMissionGP", 600, 60);
		// Passing null buttons makes MissionRows skip the buy controls, so the pause panel shows
		// missions without a way to buy them.
		MissionRows(pause, "GP", out gui.missionLabelsGP, out gui.greenArrowMissionsGP, out gui.blueArrowMissionsGP,
			out gui.numberArrowMissionsGP, out gui.symbolArrowMissionsGP, null, null, null, null);
		gui.progressBarMissionsGP = Slider(pause, "progressBarMissionsGP");
		gui.progressLbMissionsGP = Label(pause, "progressLbMissionsGP");
		gui.rewardMissionsGP = Label(pause, "rewardMissionsGP");
		// The pause and options panels each get a button named "MMSound".
		gui.soundBttGP = SoundButton(pause, cb);
		Button(pause, "GPHome", cb.OnClickGPHome);
		Button(pause, "GPResume", cb.OnClickGPResume);

		// Score screen.
		GameObject score = gui.panelScore = Obj("panelScore", uiRoot);
		gui.finalScore = Label(score, "finalScore");
		gui.highScore = Label(score, "highScore");
		gui.finalCoins = Label(score, "finalCoins");
		gui.finalBills = Label(score, "finalBills");
		gui.totalCoins[3] = Label(score, "totalCoins[3]");
		gui.totalBills[3] = Label(score, "totalBills[3]");
		Button(score, "OpenCoinsAndBills", cb.OnClickOpenCoinsAndBills);
		Button(score, "GPHome", cb.OnClickGPHome);
		Button(score, "GPReplay", cb.OnClickGPReplay);
		Button(score, "GPNext", cb.OnClickGPNext);

		// Coins and bills: the store's packs, double coins and no ads.
		GameObject store = gui.panelCoinsAndBills = Obj("panelCoinsAndBills", uiRoot);
		gui.totalCoins[2] = Label(store, "totalCoins[2]");
		gui.totalBills[2] = Label(store, "totalBills[2]");
		gui.buyCoinsButtons = new GameObject[3];
		gui.buyCoinsPrice = new UILabel[3];
		gui.buyCoinsAmount = new UILabel[3];
		gui.buyBillsButtons = new GameObject[3];
		gui.buyBillsPrice = new UILabel[3];
		gui.buyBillsAmount = new UILabel[3];
		// All three coin packs share OnClickPackCoins, and the bills loop below shares
		// OnClickPackBills. Each pack button holds its amount and price labels as children.
		for (int i = 0; i < 3; i++) {
			gui.buyCoinsButtons[i] = Button(store, "PackCoins" + i, cb.OnClickPackCoins).gameObject;
			gui.buyCoinsAmount[i] = Label(gui.buyCoinsButtons[i], "buyCoinsAmount[" + i + "]");
			gui.buyCoinsPrice[i] = Label(gui.buyCoinsButtons[i], "buyCoinsPrice[" + i + "]");
		}
		for (int i = 0; i < 3; i++) {
			gui.buyBillsButtons[i] = Button(store, "PackBills" + i, cb.OnClickPackBills).gameObject;
			gui.buyBillsAmount[i] = Label(gui.buyBillsButtons[i], "buyBillsAmount[" + i + "]");
			gui.buyBillsPrice[i] = Label(gui.buyBillsButtons[i], "buyBillsPrice[" + i + "]");
		}
		gui.coinsx2BttBuyCoins = Button(store, "GPCoinsx2", cb.OnClickGPCoinsx2);
		gui.coinsx2BuyCoins = Label(gui.coinsx2BttBuyCoins.gameObject, "coinsx2BuyCoins");
		gui.noAdsBttBuyCoins = Button(store, "MMNoAds", cb.OnClickMMNoAds);
		gui.noAdsBuyCoins = Label(gui.noAdsBttBuyCoins.gameObject, "noAdsBuyCoins");
		Button(store, "CloseCoinsAndBills", cb.OnClickCloseCoinsAndBills);

		// Options.
		GameObject options = gui.panelOptions = Obj("panelOptions", uiRoot);
		gui.soundBttMM = SoundButton(options, cb);
		gui.changeLanguage = Button(options, "MMChangeLanguage", cb.OnClickMMChangeLanguage);
		// The language label is a child of its button, so it shows and hides along with it.
		gui.language = Label(gui.changeLanguage.gameObject, "language");
		Button(options, "OMRateUs", cb.OnClickOMRateUs);
		Button(options, "OMSendFeedback", cb.OnClickOMSendFeedback);
		Button(options, "OMLeaderboard", cb.OnClickOMLeaderboard);
		Button(options, "CloseOptions", cb.OnClickCloseOptions);

		// Missions: the current group, each bought with coins.
		GameObject mm = gui.panelMissions = Obj("panelMissions", uiRoot);
		gui.backMissionMM = Sprite(mm, "backMissionMM", 600, 60);
		gui.buyMissionButtons = new UIButton[3];
		gui.buyMissionIconsMM = new UISprite[3];
		gui.buyMissionPrices = new UILabel[3];
		// The three arrays created just above are filled in place, while the mission labels and
		// marks come back through the out parameters.
		MissionRows(mm, "MM", out gui.buyMissionLabelsMM, out gui.greenArrowMissionsMM, out gui.blueArrowMissionsMM,
			out gui.numberArrowMissionsMM, out gui.symbolArrowMissionsMM, gui.buyMissionButtons, gui.buyMissionIconsMM,
			gui.buyMissionPrices, cb.OnClickMMBuyMission);
		gui.progressBarMissionsMM = Slider(mm, "progressBarMissionsMM");
		gui.progressLbMissionsMM = Label(mm, "progressLbMissionsMM");
		gui.rewardMissionsMM = Label(mm, "rewardMissionsMM");
		Button(mm, "CloseMissions", cb.OnClickCloseMissions);

		// Daily reward: five days, today's marked.
		GameObject dr = gui.panelDailyReward = Obj("panelDailyReward", uiRoot);
		gui.dailyRewardActiveIcon = new UISprite[5];
		gui.dailyRewardInactiveIcon = new UISprite[5];
		gui.dailyRewardAmount = new UILabel[5];
		for (int i = 0; i < 5; i++) {
			// Days are named "day1" to "day5", but their widgets use indices 0 to 4. Only the
			// active icon carries the "today" label; the inactive icon is a bare sprite.
			GameObject day = Obj("day" + (i + 1), dr);
			gui.dailyRewardAmount[i] = Label(day, "dailyRewardAmount[" + i + "]");
			gui.dailyRewardActiveIcon[i] = Icon(day, "dailyRewardActiveIcon[" + i + "]", "today");
			gui.dailyRewardInactiveIcon[i] = Sprite(day, "dailyRewardInactiveIcon[" + i + "]");
		}
		Button(dr, "DoDailyReward", cb.OnClickDoDailyReward);
	}

	// The sound button: its ON and OFF children, one shown.
	static GameObject SoundButton (GameObject parent, GUICallbacks cb) {
		GameObject button = Button(parent, "MMSound", cb.OnClickMMSound).gameObject;
		// Each state is an Icon, so Describe prints "sound on" or "sound off" for whichever child
		// is active.
		Icon(button, "ON", "sound on");
		Icon(button, "OFF", "sound off");
		return button;
	}

	// Three mission rows: the localised text, the done/undone marks, and (in the menu) a buy button.
	static void MissionRows (GameObject parent, string suffix, out UILabel[] labels, out UISprite[] green,
		out UISprite[] blue, out UILabel[] number, out UISprite[] symbol, UIButton[] buttons, UISprite[] icons,
		UILabel[] prices, Action buy) {
		labels = new UILabel[3];
		green = new UISprite[3];
		blue = new UISprite[3];
		number = new UILabel[3];
		symbol = new UISprite[3];
		// Only "MM" selects the menu's field name; any other suffix falls back to the pause
		// panel's "missionLabelsGP".
		string labelField = suffix == "MM" ? "buyMissionLabelsMM" : "missionLabelsGP";
		for (int i = 0; i < 3; i++) {
			// Both panels use the rows "mission0" to "mission2", told apart only by their parent
			// panel.
			GameObject row = Obj("mission" + i, parent);
			green[i] = Sprite(row, "greenArrowMissions" + suffix + "[" + i + "]");
			blue[i] = Sprite(row, "blueArrowMissions" + suffix + "[" + i + "]");
			number[i] = Label(row, "numberArrowMissions" + suffix + "[" + i + "]");
			symbol[i] = Icon(row, "symbolArrowMissions" + suffix + "[" + i + "]", "done");
			labels[i] = Label(row, labelField + "[" + i + "]");
			// A Localize component is added to each label; the text itself is left empty here.
			labels[i].gameObject.AddComponent<I2.Loc.Localize>();
			// When buttons is given, icons and prices must also be arrays of at least three; with
			// a null buttons array, neither of them is read.
			if (buttons != null) {
				// All three buy buttons, "MMBuyMission0" to "MMBuyMission2", call the same buy
				// handler.
				buttons[i] = Button(row, "MMBuyMission" + i, buy);
				icons[i] = Sprite(buttons[i].gameObject, "buyMissionIconsMM[" + i + "]");
				prices[i] = Label(buttons[i].gameObject, "buyMissionPrices[" + i + "]");
			}
		}
	}
}
