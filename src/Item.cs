using UnityEngine;
using System.Collections.Generic;

// A thing on the road: a pickup, a ramp or an obstacle.
public class Item : MonoBehaviour {

	public enum ItemType { Coin, Bill, Nitro, Magnet, Multiply, Ramp, Low, High, Bus }

	public ItemType type;
	public Vector3 boxSize = Vector3.one;

	[HideInInspector] public bool itemActive;

	// This high barrier's box starts this far above the road: a rolling car (box 0..0.7) passes
	// under it, a standing one (box 0..1.41) hits it.
	private const float highBottom = 1.0f;

	// The player met it (obstacles and ramps count only once), or went past it.
	private bool hit;
	private bool passed;

	public void Enable () {
		gameObject.SetActive(true);
		itemActive = true;
		hit = false;
		passed = false;
	}

	public void Disable () {
		itemActive = false;
		gameObject.SetActive(false);
	}

	Vector3 GetBoxCenter () {
		float bottom = type == ItemType.High ? highBottom : 0;
		return transform.position + new Vector3(0, bottom + boxSize.y / 2, 0);
	}

	public Vector3 GetBoxMin () {
		return GetBoxCenter() - boxSize / 2;
	}

	public Vector3 GetBoxMax () {
		return GetBoxCenter() + boxSize / 2;
	}

	bool Overlaps (Vector3 min, Vector3 max) {
		Vector3 own = GetBoxMin(), ownMax = GetBoxMax();
		return min.x < ownMax.x && max.x > own.x && min.y < ownMax.y && max.y > own.y && min.z < ownMax.z && max.z > own.z;
	}

	bool IsObstacle () {
		return type == ItemType.Low || type == ItemType.High || type == ItemType.Bus;
	}

	void Update () {
		GameAttribute run = GameAttribute.gameAttribute;
		Controller player = GameController.instace.GetPlayerController();
		if (!itemActive || !run.isPlaying || run.pause || run.life <= 0 || player == null) {
			return;
		}

		// A police car from behind meets an obstacle's back: only one the player's back has not passed
		// stops it, ahead of or beside the player.
		if (IsObstacle() && GetBoxMin().z > player.GetBoxMin().z) {
			StopPoliceCars();
		}
		if (hit) {
			return;
		}

		bool overlap = Overlaps(player.GetBoxMin(), player.GetBoxMax());
		if (type == ItemType.Ramp) {
			if (overlap) {
				hit = true;
				player.RampJump();
				run.AddScore(GameController.instace.scoreAddRamp);
			}
		} else if (!IsObstacle()) {
			if (overlap) {
				PickUp();
			}
		} else if (overlap) {
			hit = true;
			if (!player.Crash()) {
				// Nitro smashes it.
				Disable();
			}
		} else if (!passed && player.GetBoxMin().z > GetBoxMax().z) {
			passed = true;
			// Cleared in its lane: over or under it (a bus only from a ramp jump).
			if (player.GetBoxMax().x > GetBoxMin().x && player.GetBoxMin().x < GetBoxMax().x) {
				run.AddScore(type == ItemType.Bus ? GameController.instace.scoreAddRampBus : GameController.instace.scoreAddObs);
			}
		}
	}

	// A running police car that meets this obstacle stops there: a police hit.
	void StopPoliceCars () {
		List<ControllerEnemyRandom> enemies = GameController.instace.GetEnemyRandomController();
		if (enemies == null) {
			return;
		}
		foreach (ControllerEnemyRandom enemy in enemies) {
			if (enemy.gameObject.activeSelf && !enemy.isAvailable() && Overlaps(enemy.GetBoxMin(), enemy.GetBoxMax())) {
				enemy.Smash();
			}
		}
	}

	// Coins, bills and power-ups: taken by the player (or pulled by the magnet).
	public void PickUp () {
		GameAttribute run = GameAttribute.gameAttribute;
		Controller player = GameController.instace.GetPlayerController();
		if (type == ItemType.Coin) {
			run.coin += GameController.instace.coinsx2 ? 2 : 1;
		} else if (type == ItemType.Bill) {
			run.bill += 1;
		} else if (type == ItemType.Nitro || type == ItemType.Magnet || type == ItemType.Multiply) {
			float duration = player.GetPowerUpDuration(type);
			if (type == ItemType.Nitro) {
				player.timeSprint = duration;
			} else if (type == ItemType.Magnet) {
				player.timeMagnet = duration;
			} else {
				player.isMultiply = true;
				player.timeMultiply = duration;
				GUIControllerGP.instance.StartScoreX2();
			}
			run.AddScore(GameController.instace.scoreAddItem);
		} else {
			return;
		}
		Disable();
	}
}
