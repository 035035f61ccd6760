using UnityEngine;

public class GameAttribute : MonoBehaviour {

	public static GameAttribute gameAttribute;

	public float starterSpeed = 10;
	// Nitro boost added to speed while the player's sprint lasts.
	public float sprintSpeed = 10;
	public float multiplyValue = 2;
	public int starterLife = 1;

	[HideInInspector] public bool isPlaying;
	[HideInInspector] public bool pause;
	[HideInInspector] public bool suspended;
	[HideInInspector] public float distance;
	[HideInInspector] public float speed;
	[HideInInspector] public int life;
	[HideInInspector] public int coin;
	[HideInInspector] public int bill;
	[HideInInspector] public int saveMeCount;

	// The part of speed that comes from nitro.
	private float sprintBoost;

	void Awake () {
		gameAttribute = this;
		speed = starterSpeed;
	}

	void Update () {
		Controller player = GameController.instace != null ? GameController.instace.GetPlayerController() : null;
		if (isPlaying && player != null) {
			float boost = player.IsSprintActive() ? sprintSpeed : 0;
			speed += boost - sprintBoost;
			sprintBoost = boost;
		}
	}

	public void Init () {
		isPlaying = true;
		pause = false;
		suspended = false;
		life = starterLife;
		speed = starterSpeed;
		sprintBoost = 0;
		distance = 0;
		coin = 0;
		bill = 0;
		saveMeCount = 0;
		Missions.instance.distance = 0;
		Missions.instance.saveMeCount = 0;
	}

	// The run's score, coins and bills stay for the score screen; Init clears them.
	public void Reset () {
		isPlaying = false;
		pause = false;
		suspended = false;
		speed = starterSpeed;
		sprintBoost = 0;
	}

	public void Pause () {
		pause = true;
	}

	public void Resume () {
		pause = false;
	}

	public void InitAttributesSaveMe () {
		life = starterLife;
	}

	// Takes back the items around the spot where the player crashed.
	public void ResetSceneElements () {
		Controller player = GameController.instace.GetPlayerController();
		if (player != null) {
			PatternSystem.instance.TakeBackItemsNear(player.transform.position.z, 30);
		}
	}

	// After a revive: no power-up left, back on the road in the middle lane.
	public void ResetController () {
		speed -= sprintBoost;
		sprintBoost = 0;

		Controller player = GameController.instace.GetPlayerController();
		if (player == null) {
			return;
		}
		player.timeSprint = 0;
		player.timeMagnet = 0;
		player.timeMultiply = 0;
		if (player.isMultiply) {
			player.isMultiply = false;
			GUIControllerGP.instance.EndScoreX2();
		}
		Vector3 start = GameController.instace.posStartSaveMe;
		player.PlaceOnRoad(new Vector3(start.x, start.y, player.transform.position.z + start.z));
	}

	public float GetSpeedWithoutEffects () {
		return speed - sprintBoost;
	}

	// A bonus to the score, shown as a popup.
	public void AddScore (float points) {
		distance += points;
		GUIControllerGP.instance.ScoreAdd("+" + (int)points);
	}
}
