/*
 * Runs the menus, HUD and score screens of a Unity racing runner by toggling panel GameObjects and
 * refreshing label, slider and sprite widgets from saved data (GameData), the shop
 * (ShopCharacter), missions, the daily reward, the store and the running game (GameAttribute,
 * GameController). Start fills labels from storage and turns every panel on, then the WaitLoading
 * coroutine waits for PatternSystem and hands over to the main menu. Play runs the intro camera
 * and car animation and then calls GameController.StartPlaying. While the game is playing, Update
 * refreshes the counters and animates the power-up bars, the x2 label, the reward hub, the resume
 * countdown and the floating score text. Three item-bar slots are shared by nitro, magnet and
 * score multiplier: each power-up takes the next free slot and gives it back through RellocateBar.
 * The static instance is set in Awake and used as the entry point by other scripts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

/// <summary>
/// Holds the panels, widgets and timers of every screen. All shared state sits in fields, because
/// the coroutines, Update and the public entry points work on the same widgets across frames.
/// </summary>
public class GUIControllerGP : MonoBehaviour {
	/// <summary>
	/// Placeholder text put on every store price label in Start; it stays there until
	/// OpenCoinsAndBills or ShopScreen can read a real price from the Android store inventory.
	/// </summary>
	public const string textBuy = "BUY";
	/// <summary>
	/// Text shown, together with a gray label colour, on the double-coins and no-ads buttons once
	/// GameData reports that purchase as owned.
	/// </summary>
	public const string textPurchased = "DONE!";

	/// <summary>
	/// Score-screen camera. Start turns it off, OpenCoinsAndBills turns it off when leaving the
	/// score panel, and CloseCoinsAndBills turns it back on when returning there.
	/// </summary>
	public GameObject cameraScore;
	/// <summary>
	/// Filled by WaitLoading with PatternSystem.loadingPercent divided by 100, so a loading value
	/// of 45 shows as 0.45.
	/// </summary>
	public UISlider loadingBar;

	//BTT SOUND
	public GameObject soundBttMM;

	//LABEL SCORE
	public UILabel[] totalCoins;
	/// <summary>
	/// SetTotalCoins and SetTotalBills write the same total into every label of their array, so any
	/// number of screens can show the wallet at once.
	/// </summary>
	public UILabel[] totalBills;
	//SCREEN: INITIAL
	public UILabel titleIni;
	public UILabel titleShop;
	/// <summary>
	/// Each Ini/Shop pair below owns a child named "Bars" whose children are named with integer
	/// levels; UpdateUpgradeBars keeps only the child whose name equals the saved level.
	/// </summary>
	public GameObject nitroIni;
	public GameObject nitroShop;
	public GameObject magnetIni;
	public GameObject magnetShop;
	public GameObject multScoreIni;
	public GameObject multScoreShop;
	/// <summary>
	/// The parent of each price label carries the UIButton that the Set...Cost methods enable or
	/// disable. The coin and bill sprites next to it mark which currency the price is in.
	/// </summary>
	public UILabel nitroPrice;
	public UISprite nitroCoinPrice;
	public UISprite nitroBillPrice;
	public UILabel magnetPrice;
	public UISprite magnetCoinPrice;
	public UISprite magnetBillPrice;
	public UILabel multScorePrice;
	public UISprite multScoreCoinPrice;
	public UISprite multScoreBillPrice;
	/// <summary>
	/// Enabled and disabled only through EnableFreeCoinsBtt and DisableFreeCoinsBtt; freeCoins
	/// shows ShopCharacter.freeCoins, set once in Start.
	/// </summary>
	public UIButton freeCoinsBtt;
	public UILabel freeCoins;
	//PANEL HIGH SCORE
	public UILabel highScoreIni;
	//PANEL CAR PRICE
	public UISprite buyCar;
	/// <summary>
	/// Car price widgets, filled by SetCarCost and shown or hidden through buyCar by ShowCarCost.
	/// </summary>
	public UILabel carPrice;
	public UISprite carCoinPrice;
	public UISprite carBillPrice;


	//PANEL LOADING
	public GameObject panelLoad;

	//PANEL INITIAL PHASE
	public GameObject panelInicio;

	//PANEL SHOP PHASE
	public GameObject panelTienda;

	//PANEL PLAY PHASE
	public GameObject panelPlay;
	/// <summary>
	/// Save-me panel. It replaces panelPlay between SaveMeOn and SaveMeOff and is filled by
	/// SaveMeUpdate.
	/// </summary>
	public GameObject panelSaveMe;

	//BTT SOUND
	public GameObject soundBttGP;

	// PANEL PAUSE PHASE
	public GameObject panelPause;

	// PANEL SCORE PHASE
	public GameObject panelScore;

	// PANEL COINS AND BILLS
	public GameObject panelCoinsAndBills;

	// PANEL OPTIONS
	public GameObject panelOptions;

	//PANEL MISSIONS
	public GameObject panelMissions;

	//PANEL LOGIN REWARD
	public GameObject panelDailyReward;

	//BTT PAUSE
	public UIButton pauseBtt;

	//TEXTS
	public UILabel x2score;
	/// <summary>
	/// In-run counters. Update rewrites them every frame while playing, and StartPlaying resets
	/// them to 0.
	/// </summary>
	public UILabel score;
	public UILabel coins;
	public UILabel bills;

	//ITEM STATUS BARS
	public UISlider itemBar1;
	/// <summary>
	/// Slot 1 of three item bars. A power-up gets slot 1 when no other is active, slot 2 when one
	/// other is, and slot 3 when both others are.
	/// </summary>
	public UISprite itemForeground1;
	public UISprite itemBackground1;
	public UISprite itemIcon1;

	/// <summary>
	/// Slot 2, filled when exactly one other power-up is already running.
	/// </summary>
	public UISlider itemBar2;
	public UISprite itemForeground2;
	public UISprite itemBackground2;
	public UISprite itemIcon2;

	/// <summary>
	/// Slot 3, filled only when the other two power-ups are both running.
	/// </summary>
	public UISlider itemBar3;
	public UISprite itemForeground3;
	public UISprite itemBackground3;
	public UISprite itemIcon3;

	/// <summary>
	/// Sprite names and colours copied into whichever slot a power-up takes, so each slot can show
	/// any of the three power-ups.
	/// </summary>
	public string nitroIconName;
	public string magnetIconName;
	public string multScoreIconName;
	public Color32 nitroColorFore;
	public Color32 nitroColorBack;
	public Color32 magnetColorFore;
	public Color32 magnetColorBack;
	public Color32 multScoreColorFore;
	public Color32 multScoreColorBack;

	/// <summary>
	/// End applies newHighScoreColor when the run's distance equals the saved high score and
	/// restores defHighScoreColor otherwise. The default is read in Start from the colour set on
	/// highScore.
	/// </summary>
	public Color32 newHighScoreColor;
	private Color32 defHighScoreColor;

	//LABELS SCORE 
	public UILabel finalScore;
	/// <summary>
	/// Score-screen labels that End counts up from 0 to the run's totals.
	/// </summary>
	public UILabel highScore;
	public UILabel finalCoins;
	public UILabel finalBills;

	//BTT 2xSCORE
	public UIButton coinsx2BttShop;
	/// <summary>
	/// Double-coins purchase controls are duplicated on the shop and the coins screen; both copies
	/// are greyed and disabled when GameController.coinsx2 is set.
	/// </summary>
	public UIButton coinsx2BttBuyCoins;
	public UILabel coinsx2Shop;
	public UILabel coinsx2BuyCoins;

	//BTT NO ADS
	public UIButton noAdsBttShop;
	/// <summary>
	/// No-ads controls follow the same rule as the double-coins pair, keyed on
	/// GameController.noAds.
	/// </summary>
	public UIButton noAdsBttBuyCoins;
	public UILabel noAdsShop;
	public UILabel noAdsBuyCoins;

	//BUY COINS LABELS
	public UILabel[] buyCoinsPrice;
	/// <summary>
	/// Start fills buyCoinsAmount[i] from ShopCharacter.buyCoinsAmount[i], so the shop array needs
	/// at least as many entries as this label array. The price labels are addressed at fixed
	/// indexes 0 to 2 in OpenCoinsAndBills.
	/// </summary>
	public UILabel[] buyCoinsAmount;

	//BUY BILLS LABELS
	public UILabel[] buyBillsPrice;
	/// <summary>
	/// Bill counterparts of the coin labels; they follow the same indexing and length rules.
	/// </summary>
	public UILabel[] buyBillsAmount;

	//BUY BUTTONS
	public GameObject[] buyCoinsButtons;
	public GameObject[] buyBillsButtons;

	//BTT CHANGE LANGUAGE
	public UIButton changeLanguage;
	/// <summary>
	/// Set in WaitLoading to the name of the current I2 localization language.
	/// </summary>
	public UILabel language;

	//INITIAL SCREEN: MISSIONS
	public UIButton[] buyMissionButtons;
	/// <summary>
	/// Main-menu mission widgets are indexed by position inside the current mission group.
	/// UpdateMissions writes indexes 0 to GetNumMissionsInGroup()-1, so each array needs at least
	/// that many entries.
	/// </summary>
	public UISprite[] buyMissionIconsMM;
	public UILabel[] buyMissionPrices;
	public UILabel[] buyMissionLabelsMM;
	public UISlider progressBarMissionsMM;
	public UILabel progressLbMissionsMM;
	public UISprite[] greenArrowMissionsMM;
	public UISprite[] blueArrowMissionsMM;
	public UILabel[] numberArrowMissionsMM;
	public UISprite[] symbolArrowMissionsMM;
	public UILabel rewardMissionsMM;
	public UISprite backMissionMM;

	//GAMEPLAY SCREEN: MISSIONS
	public UILabel[] missionLabelsGP;
	/// <summary>
	/// Gameplay and pause copies of the mission widgets, written in the same loop as the main-menu
	/// set.
	/// </summary>
	public UISlider progressBarMissionsGP;
	public UILabel progressLbMissionsGP;
	public UISprite[] greenArrowMissionsGP;
	public UISprite[] blueArrowMissionsGP;
	public UILabel[] numberArrowMissionsGP;
	public UISprite[] symbolArrowMissionsGP;
	public UILabel rewardMissionsGP;
	public UISprite backMissionGP;
	/// <summary>
	/// Banner that slides in horizontally by changing its UIAnchor relativeOffset.x; it is driven
	/// by ShowScoreRewardHub and UpdateScoreRewardHub.
	/// </summary>
	public UISprite missionRewardHub;
	/// <summary>
	/// Time.time at which the banner was shown. For 4 seconds afterwards the banner moves in, and
	/// after that it moves back out.
	/// </summary>
	private float rewardHubTime;
	/// <summary>
	/// Resting offset when fully shown. The field is never assigned here, so it keeps the C#
	/// default of 0.
	/// </summary>
	private float rewardHubMinAnchor;
	/// <summary>
	/// Hidden position. The banner starts here and is switched off once it gets back here.
	/// </summary>
	private float rewardHubMaxAnchor = 1f;
	/// <summary>
	/// Offset change per frame rather than per second. Moving from 1 to 0 takes about 67 frames, so
	/// the speed depends on frame rate.
	/// </summary>
	private float rewardHubDeltaAnchor = 0.015f;

	//INITIAL SCREEN: DAILY REWARD
	public UISprite[] dailyRewardActiveIcon;
	public UISprite[] dailyRewardInactiveIcon;
	public UILabel[] dailyRewardAmount;

	//PANEL SCORE ADD
	public UILabel scoreAdd;
	/// <summary>
	/// Time.time at which the current floating score text started; the fade and the end time are
	/// measured from it.
	/// </summary>
	private float scoreAddTime;
	/// <summary>
	/// Text queued by ScoreAdd while another text is still on screen; ResetScoreAdd shows it
	/// afterwards and clears it. Only the most recent queued text is kept.
	/// </summary>
	private string scoreAddNextText = string.Empty;
	/// <summary>
	/// True between ScoreAdd starting a display and ResetScoreAdd ending it; WaitForScoreAdd
	/// animates only while this is set.
	/// </summary>
	private bool scoreAdding;
	/// <summary>
	/// Anchor Y offset and gradient alphas captured in Start, so each new floating text starts from
	/// the same position and opacity.
	/// </summary>
	private float scoreAddIniY;
	private float scoreAddAlphaTop;
	private float scoreAddAlphaBottom;
	/// <summary>
	/// Total display time in seconds. Fading starts once scCountDown / 2.5 has passed: with the
	/// default 2 s, the text fades after 0.8 s and is removed at 2 s.
	/// </summary>
	private float scCountDown;
	/// <summary>
	/// Alpha removed from each gradient every frame while the text fades: 0.03 for a fresh text,
	/// 0.1 when it is being cut short for a queued one.
	/// </summary>
	private float incAlpha;
	//PANEL SAVEME
	public UISprite saveMeCountDown;
	/// <summary>
	/// Save-me countdown text and radial fill, plus the bill total and the revive price.
	/// </summary>
	public UILabel saveMeCountDownText;
	public UILabel saveMeTotalBills;
	public UILabel saveMeCostBills;

	//PANEL X2SCORE COLOR
	private float x2ColorTime;

	//GO ANIM
	public GameObject countDownAnim;
	/// <summary>
	/// Countdown and "go" overlays. Their active state is the visible state, and IsCountDownEnabled
	/// reads it.
	/// </summary>
	public GameObject goAnim;

	//BADGE NOTIFICATION
	public GameObject[] badgeSprite;
	/// <summary>
	/// Parallel to badgeSprite; SetBadge indexes both arrays with the same i, so this one needs at
	/// least as many entries.
	/// </summary>
	public GameObject[]	badgeLabel;

	/// <summary>
	/// Panel hidden by OpenCoinsAndBills and restored by CloseCoinsAndBills. It is only reassigned
	/// when the main, shop or score panel is active.
	/// </summary>
	private GameObject previousPanel;
	//SPEED CAMERA ANIMATION MIDDLE TO END
	private float speedCamAnimMid;

	/// <summary>
	/// Each power-up keeps an active flag, its duration at the moment it started (the denominator
	/// of the bar fill) and references to the slot widgets it currently owns. RellocateBar swaps
	/// these references between power-ups.
	/// </summary>
	private bool nitroEnable;
	private float nitroTime;
	private bool magnetEnable;
	private float magnetTime;
	private bool multScoreEnable;
	private float multScoreTime;
	private UISlider nitroBar;
	private UISlider magnetBar;
	private UISlider multScoreBar;
	private UISprite nitroForeground;
	private UISprite magnetForeground;
	private UISprite multScoreForeground;
	private UISprite nitroBackground;
	private UISprite magnetBackground;
	private UISprite multScoreBackground;
	private UISprite nitroIcon;
	private UISprite magnetIcon;
	private UISprite multScoreIcon;

	/// <summary>
	/// Resume countdown state. Resume sets it, WaitForResume resumes the game once countDown + 0.7
	/// seconds have passed since resumeTime, and ResetResume clears it.
	/// </summary>
	private string resumeText;
	private float resumeTime;
	private bool resuming;
	private int countDown;

	/// <summary>
	/// Camera target for the middle part of the intro. Play adds a Z offset that depends on the
	/// selected car's position in the line.
	/// </summary>
	Vector3 posCamAnimMid = new Vector3 (0f, 5f, -2f);
	/// <summary>
	/// Euler rotation the camera blends toward during the middle part of the intro.
	/// </summary>
	Vector3 rotCamAnimMid = new Vector3 (30f, 360.0f, 0);

	/// <summary>
	/// The selected car. It is set in Play, or looked up on demand by the audio helpers when still
	/// null.
	/// </summary>
	private GameObject currentPlayer;

	/// <summary>
	/// Decided once in Start; analytics views are sent only when this is true.
	/// </summary>
	private bool isiOSorAndroid;

	/// <summary>
	/// Assigned in Awake, so other scripts can use it from their Start onward.
	/// </summary>
	public static GUIControllerGP instance;

	void Awake() {
		instance = this;
	}

	#region init game methods
	//init lateral
	void Start(){
		//USE THIS ONLY IN ANDROID AND iOS
		isiOSorAndroid = Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.Android;

		// Start puts the menus in their first state: it loads the wallet, high score and purchase
		// flags into labels, records the starting look of the floating score text, turns every
		// panel on and starts WaitLoading, which later narrows the screen down to the main menu.
		cameraScore.SetActive (false);

		// Wallet and high score come from GameData; other methods later overwrite them with live
		// values.
		SetTotalCoins (GameData.LoadCoin ());
		SetTotalBills (GameData.LoadBill ());
		SetHighScore (GameData.LoadHighScore ());
		// Must be captured before End first recolours highScore, otherwise the default colour
		// would be lost.
		defHighScoreColor = highScore.color;

		// Amount labels come from ShopCharacter arrays indexed by the label array length; the
		// prices stay at textBuy until a store lookup fills them.
		freeCoins.text = "" + ShopCharacter.instance.freeCoins;
		for (int i = 0; i < buyCoinsAmount.Length; i++) {
			buyCoinsAmount [i].text = "" + ShopCharacter.instance.buyCoinsAmount [i];
		}
		for (int i = 0; i < buyBillsAmount.Length; i++) {
			buyBillsAmount [i].text = "" + ShopCharacter.instance.buyBillsAmount [i];
		}
		// Owned one-time purchases show textPurchased in gray on both screens; otherwise both
		// copies show textBuy.
		if (GameData.LoadCoinsx2 ()) {
			coinsx2BuyCoins.text = coinsx2Shop.text = textPurchased;

			coinsx2Shop.color = Color.gray;
			coinsx2BuyCoins.color = Color.gray;
		} else {
			coinsx2Shop.text = coinsx2BuyCoins.text = textBuy;
		}
		if (GameData.LoadNoAds ()) {
			noAdsBuyCoins.text = noAdsShop.text = textPurchased;

			noAdsShop.color = Color.gray;
			noAdsBuyCoins.color = Color.gray;
		} else {
			noAdsShop.text = noAdsBuyCoins.text = textBuy;
		}        
		// Every consumable price starts as textBuy; OpenCoinsAndBills replaces each one whose
		// product the Android store returns.
		for (int i = 0; i < buyCoinsPrice.Length; i++) {
			buyCoinsPrice [i].text = textBuy;
		}
		for (int i = 0; i < buyBillsPrice.Length; i++) {
			buyBillsPrice [i].text = textBuy;
		}

		// Turns on every level bar under the six upgrade widgets; UpdateUpgradeBars later leaves
		// only the current level visible.
		InitBars ();

		// Snapshot of the floating text's starting anchor Y and gradient alphas; ScoreAdd and
		// ResetScoreAdd restore these values for each new text.
		scoreAddIniY = scoreAdd.GetComponent<UIAnchor> ().relativeOffset.y;
		scoreAddAlphaTop = scoreAdd.gradientTop.a;
		scoreAddAlphaBottom = scoreAdd.gradientBottom.a;

		// Every panel is switched on during loading. WaitLoading later calls HideGui and
		// ShowGuiMM, so only the main menu stays on.
		panelLoad.SetActive (true);
		panelInicio.SetActive (true);
		panelTienda.SetActive (true);
		panelOptions.SetActive (true);
		panelMissions.SetActive (true);
		panelDailyReward.SetActive (true);
		panelCoinsAndBills.SetActive (true);
		panelSaveMe.SetActive (true);
		panelPause.SetActive (true);
		panelScore.SetActive (true);
		panelPlay.SetActive (true);
		countDownAnim.SetActive (false);
		goAnim.SetActive (false);

		// Waits for level loading without blocking Start; menus become usable only after it
		// finishes.
		StartCoroutine (WaitLoading ());
	}

	#region methods called from gamecontroller
	//play
	public void StartPlaying(){
        // Called by Play at the start of each run. The pause button stays disabled until Play
        // finishes the intro, the three item bars and the floating text are hidden, every menu
        // panel is closed and the counters are reset to 0.
        this.panelPlay.SetActive(true);
		DisablePauseBtt ();
		ShowScoreReward ();   
		HideScoreRewardHub ();
		GameController.instace.TutorialHide ();
		scoreAdd.gameObject.SetActive (false);

		HideItemBar (itemBar1.transform, itemIcon1);
		HideItemBar (itemBar2.transform, itemIcon2);
		HideItemBar (itemBar3.transform, itemIcon3);

		panelLoad.SetActive (false);

		panelInicio.SetActive (false);
		panelTienda.SetActive (false);
		panelSaveMe.SetActive (false);
		panelPause.SetActive(false);
		panelScore.SetActive (false);
		panelCoinsAndBills.SetActive (false);
		panelOptions.SetActive (false);
		panelMissions.SetActive (false);
		panelDailyReward.SetActive (false);

		score.text = "" + 0;
		coins.text = "" + 0;
		bills.text = "" + 0;
	}

	/// <summary>
	/// Besides setting isEnabled, tints every child sprite with the button's default colour, so the
	/// icon looks enabled too. DisablePauseBtt does the reverse with the disabled colour.
	/// </summary>
	public void EnablePauseBtt() {
		pauseBtt.isEnabled = true;
		UISprite[] sprites = pauseBtt.GetComponentsInChildren<UISprite> ();
		foreach(UISprite sprite in sprites) {
			sprite.color = pauseBtt.defaultColor;
		}
	}
	public void DisablePauseBtt() {
		pauseBtt.isEnabled = false;
		UISprite[] sprites = pauseBtt.GetComponentsInChildren<UISprite> ();
		foreach(UISprite sprite in sprites) {
			sprite.color = pauseBtt.disabledColor;
		}
	}

	/// <summary>
	/// Ends a running countdown before stopping the score sound and resetting the shop's character
	/// state.
	/// </summary>
	public void StopPlaying(){
		if (IsCountDownEnabled ()) {
			AbortCountDown ();
		}

		SoundManager.instance.StopScore ();
		ShopCharacter.instance.Init ();
	}

	/// <summary>
	/// Runs only while GameController reports play. Score shows the distance truncated to int, so
	/// 123.9 shows as 123. The timer and animation helpers below also run only during play.
	/// </summary>
	void Update() {
		if (GameController.instace.IsPlaying ()) {
			score.text = "" + (int)GameAttribute.gameAttribute.distance;
			coins.text = "" + GameAttribute.gameAttribute.coin;
			bills.text = "" + GameAttribute.gameAttribute.bill;			

			// The three power-up updates run in a fixed order, nitro then magnet then multiplier.
			// Slot choice depends on the flags already set by the earlier calls in this frame.
			UpdateNitro ();
			UpdateMagnet ();
			UpdateMultScore ();
			UpdateScoreX2 ();
			UpdateScoreRewardHub ();
			WaitForResume ();
			WaitForScoreAdd ();
		}
	}
	#endregion
	#endregion

	#region GameGUI methods
	/// <summary>
	/// Coroutine started by Start. It waits one frame if PatternSystem does not exist yet, then
	/// polls its loading progress once per frame until loadingComplete is set.
	/// </summary>
	IEnumerator WaitLoading() {
		// Each wait in this class yields WaitForFixedUpdate when Time.timeScale is 0 and yields 0
		// (the next frame) otherwise.
		if (PatternSystem.instance == null) {
			if (Time.timeScale == 0f) {
				yield return new WaitForFixedUpdate ();
			} else {
				yield return 0;
			}
		}
        
		// Moves the loading bar each frame until the level patterns report they are complete.
		while (!PatternSystem.instance.loadingComplete) {
			loadingBar.value = PatternSystem.instance.loadingPercent / 100f;

			if (Time.timeScale == 0f) {
				yield return new WaitForFixedUpdate ();
			} else {
				yield return 0;
			}
		}
			
        // Shows the active localization language and reloads the high score once loading is done,
        // then leaves only the main menu visible.
        instance.language.text = I2.Loc.LocalizationManager.CurrentLanguage;
        SetHighScore (GameData.LoadHighScore ());

		HideGui ();
		ShowGuiMM ();
	}

	/// <summary>
	/// Closes menu and gameplay panels together; the loading panel is not touched here.
	/// </summary>
	public void HideGui() {
		HideGuiMM ();
		HideGuiGP ();
	}
	/// <summary>
	/// Closes every main-menu panel, including the shop, options, missions and daily reward.
	/// </summary>
	public void HideGuiMM() {
		panelInicio.SetActive (false);
		panelTienda.SetActive (false);
		panelCoinsAndBills.SetActive (false);
		panelOptions.SetActive (false);
		panelMissions.SetActive (false);
		panelDailyReward.SetActive (false);
	}
	/// <summary>
	/// Closes the gameplay-side panels: HUD, save-me, pause and score.
	/// </summary>
	public void HideGuiGP() {
		panelPlay.SetActive (false);
		panelSaveMe.SetActive (false);
		panelPause.SetActive (false);
		panelScore.SetActive (false);
	}

	/// <summary>
	/// Opens the main menu and the gameplay panels in one call.
	/// </summary>
	public void ShowGui() {
		ShowGuiMM ();
		ShowGuiGP ();
	}
	/// <summary>
	/// Closes the loading panel and opens the main screen through InitialScreen.
	/// </summary>
	public void ShowGuiMM() {
		panelLoad.SetActive (false);
		InitialScreen ();
	}
	/// <summary>
	/// Turns on HUD, pause and score panels together and keeps save-me closed.
	/// </summary>
	public void ShowGuiGP() {
		panelPlay.SetActive (true);
		panelSaveMe.SetActive (false);
		panelPause.SetActive (true);
		panelScore.SetActive (true);
	}

	public void EnableFreeCoinsBtt() {
		freeCoinsBtt.isEnabled = true;
	}
	public void DisableFreeCoinsBtt() {
		freeCoinsBtt.isEnabled = false;
	}

	#region mm screens methods
	/// <summary>
	/// Switches to the shop and refreshes item costs through a coroutine run on ShopCharacter
	/// itself. Owned one-time purchases are disabled and greyed. On Android, real prices replace
	/// the labels only when the store is connected, the inventory is loaded and both products were
	/// found; otherwise loadStore is requested and the labels keep their current text.
	/// </summary>
	public void ShopScreen() {
		panelInicio.SetActive (false);
		panelTienda.SetActive (true);
		panelCoinsAndBills.SetActive (false);
		panelOptions.SetActive (false);
		panelMissions.SetActive (false);
		panelDailyReward.SetActive (false);

		// The coroutine is started on the ShopCharacter component, so it runs on that object
		// rather than on this controller.
		ShopCharacter.instance.StartCoroutine (ShopCharacter.instance.SetItemsCost ());

		if (GameController.instace.coinsx2) {
			coinsx2BttShop.isEnabled = false;
			coinsx2Shop.color = Color.gray;
		} 
		if (GameController.instace.noAds) {
			noAdsBttShop.isEnabled = false;
			noAdsShop.color = Color.gray;
		}
        //ANDROID SHOP
		if (Application.platform == RuntimePlatform.Android) {
            GoogleProductTemplate coinsM = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(AppEventHandler.DoubleCoinsId);
			GoogleProductTemplate noAdsM = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(AppEventHandler.NoAdsId);

			// Both product lookups must succeed before either price is shown; one missing product
			// leaves both labels unchanged.
			if (AndroidInAppPurchaseManager.instance.IsConnectd && AndroidInAppPurchaseManager.instance.IsInventoryLoaded && coinsM != null && noAdsM != null) {
				if (!GameController.instace.coinsx2) {
					coinsx2Shop.text = coinsM.price;
				}
				if (!GameController.instace.noAds) {
					noAdsShop.text = noAdsM.price;
				}
			} else {
				AndroidInAppPurchaseManager.instance.loadStore ();
			}
		}

		// Badge refresh and the analytics view happen only on iOS or Android.
		if (isiOSorAndroid) {
			SetBadge ();
			AndroidGoogleAnalytics.instance.SendView ("Shop Menu");
		}
	}
	/// <summary>
	/// Shows the main panel and closes the others. The daily reward panel is not closed here:
	/// OpenDailyReward decides whether it appears. The high score and badge are then refreshed from
	/// storage.
	/// </summary>
	public void InitialScreen() {
		panelInicio.SetActive (true);
		panelTienda.SetActive (false);
		panelCoinsAndBills.SetActive (false);
		panelOptions.SetActive (false);
		panelMissions.SetActive (false);
		OpenDailyReward ();

		SetHighScore (GameData.LoadHighScore ());
		SetBadge ();

		if (isiOSorAndroid) {
			AndroidGoogleAnalytics.instance.SendView ("Main Menu");
		}
	}
	/// <summary>
	/// The active flags of the panels double as the current-screen state that other scripts query.
	/// </summary>
	public bool IsInitialScreen() {
		return panelInicio.activeSelf;
	}
	public bool IsShopScreen(){
		return panelTienda.activeSelf;
	}
	#endregion

	#region shop methods
	/// <summary>
	/// Writes the car name into the main-screen title only.
	/// </summary>
	public void SetCarTitle(string title) {
		titleIni.text = title;
	}

	/// <summary>
	/// Shows the nitro upgrade price for the selected car. When the saved level equals the number
	/// of nitro levels, the upgrade is maxed out: the button is disabled, the price is blanked and
	/// both currency icons are hidden. If neither currency flag is set, the icons keep their
	/// previous state.
	/// </summary>
	public void SetNitroCost(int amount, bool isCoinPrice, bool isBillPrice) {
		if (GameData.LoadNitroLevel (ShopCharacter.instance.GetIndexSelect()) == ShopCharacter.instance.nitroLevels.Length) {
			nitroPrice.transform.parent.GetComponent<UIButton> ().isEnabled = false;
			nitroPrice.text = "";
			nitroCoinPrice.gameObject.SetActive (false);
			nitroBillPrice.gameObject.SetActive (false);
		} else {
			nitroPrice.transform.parent.GetComponent<UIButton> ().isEnabled = true;
			nitroPrice.text = "" + amount;
			// Coin wins when both flags are true, because only the first matching branch runs.
			if (isCoinPrice) {
				nitroCoinPrice.gameObject.SetActive (true);
				nitroBillPrice.gameObject.SetActive (false);
			} else if (isBillPrice) {
				nitroCoinPrice.gameObject.SetActive (false);
				nitroBillPrice.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Same rules as SetNitroCost, checked against ShopCharacter.magnetLevels and the saved magnet
	/// level.
	/// </summary>
	public void SetMagnetCost(int amount, bool isCoinPrice, bool isBillPrice) {
		if (GameData.LoadMagnetLevel (ShopCharacter.instance.GetIndexSelect()) == ShopCharacter.instance.magnetLevels.Length) {
			magnetPrice.transform.parent.GetComponent<UIButton> ().isEnabled = false;
			magnetPrice.text = "";
			magnetCoinPrice.gameObject.SetActive (false);
			magnetBillPrice.gameObject.SetActive (false);
		} else {
			magnetPrice.transform.parent.GetComponent<UIButton> ().isEnabled = true;
			magnetPrice.text = "" + amount;
			if (isCoinPrice) {
				magnetCoinPrice.gameObject.SetActive (true);
				magnetBillPrice.gameObject.SetActive (false);
			} else if (isBillPrice) {
				magnetCoinPrice.gameObject.SetActive (false);
				magnetBillPrice.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Same rules as SetNitroCost, checked against ShopCharacter.multScoreLevels and the saved
	/// multiplier level.
	/// </summary>
	public void SetMultScoreCost(int amount, bool isCoinPrice, bool isBillPrice) {
		if (GameData.LoadMultScoreLevel (ShopCharacter.instance.GetIndexSelect()) == ShopCharacter.instance.multScoreLevels.Length) {
			multScorePrice.transform.parent.GetComponent<UIButton> ().isEnabled = false;
			multScorePrice.text = "";
			multScoreCoinPrice.gameObject.SetActive (false);
			multScoreBillPrice.gameObject.SetActive (false);
		} else {
			multScorePrice.transform.parent.GetComponent<UIButton> ().isEnabled = true;
			multScorePrice.text = "" + amount;
			if (isCoinPrice) {
				multScoreCoinPrice.gameObject.SetActive (true);
				multScoreBillPrice.gameObject.SetActive (false);
			} else if (isBillPrice) {
				multScoreCoinPrice.gameObject.SetActive (false);
				multScoreBillPrice.gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Car price has no maxed-out state. It follows the same coin-first currency choice, and the
	/// icons stay unchanged when both flags are false.
	/// </summary>
	public void SetCarCost(int amount, bool isCoinPrice, bool isBillPrice) {
		carPrice.text = "" + amount;
		if (isCoinPrice) {
			carCoinPrice.gameObject.SetActive (true);
			carBillPrice.gameObject.SetActive (false);
		} else if (isBillPrice) {
			carCoinPrice.gameObject.SetActive (false);
			carBillPrice.gameObject.SetActive (true);
		}
	}
	/// <summary>
	/// Shows or hides the whole car price widget.
	/// </summary>
	public void ShowCarCost(bool show) {
		buyCar.gameObject.SetActive (show);
	}

	/// <summary>
	/// Turns on every level bar under all six upgrade widgets, assuming each has a child named
	/// "Bars".
	/// </summary>
	public void InitBars() {
		foreach (Transform bar in nitroIni.transform.Find("Bars")) {
			bar.gameObject.SetActive (true);
		}
		foreach (Transform bar in nitroShop.transform.Find("Bars")) {
			bar.gameObject.SetActive (true);
		}
		foreach (Transform bar in magnetIni.transform.Find("Bars")) {
			bar.gameObject.SetActive (true);
		}
		foreach (Transform bar in magnetShop.transform.Find("Bars")) {
			bar.gameObject.SetActive (true);
		}
		foreach (Transform bar in multScoreIni.transform.Find("Bars")) {
			bar.gameObject.SetActive (true);
		}
		foreach (Transform bar in multScoreShop.transform.Find("Bars")) {
			bar.gameObject.SetActive (true);
		}
	}
	/// <summary>
	/// Refreshes the level bars of all three power-ups for the selected car.
	/// </summary>
	public void UpdateUpgradeBars() {
		UpdateUpgradeBars ("Nitro");
		UpdateUpgradeBars ("Magnet");
		UpdateUpgradeBars ("MultScore");
	}
	/// <summary>
	/// powerUp must be "Nitro", "Magnet" or "MultScore"; any other value leaves ini and shop null
	/// before the loops use them. The level is read for the currently selected car.
	/// </summary>
	public void UpdateUpgradeBars(string powerUp) {
		GameObject ini = null, shop = null;
		int level = 0;
		if (powerUp == "Nitro") {
			level = GameData.LoadNitroLevel(ShopCharacter.instance.GetIndexSelect());
			ini = nitroIni;
			shop = nitroShop;
		} else if (powerUp == "Magnet") {
			level = GameData.LoadMagnetLevel(ShopCharacter.instance.GetIndexSelect());
			ini = magnetIni;
			shop = magnetShop;
		} else if (powerUp == "MultScore") {
			level = GameData.LoadMultScoreLevel(ShopCharacter.instance.GetIndexSelect());
			ini = multScoreIni;
			shop = multScoreShop;
		}

		// Bar children must be named with integers, because int.Parse throws on other names. With
		// a saved level of 2, only the child named "2" stays active.
		foreach (Transform bar in ini.transform.Find("Bars")) {
			int pos = int.Parse (bar.name);
			if (pos == level) {
				bar.gameObject.SetActive (true);
			} else {
				bar.gameObject.SetActive (false);
			}
		}
		foreach (Transform bar in shop.transform.Find("Bars")) {
			int pos = int.Parse (bar.name);
			if (pos == level) {
				bar.gameObject.SetActive (true);
			} else {
				bar.gameObject.SetActive (false);
			}
		}
	}
	#endregion

	#region gameplay methods
	/// <summary>
	/// Intro coroutine started for each run. First the other cars slide away while the camera
	/// drifts. Then the enemy closes to within 8 Z units of the selected car. Finally the camera
	/// settles on midAnim while the player and enemy move together. It ends by enabling pause and
	/// calling GameController.StartPlaying, which starts the actual run.
	/// </summary>
	public IEnumerator Play() {
		StartPlaying ();
		ShopCharacter.instance.StartAnimation ();

		//MOVIMENT PLAYERS
		ShopCharacter.CharacterData[] players = ShopCharacter.instance.players;
		// Phase 1 ends when the summed step passes 10 units. dist is fixed from the first frame's
		// deltaTime, so the frame count depends on frame rate: at 0.02 s per frame dist is 0.2,
		// which gives 50 iterations.
		float totalDist = 0f;
		float dist = Time.deltaTime * 10f;
		float camSpIni = 3.5f;
		while (totalDist < 10f) {
			if (Time.timeScale == 0f) {
				yield return new WaitForFixedUpdate ();
			} else {
				yield return 0;
			}
			totalDist += dist;
            // Cars before the selected index move +Z and cars after it move -Z, so the selected
            // car is left alone in its lane.
            for (int i = 0; i < players.Length; i++) {
                GameObject car = players[i].player;
                if (i < ShopCharacter.instance.GetSelectedPlayer()) {
                    car.transform.position += new Vector3(0f, 0f, dist);
                } else if (i > ShopCharacter.instance.GetSelectedPlayer()) {
                    car.transform.position -= new Vector3(0f, 0f, dist);
                }
            }
            //CAMERA
            CameraFollow.instace.transform.position += CameraFollow.instace.transform.forward * Time.deltaTime * camSpIni;
			CameraFollow.instace.transform.eulerAngles = new Vector3(CameraFollow.instace.transform.eulerAngles.x, CameraFollow.instace.transform.eulerAngles.y + Time.deltaTime * camSpIni, CameraFollow.instace.transform.eulerAngles.z); 
			if (totalDist > 5f) {
				camSpIni -= Time.deltaTime * 8.5f;
			}
		}

		//DISABLE OTHER PLAYERS
		for (int i = 0; i < players.Length; i++) {
			// Hides every non-selected car once the slide-out is complete.
			GameObject car = players[i].player;
			if (i != ShopCharacter.instance.GetSelectedPlayer()) {
				car.SetActive (false);
			}
		}

		//MOVIMENT ENEMY
		ShopCharacter.instance.StartEnemyAnimation ();
        #region Controle de velocidade do player hero/cop
		// currentPlayer is stored here and also used by the audio helpers during countdowns.
		currentPlayer = players [ShopCharacter.instance.GetSelectedPlayer ()].player;
		GameObject en = ShopCharacter.instance.enemyFollow;
		// dist is recomputed from the enemy's starter speed and this frame's deltaTime, and reused
		// for the rest of the intro.
		dist = Time.deltaTime * GameAttribute.gameAttribute.starterSpeed;

		// Phase 2 advances only the enemy until the Z gap to the player is at most diffPos (8).
		// The camera keeps moving, its speed dropping by 2 per second.
		float diffPos = 8f;
		while (Mathf.Abs(currentPlayer.transform.position.z - en.transform.position.z) > diffPos) {
            if (Time.timeScale == 0f) {
                yield return new WaitForFixedUpdate();
            } else {
                yield return 0;
            }
            en.transform.position += new Vector3(0f, 0f, dist);
            CameraFollow.instace.transform.position += CameraFollow.instace.transform.forward * Time.deltaTime * camSpIni;
            CameraFollow.instace.transform.eulerAngles = new Vector3(CameraFollow.instace.transform.eulerAngles.x, CameraFollow.instace.transform.eulerAngles.y + Time.deltaTime * camSpIni, CameraFollow.instace.transform.eulerAngles.z);                                 
            camSpIni -= Time.deltaTime * 2f;
		}
		#endregion

		//MID ANIMATION
		totalDist = 0f;
		// tmid is the blend factor for the camera's move to midAnim; it grows each frame once the
		// cars are close.
		float tmid = 0f;
		ShopCharacter.instance.AnimatorRace (ShopCharacter.instance.GetSelectedPlayer (), 1f);
		// Z offset for the selected car's place in the line: with 3 cars and the first one
		// selected, it is 2 × diffPosZ.
		Vector3 selecMov = new Vector3 (0f, 0f, (ShopCharacter.instance.players.Length - 1 - ShopCharacter.instance.GetSelectedPlayer ()) * ShopCharacter.instance.diffPosZ);
		Vector3 midAnim = posCamAnimMid + selecMov;
		speedCamAnimMid = 0.1f;
		// Skid sounds and the initial skid particles start once at the beginning of the final
		// phase, and the player's audio source is switched on.
		SoundManager.instance.PlayingSound ("InicioDerrape",false, Vector3.zero);
		SoundManager.instance.PlayingSound ("InicioDerrapeBang",false, Vector3.zero);
		EnableCurrentPlayerAudioSourceComponent ();
		currentPlayer.GetComponent<ParticlesSystem> ().EnableDerrapeInicial ();
		// Loop ends when the camera is within 0.5 units of midAnim.
		while ((CameraFollow.instace.transform.position - midAnim).magnitude > 0.5) {
            if (Time.timeScale == 0f) {
                yield return new WaitForFixedUpdate();
            } else {
                yield return 0;
            }
            totalDist += dist;
			// While the gap is above 4, the player moves only part of the enemy step: td = (8 -
			// gap) / 8, so a gap of 6 gives td = 0.25 and the player covers a quarter of dist,
			// letting the enemy close in.
			if (Mathf.Abs(currentPlayer.transform.position.z - en.transform.position.z) > diffPos / 2f) {
				float td = (diffPos - Mathf.Abs(currentPlayer.transform.position.z - en.transform.position.z)) / diffPos;
				currentPlayer.transform.position += new Vector3 (0f, 0f, Mathf.Lerp(0f,dist,td));
				CameraFollow.instace.transform.position += CameraFollow.instace.transform.forward * Time.deltaTime * camSpIni;
				CameraFollow.instace.transform.eulerAngles = new Vector3(CameraFollow.instace.transform.eulerAngles.x, CameraFollow.instace.transform.eulerAngles.y + Time.deltaTime * camSpIni, CameraFollow.instace.transform.eulerAngles.z);
				camSpIni -= Time.deltaTime * 1f;
			} else {
				// Once the gap is 4 or less, both cars move by dist and the gap holds. The camera
				// position lerps toward midAnim by tmid, and its rotation lerps by twice tmid.
				currentPlayer.transform.position += new Vector3 (0f, 0f, dist);
				CameraFollow.instace.transform.position = Vector3.Lerp(CameraFollow.instace.transform.position, midAnim, tmid);
                CameraFollow.instace.transform.rotation = Quaternion.Lerp(CameraFollow.instace.transform.rotation, Quaternion.Euler(rotCamAnimMid), tmid*2f);
				// tmid grows by deltaTime × speedCamAnimMid. The speed starts at 0.1 and decays by
				// a tenth of deltaTime per frame until it reaches 0.001, so the approach slows
				// over time.
				tmid += Time.deltaTime * speedCamAnimMid;
				if (speedCamAnimMid > 0.001) {
					speedCamAnimMid -= Time.deltaTime / 10f;
				}
			}
			// The enemy advances every frame of the final phase, whichever branch ran.
			en.transform.position += new Vector3 (0f, 0f, dist);
		}
			
		// Gameplay hands over only here: the pause button comes back, the showcase animations end
		// and GameController starts the run.
		EnablePauseBtt ();
		ShopCharacter.instance.EndEnemyAnimation ();
		ShopCharacter.instance.EndAnimation ();
		GameController.instace.StartPlaying ();
	}
	/// <summary>
	/// Closes the gameplay panels, ends the current run, waits one frame and then starts a fresh
	/// intro through Play.
	/// </summary>
	public IEnumerator Replay() {
		HideGuiGP ();
		GameController.instace.EndPlaying ();
		if (Time.timeScale == 0f) {
			yield return new WaitForFixedUpdate ();
		} else {
			yield return 0;
		}
		StartCoroutine (Play ());

		if (isiOSorAndroid) {
			AndroidGoogleAnalytics.instance.SendView ("Gameplay");
		}
	}

	/// <summary>
	/// A pending resume countdown is cancelled first, so WaitForResume cannot restart the game
	/// while the pause menu is open. Missions are refreshed so the pause panel shows current
	/// progress.
	/// </summary>
	public void Pause() {
		if (resuming)
			ResetResume ();

		UpdateMissions ();
		panelPlay.SetActive (false);
		panelPause.SetActive (true);
		panelScore.SetActive (false);
		panelCoinsAndBills.SetActive (false);
		UpdateSoundBtt ();
		GameAttribute.gameAttribute.Pause ();
		if (isiOSorAndroid) {
			AndroidGoogleAnalytics.instance.SendView ("Pause Menu");
		}
	}
	/// <summary>
	/// Shows the HUD and starts the countdown animation but does not resume the game here;
	/// WaitForResume does that from Update once count + 0.7 seconds have passed.
	/// </summary>
	public void Resume(int count) {
		panelPlay.SetActive (true);
		panelPause.SetActive (false);
		panelScore.SetActive (false);
		panelCoinsAndBills.SetActive (false);
		resuming = true;
		resumeTime = Time.time;
		countDown = count;
		EnableCountDown ();

		if (isiOSorAndroid) {
			AndroidGoogleAnalytics.instance.SendView ("Gameplay");
		}
	}
	/// <summary>
	/// True while a resume countdown is pending.
	/// </summary>
	public bool IsResuming() {
		return resuming;
	}
	/// <summary>
	/// With a count of 3, the game resumes 3.7 seconds after Resume. It is checked only from Update
	/// while GameController reports play.
	/// </summary>
	void WaitForResume() {
		if (resuming) {
			if (Time.time - resumeTime >= countDown + 0.7f) {
				GameAttribute.gameAttribute.Resume ();
				ResetResume ();
			}
		}
	}
	/// <summary>
	/// Clears the pending resume and stops the countdown animation and sound.
	/// </summary>
	void ResetResume() {
		resumeTime = 0f;
		countDown = 0;
		resuming = false;
		AbortCountDown ();
	}

	/// <summary>
	/// Starts or queues a floating score text. If one is already showing, the new text is queued
	/// and the current one is shortened to end 0.2 s from now. For example, if it started 0.5 s
	/// ago, scCountDown becomes 0.7 and fading begins at once at 0.1 per frame. A fresh text lasts
	/// 2 s and fades by 0.03 per frame.
	/// </summary>
	public void ScoreAdd(string text) {
		// Visibility decides the path: ResetScoreAdd deactivates the text before replaying the
		// queued one, so the replay takes the fresh branch.
		if(scoreAdd.gameObject.activeInHierarchy) {
            scoreAddNextText = text;
            float scoreAddIni = 0.2f;
            scCountDown = Time.time - scoreAddTime + scoreAddIni;
            incAlpha = 0.1f;
        } else {
            scoreAdding = true;
            scoreAddTime = Time.time;
            scCountDown = 2f;
            incAlpha = 0.03f;
            scoreAdd.gameObject.SetActive(true);
            scoreAdd.text = text;
            scoreAdd.gradientTop = new Color(scoreAdd.gradientTop.r, scoreAdd.gradientTop.g, scoreAdd.gradientTop.b, scoreAddAlphaTop);
            scoreAdd.gradientBottom = new Color(scoreAdd.gradientBottom.r, scoreAdd.gradientBottom.g, scoreAdd.gradientBottom.b, scoreAddAlphaBottom);
            scoreAdd.GetComponent<UIAnchor>().relativeOffset.y = scoreAddIniY;
            // BroadcastMessage runs every Update method under panelPlay right away, so the reset
            // anchor offset and colours apply in this frame. The same pattern recurs below.
            panelPlay.BroadcastMessage("Update", SendMessageOptions.DontRequireReceiver);
        }
	}
	/// <summary>
	/// Called every frame during play. It raises the text by 0.002 anchor units per frame, fades it
	/// after scCountDown / 2.5 seconds, clamps alpha at 0, and hands off to ResetScoreAdd after
	/// scCountDown.
	/// </summary>
	void WaitForScoreAdd() {
		if (scoreAdding) {
			scoreAdd.GetComponent<UIAnchor> ().relativeOffset.y += 0.002f;
			if (Time.time - scoreAddTime > scCountDown / 2.5f) {
				if(scoreAdd.gradientTop.a - incAlpha > 0f) {
					scoreAdd.gradientTop = new Color(scoreAdd.gradientTop.r, scoreAdd.gradientTop.g, scoreAdd.gradientTop.b, scoreAdd.gradientTop.a - incAlpha);
				} else {
					scoreAdd.gradientTop = new Color(scoreAdd.gradientTop.r, scoreAdd.gradientTop.g, scoreAdd.gradientTop.b, 0f);
				}
				if (scoreAdd.gradientBottom.a - incAlpha > 0f) {
					scoreAdd.gradientBottom = new Color(scoreAdd.gradientBottom.r, scoreAdd.gradientBottom.g, scoreAdd.gradientBottom.b, scoreAdd.gradientBottom.a - incAlpha);
				} else {
					scoreAdd.gradientBottom = new Color(scoreAdd.gradientBottom.r, scoreAdd.gradientBottom.g, scoreAdd.gradientBottom.b, 0f);
				}
			}
			panelPlay.BroadcastMessage("Update", SendMessageOptions.DontRequireReceiver);
			if (Time.time - scoreAddTime > scCountDown) {
				// ResetScoreAdd clears scoreAdding in its first synchronous step, so this
				// coroutine is started only once per display.
				StartCoroutine (ResetScoreAdd ());
			}
		}
	}
	/// <summary>
	/// Blanks and resets the text, then deactivates it a frame later. If a text was queued, it
	/// waits one more frame and shows it through ScoreAdd before clearing the queue.
	/// </summary>
	IEnumerator ResetScoreAdd() {
		scoreAdd.text = "";
		scoreAddTime = 0f;
		scCountDown = 0f;
		scoreAdding = false;
		scoreAdd.GetComponent<UIAnchor> ().relativeOffset.y = scoreAddIniY;
		panelPlay.BroadcastMessage ("Update", SendMessageOptions.DontRequireReceiver);

		if (Time.timeScale == 0f) {
			yield return new WaitForFixedUpdate ();
		} else {
			yield return 0;
		}
		scoreAdd.gameObject.SetActive (false);

		if (scoreAddNextText != string.Empty) {
			if (Time.timeScale == 0f) {
				yield return new WaitForFixedUpdate ();
			} else {
				yield return 0;
			}
			ScoreAdd (scoreAddNextText);
			scoreAddNextText = string.Empty;
		}
	}

	/// <summary>
	/// The bill total shown is the saved wallet plus bills collected this run. The first revive is
	/// labelled FREE, and later ones show GameController's cost.
	/// </summary>
	public void SaveMeOn(float time) {
		saveMeTotalBills.text = "" + (GameData.LoadBill() + GameAttribute.gameAttribute.bill);
		if (GameController.instace.saveMeUsed) {
			saveMeCostBills.text = "" + GameController.instace.GetSaveMeCost();
		} else {
			saveMeCostBills.text = "FREE";
		}
		panelPlay.SetActive (false);
		panelSaveMe.SetActive (true);
		GameController.instace.TutorialHide ();
		SoundManager.instance.PlaySaveMe ();
	}
	/// <summary>
	/// The seconds label rounds up, so 2.3 s left shows "3". The radial fill is the remaining time
	/// divided by GameController.saveMeTime.
	/// </summary>
	public void SaveMeUpdate(float time) {
		int t = (int)Mathf.Ceil (time);
		saveMeCountDownText.text = "" + t;
		saveMeCountDown.fillAmount = time / GameController.instace.saveMeTime;
	}
	/// <summary>
	/// Brings the HUD back and stops the save-me sound.
	/// </summary>
	public void SaveMeOff() {
		
		panelPlay.SetActive (true);
		panelSaveMe.SetActive (false);
		SoundManager.instance.StopSaveMe ();
	}

	void ShowGUICar() {
		ShopCharacter.instance.ShowCarOnScore();
	}

	/// <summary>
	/// Score-screen coroutine. It highlights the high score when this run's distance equals the
	/// saved one, counts the labels up once, and then idles each frame until GameController stops
	/// reporting play.
	/// </summary>
	public IEnumerator End() {
		ShowGUICar();
		SetBadge ();

		panelPlay.SetActive (false);
		panelSaveMe.SetActive (false);
		panelPause.SetActive (false);
		panelScore.SetActive (true);
		panelCoinsAndBills.SetActive (false);

		int score = (int)GameAttribute.gameAttribute.distance;
		if (score == GameData.LoadHighScore ()) {
			highScore.color = newHighScoreColor;
		} else {
			highScore.color = defHighScoreColor;
		}
		// Shows the saved high score, which is expected to already include this run if it was a
		// new record.
		SetHighScore (GameData.LoadHighScore ());

		bool labelsUpdated = false;
		if (isiOSorAndroid) {
			AndroidGoogleAnalytics.instance.SendView ("Score Menu");
		}
        
		while (GameController.instace.IsPlaying ()) {
            if (!labelsUpdated) {
                int ncoin = 0, nbill = 0, nscore = 0;
                // Wallet totals before the run are the saved totals minus this run's pickups, so
                // the wallet labels rise together with the run counters.
                int prevTotalCoins = GameData.LoadCoin() - GameAttribute.gameAttribute.coin;
                int prevTotalBills = GameData.LoadBill() - GameAttribute.gameAttribute.bill;

                // Each counter steps by ceil(total / 100), so it finishes in about 100 frames.
                // With 250 coins the step is 3, and the coin counter goes 0, 3, 6, … until it
                // reaches 250 or more.
                int incScore = (int)Mathf.Ceil(GameAttribute.gameAttribute.distance / 100f);
                int incCoin = (int)Mathf.Ceil(GameAttribute.gameAttribute.coin / 100f);
                int incBill = (int)Mathf.Ceil(GameAttribute.gameAttribute.bill / 100f);

                SoundManager.instance.PlayScore();
                // The loop runs until all three counters reach their totals, or stops early if
                // play ends.
                while ((ncoin < GameAttribute.gameAttribute.coin ||
                    nbill < GameAttribute.gameAttribute.bill ||
                    nscore < GameAttribute.gameAttribute.distance) &&
                    GameController.instace.IsPlaying()) {
                    finalScore.text = "" + nscore;
                    finalCoins.text = "" + ncoin;
                    finalBills.text = "" + nbill;
                    SetTotalCoins(prevTotalCoins + ncoin);
                    SetTotalBills(prevTotalBills + nbill);

                    // An overshoot from the step size is corrected on the next pass, and the exact
                    // values are written after the loop anyway.
                    if (nscore < GameAttribute.gameAttribute.distance) {
                        nscore += incScore;
                    } else {
                        nscore = (int)GameAttribute.gameAttribute.distance;
                    }
                    if (ncoin < GameAttribute.gameAttribute.coin) {
                        ncoin += incCoin;
                    } else {
                        ncoin = GameAttribute.gameAttribute.coin;
                    }
                    if (nbill < GameAttribute.gameAttribute.bill) {
                        nbill += incBill;
                    } else {
                        nbill = GameAttribute.gameAttribute.bill;
                    }

                    if (Time.timeScale == 0f) {
                        yield return new WaitForFixedUpdate();
                    } else {
                        yield return 0;
                    }
                }
                SoundManager.instance.StopScore();

                // Final labels are set to the exact totals and the wallet is reloaded from
                // storage, correcting any rounding from the step counting.
                finalScore.text = "" + (int)GameAttribute.gameAttribute.distance;
                finalCoins.text = "" + GameAttribute.gameAttribute.coin;
                finalBills.text = "" + GameAttribute.gameAttribute.bill;
                SetTotalCoins(GameData.LoadCoin());
                SetTotalBills(GameData.LoadBill());

                labelsUpdated = true;
            }

			if (Time.timeScale == 0f) {
				yield return new WaitForFixedUpdate ();
			} else {
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Writes the same amount into every label of the array.
	/// </summary>
	public void SetTotalCoins(int amount) {
		foreach (UILabel label in totalCoins) {
			label.text = "" + amount;
		}
	}
	public void SetTotalBills(int amount) {
		foreach (UILabel label in totalBills) {
			label.text = "" + amount;
		}
	}
	/// <summary>
	/// Updates the main-menu and score-screen high score labels together.
	/// </summary>
	public void SetHighScore(int amount) {
		highScoreIni.text = "" + amount;
		highScore.text = "" + amount;
	}
    #endregion
    #endregion

    #region Coins and Bills methods
    /// <summary>
    /// Opens the coins screen over whichever of the main, shop or score panels is active, checked
    /// in that order, and remembers it in previousPanel. When coming from the score panel, its
    /// camera is switched off. On Android, each product price is filled only when that product is
    /// found, and the store load is requested if it is not ready.
    /// </summary>
    public void OpenCoinsAndBills() {
		panelCoinsAndBills.SetActive (true);

		if (GameController.instace.coinsx2) {
			coinsx2BttBuyCoins.isEnabled = false;
			coinsx2BuyCoins.color = Color.gray;
		} 
		if (GameController.instace.noAds) {
			noAdsBttBuyCoins.isEnabled = false;
			noAdsBuyCoins.color = Color.gray;
		}       

        if (Application.platform == RuntimePlatform.Android) {
            // The three coin packs map to buyCoinsPrice indexes 0 to 2 and the three bill packs to
            // buyBillsPrice indexes 0 to 2, matching the order of the product IDs below.
            if (AndroidInAppPurchaseManager.instance.IsConnectd && AndroidInAppPurchaseManager.instance.IsInventoryLoaded) {
                GoogleProductTemplate template;
				if (!GameController.instace.coinsx2) {
					template = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails (AppEventHandler.DoubleCoinsId);
					if(template != null) {
						coinsx2BuyCoins.text = template.price;
					}
				}
				if (!GameController.instace.noAds) {
					template = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails (AppEventHandler.NoAdsId);
					if(template != null) {
						noAdsBuyCoins.text = template.price;
					}
				}
				template = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails (AppEventHandler.StackOfCoinsId);
				if(template != null) {
					buyCoinsPrice [0].text = template.price;
				}
				template = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails (AppEventHandler.PileOfCoinsId);
				if(template != null) {
					buyCoinsPrice [1].text = template.price;
				}
				template = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails (AppEventHandler.VaultOfCoinsId);
				if(template != null) {
					buyCoinsPrice [2].text = template.price;
				}
				template = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails (AppEventHandler.BunchOfNutsId);
				if(template != null) {
					buyBillsPrice [0].text = template.price;
				}
				template = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails (AppEventHandler.HeapOfNutsId);
				if(template != null) {
					buyBillsPrice [1].text = template.price;
				}
				template = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails (AppEventHandler.CrateOfNutsId);
				if(template != null) {
					buyBillsPrice [2].text = template.price;
				}
			} else {
				AndroidInAppPurchaseManager.instance.loadStore ();
			}
		}
		
		// previousPanel keeps its old value if none of these three panels is active, so one of
		// them should be open when this is called.
		if (panelInicio.activeSelf) {
			previousPanel = panelInicio;
		} else if (panelTienda.activeSelf) {
			previousPanel = panelTienda;
		} else if (panelScore.activeSelf) {
			previousPanel = panelScore;
			cameraScore.SetActive (false);
		}

		
		previousPanel.SetActive(false);

		if (isiOSorAndroid) {
			AndroidGoogleAnalytics.instance.SendView ("Coins and Rings Menu");
		}
	}
	/// <summary>
	/// Restores previousPanel. When returning to the score panel, its camera comes back on, and the
	/// matching analytics view is sent on mobile.
	/// </summary>
	public void CloseCoinsAndBills() {
		panelCoinsAndBills.SetActive (false);
		previousPanel.SetActive(true);

		if (previousPanel == panelScore) {
			cameraScore.SetActive (true);
			if (isiOSorAndroid) {
				AndroidGoogleAnalytics.instance.SendView ("Score Menu");
			}
		} else if (previousPanel == panelInicio) {
			if (isiOSorAndroid) {
				AndroidGoogleAnalytics.instance.SendView ("Main Menu");
			}
		} else if (previousPanel == panelTienda) {
			if (isiOSorAndroid) {
				AndroidGoogleAnalytics.instance.SendView ("Shop Menu");
			}
		}
	}
	#endregion

	#region Options
	/// <summary>
	/// Options opens only over the main panel and refreshes the sound toggle before it is shown.
	/// </summary>
	public void OpenOptions() {
		panelOptions.SetActive (true);
		UpdateSoundBtt ();
		panelInicio.SetActive (false);

		if (isiOSorAndroid) {
			AndroidGoogleAnalytics.instance.SendView ("Options Menu");
		}
	}
	public void CloseOptions() {
		panelOptions.SetActive (false);
		panelInicio.SetActive (true);
		if (isiOSorAndroid) {
			AndroidGoogleAnalytics.instance.SendView ("Main Menu");
		}
	}
	#endregion

	#region Daily bonus
	/// <summary>
	/// If DailyReward accepts the saved timestamp, the reward amounts are filled in and the current
	/// day is highlighted, with the index clamped to the last icon: with 7 icons and reward number
	/// 9, index 6 is lit. If the time window has instead been exceeded, the streak is reset. In any
	/// other case the panel is left as it is.
	/// </summary>
	public void OpenDailyReward() {
		long timeDailyReward = GameData.LoadTimeDailyReward();
		if (DailyReward.instance.ValidTimeDailyReward (timeDailyReward)) {
			// dailyRewardAmount needs at least as many labels as DailyReward.rewards has entries.
			for (int i = 0; i < DailyReward.instance.rewards.Length; i++) {
				dailyRewardAmount[i].text = "" + DailyReward.instance.rewards[i].amount;
			}

			int curNumberReward = DailyReward.instance.GetNumReward ();
			if (curNumberReward >= dailyRewardActiveIcon.Length) {
				curNumberReward = dailyRewardActiveIcon.Length - 1;
			}

			// Exactly one day shows the active icon; every other day shows its inactive icon.
			for (int i = 0; i < dailyRewardActiveIcon.Length; i++) {
				if (i == curNumberReward) {
					dailyRewardActiveIcon [i].gameObject.SetActive (true);
					dailyRewardInactiveIcon [i].gameObject.SetActive (false);
				} else {
					dailyRewardActiveIcon [i].gameObject.SetActive (false);
					dailyRewardInactiveIcon [i].gameObject.SetActive (true);
				}
			}
			panelDailyReward.SetActive (true);
		} else if (DailyReward.instance.ExeededTimeDailyReward (timeDailyReward)) {
			DailyReward.instance.Reset ();
		}
	}
	public void CloseDailyReward() {
		panelDailyReward.SetActive (false);
	}
	public bool IsDailyRewardOpen() {
		return panelDailyReward.activeInHierarchy;
	}
	#endregion

	#region Missions
	/// <summary>
	/// Opens the missions panel and refreshes its contents.
	/// </summary>
	public void OpenMissions() {
		panelMissions.SetActive (true);
		UpdateMissions ();

		if (isiOSorAndroid) {
			AndroidGoogleAnalytics.instance.SendView ("Missions Menu");
		}
	}
	/// <summary>
	/// Fills both mission lists and the progress bars for the current group. If every mission is
	/// done, it shows the previous group, all grey with check arrows, and the current multiplier.
	/// Otherwise each mission is grey or white by its saved done flag, open ones are numbered 1..,
	/// and the reward shows the multiplier plus one.
	/// </summary>
	public void UpdateMissions() {
		// Declared as float, so the progress divisions below give fractions instead of integer 0
		// or 1.
		float numMissionDone = 0;
		if (Missions.instance.AllMissionsDone ()) {
			rewardMissionsMM.text = "X" + Missions.instance.GetScoreMultiplyReward ();
			rewardMissionsGP.text = "X" + Missions.instance.GetScoreMultiplyReward ();

			for (int i = 0; i < Missions.instance.GetNumMissionsInGroup (); i++) {
                // When all missions are done, the first index is taken to have already moved to
                // the next group, so the listed missions are the ones just before it: with first 6
                // and group size 3, missions 3, 4 and 5 are shown.
                int num = Missions.instance.GetFirstMissionInGroup () - Missions.instance.GetNumMissionsInGroup () + i;

                buyMissionPrices [i].text = "" + ShopCharacter.instance.missionPrice [num];
                buyMissionPrices [i].color = Color.gray;
				buyMissionLabelsMM [i].GetComponent<I2.Loc.Localize> ().SetTerm (Missions.instance.GetKey (num));
                // Main-menu labels get half the background width; gameplay labels below get the
                // background width divided by 1.5, truncated to int.
                buyMissionLabelsMM [i].width = backMissionMM.width / 2;
                buyMissionLabelsMM [i].height = backMissionMM.height;
                buyMissionLabelsMM [i].color = Color.gray;
                buyMissionButtons [i].isEnabled = false;
                buyMissionIconsMM [i].color = Color.gray;
                greenArrowMissionsMM[i].gameObject.SetActive(true); 
                blueArrowMissionsMM[i].gameObject.SetActive(false);
                numberArrowMissionsMM[i].gameObject.SetActive(false);
                symbolArrowMissionsMM[i].gameObject.SetActive(true);

				missionLabelsGP [i].GetComponent<I2.Loc.Localize> ().SetTerm (Missions.instance.GetKey (num));
                missionLabelsGP[i].width = (int)(backMissionGP.width / 1.5f);
                missionLabelsGP[i].height = backMissionGP.height;
				missionLabelsGP [i].color = Color.gray;
                greenArrowMissionsGP [i].gameObject.SetActive(true);
                blueArrowMissionsGP [i].gameObject.SetActive(false);
                numberArrowMissionsGP [i].gameObject.SetActive(false);
                symbolArrowMissionsGP [i].gameObject.SetActive(true);
            }

			// A finished group counts as fully done, so both bars show 100%.
			numMissionDone = Missions.instance.GetNumMissionsInGroup ();
		} else {
			rewardMissionsMM.text = "X" + (Missions.instance.GetScoreMultiplyReward () + 1);
            rewardMissionsGP.text = "X" + (Missions.instance.GetScoreMultiplyReward() + 1);

			for (int i = 0; i < Missions.instance.GetNumMissionsInGroup (); i++) {
                // In an unfinished group, mission numbers run forward from the group's first
                // index.
                int num = Missions.instance.GetFirstMissionInGroup() + i;
                if (GameData.LoadMissionDone (num)) {
					buyMissionPrices [i].text = "" + ShopCharacter.instance.missionPrice [num];
					buyMissionPrices [i].color = Color.gray;
					buyMissionLabelsMM [i].GetComponent<I2.Loc.Localize> ().SetTerm (Missions.instance.GetKey (num));
                    buyMissionLabelsMM[i].width = backMissionMM.width / 2;
                    buyMissionLabelsMM[i].height = backMissionMM.height;
                    buyMissionLabelsMM [i].color = Color.gray;
                    buyMissionButtons [i].isEnabled = false;
                    buyMissionIconsMM [i].color = Color.gray;
                    greenArrowMissionsMM[i].gameObject.SetActive(true); 
                    blueArrowMissionsMM[i].gameObject.SetActive(false);
                    numberArrowMissionsMM[i].gameObject.SetActive(false);
                    symbolArrowMissionsMM[i].gameObject.SetActive(true);

					missionLabelsGP [i].GetComponent<I2.Loc.Localize> ().SetTerm (Missions.instance.GetKey (num));
                    missionLabelsGP[i].width = (int)(backMissionGP.width / 1.5f);
                    missionLabelsGP[i].height = backMissionGP.height;
					missionLabelsGP [i].color = Color.gray;
                    greenArrowMissionsGP [i].gameObject.SetActive(true);
                    blueArrowMissionsGP [i].gameObject.SetActive(false);
                    numberArrowMissionsGP [i].gameObject.SetActive(false);
                    symbolArrowMissionsGP [i].gameObject.SetActive(true);

					numMissionDone++;
				} else {
					buyMissionPrices [i].text = "" + ShopCharacter.instance.missionPrice [num];
					buyMissionPrices [i].color = Color.white;
					buyMissionLabelsMM [i].GetComponent<I2.Loc.Localize> ().SetTerm (Missions.instance.GetKey (num));
                    buyMissionLabelsMM[i].width = backMissionMM.width / 2;
                    buyMissionLabelsMM[i].height = backMissionMM.height;
                    buyMissionLabelsMM [i].color = Color.white;
                    buyMissionButtons [i].isEnabled = true;
                    buyMissionIconsMM [i].color = Color.white;
                    greenArrowMissionsMM[i].gameObject.SetActive(false);
                    blueArrowMissionsMM[i].gameObject.SetActive(true);
                    numberArrowMissionsMM[i].gameObject.SetActive(true);
                    // Open missions show their 1-based position in the group on the arrow.
                    numberArrowMissionsMM[i].text = "" + (i+1);
                    symbolArrowMissionsMM[i].gameObject.SetActive(false);

					missionLabelsGP [i].GetComponent<I2.Loc.Localize> ().SetTerm (Missions.instance.GetKey (num));
                    missionLabelsGP[i].width = (int)(backMissionGP.width / 1.5f);
                    missionLabelsGP[i].height = backMissionGP.height;
					missionLabelsGP [i].color = Color.white;
                    greenArrowMissionsGP [i].gameObject.SetActive(false);
                    blueArrowMissionsGP [i].gameObject.SetActive(true);
                    numberArrowMissionsGP [i].gameObject.SetActive(true);
                    numberArrowMissionsGP [i].text = "" + (i+1);
                    symbolArrowMissionsGP [i].gameObject.SetActive(false);
				}
			}
		}

		// With 2 of 3 missions done, the bar value is 0.667 and the label shows "66%", because the
		// int cast truncates.
		progressBarMissionsMM.value = numMissionDone / Missions.instance.GetNumMissionsInGroup ();
		progressLbMissionsMM.text = (int)(numMissionDone / Missions.instance.GetNumMissionsInGroup () * 100) + "%";

		progressBarMissionsGP.value = numMissionDone / Missions.instance.GetNumMissionsInGroup ();
		progressLbMissionsGP.text = (int)(numMissionDone / Missions.instance.GetNumMissionsInGroup () * 100) + "%";
	}
	/// <summary>
	/// Closes only the missions panel and reports the main menu view on mobile.
	/// </summary>
	public void CloseMissions() {
		panelMissions.SetActive (false);

		if (isiOSorAndroid) {
			AndroidGoogleAnalytics.instance.SendView ("Main Menu");
		}
	}
	public bool IsMissionsOpen() {
		return panelMissions.activeInHierarchy;
	}
	#endregion

	#region State of game methods
	/// <summary>
	/// Runs every frame during play. When a sprint starts, nitro takes the slot after the other
	/// running power-ups and stores the starting sprint time. While it runs, the bar shows
	/// remaining / starting time, so 2 s left of 5 fills 0.4. When it ends, any power-up bars above
	/// nitro's slot move down one slot and the top freed slot is hidden.
	/// </summary>
	void UpdateNitro() {
        // GetPlayerController is null-checked because this can run before the player controller
        // exists.
        if (GameController.instace.GetPlayerController() != null && GameController.instace.GetPlayerController().IsSprintActive()) {
			if (!nitroEnable) {
				// The sprint time at the moment nitro is first seen becomes the denominator of the
				// bar fill.
				nitroTime = GameController.instace.GetPlayerController ().timeSprint;
				nitroEnable = true;
				// Slot choice counts the other active power-ups: none gives slot 1, one gives slot
				// 2, both give slot 3.
				if (magnetEnable && multScoreEnable) {
					nitroIcon = itemIcon3;
					nitroBar = itemBar3;
					nitroBackground = itemBackground3;
					nitroForeground = itemForeground3;
				} else if (magnetEnable || multScoreEnable) {
					nitroIcon = itemIcon2;
					nitroBar = itemBar2;
					nitroBackground = itemBackground2;
					nitroForeground = itemForeground2;
				} else {
					nitroIcon = itemIcon1;
					nitroBar = itemBar1;
					nitroBackground = itemBackground1;
					nitroForeground = itemForeground1;
				}
				nitroIcon.spriteName = nitroIconName;
				nitroBar.value = 1f;
				nitroBackground.color = nitroColorBack;
				nitroForeground.color = nitroColorFore;

				// Shows the slot's sprites if they are hidden; ShowItemBar uses the icon's enabled
				// flag to know.
				ShowItemBar (nitroBar.transform, nitroIcon);
			} else {
				nitroBar.value = GameController.instace.GetPlayerController ().timeSprint / nitroTime;
			}
			panelPlay.BroadcastMessage ("Update", SendMessageOptions.DontRequireReceiver);
		} else {
			if (nitroEnable) {
				nitroTime = 0f;
				nitroBar.value = 0f;
				nitroEnable = false;

                // A bar counts as over nitro when its anchor Y offset is larger than nitro's.
                bool isMagnetOverNitro = magnetEnable && magnetBar.GetComponent<UIAnchor>().relativeOffset.y > nitroBar.GetComponent<UIAnchor>().relativeOffset.y;
                bool isMultScoreOverNitro = multScoreEnable && multScoreBar.GetComponent<UIAnchor>().relativeOffset.y > nitroBar.GetComponent<UIAnchor>().relativeOffset.y;

				// With both bars over nitro, the lower one moves down first. If nitro sits lowest
				// of three ascending slots, magnet moves into nitro's slot (nitro now holds
				// magnet's old slot), then the multiplier moves into that slot, and the top slot
				// is left to nitro and hidden.
				if (isMagnetOverNitro && isMultScoreOverNitro) {
					if (magnetBar.GetComponent<UIAnchor> ().relativeOffset.y < multScoreBar.GetComponent<UIAnchor> ().relativeOffset.y) {
						RellocateBar (ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon, 
							ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon);
						RellocateBar (ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon, 
							ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon);
						HideItemBar (nitroBar.transform, nitroIcon);
					} else {
						RellocateBar (ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon, 
							ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon);
						RellocateBar (ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon, 
							ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon);
						HideItemBar (nitroBar.transform, nitroIcon);
					}
				} else if (isMagnetOverNitro) {
					RellocateBar (ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon, 
						ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon);
					HideItemBar (nitroBar.transform, nitroIcon);
				} else if (isMultScoreOverNitro) {
					RellocateBar (ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon, 
						ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon);
					HideItemBar (nitroBar.transform, nitroIcon);
				} else {
					HideItemBar (nitroBar.transform, nitroIcon);
				} 
				// Applies the hidden sprites and swapped values in this frame.
				panelPlay.BroadcastMessage ("Update", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	/// <summary>
	/// Same slot handling as UpdateNitro, triggered while the player's timeMagnet is above 0, with
	/// the bar fill being remaining magnet time divided by its starting value.
	/// </summary>
	void UpdateMagnet() {
        if (GameController.instace.GetPlayerController() != null && GameController.instace.GetPlayerController().timeMagnet > 0) {
			if (!magnetEnable) {
				magnetTime = GameController.instace.GetPlayerController ().timeMagnet;
				magnetEnable = true;

				if (nitroEnable && multScoreEnable) {
					magnetIcon = itemIcon3;
					magnetBar = itemBar3;
					magnetBackground = itemBackground3;
					magnetForeground = itemForeground3;
				} else if (nitroEnable || multScoreEnable) {
					magnetIcon = itemIcon2;
					magnetBar = itemBar2;
					magnetBackground = itemBackground2;
					magnetForeground = itemForeground2;
				} else {
					magnetIcon = itemIcon1;
					magnetBar = itemBar1;
					magnetBackground = itemBackground1;
					magnetForeground = itemForeground1;
				}

				magnetIcon.spriteName = magnetIconName;
				magnetBar.value = 1f;
				magnetBackground.color = magnetColorBack;
				magnetForeground.color = magnetColorFore;

				ShowItemBar (magnetBar.transform, magnetIcon);
			} else {
				magnetBar.value = GameController.instace.GetPlayerController ().timeMagnet / magnetTime;
			}
			panelPlay.BroadcastMessage ("Update", SendMessageOptions.DontRequireReceiver);
		} else {
			if (magnetEnable) {
				magnetTime = 0f;
				magnetBar.value = 0f;
				magnetEnable = false;

                // Bars whose anchor Y offset is above magnet's move down into the slot magnet
                // frees, lower one first.
                bool isNitroOverMagnet = nitroEnable && nitroBar.GetComponent<UIAnchor>().relativeOffset.y > magnetBar.GetComponent<UIAnchor>().relativeOffset.y;
                bool isMultScoreOverMagnet = multScoreEnable && multScoreBar.GetComponent<UIAnchor>().relativeOffset.y > magnetBar.GetComponent<UIAnchor>().relativeOffset.y;

				if (isNitroOverMagnet && isMultScoreOverMagnet) {
					if (nitroBar.GetComponent<UIAnchor> ().relativeOffset.y < multScoreBar.GetComponent<UIAnchor> ().relativeOffset.y) {
						RellocateBar (ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon, 
							ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon);
						RellocateBar (ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon, 
							ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon);
						HideItemBar (magnetBar.transform, magnetIcon);
					} else {
						RellocateBar (ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon, 
							ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon);
						RellocateBar (ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon, 
							ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon);
						HideItemBar (magnetBar.transform, magnetIcon);
					}
				} else if (isNitroOverMagnet) {
					RellocateBar (ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon, 
						ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon);
					HideItemBar (magnetBar.transform, magnetIcon);
				} else if (isMultScoreOverMagnet) {
					RellocateBar (ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon, 
						ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon);
					HideItemBar (magnetBar.transform, magnetIcon);
				} else {
					HideItemBar (magnetBar.transform, magnetIcon);
				} 
				
				panelPlay.BroadcastMessage ("Update", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	/// <summary>
	/// Same slot handling as UpdateNitro, triggered by the player's isMultiply flag, with the fill
	/// being timeMultiply divided by its value when the multiplier was first seen.
	/// </summary>
	void UpdateMultScore() {
        if (GameController.instace.GetPlayerController() != null && GameController.instace.GetPlayerController().isMultiply) {			
			if (!multScoreEnable) {
				multScoreTime = GameController.instace.GetPlayerController ().timeMultiply;
				multScoreEnable = true;

				if (nitroEnable && magnetEnable) {
					multScoreIcon = itemIcon3;
					multScoreBar = itemBar3;
					multScoreBackground = itemBackground3;
					multScoreForeground = itemForeground3;
				} else if (nitroEnable || magnetEnable) {
					multScoreIcon = itemIcon2;
					multScoreBar = itemBar2;
					multScoreBackground = itemBackground2;
					multScoreForeground = itemForeground2;
				} else {
					multScoreIcon = itemIcon1;
					multScoreBar = itemBar1;
					multScoreBackground = itemBackground1;
					multScoreForeground = itemForeground1;
				}

				multScoreIcon.spriteName = multScoreIconName;
				multScoreBar.value = 1f;
				multScoreBackground.color = multScoreColorBack;
				multScoreForeground.color = multScoreColorFore;

				ShowItemBar (multScoreBar.transform, multScoreIcon);
				
			} else {
				multScoreBar.value = GameController.instace.GetPlayerController ().timeMultiply / multScoreTime;
			}
			panelPlay.BroadcastMessage ("Update", SendMessageOptions.DontRequireReceiver);
		} else {
			if (multScoreEnable) {	
				multScoreTime = 0f;
				multScoreBar.value = 0f;
				multScoreEnable = false;

                // Bars above the multiplier's slot move down, lower one first, before the top
                // freed slot is hidden.
                bool isNitroOverMultScore = nitroEnable && nitroBar.GetComponent<UIAnchor>().relativeOffset.y > multScoreBar.GetComponent<UIAnchor>().relativeOffset.y;
                bool isMagnetOverMultScore = magnetEnable && magnetBar.GetComponent<UIAnchor>().relativeOffset.y > multScoreBar.GetComponent<UIAnchor>().relativeOffset.y;

                if (isNitroOverMultScore && isMagnetOverMultScore) {
					if (nitroBar.GetComponent<UIAnchor> ().relativeOffset.y < magnetBar.GetComponent<UIAnchor> ().relativeOffset.y) {
						RellocateBar (ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon, 
							ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon);
						RellocateBar (ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon, 
							ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon);
						HideItemBar (multScoreBar.transform, multScoreIcon);
					} else {
						RellocateBar (ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon, 
							ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon);
						RellocateBar (ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon, 
							ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon);
						HideItemBar (multScoreBar.transform, multScoreIcon);
					}
				} else if (isNitroOverMultScore) {
					RellocateBar (ref nitroBar, ref nitroBackground, ref nitroForeground, ref nitroIcon, 
						ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon);
					HideItemBar (multScoreBar.transform, multScoreIcon);
				} else if (isMagnetOverMultScore) {
					RellocateBar (ref magnetBar, ref magnetBackground, ref magnetForeground, ref magnetIcon, 
						ref multScoreBar, ref multScoreBackground, ref multScoreForeground, ref multScoreIcon);
					HideItemBar (multScoreBar.transform, multScoreIcon);
				} else {
					HideItemBar (multScoreBar.transform, multScoreIcon);
				}
				panelPlay.BroadcastMessage ("Update", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Moves the staying power-up's display into the ending power-up's slot, then swaps the widget
	/// references. The staying power-up now owns the lower slot, and the ending one holds the
	/// vacated slot, which the caller hides or passes on to the next move. Parameters are ref
	/// because the caller's fields must be reassigned.
	/// </summary>
	void RellocateBar(ref UISlider barStaying, ref UISprite backStaying, ref UISprite foreStaying, ref UISprite iconStaying, 
		ref UISlider barEnding, ref UISprite backEnding, ref UISprite foreEnding, ref UISprite iconEnding) {
		// Fill, colours and icon are copied first, so the moved bar looks unchanged after the
		// swap.
		barEnding.value = barStaying.value;
		backEnding.color = backStaying.color;
		foreEnding.color = foreStaying.color;
		iconEnding.spriteName = iconStaying.spriteName;

		UISlider barTemp = barStaying;
		UISprite backTemp = backStaying;
		UISprite foreTemp = foreStaying;
		UISprite iconTemp = iconStaying;

		barStaying = barEnding;
		backStaying = backEnding;
		foreStaying = foreEnding;
		iconStaying = iconEnding;

		barEnding = barTemp;
		backEnding = backTemp;
		foreEnding = foreTemp;
		iconEnding = iconTemp;
	}

	/// <summary>
	/// The icon's enabled flag stands for the whole slot's visibility, so repeated calls do
	/// nothing. Every child of the bar needs a UISprite component.
	/// </summary>
	void ShowItemBar(Transform item, UISprite itemIcon) {		
		if (!itemIcon.enabled) {
			foreach (Transform child in item.transform) {
				child.gameObject.GetComponent<UISprite> ().enabled = true;
			}
			itemIcon.enabled = true;
		}
	}
	/// <summary>
	/// Reverse of ShowItemBar, guarded by the same icon flag.
	/// </summary>
	void HideItemBar(Transform item, UISprite itemIcon) {
		if (itemIcon.enabled) {
			foreach (Transform child in item.transform) {
				child.gameObject.GetComponent<UISprite> ().enabled = false;
			}
			itemIcon.enabled = false;
		}
	}
	#endregion

	/// <summary>
	/// Both sound buttons need children named "ON" and "OFF"; the saved sound setting chooses which
	/// one is visible on each.
	/// </summary>
	public void UpdateSoundBtt() {
		GameObject soundOn = soundBttMM.transform.Find ("ON").gameObject;
		GameObject soundOff = soundBttMM.transform.Find ("OFF").gameObject;

		if (GameData.LoadSound ()) {
			soundOn.SetActive (true);
			soundOff.SetActive (false);
		} else {
			soundOn.SetActive (false);
			soundOff.SetActive (true);
		}
		soundOn = soundBttGP.transform.Find ("ON").gameObject;
		soundOff = soundBttGP.transform.Find ("OFF").gameObject;

		if (GameData.LoadSound ()) {
			soundOn.SetActive (true);
			soundOff.SetActive (false);
		} else {
			soundOn.SetActive (false);
			soundOff.SetActive (true);
		}
	}

	/// <summary>
	/// A running countdown is aborted and restarted. The player's audio is muted for the countdown
	/// and turned back on when DisableCountDown or AbortCountDown finishes it.
	/// </summary>
	public void EnableCountDown() {
		if (IsCountDownEnabled()) {
			AbortCountDown ();
		}

		DisableCurrentPlayerAudioSourceComponent ();
		SoundManager.instance.PlayCountDown ();
		countDownAnim.SetActive(true);
        // Started by name so AbortCountDown can stop it with the same string.
        StartCoroutine("DisableCountDown");
	}

	/// <summary>
	/// Hides the countdown about 4 seconds after it starts and turns the player's audio back on;
	/// the extra fixed-update waits apply only while Time.timeScale is 0.
	/// </summary>
	public IEnumerator DisableCountDown() {
        if (Time.timeScale == 0f) {
			yield return new WaitForFixedUpdate ();
		}
		yield return new WaitForSeconds (4f);
		if (Time.timeScale == 0f) {
			yield return new WaitForFixedUpdate ();
		}
		countDownAnim.SetActive(false);
        EnableCurrentPlayerAudioSourceComponent ();
	}
	/// <summary>
	/// Stops the countdown sound, the hide coroutine and the overlay at once, then turns the
	/// player's audio back on.
	/// </summary>
	public void AbortCountDown() {
		SoundManager.instance.StopCountDown ();
		StopCoroutine ("DisableCountDown");
		countDownAnim.SetActive(false);

		EnableCurrentPlayerAudioSourceComponent ();
	}
	/// <summary>
	/// The countdown counts as running while its overlay is active in the hierarchy.
	/// </summary>
	public bool IsCountDownEnabled() {
		return countDownAnim.activeInHierarchy;
	}


	/// <summary>
	/// Plays the "Go" sound and shows its overlay, which DisableGo hides about 2 seconds later.
	/// </summary>
	public void EnableGo() {
		SoundManager.instance.PlayingSound ("Go",false, Vector3.zero);
		goAnim.SetActive (true);
		StartCoroutine (DisableGo ());
	}
	public IEnumerator DisableGo() {
		if (Time.timeScale == 0f) {
			yield return new WaitForFixedUpdate ();
		}
		yield return new WaitForSeconds (2f);
		if (Time.timeScale == 0f) {
			yield return new WaitForFixedUpdate ();
		}
		goAnim.SetActive (false);
	}

	#region score reward hub
	/// <summary>
	/// Places the banner at its hidden offset and restarts its 4-second timer, so each call slides
	/// it in again from the side.
	/// </summary>
	public void ShowScoreRewardHub() {
        missionRewardHub.GetComponent<UIAnchor>().relativeOffset.x = rewardHubMaxAnchor;
        missionRewardHub.gameObject.SetActive(true);
        rewardHubTime = Time.time;
    }
    /// <summary>
    /// While active, the banner moves 0.015 per frame toward rewardHubMinAnchor for 4 s, clamped
    /// there, then moves back to rewardHubMaxAnchor and deactivates itself.
    /// </summary>
    public void UpdateScoreRewardHub() {
        if (missionRewardHub.gameObject.activeInHierarchy) {
            if (Time.time - rewardHubTime > 4f) {
                if (missionRewardHub.GetComponent<UIAnchor>().relativeOffset.x < rewardHubMaxAnchor) {
                    missionRewardHub.GetComponent<UIAnchor>().relativeOffset.x += rewardHubDeltaAnchor;
                } else {
                    HideScoreRewardHub();
                }
            } else {
                // Clamps at the resting offset instead of overshooting past it.
                if (missionRewardHub.GetComponent<UIAnchor>().relativeOffset.x - rewardHubDeltaAnchor > rewardHubMinAnchor) {
                    missionRewardHub.GetComponent<UIAnchor>().relativeOffset.x -= rewardHubDeltaAnchor;
                } else {
                    missionRewardHub.GetComponent<UIAnchor>().relativeOffset.x = rewardHubMinAnchor;
                }
            }
            panelPlay.BroadcastMessage("Update", SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// Hides the banner at once; StartPlaying calls this so a new run starts without it.
    /// </summary>
    public void HideScoreRewardHub() {
        missionRewardHub.gameObject.SetActive(false);
    }

    #endregion

    #region x2 score
    /// <summary>
    /// The multiplier label is hidden when the mission multiplier is 1 or less. Otherwise it shows
    /// the multiplier, doubled while the score power-up is active: multiplier 2 with the power-up
    /// shows "x4".
    /// </summary>
    public void ShowScoreReward() {
        if (Missions.instance.GetScoreMultiplyReward() <= 1) {
            x2score.gameObject.SetActive(false);
        } else {
            x2score.gameObject.SetActive(true);
            if ((GameController.instace.GetPlayerController() != null) &&
                GameController.instace.GetPlayerController().isMultiply) {
                x2score.text = "x" + (Missions.instance.GetScoreMultiplyReward() * 2);
            } else {
                x2score.text = "x" + Missions.instance.GetScoreMultiplyReward();
            }
            x2score.color = Color.white;
        }
    }

    /// <summary>
    /// Called when the score power-up starts. The label is shown even if the mission multiplier is
    /// 1 or less, the value is doubled (multiplier 1 gives "x2"), and the flash timer restarts.
    /// </summary>
    public void StartScoreX2() {
        if (Missions.instance.GetScoreMultiplyReward() <= 1) {
            x2score.gameObject.SetActive(true);
        }
        x2score.text = "x" + (Missions.instance.GetScoreMultiplyReward() * 2);
        x2score.color = Color.white;
        x2ColorTime = Time.time;
    }
    /// <summary>
    /// Swaps the label between white and yellow every 0.2 s while the power-up runs. Unlike the bar
    /// updates, it reads GetPlayerController without a null check, so a player controller must
    /// exist whenever Update runs during play.
    /// </summary>
    public void UpdateScoreX2() {
        if (GameController.instace.GetPlayerController().isMultiply && Time.time - x2ColorTime > 0.2f) {
            if (x2score.color == Color.white) {
                x2score.color = Color.yellow;
            } else {
                x2score.color = Color.white;
            }
            x2ColorTime = Time.time;
        }
    }

    /// <summary>
    /// Returns the label to the mission multiplier alone in white, or hides it when the multiplier
    /// is 1 or less.
    /// </summary>
    public void EndScoreX2() {
        if (Missions.instance.GetScoreMultiplyReward() <= 1) {
            x2score.gameObject.SetActive(false);
        } else {
            x2score.text = "x" + Missions.instance.GetScoreMultiplyReward();
            x2score.color = Color.white;
        }
    }
    #endregion

    /// <summary>
    /// Every badge shows the saved badge number when it is above 0; otherwise all badges and their
    /// labels are hidden.
    /// </summary>
    public void SetBadge() {
		for (int i = 0; i < badgeSprite.Length; i++) {
			if (GameData.LoadBadgeNumber () > 0) {
				badgeSprite [i].SetActive (true);
				badgeLabel [i].SetActive (true);
				badgeLabel [i].GetComponent<UILabel> ().text = GameData.LoadBadgeNumber().ToString();
			} else {
                badgeSprite[i].SetActive (false);
				badgeLabel [i].SetActive (false);
			}
		}
	}

	/// <summary>
	/// Resolves the selected car from ShopCharacter when Play has not set it yet. The car needs a
	/// Controller component, whose audio source is then turned on.
	/// </summary>
	public void EnableCurrentPlayerAudioSourceComponent() {
		if(currentPlayer == null) {
			ShopCharacter.CharacterData[] players = ShopCharacter.instance.players;
			currentPlayer = players [ShopCharacter.instance.GetSelectedPlayer ()].player;
		}
		Controller con = currentPlayer.GetComponent<Controller> ();
		con.EnableAudioSourceComponent ();
	}
	/// <summary>
	/// Same lookup as the enable helper; it mutes the car's audio source for countdowns.
	/// </summary>
	public void DisableCurrentPlayerAudioSourceComponent() {
		if(currentPlayer == null) {
			ShopCharacter.CharacterData[] players = ShopCharacter.instance.players;
			currentPlayer = players [ShopCharacter.instance.GetSelectedPlayer ()].player;
		}
		Controller con = currentPlayer.GetComponent<Controller> ();
		con.DisableAudioSourceComponent ();
	}
}
