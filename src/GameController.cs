using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[ExecuteInEditMode]
public class GameController : MonoBehaviour {

    // Static Attributes
    public static GameController instace;

    // Tutorial
    private bool tutorial = false;
    private float tutorialStepDoneTime;
    [HideInInspector]
    public int tutorialStep = 0;
    public TutorialStep[] tutorialSteps;
    public enum TutorialGuiMovementDirection { Up, Down, Left, Right }
    [System.Serializable]
    public class TutorialStep
    {
        public string id_NeverChange;
        public GameObject gui;
        private bool done = false;

        public string GetId() {
            return id_NeverChange;
        }

        public void SetDone(bool d)
        {
            done = d;
        }

        public bool IsDone()
        {
            return done;
        }
    }

    // Ingame Attributes
    [HideInInspector]
    public float raceTime;
    [HideInInspector]
    public int countAddSpeed = 0;
    [HideInInspector]
    public Controller player;
    [HideInInspector]
    public ControllerEnemyFollow enemyFollow;
    [HideInInspector]
    public List<ControllerEnemyRandom> enemyRandom;
    public float speedAddEveryDistance = 300;
    public float speedAdd = 0.5f;
    public float speedMax = 20;
    public float speedLessSideHit = 2.7f;

    // Pattern System
    private bool wasUpdatedLastFrame = false;

    // Ads
    private bool isVideoAd;

    // Pickups
    [HideInInspector]
    public float billTime;
    [HideInInspector]
    public float powerupTime;
    [HideInInspector]
    public float nitroTime;
    [HideInInspector]
    public float magnetTime;
    [HideInInspector]
    public float multTime;
    [HideInInspector]
    public float jumpTime;

    // Coins
    [HideInInspector]
    public bool firstPlay = false;

    // Save Me
    [HideInInspector]
    public bool saveMeUsed = false;
    public float saveMeTime = 3;
    private float waitTimeSM;
    private bool pauseSaveMe = false;

    // Attributes
    [HideInInspector]
    public bool coinsx2 = false;
    [HideInInspector]
    public bool noAds = false;
    [HideInInspector]
    public float pixelSize = 1;

    // Game Score
    public float scoreMax = 1000000000;
    public float scoreAddObs = 50;
    public float scoreAddEnemy = 500;
    public float scoreAddItem = 100;
    public float scoreAddRamp = 50;
    public float scoreAddRampBus = 100;
    public float scoreAddFall = 100;

    // Enemies Controls
    private Vector3 posStartEnemies = new Vector3(0, 1.1f, -20);
    public float newEnemyOdds = 4;
    public float enemyStayDuration = 1;
    public float enemyStayTime = 60;
    private float initEnemyRandomTime = 2;
    public float enemyFollowDistance;
    public float[] moreEnemiesTimeMin;
    public float[] moreEnemiesTimeMax;
    private float moreEnemiesTime;
    private int numEnemies;
    private bool enemyRandInitialized = false;

    // Control attributes
    public int selectPlayer;
    public Vector3 posStart;
    public Vector3 posStartSaveMe;
    public CameraFollow cameraFol;
    private bool gameplay = false;
    private bool initialized = false;
    private float newEnemyTime;
    private float percentCount = 0;
    private float distanceCheck;

    // Pickup times
    public float billMinTime = 60f;
    public float billOdds = 5;
    public float powerupMinTime = 10f;
    public float nitroTimeFactor = 1;
    public float nitroMinTime = 60;
    public float magnetTimeFactor = 1;
    public float magnetMinTime = 45f;
    public float multScoreTimeFactor = 1;
    public float multMinTime = 45f;
    [HideInInspector]
    public float jumpMinTime = 60f;

    private void Awake()
    {
        instace = this;
    }

    private void Start()
    {
        firstPlay = GameData.LoadFirstPlay();
        saveMeUsed = GameData.LoadUsedSaveMe();

        tutorial = GameData.LoadTutorial();

        if(retinaProAtlasController.sharedInstance != null)
        {
            retinaProRuntimeDevice aux;
            retinaProAtlasController.sharedInstance.getActiveDevice(out aux);
            pixelSize = aux.pixelSize;
        }
        coinsx2 = GameData.LoadCoinsx2();
        noAds = GameData.LoadNoAds();
    }

    public void StartPlaying ()
    {
        if (Application.isPlaying)
        {
            gameplay = true;
            TutorialInit();
            InitGame();
        }
    }

