/*
 * Drives the game's platform services from one component: Google Play sign-in, leaderboard and
 * achievements, in-app billing, ad and cross-promotion display, local notifications, and app pause
 * and quit handling. Awake registers the sign-in and score listeners, may start a connection, and
 * sets up billing once per process. Start loads the notification texts from the localization
 * source and, on Android or iOS, starts analytics and the ad SDKs, then requests the first
 * cross-promotion. Update adds up idle menu time in a shared static timer and shows an
 * interstitial once it passes TimeBetweenAds; the promotion callbacks fall back to the same
 * interstitial and reset that timer. Purchases go from Purchase through the billing callbacks, and
 * coin and nut packs are consumed before they are granted.
 */
using UnityEngine;
using UnionAssets.FLE;

public class AppEventHandler : MonoBehaviour {

	//Leaderboards
	public const string LeaderboardId = "YOUR_LEADERBOARD_ID";

	public static string bundleVersion = "1.0.1";

	//Achievements
	public static readonly string[] Achievements = {"achievement_slow_fiance","achievement_regular_fiance","achievement_fast_fiance", "achievement_faster_fiance", "achievement_the_fastest_fiance"};
	public static readonly int[] AchievementPoints = {2500,10000,30000,60000,150000};
	
	// time to show the ads
	public float TimeBetweenAds = 30;
	
	//IAP
	public const string DoubleCoinsId = "com.alletro.fiancerun.doublecoins";
	public const string NoAdsId = "com.alletro.fiancerun.noads";
	public const string StackOfCoinsId = "com.alletro.fiancerun.stackofcoins";
	public const string PileOfCoinsId = "com.alletro.fiancerun.pileofcoins";
	public const string VaultOfCoinsId = "com.alletro.fiancerun.vaultofcoins";
	public const string BunchOfNutsId = "com.alletro.fiancerun.bunchofrings";
	public const string HeapOfNutsId = "com.alletro.fiancerun.heapofrings";
	public const string CrateOfNutsId = "com.alletro.fiancerun.crateofrings";
	
	//Google Play
	private const string androidAppToken = "YOUR_PLAYHAVEN_TOKEN";//Google Play
	private const string androidAppSecret = "YOUR_PLAYHAVEN_SECRET";//Google Play
	
	// timer
	private static float totalTime = 0; 
	/// <summary>
	/// Filled in Start with one entry per NotificationsTime entry, and null until Start has run,
	/// which OnApplicationPause checks before scheduling.
	/// </summary>
	private string[] NotificationsText;
	private string notificationTitle = "Fiance Run";
	/// <summary>
	/// Delays passed to ScheduleLocalNotification, paired by index with NotificationsText; this
	/// array's length sets the size of that one.
	/// </summary>
	private readonly int[] NotificationsTime = {172800, 432000, 604800, 1296000, 2074000, 2592000, 5184000};
	
	//Races between interstitials
	private static int addRaces = 0;
	public static int RacesBetweenAds = 2;

	/// <summary>
	/// Set at the end of Awake; OnEnable, which Unity calls after Awake, uses it to decide whether
	/// to subscribe to the PlayhavenManager events.
	/// </summary>
	bool isiOSorAndroid;
	/// <summary>
	/// Cap on automatic sign-in attempts for a player with no saved connection; see Awake.
	/// </summary>
	private int maxConnectionAttemps = 3;
	/// <summary>
	/// Static guard so InitBilling adds products and listeners only once per process, even if Awake
	/// runs again on another instance.
	/// </summary>
	private static bool listnersAddedBilling = false;

	/// <summary>
	/// Listeners are registered before connect is called so the connection result is caught; if the
	/// player is already connected, the connected handler runs at once.
	/// </summary>
	void Awake () {

		SA_Singleton<ImmersiveMode>.instance.EnableImmersiveMode ();
		
		SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_connected", OnPlayerConnected);
		SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_disconnected", OnPlayerDisconnected);
		
		SA_Singleton<GooglePlayManager>.instance.addEventListener("score_request_received", OnScoreReceived);

		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) 
		{
			OnPlayerConnected ();
		}

