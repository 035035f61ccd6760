using UnityEngine;
using System;

public class GameData : MonoBehaviour {

    private static bool buyingNutsFromSaveMe = false;
    // Esta variable se graba únicamente cuando se está mostrando el 'otro' más juegos
    private static bool showingMoreGames = false;
    // Esta variable se graba únicamente cuando se está mostrando la página de leaderboard
    private static bool showingLeaderboard = false;
    // Esta variable se usa para saber cuál paquete de indapps hay que comprar
    private static string packageToBuy = string.Empty;
    // Esta variable se graba únicamente cuando se está mostrando las páginas de higscore, sirve para
    // saber en qué parte del scroll viewer colocar el scrollbar cuando se vuelve.
    private static int badgeNumber = 0;
    
    public static void SaveToDisk()
    {
        PlayerPrefs.Save();
    }

    public static void SaveRace()
    {
        int coin = LoadCoin();
        int bill = LoadBill();
        SaveCoin(GameAttribute.gameAttribute.coin + coin);
        SaveBill(GameAttribute.gameAttribute.bill + bill);

        SaveMissionsAttributes();

        int highscore = LoadHighScore();

        if (GameAttribute.gameAttribute.distance > highscore)
        {
            SaveHighScore((int)GameAttribute.gameAttribute.distance);
            if(AppEventHandler.IsPlayerGameCenterAuthenticated())
            {
                #if UNITY_ANDROID
                SA_Singleton<GooglePlayManager>.instance.SubmitScoreById(AppEventHandler.LeaderboardId, LoadHighScore());
                #endif
            }
        }
    }

    public static void SaveCoin(int coin)
    {
        PlayerPrefs.SetInt("Coin", coin);
    }

    public static int LoadCoin()
    {
        return PlayerPrefs.GetInt("Coin", 0);
    }

    public static void SaveBill(int bill)
    {
        PlayerPrefs.SetInt("Bill", bill);
    }

    public static int LoadBill()
    {
        return PlayerPrefs.GetInt("Bill", 0);
    }

    public static void SaveHighScore(int score)
    {
        PlayerPrefs.SetInt("Highscore", score);
    }

    public static int LoadHighScore()
    {
        return PlayerPrefs.GetInt("Highscore", 0);
    }

    public static void SaveNitroLevel (int level, int nplayer)
    {
        PlayerPrefs.SetInt("Nitro_" + nplayer, level);
    }

    public static int LoadNitroLevel(int nplayer)
    {
        return PlayerPrefs.GetInt("Nitro_" + nplayer, 0);
    }

    public static void SaveMagnetLevel(int level, int nplayer)
    {
        PlayerPrefs.SetInt("Magnet_" + nplayer, level);
    }

    public static int LoadMagnetLevel(int nplayer)
    {
        return PlayerPrefs.GetInt("Magnet_" + nplayer, 0);
    }

    public static void SaveMultScoreLevel(int level, int nplayer)
    {
        PlayerPrefs.SetInt("MultScore_" + nplayer, level);
    }

    public static int LoadMultScoreLevel(int nplayer)
    {
        return PlayerPrefs.GetInt("MultScore_" + nplayer, 0);
    }

    public static void SaveSound(bool isEnabled)
    {
        if (isEnabled)
            PlayerPrefs.SetString("Sound", "True");
        else
            PlayerPrefs.SetString("Sound", "False");
    }

    public static bool LoadSound()
    {
        return Boolean.Parse(PlayerPrefs.GetString("Sound", "True"));
    }

    public static int LoadSelectPlayer()
    {
        return PlayerPrefs.GetInt("SelectPlayer");
    }

    public static void SaveNoAds(bool isUnlocked)
    {
        if (isUnlocked)
            PlayerPrefs.SetString("NoAds", "True");
        else
            PlayerPrefs.SetString("NoAds", "False");
    }

    public static bool LoadNoAds()
    {
        return Boolean.Parse(PlayerPrefs.GetString("NoAds", "False"));
    }

    public static void SaveCoinsx2(bool isUnlocked)
    {
        if (isUnlocked)
            PlayerPrefs.SetString("Coinsx2", "True");
        else
            PlayerPrefs.SetString("Coinsx2", "False");
    }

    public static bool LoadCoinsx2()
    {
        return Boolean.Parse(PlayerPrefs.GetString("Coinsx2", "False"));
    }

    public static void SaveTutorial(bool isEnabled)
    {
        if (isEnabled)
            PlayerPrefs.SetString("Tutorial", "True");
        else
            PlayerPrefs.SetString("Tutorial", "False");
    }

    public static bool LoadTutorial()
    {
        return Boolean.Parse(PlayerPrefs.GetString("Tutorial", "True"));
    }

    public static void SaveUnlockCar(bool isEnabled, int i)
    {
        if (isEnabled)
            PlayerPrefs.SetString("Player_" + i, "True");
        else
            PlayerPrefs.SetString("Player_" + i, "False");
    }

