using UnityEngine;
using System.Collections;

// A police car that comes from behind in a lane and overtakes the player.
public class ControllerEnemyRandom : Controller {

	public float overtakeSpeed = 6;
	public float startBehind = 25;
	public float stopAhead = 60;

	private bool running;
	// Where a police car waits, out of sight, once it has overtaken (as GameController places them).
	private static readonly Vector3 parked = new Vector3(0, 1.1f, -20);

	public bool isAvailable () {
		return !running && gameObject.activeSelf;
	}

	public bool Run () {
		Controller player = GameController.instace.GetPlayerController();
		if (player == null || !GameAttribute.gameAttribute.isPlaying || GameAttribute.gameAttribute.life <= 0) {
			return false;
		}
		// Any lane but the player's, so it overtakes beside the player.
		int lane = Random.Range(0, 2) - 1;
		if (lane >= Mathf.RoundToInt(player.transform.position.x / laneWidth)) {
			lane++;
		}
		transform.position = new Vector3(lane * laneWidth, 1.1f, player.transform.position.z - startBehind);
		running = true;
		return true;
	}

	void Update () {
		GameAttribute run = GameAttribute.gameAttribute;
		Controller player = GameController.instace.GetPlayerController();
		if (!running || !run.isPlaying || run.pause || run.life <= 0 || player == null) {
			return;
		}
		Vector3 position = transform.position;
		position.z += (run.speed + overtakeSpeed) * Time.deltaTime;
		transform.position = position;

		if (Overlaps(player)) {
			if (player.Crash()) {
				Stop(transform.position);
			} else {
				// Nitro smashes it.
				Smash();
			}
		} else if (position.z > player.transform.position.z + stopAhead) {
			Stop(parked);
		}
	}

	public void Stop (Vector3 position) {
		running = false;
		transform.position = position;
	}

	// Stopped by an obstacle or by the player's nitro: a police hit.
	public void Smash () {
		Stop(transform.position);
		Missions.instance.totalPoliceHits++;
		GameAttribute.gameAttribute.AddScore(GameController.instace.scoreAddEnemy);
	}

	public void Enable () {
		gameObject.SetActive(true);
	}

	public void Disable () {
		running = false;
		gameObject.SetActive(false);
	}

	public void InitModel () {
		running = false;
		transform.rotation = Quaternion.identity;
	}

	// Not the player's loop: this car moves in Update.
	public override IEnumerator UpdateAction () {
		yield break;
	}
}
