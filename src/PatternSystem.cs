/*
 * Spreads the Load coroutine's reset of the building and item pools over several frames, then sets
 * loadingComplete, which lets Update run. When play starts, StartRun takes everything back and
 * sets two cursors; each frame, building pairs and item patterns are placed until the cursors pass
 * the spawn-check object's z, and whatever falls behind the player is disabled. Placing takes the
 * first inactive pool object, so a used-up pool leaves that slot empty. Patterns read and write
 * GameController's time fields, which space out ramps, bills and power-ups by raceTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Owns the pools of buildings, items and police cars, and places them along the road during a run.
public class PatternSystem : MonoBehaviour {

	public static PatternSystem instance;

	public GameObject[] buildings;
	public GameObject[] items;
	public GameObject enemyFollow;
	public GameObject[] enemiesRandom;
	public float buildingSpacing = 20;
	public float buildingSide = 12;
	public float patternSpacing = 18;
	public float laneWidth = 3;
	/// <summary>
	/// With 0 or less the per-frame loop never runs and the tail loop after it takes everything
	/// back at once.
	/// </summary>
	public int loadingFrames = 30;

	[HideInInspector] public bool loadingComplete;
	[HideInInspector] public float loadingPercent;
	[HideInInspector] public int amountEnemyRandom;

	// Patterns start this far ahead of the run's start; things this far behind the player are taken back.
	private const float firstPatternAhead = 40;
	private const float takeBackBehind = 20;
	// A ramp ends this far before its bus starts: the ramp jump's arc clears the bus from there.
	private const float rampToBus = 5.5f;
	private const int coinsInRow = 5;
	private const float coinSpacing = 2.5f;

	private Building[] buildingPool;
	private Item[] itemPool;
	private List<Item> activeItems = new List<Item>();
	private bool wasPlaying;
	private bool tutorialDone;
	/// <summary>
	/// Z of the next building pair and of the next pattern; both only grow during a run.
	/// </summary>
	private float nextBuildingZ;
	private float nextPatternZ;
	private int buildingCount;
	// The lane of the last pattern's obstacle (-1: none), and whether it had a ramp.
	private int lastObstacleLane = -1;
	private bool lastHadRamp;

	void Awake () {
		instance = this;
		amountEnemyRandom = enemiesRandom.Length;
		buildingPool = new Building[buildings.Length];
		for (int i = 0; i < buildings.Length; i++) {
			buildingPool[i] = buildings[i].GetComponent<Building>();
		}
		itemPool = new Item[items.Length];
		for (int i = 0; i < items.Length; i++) {
			itemPool[i] = items[i].GetComponent<Item>();
		}
	}

	void Start () {
		StartCoroutine(Load());
	}

	// Readies the pools over loadingFrames frames.
	IEnumerator Load () {
		int total = buildingPool.Length + itemPool.Length;
		int done = 0;
		for (int frame = 1; frame <= loadingFrames; frame++) {
			// Integer division spreads the work: with 45 pool objects over 30 frames, frame 1
			// reaches 1, frame 2 reaches 3, and frame 30 reaches 45.
			for (; done < total * frame / loadingFrames; done++) {
				TakeBack(done);
			}
			loadingPercent = 100f * frame / loadingFrames;
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			} else {
				yield return null;
			}
		}
		for (; done < total; done++) {
			TakeBack(done);
		}
		// Enemies are disabled after every pool object is back and before loadingComplete lets
		// Update run.
		enemyFollow.GetComponent<ControllerEnemyFollow>().Disable();
		foreach (GameObject enemy in enemiesRandom) {
			enemy.GetComponent<ControllerEnemyRandom>().Disable();
		}
		loadingPercent = 100;
		loadingComplete = true;
	}

	// Pool index: buildings first, then items.
	void TakeBack (int index) {
		if (index < buildingPool.Length) {
			buildingPool[index].Disable();
			buildingPool[index].Reset();
		} else {
			itemPool[index - buildingPool.Length].Disable();
		}
	}

	void Update () {
		if (!loadingComplete) {
			return;
		}
		bool playing = GameAttribute.gameAttribute.isPlaying && GameController.instace.IsPlaying();
		Controller player = GameController.instace.GetPlayerController();
		// A run starts only on the frame playing turns on, so an ongoing run is never reset.
		if (playing && !wasPlaying && player != null) {
			StartRun(player.transform.position.z);
		}
		// With no player this stays false, so the first frame with one counts as a new start.
		wasPlaying = playing && player != null;
		if (!wasPlaying) {
			return;
		}

		float ahead = ColliderSpawnCheck.instance.transform.position.z;
		// While loops catch up in one frame; right after StartRun, pairs are placed every
		// buildingSpacing from 20 behind the player up to the horizon.
		while (nextBuildingZ <= ahead) {
			PlaceBuilding(-buildingSide, nextBuildingZ);
			PlaceBuilding(buildingSide, nextBuildingZ);
			nextBuildingZ += buildingSpacing;
		}
		while (nextPatternZ <= ahead) {
			PlacePattern(nextPatternZ);
			nextPatternZ += patternSpacing;
		}

		float behind = player.transform.position.z - takeBackBehind;
		foreach (Building building in buildingPool) {
			if (building.buildingActive && building.transform.position.z < behind) {
				building.Disable();
				building.Reset();
			}
		}
		foreach (Item item in itemPool) {
			if (item.itemActive && item.transform.position.z < behind) {
				item.Disable();
			}
		}
	}

	// A new run: everything is taken back and placed again from the player on.
	void StartRun (float z) {
		for (int i = 0; i < buildingPool.Length + itemPool.Length; i++) {
			TakeBack(i);
		}
		tutorialDone = false;
		buildingCount = 0;
		// Buildings begin behind the player so the road at the start is already lined; patterns
		// begin 40 ahead.
		nextBuildingZ = z - takeBackBehind;
		nextPatternZ = z + firstPatternAhead;
		lastObstacleLane = -1;
		lastHadRamp = false;
	}

	void PlaceBuilding (float x, float z) {
		foreach (Building building in buildingPool) {
			if (!building.buildingActive) {
				building.transform.position = new Vector3(x, 0, z);
				building.buildIndex = buildingCount++;
				building.Enable();
				return;
			}
		}
	}

	/// <summary>
	/// Null when every item of this type is active.
	/// </summary>
	Item FreeItem (Item.ItemType type) {
		foreach (Item item in itemPool) {
			if (!item.itemActive && item.type == type) {
				return item;
			}
		}
		return null;
	}

	// Lanes 0, 1, 2 from the left.
	Item PlaceItem (Item.ItemType type, int lane, float z) {
		Item item = FreeItem(type);
		if (item != null) {
			// Lanes 0, 1 and 2 map to x = -laneWidth, 0 and +laneWidth (-3, 0, 3 by default).
			item.transform.position = new Vector3((lane - 1) * laneWidth, 0, z);
			item.Enable();
		}
		return item;
	}

	void PlaceCoins (int lane, float z) {
		for (int i = 0; i < coinsInRow; i++) {
			// coinsInRow / 2 is 2, so offsets run -2..2 times 2.5: coins from z-5 to z+5, centred
			// on z.
			PlaceItem(Item.ItemType.Coin, lane, z + (i - coinsInRow / 2) * coinSpacing);
		}
	}

	void PlacePattern (float z) {
		GameController game = GameController.instace;
		if (game.IsDoingTutorial() && !tutorialDone) {
			// The tutorial's road: coins only.
			PlaceCoins(Random.Range(0, 3), z);
			lastObstacleLane = -1;
			lastHadRamp = false;
			return;
		}

		// A ramp comes in front of a bus; around a ramp the obstacles change lane, so the
		// jump neither starts behind an obstacle nor lands on one.
		bool ramp = game.raceTime > game.jumpTime + game.jumpMinTime
			&& FreeItem(Item.ItemType.Ramp) != null && FreeItem(Item.ItemType.Bus) != null;
		// Only when a ramp is involved, a repeated lane is shifted by 1 or 2 (mod 3), always
		// giving another lane: last 1, drawn 1 gives 2 or 0.
		int obstacleLane = Random.Range(0, 3);
		if ((ramp || lastHadRamp) && obstacleLane == lastObstacleLane) {
			obstacleLane = (obstacleLane + 1 + Random.Range(0, 2)) % 3;
		}
		// Otherwise any ItemType value from Low through Bus in the enum's order; Random.Range's
		// int maximum is exclusive, hence the +1.
		Item.ItemType obstacle = ramp ? Item.ItemType.Bus : (Item.ItemType)Random.Range((int)Item.ItemType.Low, (int)Item.ItemType.Bus + 1);
		Item placed = PlaceItem(obstacle, obstacleLane, z);
		// If the pool had no free obstacle, -1 keeps the next pattern from avoiding an empty lane.
		lastObstacleLane = placed != null ? obstacleLane : -1;
		lastHadRamp = ramp;
		if (ramp) {
			Item rampItem = FreeItem(Item.ItemType.Ramp);
			// The ramp flag checked both pools, so neither the bus nor the ramp is null here. The
			// ramp's near edge lands 5.5 before the bus's: bus min 100, ramp length 4 gives centre
			// 96.5, spanning 94.5 to 98.5.
			PlaceItem(Item.ItemType.Ramp, obstacleLane, placed.GetBoxMin().z - rampToBus + rampItem.boxSize.z / 2);
			game.jumpTime = game.raceTime;
		}

		// Coins take one of the other two lanes; since 0+1+2 = 3, freeLane is the remaining one,
		// e.g. obstacle 0, coins 2, free 1.
		int coinLane = (obstacleLane + 1 + Random.Range(0, 2)) % 3;
		int freeLane = 3 - obstacleLane - coinLane;
		PlaceCoins(coinLane, z);

		// billOdds times 10 is a percent chance: billOdds 3 gives 30%. The bill's time moves only
		// if one was placed.
		if (game.raceTime > game.billTime + game.billMinTime && Random.Range(0, 100) < game.billOdds * 10) {
			if (PlaceItem(Item.ItemType.Bill, freeLane, z - coinSpacing) != null) {
				game.billTime = game.raceTime;
			}
		}
		if (game.raceTime > game.powerupTime + game.powerupMinTime) {
			PlacePowerUp(freeLane, z + coinSpacing);
		}
	}

	// One power-up among those whose own time allows it.
	void PlacePowerUp (int lane, float z) {
		GameController game = GameController.instace;
		List<Item.ItemType> kinds = new List<Item.ItemType>();
		// A kind is eligible only with its own cooldown passed and a free item, so the PlaceItem
		// below always finds one.
		if (game.raceTime > game.nitroTime + game.nitroMinTime && FreeItem(Item.ItemType.Nitro) != null) {
			kinds.Add(Item.ItemType.Nitro);
		}
		if (game.raceTime > game.magnetTime + game.magnetMinTime && FreeItem(Item.ItemType.Magnet) != null) {
			kinds.Add(Item.ItemType.Magnet);
		}
		if (game.raceTime > game.multTime + game.multMinTime && FreeItem(Item.ItemType.Multiply) != null) {
			kinds.Add(Item.ItemType.Multiply);
		}
		if (kinds.Count == 0) {
			return;
		}
		Item.ItemType kind = kinds[Random.Range(0, kinds.Count)];
		PlaceItem(kind, lane, z);
		if (kind == Item.ItemType.Nitro) {
			game.nitroTime = game.raceTime;
		} else if (kind == Item.ItemType.Magnet) {
			game.magnetTime = game.raceTime;
		} else {
			game.multTime = game.raceTime;
		}
		// Besides each kind's own time, this shared time holds back every power-up.
		game.powerupTime = game.raceTime;
	}

	// Takes back the items whose box reaches within range of z (before a revive).
	public void TakeBackItemsNear (float z, float range) {
		foreach (Item item in itemPool) {
			// True when the item's z span overlaps [z - range, z + range].
			if (item.itemActive && item.GetBoxMax().z > z - range && item.GetBoxMin().z < z + range) {
				item.Disable();
			}
		}
	}

	public List<Item> GetActiveItems () {
		// Returns the same list each call, refilled, so a caller's earlier result changes.
		activeItems.Clear();
		foreach (Item item in itemPool) {
			if (item.itemActive) {
				activeItems.Add(item);
			}
		}
		return activeItems;
	}

	public GameObject GetEnemyFollow () {
		return enemyFollow;
	}

	public GameObject[] GetEnemyRandom () {
		return enemiesRandom;
	}

	/// <summary>
	/// StartRun clears this again, so each run begins with the coins-only road while the game
	/// reports a tutorial.
	/// </summary>
	public void TutorialDone () {
		tutorialDone = true;
	}
}
