using UnityEngine;

// A reward a day: due one to two days after the last one; later than that the streak starts again.
public class DailyReward : MonoBehaviour {

	public static DailyReward instance;

	[System.Serializable]
	public class Reward {
		public int amount;
	}

	public Reward[] rewards;

	void Awake () {
		instance = this;
	}

	public int GetNumReward () {
		return GameData.LoadNumReward();
	}

	// t: the saved time (ticks) of the last reward, -1 when none was ever taken.
	public bool ValidTimeDailyReward (long t) {
		if (t == -1) {
			return true;
		}
		long elapsed = System.DateTime.UtcNow.Ticks - t;
		return elapsed >= System.TimeSpan.TicksPerDay && elapsed < 2 * System.TimeSpan.TicksPerDay;
	}

	public bool ExeededTimeDailyReward (long t) {
		return t != -1 && System.DateTime.UtcNow.Ticks - t >= 2 * System.TimeSpan.TicksPerDay;
	}

	// The streak starts again; the first reward is due a day later.
	public void Reset () {
		GameData.SaveNumReward(0);
		GameData.SaveTimeDailyReward();
		GameData.SaveToDisk();
	}

	public void GiveReward () {
		// Past the last reward, the last one again.
		int n = Mathf.Min(GetNumReward(), rewards.Length - 1);
		GameData.SaveCoin(GameData.LoadCoin() + rewards[n].amount);
		GUIControllerGP.instance.SetTotalCoins(GameData.LoadCoin());
		SoundManager.instance.PlayingSound("BuyClic", false);
		GameData.SaveNumReward(GetNumReward() + 1);
		GameData.SaveTimeDailyReward();
		GameData.SaveToDisk();
	}
}