    public void EndPlaying ()
    {
        gameplay = false;
        initialized = false;
        InitTimes();
        GameAttribute.gameAttribute.Reset();
        DisableEnemies();
        GUIControllerGP.instance.StopPlaying();
    }

    void Update () {
        if(gameplay)
            raceTime += Time.deltaTime;
        if(pauseSaveMe)
            waitTimeSM += Time.deltaTime;
    }

    public bool IsInitialized ()
    {
        return initialized;
    }

    private void InitGame ()
    {
        InitTimes();
        moreEnemiesTime = UnityEngine.Random.Range(moreEnemiesTimeMin[0], moreEnemiesTimeMax[0]);
        numEnemies = 1;
        InitPlayer();
        InitEnemyFollow();
        GameAttribute.gameAttribute.Init();
        initialized = true;
        enemyRandInitialized = false;
        StartCoroutine(UpdateGame());
    }

    private void InitTimes ()
    {
        raceTime = 0;
        billTime = -billMinTime / 1.5f;
        magnetTime = -magnetMinTime / 1.5f;
        multTime = -multMinTime / 1.5f;
        jumpTime = -jumpMinTime / 1.5f;
        powerupTime = -powerupMinTime / 1.5f;
        nitroTime = -nitroMinTime / 1.5f;
    }

    private void InitPlayer ()
    {
        selectPlayer = PlayerPrefs.GetInt("SelectPlayer");
        player = ShopCharacter.instance.GetPlayer().GetComponent<Controller>();
        ColliderSpawnCheck.instance.SetPlayer(player.gameObject);
        GetPlayerController().InitPlayer();
        cameraFol.Init(player.transform);
    }

    private void InitEnemyFollow ()
    {
        enemyFollow = PatternSystem.instance.GetEnemyFollow().GetComponent<ControllerEnemyFollow>();
        enemyFollow.Enable();
        enemyFollow.InitModel();
        StartCoroutine(enemyFollow.Run());
    }

    private void InitEnemyRandom () {
        enemyRandom.Clear();
        foreach (GameObject child in PatternSystem.instance.GetEnemyRandom())
        {
            ControllerEnemyRandom e = child.GetComponent<ControllerEnemyRandom>();
            enemyRandom.Add(e);
            e.transform.position = posStartEnemies;
            e.Enable();
            e.InitModel();
        }
    }

    private void ResetEnemies () {
        enemyFollow.transform.position = new Vector3(100, 1000, 100);
        enemyRandom.Clear();
        foreach (GameObject child in PatternSystem.instance.GetEnemyRandom())
        {
            ControllerEnemyRandom e = child.GetComponent<ControllerEnemyRandom>();
            enemyRandom.Add(e);
            e.transform.position = posStartEnemies;
        }
    }

    IEnumerator UpdateGame ()
    {
        while (gameplay)
        {
            if (PatternSystem.instance.loadingComplete)
            {
                if (!GameAttribute.gameAttribute.pause && GameAttribute.gameAttribute.isPlaying && GameAttribute.gameAttribute.life > 0)
                {
                    if (instace.GetPlayerController().transform.position.z > 0)
                    {
                        if (!enemyRandInitialized)
                        {
                            if(instace.raceTime > initEnemyRandomTime)
                            {
                                InitEnemyRandom();
                                enemyRandInitialized = true;
                            }
                        }

                        TutorialUpdateGUI();
                        UpdateDistance();
                        UpdateSpeed();
                        UpdateEnemies();
                    }
                }
            }

            if(Time.timeScale == 0)
                yield return new WaitForFixedUpdate();
            else
                yield return 0;
        }
    }

    private void UpdateDistance()
    {
        float multMissionScoreReward = Missions.instance.GetScoreMultiplyReward();

        if (instace.GetPlayerController().isMultiply)
        {
            multMissionScoreReward *= GameAttribute.gameAttribute.multiplyValue;
        }

        float dist = GameAttribute.gameAttribute.speed * Time.deltaTime * multMissionScoreReward;
        
        if (GameAttribute.gameAttribute.distance + dist < scoreMax)
        {
            GameAttribute.gameAttribute.distance = GameAttribute.gameAttribute.distance + dist;
            Missions.instance.distance += dist;
            Missions.instance.totalDistance = Missions.instance.totalDistance + dist;
        }

        int achievements = GameData.LoadPlayerAchievements();

        for (int i = achievements; i < AppEventHandler.AchievementPoints.Length; i++)
        {
            if(GameAttribute.gameAttribute.distance >= AppEventHandler.AchievementPoints[i])
            {
                if(AppEventHandler.IsPlayerGameCenterAuthenticated())
                {
                    #if UNITY_ANDROID
                    SA_Singleton<GooglePlayManager>.instance.UnlockAchievement(
                        AppEventHandler.Achievements[i]);
                    #endif
                }
                GameData.SavePlayerAchievements(i + 1);
            }
        }

        wasUpdatedLastFrame = !wasUpdatedLastFrame;
    }

