using UnityEngine;
using System.Collections;

// The player's car. The police cars derive from it for the box and the model calls.
public class Controller : MonoBehaviour {

	// Local offset of the box centre, and its size (world units).
	public Vector3 boxCenter = new Vector3(0, -0.395f, 0);
	public Vector3 boxSize = new Vector3(1.6f, 1.41f, 3.5f);
	public float laneWidth = 3;
	public float laneChangeSpeed = 15;
	public float jumpSpeed = 9;
	public float gravity = 25;
	public float rollTime = 0.8f;
	public float nitroDuration = 4;
	public float magnetDuration = 6;
	public float multiplyDuration = 6;
	// Seconds added to a power-up per upgrade level.
	public float levelDuration = 1;
	public float magnetReach = 8;
	public GameObject shadow;

	[HideInInspector] public float timeSprint;
	[HideInInspector] public float timeMagnet;
	[HideInInspector] public float timeMultiply;
	[HideInInspector] public bool isMultiply;

	// A swipe longer than this (pixels) is read once as a move.
	private const float swipeLength = 40;
	// A ramp jump follows the same arc on the road whatever the speed: rampHeight up,
	// back on the road rampLength units further.
	private const float rampHeight = 5;
	private const float rampLength = 24;

	// Lanes -1, 0, 1 at x = lane * laneWidth.
	private int lane;
	private int previousLane;
	private float groundY;
	private bool jumping;
	private bool rampJump;
	private float verticalSpeed;
	private float jumpGravity;
	private bool rolling;
	private float rollTimer;
	private float noHitUntil;
	private bool swiping;
	private Vector3 swipeStart;

	public Vector3 GetBoxCenter () {
		Vector3 center = transform.position + boxCenter;
		// Rolling halves the box height and keeps its bottom.
		if (rolling) {
			center.y -= boxSize.y / 4;
		}
		return center;
	}

	public Vector3 GetBoxSize () {
		Vector3 size = boxSize;
		if (rolling) {
			size.y /= 2;
		}
		return size;
	}

	public Vector3 GetBoxMin () {
		return GetBoxCenter() - GetBoxSize() / 2;
	}

	public Vector3 GetBoxMax () {
		return GetBoxCenter() + GetBoxSize() / 2;
	}

	protected bool Overlaps (Controller other) {
		Vector3 min = GetBoxMin(), max = GetBoxMax();
		Vector3 omin = other.GetBoxMin(), omax = other.GetBoxMax();
		return min.x < omax.x && max.x > omin.x && min.y < omax.y && max.y > omin.y && min.z < omax.z && max.z > omin.z;
	}

	public void InitPlayer () {
		enabled = true;
		StopAllCoroutines();
		groundY = GameController.instace.posStart.y;
		PlaceOnRoad(GameController.instace.posStart);
		timeSprint = 0;
		timeMagnet = 0;
		timeMultiply = 0;
		isMultiply = false;
		StartCoroutine(UpdateAction());
	}

	// Puts the car on the road in the middle lane, standing; from above it drops to the road.
	public void PlaceOnRoad (Vector3 position) {
		transform.position = position;
		lane = 0;
		previousLane = 0;
		jumping = position.y > groundY;
		rampJump = false;
		verticalSpeed = 0;
		jumpGravity = gravity;
		rolling = false;
		noHitUntil = 0;
		swiping = false;
	}

