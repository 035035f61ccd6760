using UnityEngine;
using System.Collections;

// The police car that follows the player, in its lane, enemyFollowDistance behind.
public class ControllerEnemyFollow : Controller {

	public GameObject siren;

	public IEnumerator Run () {
		if (siren != null) {
			siren.SetActive(true);
			AudioSource sound = siren.GetComponent<AudioSource>();
			if (sound != null) {
				sound.Play();
			}
		}
		Follow();
		yield return UpdateAction();
	}

	// Follows while the run goes on; started again after a revive.
	public override IEnumerator UpdateAction () {
		// GameController starts this before GameAttribute.Init starts the run: read it from the next frame.
		yield return null;
		while (GameAttribute.gameAttribute.isPlaying && GameAttribute.gameAttribute.life > 0) {
			if (!GameAttribute.gameAttribute.pause) {
				Follow();
			}
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			} else {
				yield return null;
			}
		}
	}

	void Follow () {
		Controller player = GameController.instace.GetPlayerController();
		if (player != null) {
			Vector3 p = player.transform.position;
			transform.position = new Vector3(p.x, p.y, p.z - GameController.instace.enemyFollowDistance);
		}
	}

	public void DisableSiren () {
		if (siren != null) {
			siren.SetActive(false);
		}
	}

	public void Enable () {
		gameObject.SetActive(true);
	}

	public void Disable () {
		gameObject.SetActive(false);
	}

	public void InitModel () {
		transform.rotation = Quaternion.identity;
	}
}