    private void UpdateSpeed()
    {
        distanceCheck += GameAttribute.gameAttribute.speed * Time.deltaTime;
        if (distanceCheck >= speedAddEveryDistance)
        {
            if (GameAttribute.gameAttribute.speed + speedAdd <= speedMax)
                GameAttribute.gameAttribute.speed = GameAttribute.gameAttribute.speed + speedAdd;
            if (GameAttribute.gameAttribute.speed >= speedMax && !instace.GetPlayerController().IsSprintActive())
                GameAttribute.gameAttribute.speed = speedMax;
            countAddSpeed++;
            distanceCheck = 0;
        }
    }

    private void UpdateEnemies ()
    {
        if (raceTime > initEnemyRandomTime + 0.1f && PatternSystem.instance.amountEnemyRandom > 0 && Time.time - newEnemyTime > 1)
        {
            if (UnityEngine.Random.Range(0, 100) < newEnemyOdds)
            {
                int i = 0;
                bool enemyAdded = false;
                if (numEnemies <= moreEnemiesTimeMin.Length)
                {
                    if (raceTime > moreEnemiesTime)
                    {
                        if (numEnemies < moreEnemiesTimeMin.Length)
                            moreEnemiesTime = UnityEngine.Random.Range(moreEnemiesTimeMin[numEnemies], moreEnemiesTimeMax[numEnemies]);
                        numEnemies++;
                    }
                }

                while (i < numEnemies && !enemyAdded)
                {
                    ControllerEnemyRandom enemy = enemyRandom[i];
                    if (enemy.isAvailable())
                    {
                        if (enemy.Run())
                        {
                            enemyAdded = true;
                            newEnemyTime = Time.time;
                        }
                    }
                    i++;
                }
            }
        }
    }

    public void SetWaitTimeSaveMe()
    {
        waitTimeSM = Time.time + saveMeTime;
    }

    public float GetWaitTimeSaveMe()
    {
        return waitTimeSM;
    }

    public void ResetSaveMe()
    {
        waitTimeSM = 0;
        pauseSaveMe = false;
        SoundManager.instance.StopSaveMe();
    }

    public void PauseSaveMeCountDown()
    {
        pauseSaveMe = true;
        SoundManager.instance.PauseSaveMe();
    }

    public void ResumeSaveMeCountDown()
    {
        pauseSaveMe = false;
        SoundManager.instance.PlaySaveMe();
    }

    public void SaveMe()
    {
        GUIControllerGP.instance.EnablePauseBtt();
        GetPlayerController().StopCoroutine("Dead");

        // Restart Tutorial Steps
        if( IsDoingTutorial() )
        {
            TutorialInit();
        }
        else
        {
            if (!saveMeUsed)
            {
                saveMeUsed = true;

                GameData.SaveUsedSaveMe(true);
                GameData.SaveToDisk();
            }
            else
            {
                GameAttribute.gameAttribute.saveMeCount++;
            }

            Missions.instance.saveMeCount++;
            SoundManager.instance.PlayingSound("BuyClic", false, new Vector3());
        }

        GameAttribute.gameAttribute.InitAttributesSaveMe();
        GameAttribute.gameAttribute.ResetSceneElements();

        CameraFollow.instace.Reset();
        StopRandomEnemies();
        ResetEnemies();
        GameAttribute.gameAttribute.ResetController();
        GameAttribute.gameAttribute.speed = GameAttribute.gameAttribute.GetSpeedWithoutEffects();
        player.EnableAudioSourceComponent();

        if (ShopCharacter.instance.charactersWithBones)
        {
            GetPlayerController().GetAnimatorController().CharacterRun();
            GetEnemyFollowController().GetAnimatorController().CharacterRun();
        }
        instace.GetPlayerController().UpdateAnimatorSpeed(1f);

        // Update actions running...
        instace.GetPlayerController().StartCoroutine(instace.GetPlayerController().UpdateAction());
        GetEnemyFollowController().DisableSiren();
        GetEnemyFollowController().StartCoroutine(GetEnemyFollowController().UpdateAction());
    }