		// Auto sign-in runs when a connection was saved before, or when fewer than
		// maxConnectionAttemps tries are recorded. Example: a stored count of 2 becomes 3 and a
		// connect is made; on the next launch 3 is not below 3, so no connect happens unless the
		// connected flag is set. OnPlayerDisconnected resets the count to 0.
		int attemps = GameData.LoadPlayerConnectionAttemps ();

		if (GameData.LoadPlayerConnected() || attemps < maxConnectionAttemps) 
		{
			attemps ++;
			GameData.SavePlayerConnectionAttemps (attemps);
			SA_Singleton<GooglePlayConnection>.instance.connect(); // login on start
		}

		// Billing setup is static and guarded, so calling it on every Awake adds products and
		// listeners only the first time.
		InitBilling ();

		isiOSorAndroid = (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer);

	}
	
	// Use this for initialization
	void Start ()
	{
		
		// Uses the first localization source. The seven keys below fill NotificationsText, so a
		// delay added to NotificationsTime needs a matching key here, or its text stays null.
		I2.Loc.LanguageSource source =I2.Loc.LocalizationManager.Sources [0];

		NotificationsText = new string[NotificationsTime.Length];
		
		NotificationsText [0] = source.GetTermTranslation ("NOTIFICACIONES/NOTIFICACION_01");
		NotificationsText [1] = source.GetTermTranslation ("NOTIFICACIONES/NOTIFICACION_02");
		NotificationsText [2] = source.GetTermTranslation ("NOTIFICACIONES/NOTIFICACION_03");
		NotificationsText [3] = source.GetTermTranslation ("NOTIFICACIONES/NOTIFICACION_04");
		NotificationsText [4] = source.GetTermTranslation ("NOTIFICACIONES/NOTIFICACION_05");
		NotificationsText [5] = source.GetTermTranslation ("NOTIFICACIONES/NOTIFICACION_06");
		NotificationsText [6] = source.GetTermTranslation ("NOTIFICACIONES/NOTIFICACION_07");

		if (isiOSorAndroid) {

			SA_Singleton<AndroidGoogleAnalytics>.instance.StartTracking ();
			SA_Singleton<AndroidGoogleAnalytics>.instance.EnableAdvertisingIdCollection (true);
			
			// Automatic fetching is turned off, so each placement is fetched by hand here and
			// fetched again in the display listeners after every hide.
			HeyzapAds.start ("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_DISABLE_AUTOMATIC_FETCHING);
			HZInterstitialAd.setDisplayListener (InterstitialAdDisplayListener);
			HZVideoAd.setDisplayListener (VideoAdDisplayListener);
			HZIncentivizedAd.setDisplayListener (IncentivizedAdDisplayListener);
			
			HZInterstitialAd.fetch ("main-menu");
			HZInterstitialAd.fetch ("score-menu");
			HZIncentivizedAd.fetch ("free-coins");
			
			// Starts the promotion SDK, reports the app open and asks for the more_games badge
			// count, which comes back through badgeCountRequestSucceededEvent.
			Playhaven.init (androidAppToken, androidAppSecret, null);
			Playhaven.requestAppOpen ();
			Playhaven.getContentBadgeNumber("more_games");
			
			// Clears reminders scheduled at the last pause or quit now that the app is running.
			SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications ();

		}

		//Show First Ad
		ShowPromotion ();
	}

	/// <summary>
	/// Adds every product id and registers the purchase, consume and setup-finished listeners, then
	/// loads the store; setup continues in OnBillingConnected.
	/// </summary>
	public static void InitBilling(){
		if (listnersAddedBilling)
			return;

		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(DoubleCoinsId);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(NoAdsId);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(StackOfCoinsId);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(PileOfCoinsId);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(VaultOfCoinsId);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(BunchOfNutsId);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(HeapOfNutsId);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(CrateOfNutsId);
		
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener ("on_product_purchased", OnProductPurchased);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_consumed", OnProductConsumed);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_billing_setup_finished", OnBillingConnected);
		
		SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();

		listnersAddedBilling = true;
	}
	
	/// <summary>
	/// Subscribes only on Android or iOS, with the same condition as OnDisable, so the handlers
	/// added here are the ones removed there.
	/// </summary>
	private void OnEnable(){

		if (isiOSorAndroid) {
			PlayhavenManager.badgeCountRequestSucceededEvent += badgeCountRequestSucceededEvent;
			PlayhavenManager.badgeCountRequestFailedEvent += badgeCountRequestFailedEvent;
			PlayhavenManager.contentRequestFailedEvent += contentRequestFailedEvent;
			PlayhavenManager.contentDismissedEvent += contentDismissedEvent;
		}
		
	}
	
	private void OnDisable(){

		if (isiOSorAndroid) {
			PlayhavenManager.badgeCountRequestSucceededEvent -= badgeCountRequestSucceededEvent;
			PlayhavenManager.badgeCountRequestFailedEvent -= badgeCountRequestFailedEvent;
			PlayhavenManager.contentRequestFailedEvent -= contentRequestFailedEvent;
			PlayhavenManager.contentDismissedEvent -= contentDismissedEvent;
		}
	}
	
	void OnApplicationQuit(){
		
		GameData.SaveToDisk ();
		
	}
	
	/// <summary>
	/// On pause, saves progress, schedules every reminder and suspends a running or resuming game.
	/// On resume, cancels the reminders, reports the app open, mutes audio again if sound is off
	/// and resumes a suspended game.
	/// </summary>
	void OnApplicationPause(bool paused){
		
		if (paused) {

			GameData.SaveMissionsAttributes ();

			GameData.SaveToDisk ();

			// NotificationsText is null if a pause comes before Start has run, and scheduling is
			// skipped then.
			if (isiOSorAndroid && NotificationsText != null) {
				
				for (int i = 0; i < NotificationsTime.Length; i++) {
					
					SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification (notificationTitle, NotificationsText [i], NotificationsTime [i]);
					
				}
				
			}
			
			if (GameAttribute.gameAttribute != null && GUIControllerGP.instance != null) {
				
				// Suspends when the game is not paused or is in the middle of resuming, so a game
				// the player has already paused is left as it is.
				if (GameAttribute.gameAttribute.pause == false || GUIControllerGP.instance.IsResuming ()) {
					
					GUICallbacks.instance.OnClickGPSuspend ();
					
				}
				
			}

		} else {
			
			if (isiOSorAndroid) {
				
				SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications ();
				
				Playhaven.requestAppOpen ();

			}

			// Keeps the audio listener muted after resume when the player has sound turned off.
			if (GameData.LoadSound () == false) {
				
				AudioListenerPause (true);
				
			}

			// Resumes only a game whose suspended flag is set, as the pause branch above does
			// through OnClickGPSuspend.
			if (GameAttribute.gameAttribute != null && GameAttribute.gameAttribute.suspended) {
				
				GUICallbacks.instance.OnClickGPResumeSuspend ();
				
			}

		}
		
	}
	
	/// <summary>
	/// Requests the cross placement; if it fails or is dismissed with no content, the callbacks
	/// below show an interstitial in its place.
	/// </summary>
	private void ShowPromotion() {

		if (isiOSorAndroid) {

			Playhaven.sendContentRequest ("cross", false, true, null);

		}
	}
	
	/// <summary>
	/// Falls back to the main-menu interstitial for a failed cross request (outside the tutorial
	/// and without no-ads) or a failed more_games request (without no-ads). The idle timer is reset
	/// so Update does not show a second ad soon after. Every other case only clears the
	/// ShowingMoreGames flag, which Update checks before counting idle time.
	/// </summary>
	private void contentRequestFailedEvent(string placement, string error) {
		
		//Interstital Ad will be implemented when cross-promotion not found
		if (placement == "cross" && 
		    GameData.LoadTutorial() == false && 
		    GameData.LoadNoAds() == false) {
			
			//
			//Heyzap ads may return null in the HZInterstitial for a while, because the Ad asset takes some time to download.
			//To prevent this, fetch ads from the server at appropriate points in your app as above (e.g. game over), so the assets will be ready to show by the time the player needs them.
			//
			HZInterstitialAd.show("main-menu");
			
			totalTime = 0;
		} else if (placement == "more_games" && 
		           GameData.LoadNoAds() == false) {
			
			HZInterstitialAd.show("main-menu");
			
			GameData.SaveShowingMoreGames(false);

			totalTime = 0;
			
		} else {
			
			GameData.SaveShowingMoreGames (false);
			
		}
	}
	
	/// <summary>
	/// Same fallback as contentRequestFailedEvent, but only when the dismissal type is
	/// NoContentTriggeredDismiss; a normal close of shown content just clears ShowingMoreGames.
	/// </summary>
	private void contentDismissedEvent(string placement, string dismissType) {

		//Interstital Ad will be implemented when cross-promotion not found
		if (placement == "cross" && 
		    dismissType == "NoContentTriggeredDismiss" &&
		    GameData.LoadTutorial() == false && 
		    GameData.LoadNoAds() == false) {
			
			//
			//Heyzap ads may return null in the HZInterstitial for a while, because the Ad asset takes some time to download.
			//To prevent this, fetch ads from the server at appropriate points in your app as above (e.g. game over), so the assets will be ready to show by the time the player needs them.
			//
			HZInterstitialAd.show("main-menu");
			
			totalTime = 0;
		} else if (placement == "more_games" && 
		           dismissType == "NoContentTriggeredDismiss" &&
		           GameData.LoadNoAds() == false) {
			
			HZInterstitialAd.show("main-menu");
			
			GameData.SaveShowingMoreGames (false);
			
			totalTime = 0;
			
		} else {
			
			GameData.SaveShowingMoreGames (false);
			
		}
		
	}
	
	/// <summary>
	/// Stores the more_games badge count and has the GUI redraw it; GUIControllerGP.instance is
	/// used without a null check, so the GUI must exist when this fires.
	/// </summary>
	private void badgeCountRequestSucceededEvent (int badgeCount) {
		
		GameData.SaveBadgeNumber (badgeCount);
		
		GUIControllerGP.instance.SetBadge ();
		
	}
	
	/// <summary>
	/// Failures are ignored, and the saved badge number keeps its last value.
	/// </summary>
	private void badgeCountRequestFailedEvent (string error) {
		
	}

	// Update is called once per frame
	void Update () {
	
		// Idle time counts only once patterns have finished loading, outside the tutorial, while
		// no more_games content is showing and no race is being played. Example: at 60 frames per
		// second each frame adds about 0.0167, so with TimeBetweenAds at 30 the ad shows after
		// about 1800 idle frames. It shows only on the initial screen, with no daily reward or
		// missions panel open and ads not disabled.
		if (isiOSorAndroid) {
			
			if (PatternSystem.instance.loadingComplete && 
			    GameData.LoadTutorial() == false && 
			    GameData.LoadShowingMoreGames() == false &&
			    GameAttribute.gameAttribute != null && 
			    GameAttribute.gameAttribute.isPlaying == false) {
				
				totalTime += Time.deltaTime;
				
				if (totalTime >= TimeBetweenAds && 
				    GUIControllerGP.instance.IsInitialScreen() &&
				    GUIControllerGP.instance.IsDailyRewardOpen() == false && 
				    GUIControllerGP.instance.IsMissionsOpen() == false && 
				    GameController.instace.noAds == false) {
					
					//
					//Heyzap ads may return null in the HZInterstitial for a while, because the Ad asset takes some time to download.
					//To prevent this, fetch ads from the server at appropriate points in your app as above (e.g. game over), so the assets will be ready to show by the time the player needs them.
					//
					HZInterstitialAd.show("main-menu");
					
					totalTime = 0;
					
				}
				
			}

		}

		//Let user tap back-button to quit game
		if (Input.GetKeyUp(KeyCode.Escape)) {
			
			// The back button opens a quit dialog built from four translated terms; the app quits
			// only from OnQuitDialogComplete.
			AndroidDialog dlgQuit = AndroidDialog.Create (Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_48"),
			                                                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_49"),
			                                                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_50"),
			                                                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_51")
			                                                );
			dlgQuit.OnComplete += OnQuitDialogComplete;
		}

	}
	
	/// <summary>
	/// On YES, schedules the same reminders as OnApplicationPause and then calls Application.Quit.
	/// </summary>
	private void OnQuitDialogComplete(AndroidDialogResult result) {
		
		if(result == AndroidDialogResult.YES) {
			
			if (isiOSorAndroid) {

				for (int i = 0; i < NotificationsTime.Length; i++) {
					
					SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification (notificationTitle, NotificationsText [i], NotificationsTime [i]);
					
				}

			}
			
			Application.Quit();
			
		}
	}
	
	/// <summary>
	/// Returns the saved connection flag, set by OnPlayerConnected and cleared by
	/// OnPlayerDisconnected, not a live query.
	/// </summary>
	public  static bool IsPlayerGameCenterAuthenticated() {
		
		return GameData.LoadPlayerConnected();
		
	}
	
	/// <summary>
	/// Lets other code restart the idle ad countdown that Update keeps.
	/// </summary>
	public static void ResetAdvertisingTimer(){
		
		totalTime = 0;
		
	}
	
	public static void UpdateAddRaces(){
		
		addRaces ++;
		
	}
	
	public static void RasetAddRaces(){
		
		addRaces = 0;
		
	}
	
	public static int GetAddRaces(){
		
		return addRaces;
		
	}
	
	//Billing
	public static void Purchase(string SKU){
		
		// Starts a purchase; the result comes back through on_product_purchased to
		// OnProductPurchased.
		SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(SKU);
		
	}
	
	public static void Consume(string SKU){
		
		// The result comes back through on_product_consumed to OnProductConsumed, which grants the
		// pack.
		SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(SKU);
		
	}
	
	/// <summary>
	/// Non-consumables (DoubleCoinsId, NoAdsId) are granted here and clear the shop's buying flag.
	/// Packs are only consumed here and are granted once the consume succeeds. An unknown SKU
	/// matches no case and leaves buying unchanged.
	/// </summary>
	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase){
		
		switch (purchase.SKU) {
			
		case DoubleCoinsId:	ShopCharacter.instance.BuyCoinsx2 ();
			ShopCharacter.instance.buying = false;
			break;
			
		case NoAdsId:		ShopCharacter.instance.BuyNoAds ();
			ShopCharacter.instance.buying = false;
			break;
			
		case StackOfCoinsId:	Consume (purchase.SKU);
			break;
			
		case PileOfCoinsId:		Consume (purchase.SKU);
			break;
			
		case VaultOfCoinsId:	Consume (purchase.SKU);
			break;
			
		case BunchOfNutsId:		Consume (purchase.SKU);
			break;
			
		case HeapOfNutsId:		Consume (purchase.SKU);
			break;
			
		case CrateOfNutsId:		Consume (purchase.SKU);
			break;
			
		}
		
	}
	
	/// <summary>
	/// Grants a consumed pack: the three coin ids go to BuyPackCoins and the three nut ids to
	/// BuyPackBills, each with its SKU, and then buying is cleared.
	/// </summary>
	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase){
		
		switch (purchase.SKU) {
			
		case StackOfCoinsId:	ShopCharacter.instance.BuyPackCoins (purchase.SKU);
			ShopCharacter.instance.buying = false;
			break;
			
		case PileOfCoinsId:		ShopCharacter.instance.BuyPackCoins (purchase.SKU);
			ShopCharacter.instance.buying = false;
			break;
			
		case VaultOfCoinsId:	ShopCharacter.instance.BuyPackCoins (purchase.SKU);
			ShopCharacter.instance.buying = false;
			break;
			
		case BunchOfNutsId:		ShopCharacter.instance.BuyPackBills (purchase.SKU);
			ShopCharacter.instance.buying = false;
			break;
			
		case HeapOfNutsId:		ShopCharacter.instance.BuyPackBills (purchase.SKU);
			ShopCharacter.instance.buying = false;
			break;
			
		case CrateOfNutsId:		ShopCharacter.instance.BuyPackBills (purchase.SKU);
			ShopCharacter.instance.buying = false;
			break;
			
		}

	}
	
	/// <summary>
	/// A successful purchase goes to OnProcessingPurchasedProduct. On failure, response 1 or -1005
	/// clears a set BuyingNutsFromSaveMe flag and calls ResetSaveMe. Response 3, response 7 and
	/// responses 4, 5, 6 and 8 each show their own translated message, whose close runs
	/// OnCompleteMessage. Every failure clears buying.
	/// </summary>
	private static void OnProductPurchased(CEvent e) {
		
		// The cast uses as, so a payload that is not a BillingResult gives null here.
		BillingResult result = e.data as BillingResult;
		
		if(result.isSuccess) {
			
			OnProcessingPurchasedProduct (result.purchase);
			
		} else {
			
			if (result.response == 1 || result.response == -1005) {

				if (GameData.LoadBuyingNutsFromSaveMe()) {

					GameData.SaveBuyingNutsFromSaveMe (false);

					GameController.instace.ResetSaveMe();

				}

			}

			if (result.response == 3) {
				
				AndroidMessage message = AndroidMessage.Create (Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"),
				                                                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
				message.OnComplete += OnCompleteMessage;
				
			} else if (result.response == 7) {
				
				AndroidMessage message = AndroidMessage.Create (Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"),
				                                                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
				message.OnComplete += OnCompleteMessage;
				
			} else if (result.response == 4 || result.response == 5 || result.response == 6 || result.response == 8) {
				
				AndroidMessage message = AndroidMessage.Create (Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"),
				                                                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
				message.OnComplete += OnCompleteMessage;
				
			}
			
			ShopCharacter.instance.buying = false;
			
		}
		
	}
	
	/// <summary>
	/// Same structure as OnProductPurchased, for consumes. A pack whose consume fails is not
	/// granted here; UpdateStoreData consumes any pack still in the inventory after the next store
	/// load.
	/// </summary>
	private static void OnProductConsumed(CEvent e) {
		
		BillingResult result = e.data as BillingResult;
		
		if(result.isSuccess) {
			
			OnProcessingConsumeProduct (result.purchase);
			
		} else {

			if (result.response == 1 || result.response == -1005) {
				
				if (GameData.LoadBuyingNutsFromSaveMe()) {
					
					GameData.SaveBuyingNutsFromSaveMe (false);
					
					GameController.instace.ResetSaveMe();
					
				}
				
			}
			
			if (result.response == 3) {
				
				AndroidMessage message = AndroidMessage.Create (Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"),
				                                                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
				message.OnComplete += OnCompleteMessage;
				
			} else if (result.response == 7) {
				
				AndroidMessage message = AndroidMessage.Create (Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"),
				                                                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
				message.OnComplete += OnCompleteMessage;
				
			} else if (result.response == 4 || result.response == 5 || result.response == 6 || result.response == 8) {
				
				AndroidMessage message = AndroidMessage.Create (Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"),
				                                                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
				message.OnComplete += OnCompleteMessage;
				
			}
			
			ShopCharacter.instance.buying = false;
			
		}
		
	}
	
	/// <summary>
	/// Runs when a billing error message is closed; if the BuyingNutsFromSaveMe flag is set, it
	/// clears the flag and calls ResetSaveMe.
	/// </summary>
	private static void OnCompleteMessage(){
		
		if (GameData.LoadBuyingNutsFromSaveMe()) {
			
			GameData.SaveBuyingNutsFromSaveMe (false);
			
			GameController.instace.ResetSaveMe();
			
		}
		
	}
	
	/// <summary>
	/// Removes itself first so a repeated setup event does not start a second retrieval; on success
	/// it listens for product details and requests them.
	/// </summary>
	private static void OnBillingConnected (CEvent e) {

		BillingResult result = e.data as BillingResult;
		
		SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("on_billing_setup_finished", OnBillingConnected);
		
		if(result.isSuccess) {
			
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener ("on_retrieve_produc_finished", OnRetriveProductsFinised);
			SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
			
		}
		
	}
	
	/// <summary>
	/// Also a one-shot listener. On success it reconciles the inventory with the saved state;
	/// otherwise it shows a translated store error.
	/// </summary>
	private static void OnRetriveProductsFinised(CEvent e) {
		BillingResult result = e.data as BillingResult;
		
		SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("on_retrieve_produc_finished", OnRetriveProductsFinised);
		
		if(result.isSuccess) {
			
			UpdateStoreData();
			
			
		} else {
			
			AndroidMessage.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_42"),
			                      Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_43")); 
		}
		
	}
	
	/// <summary>
	/// Consumes each pack still in the inventory so that its grant goes through OnProductConsumed,
	/// then syncs the two non-consumables both ways: owned but not saved grants them, saved but no
	/// longer owned refunds them. Example: if NoAdsId is absent from the inventory while LoadNoAds
	/// is true, RefundNoAds runs.
	/// </summary>
	private static void UpdateStoreData(){

		if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(StackOfCoinsId)) {
			
			Consume(StackOfCoinsId);
			
		}
		if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(PileOfCoinsId)) {
			
			Consume(PileOfCoinsId);
			
		}
		if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(VaultOfCoinsId)) {
			
			Consume(VaultOfCoinsId);
			
		}
		
		if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(BunchOfNutsId)) {
			
			Consume(BunchOfNutsId);
			
		}
		if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(HeapOfNutsId)) {
			
			Consume(HeapOfNutsId);
			
		}
		if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(CrateOfNutsId)) {
			
			Consume(CrateOfNutsId);
			
		}
	
		if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(DoubleCoinsId)) {
			
			if (GameData.LoadCoinsx2() == false) {
				
				ShopCharacter.instance.BuyCoinsx2 ();
				
			}
			
		} else {
			
			if (GameData.LoadCoinsx2()) {
				
				ShopCharacter.instance.RefundCoinsx2();
				
			}
			
		}
		
		if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(NoAdsId)) {
			
			if (GameData.LoadNoAds() == false) {
				
				ShopCharacter.instance.BuyNoAds ();
				
			}

		} else {
			
			if (GameData.LoadNoAds()) {
				
				ShopCharacter.instance.RefundNoAds ();
				
			}
						
		}

	}
	
	/// <summary>
	/// Saves the connected flag, and if the saved ShowingLeaderboard flag is set, clears it and
	/// opens the leaderboard. Then loads the player's score, which is handled in OnScoreReceived,
	/// and unlocks achievements from the local high score.
	/// </summary>
	private void OnPlayerConnected() {
		GameData.SavePlayerConnected (true);
		
		if (GameData.LoadShowingLeaderboard()) {
			
			GameData.SaveShowingLeaderboard (false);
			SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardById(LeaderboardId);
			
		}
		
		//loading score from server
		SA_Singleton<GooglePlayManager>.instance.LoadPlayerCenteredScores(LeaderboardId, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL, 1);
		
		//loading achievements
		
		for (int i = 0; i < AchievementPoints.Length; i++) {
			
			// Every threshold reached unlocks, not just the highest. Example: a high score of
			// 35000 unlocks the first three entries (2500, 10000 and 30000).
			if (GameData.LoadHighScore() >= AchievementPoints[i]) {
				
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievement(Achievements[i]);
				
			}
						
		}
	}
	
	/// <summary>
	/// Reconciles the local high score with the leaderboard: a higher server score is saved and
	/// shown, then a higher non-zero local score is submitted. Example: server 12000 and local 9000
	/// saves 12000 and submits nothing, since the two are now equal; server 9000 and local 12000
	/// submits 12000.
	/// </summary>
	private void OnScoreReceived(CEvent e) {
		GooglePlayResult result = e.data as GooglePlayResult;
		
		if(result.isSuccess) {
			
			//gettin leaderboard repository object
			GPLeaderBoard leaderBoard = SA_Singleton<GooglePlayManager>.instance.GetLeaderBoard(LeaderboardId);
			
			if(leaderBoard != null) {
				
				GPScore currentScore = leaderBoard.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
				
				//checking if score object is not null
				if(currentScore != null) {
					
					//here is current player score
					if(currentScore.score > GameData.LoadHighScore()) {
						
						GameData.SaveHighScore ((int)currentScore.score);
						
						GUIControllerGP.instance.SetHighScore (GameData.LoadHighScore());
						
					}
					
					if (GameData.LoadHighScore() > 0 && GameData.LoadHighScore() > currentScore.score) {
						
						//updating players score to leaderboard
						SA_Singleton<GooglePlayManager>.instance.SubmitScoreById(LeaderboardId, GameData.LoadHighScore());
						
					}
					
				}
				
			}
			
		}
	}
	
	/// <summary>
	/// Clears the connected flag and the attempt count, so Awake will again make up to
	/// maxConnectionAttemps automatic sign-ins.
	/// </summary>
	private void OnPlayerDisconnected() {
		
		GameData.SavePlayerConnected (false);
		
		GameData.SavePlayerConnectionAttemps (0);
		
	}
	
	/// <summary>
	/// On hide, fetches the same tag again because automatic fetching is off. Audio is paused and
	/// resumed only when sound is on, so a player with sound off stays muted afterwards.
	/// </summary>
	private void InterstitialAdDisplayListener(string state, string tag) {
		
		if(state.Equals("hide")) {
			
			// Fetch a new advertisement for the same tag.
			HZInterstitialAd.fetch(tag);
			
		} else if (state.Equals("audio_starting")) {
			
			// Use to pause game sounds in case.
			if (GameData.LoadSound()) {
				
				AudioListenerPause (true);
				
			}
			
		} else if (state.Equals("audio_finished")) {
			
			// Use to unpause game sounds in case.
			if (GameData.LoadSound()) {
				
				AudioListenerPause (false);
				
			}
			
		}

	}
	
	/// <summary>
	/// Same handling as InterstitialAdDisplayListener, for video ads.
	/// </summary>
	private void VideoAdDisplayListener(string state, string tag) {
		
		if(state.Equals("hide")) {
			
			// Fetch a new advertisement for the same tag.
			HZVideoAd.fetch(tag);
			
		} else if (state.Equals("audio_starting")) {
			
			// Use to pause game sounds in case.
			if (GameData.LoadSound()) {
				
				AudioListenerPause (true);
				
			}
			
		} else if (state.Equals("audio_finished")) {
			
			// Use to unpause game sounds in case.
			if (GameData.LoadSound()) {
				
				AudioListenerPause (false);
				
			}

		}
		
	}
	/// <summary>
	/// Also shows a translated message when the ad fails, and on a completed view adds
	/// ShopCharacter.instance.freeCoins to the player's coins.
	/// </summary>
	private void IncentivizedAdDisplayListener(string state, string tag) {
		
		if(state.Equals("hide")) {
			
			// Fetch a new advertisement for the same tag.
			HZIncentivizedAd.fetch(tag);
			
		} else if (state.Equals("failed")) {
			
			AndroidMessage.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"),
			                                                   Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
			
		} else if (state.Equals("audio_starting")) {
			
			// Use to pause game sounds in case.
			if (GameData.LoadSound()) {
				
				AudioListenerPause (true);
				
			}
			
		} else if (state.Equals("audio_finished")) {
			
			// Use to unpause game sounds in case.
			if (GameData.LoadSound()) {
				
				AudioListenerPause (false);
				
			}

		} else if (state.Equals("incentivized_result_complete")) {

			SoundManager.instance.PlayingSound ("BuyClic", false, Vector3.zero);

			// Adds the reward to the saved total and shows the new total; the save to disk comes
			// right after.
			GameData.SaveCoin (GameData.LoadCoin() + ShopCharacter.instance.freeCoins);
			
			GUIControllerGP.instance.SetTotalCoins (GameData.LoadCoin());
			
			// Extremly important. Always save to disk after credit has been awarded.
			GameData.SaveToDisk();
			
		}
	}
	
	/// <summary>
	/// Muting sets both volume 0 and pause; unmuting sets volume back to exactly 1 and clears
	/// pause.
	/// </summary>
	public static void AudioListenerPause(bool pause) { 
		
		if (pause) {
			
			AudioListener.volume = 0f;
			AudioListener.pause = true;
			
		} else {
			
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			
		}
		
	}

}