	public virtual IEnumerator UpdateAction () {
		// GameController starts this before GameAttribute.Init starts the run: read it from the next frame.
		yield return null;
		while (GameAttribute.gameAttribute.isPlaying && GameAttribute.gameAttribute.life > 0) {
			if (!GameAttribute.gameAttribute.pause) {
				ReadSwipe();
				Move();
				UpdateTimers();
				if (timeMagnet > 0) {
					Magnet();
				}
			}
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			} else {
				yield return null;
			}
		}
		if (GameAttribute.gameAttribute.isPlaying) {
			// Started by name: GameController.SaveMe stops it by name.
			StartCoroutine("Dead");
		}
	}

	void ReadSwipe () {
		if (Input.GetMouseButtonDown(0)) {
			swipeStart = Input.mousePosition;
			swiping = true;
		}
		if (swiping) {
			Vector3 drag = Input.mousePosition - swipeStart;
			if (Mathf.Abs(drag.x) > swipeLength || Mathf.Abs(drag.y) > swipeLength) {
				swiping = false;
				if (Mathf.Abs(drag.x) > Mathf.Abs(drag.y)) {
					ChangeLane(drag.x > 0 ? 1 : -1);
					GameController.instace.TutorialStepDone(drag.x > 0 ? "right" : "left");
				} else if (drag.y > 0) {
					if (!jumping) {
						Jump(jumpSpeed);
					}
					GameController.instace.TutorialStepDone("jump");
				} else {
					rolling = true;
					rollTimer = rollTime;
					GameController.instace.TutorialStepDone("roll");
				}
			}
		}
		if (Input.GetMouseButtonUp(0)) {
			swiping = false;
		}
	}

	void ChangeLane (int direction) {
		int target = Mathf.Clamp(lane + direction, -1, 1);
		if (target != lane) {
			previousLane = lane;
			lane = target;
		}
	}

	void Jump (float speed) {
		jumping = true;
		verticalSpeed = speed;
		jumpGravity = gravity;
		rolling = false;
	}

	// The big jump off a ramp, over a bus.
	public void RampJump () {
		float speed = GameAttribute.gameAttribute.speed;
		Jump(4 * rampHeight / rampLength * speed);
		jumpGravity = 8 * rampHeight / (rampLength * rampLength) * speed * speed;
		rampJump = true;
	}

	void Move () {
		Vector3 position = transform.position;
		position.z += GameAttribute.gameAttribute.speed * Time.deltaTime;
		position.x = Mathf.MoveTowards(position.x, lane * laneWidth, laneChangeSpeed * Time.deltaTime);
		if (jumping) {
			position.y += verticalSpeed * Time.deltaTime;
			verticalSpeed -= jumpGravity * Time.deltaTime;
			if (position.y <= groundY) {
				position.y = groundY;
				jumping = false;
				if (rampJump) {
					rampJump = false;
					GameAttribute.gameAttribute.AddScore(GameController.instace.scoreAddFall);
				}
			}
		}
		transform.position = position;

		if (rolling) {
			rollTimer -= Time.deltaTime;
			if (rollTimer <= 0) {
				rolling = false;
			}
		}
	}

	void UpdateTimers () {
		timeSprint = Mathf.Max(0, timeSprint - Time.deltaTime);
		timeMagnet = Mathf.Max(0, timeMagnet - Time.deltaTime);
		timeMultiply = Mathf.Max(0, timeMultiply - Time.deltaTime);
		if (timeMultiply <= 0 && isMultiply) {
			isMultiply = false;
			GUIControllerGP.instance.EndScoreX2();
		}
	}

	void Magnet () {
		Vector3 center = GetBoxCenter();
		foreach (Item item in PatternSystem.instance.GetActiveItems()) {
			if (item.type == Item.ItemType.Coin && Vector3.Distance(center, (item.GetBoxMin() + item.GetBoxMax()) / 2) <= magnetReach) {
				item.PickUp();
			}
		}
	}

	public IEnumerator Dead () {
		GUIControllerGP.instance.DisablePauseBtt();
		GameController.instace.SetWaitTimeSaveMe();
		GUIControllerGP.instance.SaveMeOn(GameController.instace.saveMeTime);
		UpdateAnimatorSpeed(0);
		DisableAudioSourceComponent();

		// The wait time moves on while the countdown is paused (a dialog is open).
		while (GameAttribute.gameAttribute.isPlaying && Time.time < GameController.instace.GetWaitTimeSaveMe()) {
			GUIControllerGP.instance.SaveMeUpdate(GameController.instace.GetWaitTimeSaveMe() - Time.time);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			} else {
				yield return null;
			}
		}
		if (!GameAttribute.gameAttribute.isPlaying) {
			yield break;
		}

		GUIControllerGP.instance.panelSaveMe.SetActive(false);
		SoundManager.instance.StopSaveMe();
		// On the GameController: ResetGame stops this car's coroutines.
		GameController.instace.StartCoroutine(GameController.instace.ResetGame());
	}

	// True when the hit counts; false when nitro crashes through.
	public bool Crash () {
		if (IsSprintActive()) {
			return false;
		}
		if (Time.time < noHitUntil || GameAttribute.gameAttribute.life <= 0) {
			return true;
		}
		if (Mathf.Abs(transform.position.x - lane * laneWidth) > 0.01f) {
			// A side hit while changing lane: back to the lane it came from, slower.
			int l = lane;
			lane = previousLane;
			previousLane = l;
			float minSpeed = GameAttribute.gameAttribute.starterSpeed / 2;
			GameAttribute.gameAttribute.speed = Mathf.Max(minSpeed, GameAttribute.gameAttribute.speed - GameController.instace.speedLessSideHit);
			noHitUntil = Time.time + 0.5f;
			return true;
		}
		GameAttribute.gameAttribute.life -= 1;
		return true;
	}

	public bool IsSprintActive () {
		return timeSprint > 0;
	}

	// How long a power-up lasts for the selected character, with its upgrade level.
	public float GetPowerUpDuration (Item.ItemType type) {
		int player = ShopCharacter.instance.GetSelectedPlayer();
		GameController game = GameController.instace;
		if (type == Item.ItemType.Nitro) {
			return (nitroDuration + GameData.LoadNitroLevel(player) * levelDuration) * game.nitroTimeFactor;
		}
		if (type == Item.ItemType.Magnet) {
			return (magnetDuration + GameData.LoadMagnetLevel(player) * levelDuration) * game.magnetTimeFactor;
		}
		if (type == Item.ItemType.Multiply) {
			return (multiplyDuration + GameData.LoadMultScoreLevel(player) * levelDuration) * game.multScoreTimeFactor;
		}
		return 0;
	}

	public void EnableAudioSourceComponent () {
		AudioSource source = GetComponent<AudioSource>();
		if (source != null) {
			source.enabled = true;
		}
	}

	public void DisableAudioSourceComponent () {
		AudioSource source = GetComponent<AudioSource>();
		if (source != null) {
			source.enabled = false;
		}
	}

	public void EnableShadow () {
		if (shadow != null) {
			shadow.SetActive(true);
		}
	}

	public AnimatorController GetAnimatorController () {
		return GetComponent<AnimatorController>();
	}

	public void UpdateAnimatorSpeed (float speed) {
		foreach (Animator animator in GetComponentsInChildren<Animator>()) {
			animator.speed = speed;
		}
	}
}