    public int GetSaveMeCost()
    {
        if(saveMeUsed)
            return GameAttribute.gameAttribute.saveMeCount + 1;
        return 0;
    }

    public IEnumerator ResetGame()
    {
        GameAttribute.gameAttribute.isPlaying = false;
        SettingMaterial.instance.ResetCurve();
        GetPlayerController().StopAllCoroutines();
        GetPlayerController().enabled = false;
        GetPlayerController().EnableShadow();

        if (ShopCharacter.instance.charactersWithBones)
        {
            GetPlayerController().GetAnimatorController().PlayerIdle();
        }

        GameData.SaveRace();
        GameData.SaveToDisk();
        StartCoroutine(GUIControllerGP.instance.End());
        distanceCheck = 0;
        countAddSpeed = 0;
        pauseSaveMe = false;

        AppEventHandler.UpdateAddRaces();

        if (AppEventHandler.GetAddRaces() >= AppEventHandler.RacesBetweenAds)
        {
            if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (!instace.noAds)
                {
                    // En caso de estar en pausa, esperamos.
                    if (Time.timeScale == 0)
                        yield return new WaitForFixedUpdate();

                    yield return new WaitForSeconds(0.5f);

                    // En caso de estar en pausa, esperamos.
                    if (Time.timeScale == 0)
                        yield return new WaitForFixedUpdate();

                    if (!isVideoAd)
                    {
                        HZInterstitialAd.show("score-menu");
                    }
                    else
                    {
                        HZVideoAd.show("score-menu");
                    }

                    AppEventHandler.ResetAdvertisingTimer();
                    AppEventHandler.RasetAddRaces();

                    isVideoAd = !isVideoAd;
                }
            }
        }
    }

    public void DisableEnemies()
    {
        if (GetEnemyFollowController())
            GetEnemyFollowController().Disable();
        DisableRandomEnemies();
    }

    public void DisableRandomEnemies ()
    {
        for (int i = 0; i < enemyRandom.Count; i++)
            enemyRandom[i].Disable();
    }

    public void StopRandomEnemies ()
    {
        for (int i = 0; i < enemyRandom.Count; i++)
            enemyRandom[i].Stop(new Vector3());
    }

    public List<ControllerEnemyRandom> GetEnemyRandomController ()
    {
        return enemyRandom;
    }

    public ControllerEnemyFollow GetEnemyFollowController()
    {
        return enemyFollow;
    }
    
    public Controller GetPlayerController()
    {
        return player;
    }

    // Tutorial

    public void TutorialInit()
    {
        if (tutorial)
        {
            tutorialStep = 0;
            tutorialStepDoneTime = 0;
            foreach (TutorialStep step in tutorialSteps)
            {
                step.SetDone(false);

                if (step.gui != null)
                    step.gui.SetActive(false);
            }
        }
        else
        {
            tutorialStep = 9999999;
        }
    }

    public void TutorialHide()
    {
        foreach (TutorialStep step in tutorialSteps)
        {
            if (step.gui != null)
                step.gui.SetActive(false);
        }
    }

    private void TutorialUpdateGUI()
    {
        if(tutorialStep < tutorialSteps.Length)
        {
            bool stepIn = false;
            foreach (TutorialStep step in tutorialSteps)
            {
                if (step.IsDone())
                {
                    if (step.gui != null)
                        step.gui.SetActive(false);
                }
                else if(stepIn == true)
                {
                    if (step.gui != null)
                        step.gui.SetActive(false);
                }
                else
                {
                    stepIn = true;
                    
                    TutorialGUIStep(step);
                }
            }
        }
    }

    [HideInInspector]
    public float tutorialGUIoffset = 0.1f;
    private void TutorialGUIStep(TutorialStep step)
    {
        bool shouldAnimateGUI = false;
        TutorialGuiMovementDirection direction = TutorialGuiMovementDirection.Up;

        if (GameController.instace.raceTime - tutorialStepDoneTime > 0.5f && step.gui != null)
        {
            if (step.GetId() == "left")
            {
               
                if (step.gui.activeSelf == false)
                {
                    UIAnchor anchor = step.gui.GetComponent<UIAnchor>();
                    anchor.relativeOffset.x = tutorialGUIoffset;
                }

                direction = TutorialGuiMovementDirection.Left;
            }
            else if (step.GetId() == "right")
            {
                if (step.gui.activeSelf == false)
                {
                    UIAnchor anchor = step.gui.GetComponent<UIAnchor>();
                    anchor.relativeOffset.x = -tutorialGUIoffset;
                }

                direction = TutorialGuiMovementDirection.Right;
            }
            else if (step.GetId() == "jump")
            {
                if (step.gui.activeSelf == false)
                {
                    UIAnchor anchor = step.gui.GetComponent<UIAnchor>();
                    anchor.relativeOffset.y = -tutorialGUIoffset;
                }

                direction = TutorialGuiMovementDirection.Up;
            }
            else if (step.GetId() == "roll")
            {
                if (step.gui.activeSelf == false)
                {
                    UIAnchor anchor = step.gui.GetComponent<UIAnchor>();
                    anchor.relativeOffset.y = tutorialGUIoffset;
                }

                direction = TutorialGuiMovementDirection.Down;
            }
            step.gui.SetActive(true);
            shouldAnimateGUI = true;
        }

        // Animate GUIs
        if (shouldAnimateGUI && step.gui != null)
        {
            UIAnchor anchor = step.gui.GetComponent<UIAnchor>();
            if (direction == TutorialGuiMovementDirection.Left)
            {
                if (anchor.relativeOffset.x < -tutorialGUIoffset)
                {
                    anchor.relativeOffset.x = tutorialGUIoffset;
                }
                else
                {
                    anchor.relativeOffset.x -= 0.003f;
                }
            }
            else if (direction == TutorialGuiMovementDirection.Right)
            {
                if (anchor.relativeOffset.x > tutorialGUIoffset)
                {
                    anchor.relativeOffset.x = -tutorialGUIoffset;
                }
                else
                {
                    anchor.relativeOffset.x += 0.003f;
                }
            }
            else if (direction == TutorialGuiMovementDirection.Up)
            {
                if (anchor.relativeOffset.y > tutorialGUIoffset)
                {
                    anchor.relativeOffset.y = -tutorialGUIoffset;
                }
                else
                {
                    anchor.relativeOffset.y += 0.003f;
                }
            }
            else if (direction == TutorialGuiMovementDirection.Down)
            {
                if (anchor.relativeOffset.y < -tutorialGUIoffset)
                {
                    anchor.relativeOffset.y = tutorialGUIoffset;
                }
                else
                {
                    anchor.relativeOffset.y -= 0.003f;
                }
            }

            GUIControllerGP.instance.panelPlay.BroadcastMessage("Update",SendMessageOptions.DontRequireReceiver);
        }
    }

    public void TutorialStepDone(string idStepDone)
    {
        if (tutorialStep < tutorialSteps.Length)
        {
            bool madeACheck = false;
            for (int i = 0; i < tutorialSteps.Length && !madeACheck; i++)
            {
                if (tutorialSteps[i].GetId() == idStepDone && tutorialSteps[i].IsDone() == false)
                {
                    madeACheck = true;
                    tutorialSteps[i].SetDone(true);
                    tutorialStep = i + 1;
                    tutorialStepDoneTime = GameController.instace.raceTime;
                }
                else if (tutorialSteps[i].GetId() != idStepDone && tutorialSteps[i].IsDone() == false)
                {
                    return;
                }
                
            }

            if (tutorialStep >= tutorialSteps.Length)
                StartCoroutine("EndTutorial");
        }
    }

    public IEnumerator EndTutorial()
    {
        foreach (TutorialStep step in tutorialSteps)
        {
            if (step.gui != null)
                step.gui.SetActive(false);
        }

        // En caso de estar en pausa, esperamos.
        if (Time.timeScale == 0)
            yield return new WaitForFixedUpdate();

        yield return new WaitForSeconds(3);

        // En caso de estar en pausa, esperamos.
        if (Time.timeScale == 0)
            yield return new WaitForFixedUpdate();

        // Esperamos a que no se pueda pausar/despausar
        while (GameAttribute.gameAttribute.pause)
        {
            if (Time.timeScale == 0)
                yield return new WaitForFixedUpdate();
            else
                yield return 0;
        }

        tutorial = false;
        GameData.SaveTutorial(false);
        firstPlay = false;
        GameData.SaveFirstPlay(false);
        GameData.SaveToDisk();

        PatternSystem.instance.TutorialDone();

        GUIControllerGP.instance.EnableGo();
    }

    public void TutorialReset()
    {
        tutorial = true;
        GameData.SaveTutorial(true);
    }

    public bool IsDoingTutorial()
    {
        return tutorial;
    }

    public bool IsPlaying ()
    {
        return gameplay;
    }
}