    public static bool LoadUnlockCar(int i)
    {
        return Boolean.Parse(PlayerPrefs.GetString("Player_" + i, "True"));
    }
    
    public static void SaveFirstPlay(bool isFirstTime)
    {
        if (isFirstTime)
            PlayerPrefs.SetString("FirstPlay", "True");
        else
            PlayerPrefs.SetString("FirstPlay", "False");
    }

    public static bool LoadFirstPlay()
    {
        return Boolean.Parse(PlayerPrefs.GetString("FirstPlay", "True"));
    }

    public static void SaveUsedSaveMe(bool used)
    {
        if (used)
            PlayerPrefs.SetString("UsedSaveMe", "True");
        else
            PlayerPrefs.SetString("UsedSaveMe", "False");
    }

    public static bool LoadUsedSaveMe()
    {
        return Boolean.Parse(PlayerPrefs.GetString("UsedSaveMe", "False"));
    }

    public static void SavePlayerConnected(bool isPlayerConnected)
    {
        if (isPlayerConnected)
            PlayerPrefs.SetString("PlayerConnected", "True");
        else
            PlayerPrefs.SetString("PlayerConnected", "False");
    }

    public static bool LoadPlayerConnected()
    {
        return Boolean.Parse(PlayerPrefs.GetString("PlayerConnected", "False"));
    }

    public static void SavePlayerConnectionAttemps (int playerConnectionAttemps)
    {
        PlayerPrefs.SetInt("PlayerConnectionAttemps", playerConnectionAttemps);
    }

    public static int LoadPlayerConnectionAttemps()
    {
        return PlayerPrefs.GetInt("PlayerConnectionAttemps", 0);
    }

    public static void SavePlayerAchievements(int achievements)
    {
        PlayerPrefs.SetInt("PlayerAchievements", achievements);
    }

    public static int LoadPlayerAchievements()
    {
        return PlayerPrefs.GetInt("PlayerAchievements", 0);
    }

    public static void SaveNumReward(int nreward)
    {
        PlayerPrefs.SetInt("NumReward", nreward);
    }

    public static int LoadNumReward()
    {
        return PlayerPrefs.GetInt("NumReward", 0);
    }

    public static void SaveTimeDailyReward() {
        PlayerPrefs.SetString("DailyRewardTime", string.Empty + System.DateTime.UtcNow.Ticks);
    }

    public static long LoadTimeDailyReward()
    {
        string time = PlayerPrefs.GetString("DailyRewardTime", string.Empty);
        return time == string.Empty ? -1 : long.Parse(time);
    }

    public static void SaveBuyingNutsFromSaveMe(bool isBuyingNuts) {
        buyingNutsFromSaveMe = isBuyingNuts;
    }

    public static bool LoadBuyingNutsFromSaveMe() {
        return buyingNutsFromSaveMe;
    }

	public static void SaveShowingMoreGames(bool isShowingMoreGames) {
		showingMoreGames = isShowingMoreGames;
	}

	public static bool LoadShowingMoreGames() {
        return showingMoreGames;
    }

    public static void SavePackageToBuy(string package) {
        packageToBuy = package;
    }

    public static string LoadPackageToBuy() {
        return packageToBuy;
    }

    public static void SaveBadgeNumber(int badge) {
        badgeNumber = badge;
    }

    public static int LoadBadgeNumber() {
        return badgeNumber;
    }

    public static void SaveMissionDone(int numMission, bool done)
    {
        PlayerPrefs.SetInt("Mission" + numMission, done ? 1 : 0);
    }

    public static bool LoadMissionDone(int numMission)
    {
        return PlayerPrefs.GetInt("Mission" + numMission, 0) == 1;
    }

    public static void SaveMissionsAttributes ()
    {
        SaveTotalDistance((int) Missions.instance.totalDistance);
        SaveTotalPoliceHits(Missions.instance.totalPoliceHits);
    }

    public static void SaveTotalDistance(int dist)
    {
        PlayerPrefs.SetInt(Missions.instance.totalDistKey, dist);
    }

    public static int LoadTotalDistance()
    {
        return PlayerPrefs.GetInt(Missions.instance.totalDistKey, 0);
    }

    public static void SaveTotalPoliceHits(int hits)
    {
        PlayerPrefs.SetInt(Missions.instance.totalPoliceHitsKey, hits);
    }

    public static int LoadTotalPoliceHits()
    {
        return PlayerPrefs.GetInt(Missions.instance.totalPoliceHitsKey, 0);
    }

    public static void SaveShowingLeaderboard(bool isShowingLeaderboard) {
        showingLeaderboard = isShowingLeaderboard;
    }

    public static bool LoadShowingLeaderboard() {
        return showingLeaderboard;
    }
}
