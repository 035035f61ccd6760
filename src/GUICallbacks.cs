/*
 * Routes the button presses of the main menu, in-game HUD, shop, options and store screens to the
 * game's singletons. Most handlers return at once while PatternSystem reports loading as
 * incomplete, so taps during loading do nothing. Screen changes go to GUIControllerGP, purchases
 * and upgrades to ShopCharacter, and run state to GameController and GameAttribute. Store
 * purchases set ShopCharacter.buying before calling AppEventHandler.Purchase. The save-me flow
 * spends stored bills and then in-run bills, or, when the player is short, offers a bill pack
 * through a dialog whose callback either buys it or resets the save-me.
 */
using I2.Loc;
using UnityEngine;

public class GUICallbacks : MonoBehaviour
{
    /// <summary>
    /// Static access point that Awake assigns; if several instances awaken, the last one to do so
    /// wins.
    /// </summary>
    public static GUICallbacks instance;
    /// <summary>
    /// Cached in Start, so it reads false for any handler that runs before Start; it gates
    /// analytics calls only, while other mobile checks query Application.platform directly.
    /// </summary>
    private bool isiOSorAndroid;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        // Evaluated once, because the platform cannot change while the app is running.
        isiOSorAndroid = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
        // A saved sound setting of off pauses the audio listener at startup, so the first scene is
        // already silent.
        if (!GameData.LoadSound())
        {
            AppEventHandler.AudioListenerPause(true);
        }
    }

    public void OnClickMMChangeLanguage()
    {
        // IndexOf returns -1 if the current language is not in the list, so the increment below
        // lands on index 0, the first language.
        int index = LocalizationManager.GetAllLanguages().IndexOf(LocalizationManager.CurrentLanguage);
        index++;
        // Wraps the cycle back to the start; with three languages, moving on from index 2 gives 3,
        // which is reset to 0.
        if (index >= LocalizationManager.GetAllLanguages().Count)
        {
            index = 0;
        }

        LocalizationManager.CurrentLanguage = LocalizationManager.GetAllLanguages()[index];
        // Shows the newly chosen language name on the menu label.
        GUIControllerGP.instance.language.text = LocalizationManager.CurrentLanguage;
    }

    public void OnClickMMReplayVideo()
    {
    }

    public void OnClickMMGift()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        // The content request and badge reset only run on Android and iPhone; on other platforms
        // the tap does nothing.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Playhaven.sendContentRequest("more_games");
            GameData.SaveShowingMoreGames(true);
            // Clears the badge count before SetBadge, so the refreshed badge reads from a count of
            // zero.
            GameData.SaveBadgeNumber(0);
            GUIControllerGP.instance.SetBadge();
        }
    }

    public void OnClickMMNext()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        // Stops here if SelectPlayer returns false, so neither play nor the shop opens for that
        // character.
        if (!ShopCharacter.instance.SelectPlayer())
        {
            return;
        }

        // On a first play the shop is skipped and a run starts directly through the play handler.
        if (GameController.instace.firstPlay)
        {
            OnClickMMPlay();
        }
        else
        {
            GUIControllerGP.instance.ShopScreen();
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Starts loading the "free-coins" incentivized ad when the shop opens if one is
                // not ready, so it can be available by the time the free-coins button is pressed.
                if (!HZIncentivizedAd.isAvailable("free-coins"))
                {
                    HZIncentivizedAd.fetch("free-coins");
                }
            }
        }
    }

    public void OnClickMMBack()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        GUIControllerGP.instance.InitialScreen();
    }

    public void OnClickMMBuyCar()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        ShopCharacter.instance.BuyCar();
    }

    public void OnClickMMBuyMission()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        // Finds out which of the three mission buttons raised the event by comparing the calling
        // UIButton's object with each entry, and passes the matching index 0 to 2. A press from
        // any other object buys nothing.
        if (UIButton.current.gameObject == GUIControllerGP.instance.buyMissionButtons[0].gameObject)
        {
            ShopCharacter.instance.BuyMission(0);
        }
        else if (UIButton.current.gameObject == GUIControllerGP.instance.buyMissionButtons[1].gameObject)
        {
            ShopCharacter.instance.BuyMission(1);
        }
        else if (UIButton.current.gameObject == GUIControllerGP.instance.buyMissionButtons[2].gameObject)
        {
            ShopCharacter.instance.BuyMission(2);
        }
    }

    public void OnClickMMUpgradeNitro()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        // The upgrade bar is only redrawn when the upgrade call reports success.
        if (ShopCharacter.instance.UpgradeNitro())
        {
            GUIControllerGP.instance.UpdateUpgradeBars("Nitro");
        }
    }

    public void OnClickMMUpgradeMagnet()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        if (ShopCharacter.instance.UpgradeMagnet())
        {
            GUIControllerGP.instance.UpdateUpgradeBars("Magnet");
        }
    }

    public void OnClickMMUpgradeMultScore()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        if (ShopCharacter.instance.UpgradeMultScore())
        {
            GUIControllerGP.instance.UpdateUpgradeBars("MultScore");
        }
    }

    public void OnClickMMFreeCoins()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }

        if (isiOSorAndroid)
        {
            AndroidGoogleAnalytics.instance.SendEvent("Free Coins", "Pressed", "");
        }

        ShopCharacter.instance.FreeCoins();
    }

    public void OnClickMMNoAds()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        // The buying flag is raised before the purchase request starts; the other store handlers
        // here do the same.
        ShopCharacter.instance.buying = true;
        AppEventHandler.Purchase(AppEventHandler.NoAdsId);
    }

    public void OnClickMMPlay()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }

        // Replay is a coroutine on GUIControllerGP, but it is started on this component, so it
        // runs for as long as this object stays active.
        StartCoroutine(GUIControllerGP.instance.Replay());
    }

    public void OnClickMMSound()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        // Flips the saved sound flag and writes it to disk at once. The listener is toggled from
        // its current paused state rather than from the saved flag.
        GameData.SaveSound(!GameData.LoadSound());
        GameData.SaveToDisk();
        AppEventHandler.AudioListenerPause(!AudioListener.pause);
        GUIControllerGP.instance.UpdateSoundBtt();
    }

    public void OnClickOMLeaderboard()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }

        // When the player is signed in, the leaderboard opens at once; otherwise a localized
        // yes/no dialog asks whether to connect.
        if (AppEventHandler.IsPlayerGameCenterAuthenticated())
        {
            GooglePlayManager.instance.ShowLeaderBoardById(AppEventHandler.LeaderboardId);
        }
        else
        {
            AndroidDialog dialog = AndroidDialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_44"),
                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_45"),
                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_50"),
                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_51"));
            dialog.OnComplete += OnDialogComplete;
        }
    }

    private void OnDialogComplete(AndroidDialogResult result)
    { 
        switch (result)
        {
            case AndroidDialogResult.YES:
                // A yes answer records in GameData that the leaderboard was requested and then
                // starts the Google Play connection. A no answer, or any other result, does
                // nothing.
                GameData.SaveShowingLeaderboard(true);
                GooglePlayConnection.instance.connect();
                break;
            case AndroidDialogResult.NO:
                break;
        }
    }

    public void OnClickOMRateUs()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }

        // Rating is only offered when the network is available; otherwise the call is left to
        // decide what to do.
        UniRate.Instance.RateIfNetworkAvailable();
    }

    public void OnClickOMSendFeedback()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }

        string email = "support@studio.example";
        // The mail body is a localized text followed by the bundle version in parentheses.
        string body = Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_39") + " (ANDROID - V" + AppEventHandler.bundleVersion + ")";
        AndroidSocialGate.SendMail("", "", body, email, null);
    }

    public void OnClickOMRestore()
    {
    }

    public void OnClickGPSuspend()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        // Suspending is only allowed during a live run with life above zero.
        if (!GameAttribute.gameAttribute.isPlaying || GameAttribute.gameAttribute.life <= 0)
        {
            return;
        }

        // Muting is done through the volume rather than the listener pause, so the saved sound
        // setting is kept; the resume handler sets the volume back to 1.
        AudioListener.volume = 0;
        GameAttribute.gameAttribute.Pause();
        GameAttribute.gameAttribute.suspended = true;

        if (isiOSorAndroid)
        {
            AndroidGoogleAnalytics.instance.SendView("Pause Menu");
        }
    }

    public void OnClickGPResumeSuspend()
    {
        // Clears the flag before resuming. If loading is incomplete, the resume handler returns
        // early, so the game stays paused while no longer being marked as suspended.
        GameAttribute.gameAttribute.suspended = false;
        OnClickGPResume();
    }

    public void OnClickGPPause()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        // This check uses GameController.IsPlaying, while the suspend handler checks
        // GameAttribute.isPlaying; both refuse to act once life has reached zero.
        if (!GameController.instace.IsPlaying() || GameAttribute.gameAttribute.life <= 0)
        {
            return;
        }

        AudioListener.volume = 0;
        GUIControllerGP.instance.Pause();
    }

    public void OnClickGPResume()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        // The argument 3 is handed to Resume unchanged; this class does not use that value
        // anywhere else.
        GUIControllerGP.instance.Resume(3);
        AudioListener.volume = 1;
    }

    public void OnClickGPSaveMe()
    {
        // Affordability counts stored bills plus the bills collected in this run. For example, a
        // cost of 10 with 4 stored and 8 in-run gives 12, which passes.
        if (PatternSystem.instance.loadingComplete && GameData.LoadBill() + GameAttribute.gameAttribute.bill >= GameController.instace.GetSaveMeCost())
        {
            var pBill = GameData.LoadBill();

            // Stored bills are spent first. With 15 stored and a cost of 10, 5 stay stored. With 4
            // stored, the stored total drops to 0 and the in-run bills lose the remaining 6, so 8
            // becomes 2.
            if (pBill >= GameController.instace.GetSaveMeCost())
            {
                pBill -= GameController.instace.GetSaveMeCost();
                GameData.SaveBill(pBill);
            }
            else
            {
                GameData.SaveBill(0);
                GameAttribute.gameAttribute.bill -= (GameController.instace.GetSaveMeCost() - pBill);
            }

            // A save-me event is reported to analytics only when the cost is above zero, and only
            // on mobile.
            if (GameController.instace.GetSaveMeCost() > 0 && isiOSorAndroid)
            {
                AndroidGoogleAnalytics.instance.SendEvent("Save Me", "Done", "Nuts", GameController.instace.GetSaveMeCost());
            }

            GUIControllerGP.instance.SaveMeOff();
            GameController.instace.SaveMe();
            // Persisted after the save so that the lowered stored bill count survives.
            GameData.SaveToDisk();
        }
        else
        {
            // The shortfall is the cost minus every bill the player has. With a cost of 10 and 3
            // bills, billDifference is 7.
            var currentBills = GameData.LoadBill() + GameAttribute.gameAttribute.bill;
            var billDifference = GameController.instace.GetSaveMeCost() - currentBills;
            var billsPackIds = new string[] { AppEventHandler.BunchOfNutsId, AppEventHandler.HeapOfNutsId, AppEventHandler.CrateOfNutsId };

            // Picks the first pack in array order whose bill amount covers the cost. If none does,
            // the loop ends without a dialog and the save-me countdown keeps running.
            for (int i = 0; i < billsPackIds.Length; i++)
            {
                if (currentBills + ShopCharacter.instance.buyBillsAmount[i] >= GameController.instace.GetSaveMeCost())
                {
                    // Holds the countdown while the offer is on screen; the dialog and message
                    // callbacks below call ResetSaveMe when the player backs out.
                    GameController.instace.PauseSaveMeCountDown();
                    var product = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(billsPackIds[i]);
                    // The buy offer needs a connected billing service, a loaded inventory and
                    // product details. Otherwise the store is reloaded and an informational
                    // message is shown instead.
                    if (AndroidInAppPurchaseManager.instance.IsConnectd && AndroidInAppPurchaseManager.instance.IsInventoryLoaded && product != null)
                    {
                        AndroidDialog dialog = AndroidDialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_09"),
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_10") + billDifference.ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_11") +
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_12") + ShopCharacter.instance.buyBillsAmount[i].ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_13") +
                            product.price + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_14"),
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_01"),
                            Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_02"));

                        // The chosen pack id is saved so that the dialog callback can buy it
                        // without access to this loop's index.
                        GameData.SavePackageToBuy(billsPackIds[i]);
                        dialog.OnComplete += OnBuyMoreCoinsDialogComplete;
                        // The break stops after the first affordable pack, so only one dialog is
                        // opened.
                        break;
                    }
                    else
                    {
                        AndroidInAppPurchaseManager.instance.loadStore();
                        AndroidMessage message = AndroidMessage.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_19"), Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_20") + billDifference.ToString() + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_21") + Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_22"));
                        message.OnComplete += OnCompleteMessage;
                        break;
                    }
                }
            }
        }
    }

    private void OnBuyMoreCoinsDialogComplete(AndroidDialogResult result)
    {
        switch (result)
        {
            case AndroidDialogResult.YES:
                // Marks the purchase as coming from save-me before starting it; the code that
                // finishes the purchase reads these flags outside this class.
                ShopCharacter.instance.buying = true;
                GameData.SaveBuyingNutsFromSaveMe(true);
                AppEventHandler.Purchase(GameData.LoadPackageToBuy());
                break;
            // Any answer other than yes, including a dismissal, resets the save-me.
            default:
                GameController.instace.ResetSaveMe();
                break;
        }
    }

    private void OnCompleteMessage()
    {
        GameController.instace.ResetSaveMe();
    }

    public void OnClickGPHome()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        AudioListener.volume = 1;

        // Leaving during the tutorial stops the EndTutorial coroutine by name, re-initializes the
        // tutorial and hides the go animation, so the next run starts it fresh.
        if (GameController.instace.IsDoingTutorial())
        {
            GameController.instace.StopCoroutine("EndTutorial");
            GameController.instace.TutorialInit();
            GUIControllerGP.instance.goAnim.SetActive(false);
        }

        // The run is marked as not playing before EndPlaying and the GUI swap.
        GameAttribute.gameAttribute.isPlaying = false;
        GameController.instace.EndPlaying();
        GUIControllerGP.instance.HideGuiGP();
        GUIControllerGP.instance.ShowGuiMM();
        SettingMaterial.instance.ResetCurve();
        // Shows the stored bill total on the menu and then saves the mission progress.
        GUIControllerGP.instance.SetTotalBills(GameData.LoadBill());
        GameData.SaveMissionsAttributes();
    }

    public void OnClickGPNext()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        // Hides the score camera before returning to the main menu.
        GUIControllerGP.instance.cameraScore.SetActive(false);
        GUIControllerGP.instance.HideGuiGP();
        GUIControllerGP.instance.ShowGuiMM();
        GameController.instace.EndPlaying();
    }

    public void OnClickGPReplay()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        GUIControllerGP.instance.cameraScore.SetActive(false);
        GUIControllerGP.instance.HideGuiGP();
        // Goes through the main-menu next handler, so a first play starts a new run at once, while
        // later plays open the shop; EndPlaying is called after that.
        OnClickMMNext();
        GameController.instace.EndPlaying();
    }

    public void OnClickGPShare()
    {
    }

    public void OnClickGPCoinsx2()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        ShopCharacter.instance.buying = true;
        AppEventHandler.Purchase(AppEventHandler.DoubleCoinsId);
    }

    public void OnClickPackCoins()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        ShopCharacter.instance.buying = true;
        // Unlike the mission buttons, these entries are compared with the calling object directly.
        // The index 0 to 2 picks the stack, pile or vault coin product.
        if (UIButton.current.gameObject == GUIControllerGP.instance.buyCoinsButtons[0])
        {
            AppEventHandler.Purchase(AppEventHandler.StackOfCoinsId);
        }
        else if (UIButton.current.gameObject == GUIControllerGP.instance.buyCoinsButtons[1])
        {
            AppEventHandler.Purchase(AppEventHandler.PileOfCoinsId);
        }
        else if (UIButton.current.gameObject == GUIControllerGP.instance.buyCoinsButtons[2])
        {
            AppEventHandler.Purchase(AppEventHandler.VaultOfCoinsId);
        }
    }

    public void OnClickPackBills()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        ShopCharacter.instance.buying = true;
        // Indices 0 to 2 map to the bunch, heap and crate nut products, the same three packs the
        // save-me offer draws from.
        if (UIButton.current.gameObject == GUIControllerGP.instance.buyBillsButtons[0])
        {
            AppEventHandler.Purchase(AppEventHandler.BunchOfNutsId);
        }
        else if (UIButton.current.gameObject == GUIControllerGP.instance.buyBillsButtons[1])
        {
            AppEventHandler.Purchase(AppEventHandler.HeapOfNutsId);
        }
        else if (UIButton.current.gameObject == GUIControllerGP.instance.buyBillsButtons[2])
        {
            AppEventHandler.Purchase(AppEventHandler.CrateOfNutsId);
        }
    }

    public void OnClickOpenCoinsAndBills()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        GUIControllerGP.instance.OpenCoinsAndBills();
    }

    public void OnClickCloseCoinsAndBills()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        GUIControllerGP.instance.CloseCoinsAndBills();
    }

    public void OnClickOpenOptions()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        GUIControllerGP.instance.OpenOptions();
    }

    public void OnClickCloseOptions()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        GUIControllerGP.instance.CloseOptions();
    }

    public void OnClickDoDailyReward()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        // The reward is granted before the daily reward panel closes.
        DailyReward.instance.GiveReward();
        GUIControllerGP.instance.CloseDailyReward();
    }

    public void OnClickOpenMissions()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        GUIControllerGP.instance.OpenMissions();
    }

    public void OnClickCloseMissions()
    {
        if (!PatternSystem.instance.loadingComplete)
        {
            return;
        }
        GUIControllerGP.instance.CloseMissions();
    }
}
