/*
 * Runs the character-select shop: it lines up every playable character along Z, lets the player
 * swipe between them with the camera following, and sells characters, per-character upgrades,
 * missions and currency packs. Init reads saved state and starts two coroutines: SetItemsCost,
 * which shows upgrade prices, and the input cycle WaitInput → SelectDirection → MoveToCar →
 * WaitInput, which repeats until StartAnimation stops every coroutine. Two indices are shared by
 * all of this: indexSelect is the character being viewed and selecCorrect is the one committed to
 * PlayerPrefs "SelectPlayer". Each purchase checks coins or bills in GameData, deducts the price,
 * updates the GUI and saves to disk. When the balance is short, it offers the smallest in-app pack
 * that covers the price.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopCharacter : MonoBehaviour {
	/// <summary>
	/// Label written on the no-ads and double-coins shop entries once they are owned; the refund
	/// methods replace it again.
	/// </summary>
	public const string textPurchased = "DONE!";

	/// <summary>
	/// Set in Start and used only to decide whether BuyCar sends analytics events.
	/// </summary>
	private bool isiOSorAndroid;
	
	/// <summary>
	/// Chooses the animation path: when true, characters are driven through their
	/// AnimatorController component; when false, AnimatorIni and AnimatorRace swap
	/// RuntimeAnimatorControllers on child Animators.
	/// </summary>
	public bool charactersWithBones;
	public bool playIdleSoundInStarterPlatform;
	
	/// <summary>
	/// One entry per character, indexed the same way as the saved unlock and upgrade levels and the
	/// "SelectPlayer" value. isCoinPrice is checked before isBillPrice, so coins win if both are
	/// set; if neither is set the character cannot be bought. The three level fields are in-memory
	/// copies of GameData, loaded in Init.
	/// </summary>
	[System.Serializable] public class CharacterData{ public GameObject player;
								 public string name;
								 public int price;
								 public bool isCoinPrice;
								 public bool isBillPrice;
								 public bool isUnLock;
								 public int nitroLevel;
								 public int magnetLevel;
                                 public int multScoreLevel;
    } public CharacterData[] players;
	
	public GameObject enemyFollow;

	/// <summary>
	/// One purchasable upgrade level; entry n is the price of going from level n to n+1.
	/// </summary>
	[System.Serializable] public class ItemData{ public int price; public bool isCoinPrice; public bool isBillPrice; };
	public ItemData[] nitroLevels;
	public ItemData[] magnetLevels;
    public ItemData[] multScoreLevels;
    /// <summary>
    /// Indexed by absolute mission number, i.e. GetFirstMissionInGroup() plus the offset passed to
    /// BuyMission.
    /// </summary>
    public int[] missionPrice;
    public int freeCoins;
    /// <summary>
    /// Entries 0..2 line up with the stack, pile and vault pack ids, both in AskForCoinsPackage and
    /// in BuyPackCoins.
    /// </summary>
    public int[] buyCoinsAmount;
	/// <summary>
	/// Entries 0..2 line up with the bunch, heap and crate pack ids, as in AskForBillsPackage and
	/// BuyPackBills.
	/// </summary>
	public int[] buyBillsAmount;

	/// <summary>
	/// Character i is placed at local z = startPosZ - i * diffPosZ; for example startPosZ 10 and
	/// diffPosZ 5 put character 2 at z 0.
	/// </summary>
	public float startPosZ;
	public float diffPosZ;
	private bool anim;
	private bool enemyAnim;
	private float idleVolume;
	/// <summary>
	/// Volume added or removed per frame while idle sounds fade in or out.
	/// </summary>
	private float deltaIdleVolume = 0.02f;
	
	public float camRotX;
	public float camRotY;
	public float camDistIni;
	public float camDistInc;
	public float camHeight;
	/// <summary>
	/// Current camera pull-back distance, which CamSpring moves back and forth between camDistMin
	/// and camDistMax.
	/// </summary>
	private float camDist;
	private float camDistMax;
	private float camDistMin;
	/// <summary>
	/// Direction flag for CamSpring: true while the camera is moving toward camDistMin.
	/// </summary>
	private bool camCloser;
	/// <summary>
	/// Time of the last frame in which camDist moved; CamSpring holds at each end until 2 seconds
	/// have passed since then.
	/// </summary>
	private float camUpdateTime;
	private bool camSpring = true;
	
	public RuntimeAnimatorController animacionIni;
	public RuntimeAnimatorController animacionRace;

	/// <summary>
	/// Character currently shown by the camera; it changes on every swipe, even onto locked
	/// characters.
	/// </summary>
	private int indexSelect;
	/// <summary>
	/// Character actually chosen; it changes only through SelectPlayer and only to an unlocked
	/// character.
	/// </summary>
	private int selecCorrect;
	/// <summary>
	/// Mouse position at press time; SelectDirection measures the swipe from it.
	/// </summary>
	private Vector3 getMousePos;
	private string getKey;
	/// <summary>
	/// Shared between the input coroutines and CamSpring: while true, CamSpring still changes
	/// camDist but leaves the camera position to MoveToCar.
	/// </summary>
	private bool input;
	/// <summary>
	/// Set when the player confirms a pack purchase in the shortage dialog.
	/// </summary>
	[HideInInspector] public bool buying;
	
	public static ShopCharacter instance;
	
	/// <summary>
	/// Clears the selected kinds of saved progress. Unlocks and upgrade levels are cleared per
	/// character index; the wallet and flag resets do not depend on the index, so they repeat once
	/// per character with the same result.
	/// </summary>
	void ResetData( bool resetPlayers, bool resetItems, bool coins, bool noAds, bool coinsx2 ){
		for(int i = 0; i < players.Length; i++){
			if( resetPlayers ){
				GameData.SaveUnlockCar( false, i );
			}
			if( resetItems ){
				GameData.SaveNitroLevel( 0, i );
				GameData.SaveMagnetLevel( 0, i );
                GameData.SaveMultScoreLevel( 0, i );
            }
            if ( coins ){
                GameData.SaveCoin( 0 );
                GameData.SaveBill( 0 );
            }
			if( noAds ){
				GameData.SaveNoAds( false );
			}
			if( coinsx2 ){
				GameData.SaveCoinsx2( false );	
			}
		}
	}
	
	/// <summary>
	/// Character 0 is always unlocked. Other characters read PlayerPrefs "Player_n", where a
	/// missing key gives an empty string and means locked; any other stored text must parse as a
	/// boolean, or Boolean.Parse throws.
	/// </summary>
	void InitUnlock( int nplayer ){
		if(nplayer == 0)
			players[nplayer].isUnLock = true;
		else{
			if( PlayerPrefs.GetString( "Player_" + nplayer ) == string.Empty ){
				players[nplayer].isUnLock = false;
			}else{
				players[nplayer].isUnLock = System.Boolean.Parse( PlayerPrefs.GetString( "Player_" + nplayer ) );
			}
		}
	}
	
	void InitNitro( int nplayer ){
		players[nplayer].nitroLevel = GameData.LoadNitroLevel( nplayer );
	}
	
	void InitMagnet( int nplayer ){
		players[nplayer].magnetLevel = GameData.LoadMagnetLevel( nplayer );
    }

	void InitMultScore(int nplayer)
    {
        players[nplayer].multScoreLevel = GameData.LoadMultScoreLevel(nplayer);
    }

    /// <summary>
    /// Sets the singleton before other scripts' Start methods can use it, and mutes every
    /// character's AudioSource so only the viewed one is faded in later. idleVolume comes from
    /// character 0 and becomes the fade-in target for all of them; players must be non-empty and
    /// each character needs an AudioSource.
    /// </summary>
    void Awake(){
		instance = this;
	
		InitEnemyFollow();
		
		foreach(CharacterData p in players)
			p.player.GetComponent<AudioSource>().enabled = false;
		
		idleVolume = players[0].player.GetComponent<AudioSource>().volume;
	}

	/// <summary>
	/// Init needs the platform check in place first because purchases read isiOSorAndroid.
	/// </summary>
	void Start () {
		isiOSorAndroid = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
		Init();
	}
	
	/// <summary>
	/// Places only the committed character and the score camera. The y formula puts the character
	/// at the top of its Controller box minus a fixed 0.31. The camera uses the same rotation and
	/// CamPos rule as the shop camera.
	/// </summary>
	public void ShowCarOnScore(){
		indexSelect = selecCorrect = PlayerPrefs.GetInt( "SelectPlayer" );
		
		Controller c = players[selecCorrect].player.GetComponent<Controller>();
		AnimatorIni( selecCorrect, 1 );
		float posx = 0.0f;
		float posy = c.GetBoxCenter().y + c.GetBoxSize().y / 2.0f - 0.31f;
		float posz = startPosZ - selecCorrect * diffPosZ;
		c.transform.localPosition = new Vector3(posx, posy, posz);
		c.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 0.0f );
	
		camDist = camDistIni;
		camDistMax = camDist + camDistInc;
		camDistMin = camDist - camDistInc;
		GUIControllerGP.instance.cameraScore.transform.localRotation = Quaternion.Euler( camRotX, camRotY, 0.0f );
		GUIControllerGP.instance.cameraScore.transform.position = CamPos( GUIControllerGP.instance.cameraScore.transform );		
		GUIControllerGP.instance.cameraScore.SetActive( true );
		
	}
	
	/// <summary>
	/// Resets the shop scene: the viewed and committed indices both start from the saved selection
	/// (GetInt gives 0 when the key is missing). Each character is shown with gameplay control
	/// disabled, placed in the row and loaded from saved data. Each call starts a new SetItemsCost
	/// and a new input cycle.
	/// </summary>
	public void Init(){
		camSpring = true;
		
		indexSelect = selecCorrect = PlayerPrefs.GetInt( "SelectPlayer" );
		for(int i = 0; i < players.Length; i++){
			Controller c = players[i].player.GetComponent<Controller>();
			c.enabled = false;
			players[i].player.SetActive( true );
			
			AnimatorIni( i, 1 );
			// Reads the flag through the static instance, which Awake set to this object.
			if (instance.charactersWithBones) {
				players[i].player.GetComponent<AnimatorController>().Resume ();
				players[i].player.GetComponent<AnimatorController>().SetPlayerId(i);
				players[i].player.GetComponent<AnimatorController>().PlayerIdle();
			}

			float posx = 0.0f;
			float posy = c.GetBoxCenter().y + c.GetBoxSize().y / 2.0f - 0.31f;
			float posz = startPosZ - i * diffPosZ;
			players[i].player.transform.localPosition = new Vector3(posx, posy, posz);
			players[i].player.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 0.0f );
			
			InitUnlock( i );
			InitNitro( i );
			InitMagnet( i );
            InitMultScore( i );
        }
	
		// The camera swing range is centred on camDistIni; for example camDistIni 6 and camDistInc
		// 1 give 5 to 7.
		camDist = camDistIni;
		camDistMax = camDist + camDistInc;
		camDistMin = camDist - camDistInc;
		CameraFollow.instace.transform.localRotation = Quaternion.Euler( camRotX, camRotY, 0.0f );
		CameraFollow.instace.transform.position = CamPos( CameraFollow.instace.transform );
		
		// Both coroutines first wait for PatternSystem loading, so calling Init early only delays
		// the GUI updates.
		StartCoroutine( SetItemsCost() );
		StartCoroutine(WaitInput());
	}
	
	/// <summary>
	/// Fades in the viewed character's idle sound and fades out every other character's sound; each
	/// fade returns at once if its source is already in the target state.
	/// </summary>
	void UpdateIdleSounds(){
		for(int i = 0; i < players.Length; i++){
			if(i == indexSelect)
				StartCoroutine( IdleSoundOn( i ) );
			else
				StartCoroutine( IdleSoundOff( i ) );
		}
	}
	
	/// <summary>
	/// Runs only for a muted source and only when the idle-sound option is on. It ramps from 0 by
	/// deltaIdleVolume per frame; for example a target of 0.5 takes 25 frames. The last line snaps
	/// to the exact target because the ramp can overshoot.
	/// </summary>
	IEnumerator IdleSoundOn( int nplayer ){
		AudioSource idle = players[nplayer].player.GetComponent<AudioSource>();
		
		if( !idle.enabled && playIdleSoundInStarterPlatform )
		{
			idle.volume = 0.0f;
			idle.enabled = true;
			
			while( idle.volume < idleVolume ){
				idle.volume += deltaIdleVolume;
				// The wait is chosen by Time.timeScale: a fixed-update wait when the game is
				// paused, otherwise the next frame. The other coroutines here use the same
				// pattern.
				if (Time.timeScale == 0) {
					yield return new WaitForFixedUpdate();
				} else {
					yield return null;
				}
			}
			idle.volume = idleVolume;
		}
	}
	
	/// <summary>
	/// Ramps volume down by deltaIdleVolume per frame until it reaches zero or below, then disables
	/// the source so IdleSoundOn can later restart it from silence.
	/// </summary>
	IEnumerator IdleSoundOff( int nplayer ){
		AudioSource idle = players[nplayer].player.GetComponent<AudioSource>();
		
		if( idle.enabled ){
			while( idle.volume > 0.0f ){
				idle.volume -= deltaIdleVolume;
				if (Time.timeScale == 0) {
					yield return new WaitForFixedUpdate();
				} else {
					yield return null;
				}
			}
			idle.enabled = false;
		}
	}
	
	void Update () {
		CamSpring();
	}
	
	/// <summary>
	/// Makes the camera breathe in and out between camDistMin and camDistMax and pause 2 seconds at
	/// each end. The step is per frame, not per second, and scales inversely with the game's
	/// pixelSize. It stops for good once StartAnimation clears camSpring.
	/// </summary>
	void CamSpring(){
		if(camSpring){
			float speed = 0.0007f / GameController.instace.pixelSize;
			float timeWait = 2.0f;
			
			if(camCloser){
				if(camDist > camDistMin){
					camDist -= speed;
					if(!input){
						CameraFollow.instace.transform.position = CamPos( CameraFollow.instace.transform );
					}
					// Keeps the timestamp fresh while moving, so the 2-second hold is counted from
					// the moment the limit is reached.
					camUpdateTime = Time.time;
				}
				else{
					if( (Time.time - camUpdateTime) > timeWait )
						camCloser = false;
				}
			}else{
				if(camDist < camDistMax){
					camDist += speed;
					if(!input){
						CameraFollow.instace.transform.position = CamPos( CameraFollow.instace.transform );
					}
					camUpdateTime = Time.time;
				}else{
					if( (Time.time - camUpdateTime) > timeWait )
						camCloser = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Centres the view on the viewed character's x and z at camHeight, then backs off along the
	/// camera's forward axis by camDist. With a downward-tilted camera this also raises it: forward
	/// (0,-0.5,0.866) and camDist 6 give an offset of +3 in y and -5.2 in z.
	/// </summary>
	Vector3 CamPos( Transform cam ){
		return new Vector3(players[indexSelect].player.transform.position.x, camHeight, players[indexSelect].player.transform.position.z) - cam.forward * camDist;
	}
	
	/// <summary>
	/// Commits the viewed character when it is unlocked, writing PlayerPrefs only if the choice
	/// changed. A locked character returns false and leaves the old choice in place.
	/// </summary>
	public bool SelectPlayer(){
		if( players[indexSelect].isUnLock ){
			if(indexSelect != selecCorrect){
				selecCorrect = indexSelect;
				PlayerPrefs.SetInt( "SelectPlayer", selecCorrect );
			}
			return true;
		}
		else{
			return false;
		}
	}

	/// <summary>
	/// Buys the viewed character with coins or bills, depending on its price flags. On success it
	/// deducts the price, unlocks in memory and in GameData, hides the cost panel and saves. When
	/// the balance is short it offers a currency pack. Analytics events are sent only on mobile
	/// and, for bill prices, only for indices 2 and 3.
	/// </summary>
	public void BuyCar(){
		if(players[indexSelect].isCoinPrice){
			if( GameData.LoadCoin() >= players[indexSelect].price ){
            	GameData.SaveCoin( GameData.LoadCoin() - players[indexSelect].price );
				GUIControllerGP.instance.SetTotalCoins( GameData.LoadCoin() );
				
				players[indexSelect].isUnLock = true;

				GameData.SaveUnlockCar( true, indexSelect );

				GUIControllerGP.instance.ShowCarCost( false );
				SoundManager.instance.PlayingSound( "BuyClic", false );
				
				if( isiOSorAndroid ) {
					AndroidGoogleAnalytics.instance.SendEvent("Player Purchased", "02", "");
				}

				GameData.SaveToDisk();
			}
			else{
				AskForCoinsPackage(players[indexSelect].price);
			}
		}
		else if(players[indexSelect].isBillPrice){
			if( GameData.LoadBill() >= players[indexSelect].price ){
				GameData.SaveBill( GameData.LoadBill() - players[indexSelect].price );
				GUIControllerGP.instance.SetTotalBills( GameData.LoadBill() );
				
				players[indexSelect].isUnLock = true;
				GameData.SaveUnlockCar( true, indexSelect );
				
				GUIControllerGP.instance.ShowCarCost( false );
				SoundManager.instance.PlayingSound( "BuyClic", false );
				
				if ( indexSelect == 2 ){
					if( isiOSorAndroid ) {
						AndroidGoogleAnalytics.instance.SendEvent("Player Purchased", "03", "");
					}
				}else if ( indexSelect == 3 ){
					if( isiOSorAndroid ) {
						AndroidGoogleAnalytics.instance.SendEvent("Player Purchased", "04", "");
					}
				}
				
				GameData.SaveToDisk();
			}
			else{
				AskForBillsPackage(players[indexSelect].price);
			}
		}
	}

    /// <summary>
    /// Marks a mission done for coins. The offset is relative to the current mission group; for
    /// example a group starting at 6 and nMission 1 buy mission 7, which is reported to analytics
    /// as "Mission: 8".
    /// </summary>
    public void BuyMission(int nMission) {
        int mission = Missions.instance.GetFirstMissionInGroup() + nMission;
        if (GameData.LoadCoin() >= missionPrice[mission]) {
            GameData.SaveCoin(GameData.LoadCoin() - missionPrice[mission]);
            GUIControllerGP.instance.SetTotalCoins(GameData.LoadCoin());

            GameData.SaveMissionDone(mission, true);

            GUIControllerGP.instance.UpdateMissions();

            SoundManager.instance.PlayingSound("BuyClic", false);
            AndroidGoogleAnalytics.instance.SendEvent("Mission Purchased", "Mission: "+(mission+1).ToString(), "");

            GameData.SaveToDisk();
        }
        else {
            AskForCoinsPackage(missionPrice[mission]);
        }
    }
	
	/// <summary>
	/// Offers the first pack, in array order, that would cover the price when added to the current
	/// coins. For example 100 coins, price 500 and amounts {300, 1000, 5000} choose index 1 and
	/// show a shortfall of 400. Only that first match is handled: either a buy dialog or a
	/// store-not-ready message. If no pack is large enough, nothing is shown.
	/// </summary>
	void AskForCoinsPackage( int price ){
		int dif = price - GameData.LoadCoin();

        // Ids are paired with buyCoinsAmount by index, so buyCoinsAmount can have at most these
        // three entries.
        string[] coinsPackIds = { AppEventHandler.StackOfCoinsId, AppEventHandler.PileOfCoinsId, AppEventHandler.VaultOfCoinsId };
		for(int i = 0; i < buyCoinsAmount.Length; i++){
			if( GameData.LoadCoin() + buyCoinsAmount[i] >= price ){
                GoogleProductTemplate product = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(coinsPackIds[i]);
                if (AndroidInAppPurchaseManager.instance.IsConnectd && AndroidInAppPurchaseManager.instance.IsInventoryLoaded && product != null) {
                    AndroidDialog dialog =
                        AndroidDialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_03"),
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_04") + dif.ToString() + 
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_05") + 
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_06") + buyCoinsAmount[i].ToString() + 
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_07") + product.price + 
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_08"),
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_01"), 
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_02"));
                    
                    // The chosen id is saved through GameData, not kept in a local;
                    // OnBuyMoreCoinsDialogComplete reads it back when the player answers.
                    GameData.SavePackageToBuy(coinsPackIds[i]);

                    dialog.OnComplete += OnBuyMoreCoinsDialogComplete;
                    break;
                }
                else {
                    // Asks the store to load so a later attempt can find the product, and tells
                    // the player the shortfall without offering a purchase.
                    AndroidInAppPurchaseManager.instance.loadStore();

                    AndroidMessage.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_15"),
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_16") + dif.ToString() + 
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_17") + 
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_18"));
                    break;
                }
			}
		}
	}

    /// <summary>
    /// Bill counterpart of AskForCoinsPackage: same pack choice, shortfall text and store fallback,
    /// using the bill pack ids, buyBillsAmount and the other text keys.
    /// </summary>
    void AskForBillsPackage(int price)
    {
        int dif = price - GameData.LoadBill();

        string[] billsPackIds = { AppEventHandler.BunchOfNutsId, AppEventHandler.HeapOfNutsId, AppEventHandler.CrateOfNutsId };
        for (int i = 0; i < buyBillsAmount.Length; i++) {
            if (GameData.LoadBill() + buyBillsAmount[i] >= price) {
                GoogleProductTemplate product = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(billsPackIds[i]);
                if (AndroidInAppPurchaseManager.instance.IsConnectd && AndroidInAppPurchaseManager.instance.IsInventoryLoaded && product != null) {
                    AndroidDialog dialog =
                        AndroidDialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_09"),
                        Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_10")  + dif.ToString() +
                        Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_11") +
                        Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_12") + buyBillsAmount[i].ToString() +
                        Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_13") + product.price +
                        Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_14"),
                        Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_01"),
                        Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_02"));

                    GameData.SavePackageToBuy(billsPackIds[i]);

                    // Shares the coin dialog's completion handler; the saved pack id tells which
                    // purchase to start.
                    dialog.OnComplete += OnBuyMoreCoinsDialogComplete;
                    break;
                }
                else {
                    AndroidInAppPurchaseManager.instance.loadStore();

                    AndroidMessage.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_19"),
                        Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_20") + dif.ToString() +
                        Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_21") +
                        Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_22"));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only a YES answer starts the store purchase of the saved pack; any other result does
    /// nothing.
    /// </summary>
    private void OnBuyMoreCoinsDialogComplete(AndroidDialogResult result) {
        switch (result) {
            case AndroidDialogResult.YES:
                ShopCharacter.instance.buying = true;
                AppEventHandler.Purchase(GameData.LoadPackageToBuy());
                break;
        }
    }
	
	/// <summary>
	/// The price comes from the saved level, clamped to the last table entry so a maxed item still
	/// has a price to read. The purchase itself also needs the in-memory level to be below the
	/// table length, so at the top level nothing is bought. The shortfall offer depends only on the
	/// balance. Returns true only when a level was bought.
	/// </summary>
	public bool UpgradeNitro(){
		int indexNitro = GameData.LoadNitroLevel( indexSelect );
		// Example: with 3 entries and saved level 3, index 2 is used, and the level check 3 < 3
		// then blocks the purchase.
		if(indexNitro >= nitroLevels.Length)
			indexNitro = nitroLevels.Length - 1;
		
		if(nitroLevels[indexNitro].isCoinPrice){
			if( GameData.LoadCoin() >= nitroLevels[indexNitro].price &&
			    players[indexSelect].nitroLevel < nitroLevels.Length ){
				GameData.SaveCoin( GameData.LoadCoin() - nitroLevels[indexNitro].price );
				GUIControllerGP.instance.SetTotalCoins( GameData.LoadCoin() );
				
                players[indexSelect].nitroLevel ++;
				GameData.SaveNitroLevel( players[indexSelect].nitroLevel, indexSelect );
				// Refreshes the shown price to the next level's entry.
				StartCoroutine( SetItemsCost() );

				GameData.SaveToDisk();
				
				// Analytics labels exist only for character indices 0 to 3; other indices send no
				// event.
				if(indexSelect == 0)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Nitro", "Player: 01 - Level: " + players[indexSelect].nitroLevel);
				else if(indexSelect == 1)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Nitro", "Player: 02 - Level: " + players[indexSelect].nitroLevel);
				else if(indexSelect == 2)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Nitro", "Player: 03 - Level: " + players[indexSelect].nitroLevel);
				else if(indexSelect == 3)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Nitro", "Player: 04 - Level: " + players[indexSelect].nitroLevel);
				
				return true;
			}
			else if ( GameData.LoadCoin() < nitroLevels[indexNitro].price ){
				AskForCoinsPackage(nitroLevels[indexNitro].price);
			}
		}
		else if(nitroLevels[indexNitro].isBillPrice){
			if( GameData.LoadBill() >= nitroLevels[indexNitro].price &&
			    players[indexSelect].nitroLevel < nitroLevels.Length ){
				GameData.SaveBill( GameData.LoadBill() - nitroLevels[indexNitro].price );
				GUIControllerGP.instance.SetTotalBills( GameData.LoadBill() );
				
                players[indexSelect].nitroLevel ++;
				GameData.SaveNitroLevel( players[indexSelect].nitroLevel, indexSelect );

				StartCoroutine( SetItemsCost() );
                
                GameData.SaveToDisk();

				if(indexSelect == 0)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Nitro", "Player: 01 - Level: " + players[indexSelect].nitroLevel);
				else if(indexSelect == 1)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Nitro", "Player: 02 - Level: " + players[indexSelect].nitroLevel);
				else if(indexSelect == 2)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Nitro", "Player: 03 - Level: " + players[indexSelect].nitroLevel);
				else if(indexSelect == 3)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Nitro", "Player: 04 - Level: " + players[indexSelect].nitroLevel);
				
				return true;
			}
			else if ( GameData.LoadBill() < nitroLevels[indexNitro].price ){
				AskForBillsPackage(nitroLevels[indexNitro].price);
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Same flow as UpgradeNitro, applied to the magnet table and the magnet level.
	/// </summary>
	public bool UpgradeMagnet(){
		int indexMagnet = GameData.LoadMagnetLevel( indexSelect );
		if(indexMagnet >= magnetLevels.Length)
			indexMagnet = magnetLevels.Length - 1;
		
		if( magnetLevels[indexMagnet].isCoinPrice ){
			if( GameData.LoadCoin() >= magnetLevels[indexMagnet].price &&
			   players[indexSelect].magnetLevel < magnetLevels.Length ){
				GameData.SaveCoin( GameData.LoadCoin() - magnetLevels[indexMagnet].price );
				GUIControllerGP.instance.SetTotalCoins( GameData.LoadCoin() );
				
                players[indexSelect].magnetLevel ++;
				GameData.SaveMagnetLevel( players[indexSelect].magnetLevel, indexSelect );
				StartCoroutine( SetItemsCost() );
			
				GameData.SaveToDisk();
				
				if(indexSelect == 0)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Magnet", "Player: 01 - Level: " + players[indexSelect].magnetLevel);
				else if(indexSelect == 1)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Magnet", "Player: 02 - Level: " + players[indexSelect].magnetLevel);
				else if(indexSelect == 2)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Magnet", "Player: 03 - Level: " + players[indexSelect].magnetLevel);
				else if(indexSelect == 3)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Magnet", "Player: 04 - Level: " + players[indexSelect].magnetLevel);
				
				return true;
			}
			else if ( GameData.LoadCoin() < magnetLevels[indexMagnet].price ){
				AskForCoinsPackage(magnetLevels[indexMagnet].price);
			}
		}
		else if( magnetLevels[indexMagnet].isBillPrice ){
			if( GameData.LoadBill() >= magnetLevels[indexMagnet].price &&
			   players[indexSelect].magnetLevel < magnetLevels.Length ){
				GameData.SaveBill( GameData.LoadBill() - magnetLevels[indexMagnet].price );
				GUIControllerGP.instance.SetTotalBills( GameData.LoadBill() );
				
                players[indexSelect].magnetLevel ++;
				GameData.SaveMagnetLevel( players[indexSelect].magnetLevel, indexSelect );
				StartCoroutine( SetItemsCost() );
                
                GameData.SaveToDisk();
				
				if(indexSelect == 0)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Magnet", "Player: 01 - Level: " + players[indexSelect].magnetLevel);
				else if(indexSelect == 1)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Magnet", "Player: 02 - Level: " + players[indexSelect].magnetLevel);
				else if(indexSelect == 2)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Magnet", "Player: 03 - Level: " + players[indexSelect].magnetLevel);
				else if(indexSelect == 3)
					AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "Magnet", "Player: 04 - Level: " + players[indexSelect].magnetLevel);
				
				return true;
			}
			else if ( GameData.LoadBill() < magnetLevels[indexMagnet].price ){
				AskForBillsPackage(magnetLevels[indexMagnet].price);
			}
		}
		
		return false;
	}

    /// <summary>
    /// Same flow as UpgradeNitro, applied to the score-multiplier table and level.
    /// </summary>
    public bool UpgradeMultScore()
    {
        int indexMultScore = GameData.LoadMultScoreLevel(indexSelect);
        if (indexMultScore >= multScoreLevels.Length)
            indexMultScore = multScoreLevels.Length - 1;

        if (multScoreLevels[indexMultScore].isCoinPrice) {
            if (GameData.LoadCoin() >= multScoreLevels[indexMultScore].price &&
               players[indexSelect].multScoreLevel < multScoreLevels.Length) {
                GameData.SaveCoin(GameData.LoadCoin() - multScoreLevels[indexMultScore].price);
                GUIControllerGP.instance.SetTotalCoins(GameData.LoadCoin());

                players[indexSelect].multScoreLevel++;
                GameData.SaveMultScoreLevel(players[indexSelect].multScoreLevel, indexSelect);
                StartCoroutine(SetItemsCost());

                GameData.SaveToDisk();

                if (indexSelect == 0)
                    AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "ScoreX2", "Player: 01 - Level: " + players[indexSelect].multScoreLevel);
                else if (indexSelect == 1)
                    AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "ScoreX2", "Player: 02 - Level: " + players[indexSelect].multScoreLevel);
                else if (indexSelect == 2)
                    AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "ScoreX2", "Player: 03 - Level: " + players[indexSelect].multScoreLevel);
                else if (indexSelect == 3)
                    AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "ScoreX2", "Player: 04 - Level: " + players[indexSelect].multScoreLevel);

                return true;
            }
            else if (GameData.LoadCoin() < multScoreLevels[indexMultScore].price) {
                AskForCoinsPackage(multScoreLevels[indexMultScore].price);
            }
        }
        else if (multScoreLevels[indexMultScore].isBillPrice) {
            if (GameData.LoadBill() >= multScoreLevels[indexMultScore].price &&
               players[indexSelect].multScoreLevel < multScoreLevels.Length) {
                GameData.SaveBill(GameData.LoadBill() - multScoreLevels[indexMultScore].price);
                GUIControllerGP.instance.SetTotalBills(GameData.LoadBill());

                players[indexSelect].multScoreLevel++;
                GameData.SaveMultScoreLevel(players[indexSelect].multScoreLevel, indexSelect);
                StartCoroutine(SetItemsCost());

                GameData.SaveToDisk();

                if (indexSelect == 0)
                    AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "ScoreX2", "Player: 01 - Level: " + players[indexSelect].multScoreLevel);
                else if (indexSelect == 1)
                    AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "ScoreX2", "Player: 02 - Level: " + players[indexSelect].multScoreLevel);
                else if (indexSelect == 2)
                    AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "ScoreX2", "Player: 03 - Level: " + players[indexSelect].multScoreLevel);
                else if (indexSelect == 3)
                    AndroidGoogleAnalytics.instance.SendEvent("Item Upgraded", "ScoreX2", "Player: 04 - Level: " + players[indexSelect].multScoreLevel);

                return true;
            }
            else if (GameData.LoadBill() < multScoreLevels[indexMultScore].price) {
                AskForBillsPackage(multScoreLevels[indexMultScore].price);
            }
        }

        return false;
    }

    /// <summary>
    /// Waits until both the GUI and PatternSystem singletons exist and loading is complete. It then
    /// shows, for the viewed character, the price and currency of each item's next level, using the
    /// same clamping as the upgrade methods.
    /// </summary>
    public IEnumerator SetItemsCost() {
		while( GUIControllerGP.instance == null || PatternSystem.instance == null || !PatternSystem.instance.loadingComplete ){
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			} else {
				yield return null;
			}
		}

        int indNitro = GameData.LoadNitroLevel(indexSelect);
        if (indNitro >= nitroLevels.Length)
            indNitro = nitroLevels.Length - 1;
        GUIControllerGP.instance.SetNitroCost(nitroLevels[indNitro].price,
                                                nitroLevels[indNitro].isCoinPrice, nitroLevels[indNitro].isBillPrice);

        int indMagnet = GameData.LoadMagnetLevel( indexSelect );
		if(indMagnet >= magnetLevels.Length)
			indMagnet = magnetLevels.Length - 1;
		GUIControllerGP.instance.SetMagnetCost( magnetLevels[indMagnet].price , 
		                                       magnetLevels[indMagnet].isCoinPrice, magnetLevels[indMagnet].isBillPrice );

        int indMultScore = GameData.LoadMultScoreLevel(indexSelect);
        if (indMultScore >= multScoreLevels.Length)
            indMultScore = multScoreLevels.Length - 1;
        GUIControllerGP.instance.SetMultScoreCost(multScoreLevels[indMultScore].price ,
                                               multScoreLevels[indMultScore].isCoinPrice, multScoreLevels[indMultScore].isBillPrice);
    }

    /// <summary>
    /// First step of the input cycle. After loading it refreshes the sounds, title, cost panel and
    /// upgrade bars for the viewed character, then waits for a mouse or touch press and records
    /// where it started.
    /// </summary>
    IEnumerator WaitInput(){
		while( PatternSystem.instance == null || !PatternSystem.instance.loadingComplete ){
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			} else {
				yield return null;
			}
		}
		UpdateIdleSounds();

		GUIControllerGP.instance.SetCarTitle( players[ indexSelect ].name );
		
		if( players[indexSelect].isUnLock )
			GUIControllerGP.instance.ShowCarCost( false );
		else{
			GUIControllerGP.instance.ShowCarCost( true );
			GUIControllerGP.instance.SetCarCost( players[ indexSelect ].price, 
			                                    					players[ indexSelect ].isCoinPrice, players[ indexSelect ].isBillPrice );
		}
		
		GUIControllerGP.instance.UpdateUpgradeBars();
		
		input = false;
		while( !input ){
			if(Input.GetMouseButtonDown(0)){
				getMousePos = Input.mousePosition;
				input = true;
			}
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			} else {
				yield return null;
			}
		}
		StartCoroutine(SelectDirection());
	}
	
	/// <summary>
	/// Measures the drag from the press point: more than 40 pixels left views the previous
	/// character, more than 40 right views the next, and a release ends the step without a change.
	/// The index is clamped at both ends, and the swap sound plays only when the index really
	/// changed. The loop also stops if the initial screen is left.
	/// </summary>
	IEnumerator SelectDirection(){
		input = false;
		while( !input && GUIControllerGP.instance.IsInitialScreen() ){
			if( Input.mousePosition.x - getMousePos.x < -40 ){
				indexSelect--;
				if(indexSelect < 0){
					indexSelect = 0;
				}else{
					SoundManager.instance.PlayingSound( "Swap", false, Camera.main.transform.position );
				}
				input = true;
			}
			if( Input.mousePosition.x - getMousePos.x > 40 ){
				indexSelect++;
				if(indexSelect > players.Length - 1){
					indexSelect = players.Length - 1;
				}else{
					SoundManager.instance.PlayingSound( "Swap", false, Camera.main.transform.position );
				}
				input = true;
			}
			if(Input.GetMouseButtonUp(0)){
				input = true;
			}
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			} else {
				yield return null;
			}
		}
		// Started by name so that StartEnemyAnimation can stop it with StopCoroutine("MoveToCar").
		StartCoroutine("MoveToCar");
	}
	
	/// <summary>
	/// Eases the camera toward the viewed character, covering a 10 × deltaTime share of the
	/// remaining distance each frame. The target is recomputed each frame because CamSpring keeps
	/// changing camDist. It snaps to the target within 0.01 and then restarts WaitInput.
	/// </summary>
	IEnumerator MoveToCar(){
		UpdateIdleSounds();
		Vector3 newPos = CamPos( CameraFollow.instace.transform );
		while( Vector3.Distance(CameraFollow.instace.transform.position, newPos) > 0.01f){
			CameraFollow.instace.transform.position = Vector3.Lerp(CameraFollow.instace.transform.position, newPos, 10 * Time.deltaTime);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			} else {
				yield return null;
			}
			newPos = CamPos( CameraFollow.instace.transform );
		}
		CameraFollow.instace.transform.position = newPos;
		StartCoroutine(WaitInput());
	}
	
	public int GetSelectedPlayer(){
		return this.selecCorrect;
	}
	
	/// <summary>
	/// For rigs without bones, children tagged "IdleAnimIni" get the shop idle controller at the
	/// given speed, and every other child Animator is frozen at speed 0. Rigs with bones are left
	/// alone.
	/// </summary>
	public void AnimatorIni(int playerIndex, float speed){
		if (!this.charactersWithBones) {
			foreach(Animator anim in players[playerIndex].player.GetComponentsInChildren<Animator>()){
				if(anim.gameObject.tag == "IdleAnimIni"){
					anim.runtimeAnimatorController = this.animacionIni;
					anim.speed = speed;
				}
				else{
					anim.speed = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// For rigs without bones, tagged children switch to the race controller and all child
	/// Animators run at the given speed. Rigs with bones start running on the committed character,
	/// whatever index is passed.
	/// </summary>
	public void AnimatorRace(int playerIndex, float speed){
		if (!this.charactersWithBones) {
			foreach (Animator anim in players [playerIndex].player.GetComponentsInChildren<Animator> ()) {
				if (anim.gameObject.tag == "IdleAnimIni") {
					anim.runtimeAnimatorController = this.animacionRace;
					anim.speed = speed;
				} else {
					anim.speed = speed;
				}
			}
		} else {
			players[GetSelectedPlayer()].player.GetComponent<AnimatorController>().CharacterRun();
		}
	}
	
	/// <summary>
	/// Renames the chaser object, which other code may look up by name, and keeps its controller
	/// off until the race.
	/// </summary>
	void InitEnemyFollow(){
		enemyFollow.name = "EnemyFollow";
		ControllerEnemyFollow c = enemyFollow.GetComponent<ControllerEnemyFollow>();
		c.enabled = false;
	}
	
	/// <summary>
	/// Shows the chaser and stops the camera glide. It places the chaser at z = -(selecCorrect ×
	/// diffPosZ), which is the committed character's z minus startPosZ; for example index 2 with
	/// diffPosZ 5 gives -10. x and y are kept.
	/// </summary>
	public void StartEnemyAnimation(){
		enemyAnim = true;
		enemyFollow.SetActive( true );
		StopCoroutine("MoveToCar");
		enemyFollow.transform.localPosition = new Vector3(
			enemyFollow.transform.localPosition.x,
			enemyFollow.transform.localPosition.y,
			-(selecCorrect * diffPosZ));
		enemyFollow.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 0.0f );
	}
	
	/// <summary>
	/// Ends the shop loop: the camera spring is stopped and every coroutine on this component ends,
	/// including idle-sound fades, the price wait and the input cycle.
	/// </summary>
	public void StartAnimation(){
		anim = true;
		this.camSpring = false;
		this.StopAllCoroutines();
	}
	
	public void EndEnemyAnimation(){
		enemyAnim = false;
	}
	
	public void EndAnimation(){
		anim = false;
	}
	
	public bool IsEnemyAnimation(){
		return enemyAnim;
	}
	
	public bool IsAnimation(){
		return anim;
	}
	
	/// <summary>
	/// Sets the runtime and saved no-ads flags and marks both shop buttons as owned.
	/// </summary>
	public void BuyNoAds(){
		GameController.instace.noAds = true;
		GameData.SaveNoAds( true );
		
		GUIControllerGP.instance.noAdsBttShop.isEnabled = false;
		GUIControllerGP.instance.noAdsBttBuyCoins.isEnabled = false;
		GUIControllerGP.instance.noAdsShop.text = textPurchased;
		GUIControllerGP.instance.noAdsBuyCoins.text = textPurchased;
		GUIControllerGP.instance.noAdsShop.color = Color.gray;
		GUIControllerGP.instance.noAdsBuyCoins.color = Color.gray;

		GameData.SaveToDisk();
	}
	
	/// <summary>
	/// Clears the no-ads flags and re-enables both buttons. On Android the labels show the store
	/// price when the product is loaded; otherwise a store load is requested and the labels keep
	/// their current text.
	/// </summary>
	public void RefundNoAds(){
		GameController.instace.noAds = false;
		GameData.SaveNoAds( false );
		
		GUIControllerGP.instance.noAdsBttShop.isEnabled = true;
		GUIControllerGP.instance.noAdsBttBuyCoins.isEnabled = true;

		if (Application.platform == RuntimePlatform.Android) {
			GoogleProductTemplate product = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(
				AppEventHandler.NoAdsId);
			if (AndroidInAppPurchaseManager.instance.IsConnectd &&
				AndroidInAppPurchaseManager.instance.IsInventoryLoaded &&
				product != null) {
				GUIControllerGP.instance.noAdsShop.text = product.price;
				GUIControllerGP.instance.noAdsBuyCoins.text = product.price;
			} else {
				AndroidInAppPurchaseManager.instance.loadStore();
			}
		}

		GUIControllerGP.instance.noAdsShop.color = Color.white;
		GUIControllerGP.instance.noAdsBuyCoins.color = Color.white;
		
		GameData.SaveToDisk();
	}
	
	/// <summary>
	/// Same as BuyNoAds for the double-coins option, with a purchase sound added.
	/// </summary>
	public void BuyCoinsx2(){
        SoundManager.instance.PlayingSound("BuyClic", false);

        GameController.instace.coinsx2 = true;
		GameData.SaveCoinsx2( true );
		
		GUIControllerGP.instance.coinsx2BttShop.isEnabled = false;
		GUIControllerGP.instance.coinsx2BttBuyCoins.isEnabled = false;
		GUIControllerGP.instance.coinsx2Shop.text = textPurchased;
		GUIControllerGP.instance.coinsx2BuyCoins.text = textPurchased;
		GUIControllerGP.instance.coinsx2Shop.color = Color.gray;
		GUIControllerGP.instance.coinsx2BuyCoins.color = Color.gray;
		
		GameData.SaveToDisk();
	}
	
	/// <summary>
	/// Same as RefundNoAds for the double-coins option and its product id.
	/// </summary>
	public void RefundCoinsx2(){
		GameController.instace.coinsx2 = false;
		GameData.SaveCoinsx2( false );

		GUIControllerGP.instance.coinsx2BttShop.isEnabled = true;
		GUIControllerGP.instance.coinsx2BttBuyCoins.isEnabled = true;

		if (Application.platform == RuntimePlatform.Android) {
			GoogleProductTemplate product = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(
				AppEventHandler.DoubleCoinsId);
			if (AndroidInAppPurchaseManager.instance.IsConnectd &&
				AndroidInAppPurchaseManager.instance.IsInventoryLoaded &&
				product != null) {
				GUIControllerGP.instance.coinsx2Shop.text = product.price;
				GUIControllerGP.instance.coinsx2BuyCoins.text = product.price;
			} else {
				AndroidInAppPurchaseManager.instance.loadStore();
			}
		}

		GUIControllerGP.instance.coinsx2Shop.color = Color.white;
		GUIControllerGP.instance.coinsx2BuyCoins.color = Color.white;

        GameData.SaveToDisk();
	}
	
	/// <summary>
	/// Credits a bought coin pack by matching its id to the buyCoinsAmount index. An unknown id
	/// adds 0 but still plays the sound and saves.
	/// </summary>
	public void BuyPackCoins( string packId ){
		SoundManager.instance.PlayingSound("BuyClic", false);
		
		int amount = 0;
		if (packId == AppEventHandler.StackOfCoinsId) {
			amount = buyCoinsAmount [0];
		} else if (packId == AppEventHandler.PileOfCoinsId) {
			amount = buyCoinsAmount [1];
		} else if (packId == AppEventHandler.VaultOfCoinsId) {
			amount = buyCoinsAmount [2];
		}

		GameData.SaveCoin (GameData.LoadCoin () +  amount);
		GUIControllerGP.instance.SetTotalCoins (GameData.LoadCoin ());
		
		GameData.SaveToDisk ();
	}
	
	/// <summary>
	/// Credits a bill pack the same way.
	/// </summary>
	public void BuyPackBills( string packId ){
		SoundManager.instance.PlayingSound("BuyClic", false);
		
		int amount = 0;
		if (packId == AppEventHandler.BunchOfNutsId) {
			amount = buyBillsAmount [0];
		} else if (packId == AppEventHandler.HeapOfNutsId) {
			amount = buyBillsAmount [1];
		} else if (packId == AppEventHandler.CrateOfNutsId) {
			amount = buyBillsAmount [2];
		}
		
		GameData.SaveBill (GameData.LoadBill () +  amount);
		GUIControllerGP.instance.SetTotalBills (GameData.LoadBill ());
		
		GameData.SaveToDisk ();
		
		// When the purchase was started from the save-me offer, the flag is cleared. If the run is
		// still on and the player has no life left, the save-me is resumed after 0.1 seconds
		// through Invoke.
		if (GameData.LoadBuyingNutsFromSaveMe ()) {
			GameData.SaveBuyingNutsFromSaveMe (false);
			if (GameController.instace.IsPlaying () && GameAttribute.gameAttribute.life <= 0) {
                Invoke("DoSaveMe", 0.1f);
			}
		}
	}

    /// <summary>
    /// Called by name from BuyPackBills' Invoke; renaming it breaks that call.
    /// </summary>
    private void DoSaveMe()
    {
        GameController.instace.ResumeSaveMeCountDown();
        GUICallbacks.instance.OnClickGPSaveMe();
    }

	/// <summary>
	/// On mobile it shows the "free-coins" rewarded ad when one is ready, and grants nothing here.
	/// If no ad is ready, it starts a fetch and shows a message. On other platforms freeCoins is
	/// credited at once.
	/// </summary>
	public void FreeCoins(){
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			if (HZIncentivizedAd.isAvailable ("free-coins")) {
				HZIncentivizedAd.show ("free-coins");
			} else {
				HZIncentivizedAd.fetch ("free-coins");
				AndroidMessage.Create (Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"),
				                       Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
			}
		} else {
			SoundManager.instance.PlayingSound("BuyClic", false);
		
			GameData.SaveCoin (GameData.LoadCoin () +  freeCoins);
			GUIControllerGP.instance.SetTotalCoins (GameData.LoadCoin ());
			
			GameData.SaveToDisk ();
		}
	}
	
	/// <summary>
	/// Returns the committed character, not the one being viewed.
	/// </summary>
	public GameObject GetPlayer(){
		return players [selecCorrect].player;
	}
	
	/// <summary>
	/// Viewed index, which can point to a locked character; GetSelectedPlayer gives the committed
	/// one.
	/// </summary>
	public int GetIndexSelect(){
		return this.indexSelect;
	}
	
	public GameObject GetEnemy(){
		return enemyFollow;
	}
}
