using UnityEngine;

// Missions in groups of GetNumMissionsInGroup(); finishing a group raises the score multiplier.
public class Missions : MonoBehaviour {

	public static Missions instance;

	public enum MissionType { Distance, TotalDistance, PoliceHits, SaveMe }

	[System.Serializable]
	public class Mission {
		public string key;
		public MissionType type;
		public float goal;
	}

	public Mission[] missions;
	public string totalDistKey = "TotalDistance";
	public string totalPoliceHitsKey = "TotalPoliceHits";

	// Distance and revives in this run; totals over all runs.
	[HideInInspector] public float distance;
	[HideInInspector] public float totalDistance;
	[HideInInspector] public int totalPoliceHits;
	[HideInInspector] public int saveMeCount;

	void Awake () {
		instance = this;
	}

	void Start () {
		totalDistance = GameData.LoadTotalDistance();
		totalPoliceHits = GameData.LoadTotalPoliceHits();
	}

	void Update () {
		if (GameAttribute.gameAttribute == null || !GameAttribute.gameAttribute.isPlaying || AllMissionsDone()) {
			return;
		}
		int first = GetFirstMissionInGroup();
		for (int n = first; n < first + GetNumMissionsInGroup() && n < missions.Length; n++) {
			if (!GameData.LoadMissionDone(n) && Counter(missions[n].type) >= missions[n].goal) {
				GameData.SaveMissionDone(n, true);
				GameData.SaveToDisk();
			}
		}
		if (GetFirstMissionInGroup() != first) {
			// The group is finished: the hub shows and the x label follows the new multiplier.
			GUIControllerGP.instance.ShowScoreRewardHub();
			GUIControllerGP.instance.ShowScoreReward();
		}
	}

	float Counter (MissionType type) {
		if (type == MissionType.Distance) {
			return distance;
		}
		if (type == MissionType.TotalDistance) {
			return totalDistance;
		}
		if (type == MissionType.PoliceHits) {
			return totalPoliceHits;
		}
		return saveMeCount;
	}

	public int GetNumMissionsInGroup () {
		return GUIControllerGP.instance.buyMissionButtons.Length;
	}

	// The first mission of the first group with a mission not done; missions.Length when all are done.
	public int GetFirstMissionInGroup () {
		int size = GetNumMissionsInGroup();
		for (int group = 0; group < missions.Length; group += size) {
			for (int n = group; n < group + size && n < missions.Length; n++) {
				if (!GameData.LoadMissionDone(n)) {
					return group;
				}
			}
		}
		return missions.Length;
	}

	public bool AllMissionsDone () {
		return GetFirstMissionInGroup() >= missions.Length;
	}

	// One more than the finished groups (groups are done in order).
	public int GetScoreMultiplyReward () {
		return 1 + GetFirstMissionInGroup() / GetNumMissionsInGroup();
	}

	public string GetKey (int n) {
		return missions[n].key;
	}

	public I2.Loc.LanguageSource GetLanguageSource () {
		return I2.Loc.LocalizationManager.Sources[0];
	}
}
