using UnityEngine;

// A point a fixed distance ahead of the player: the pattern system places what comes next up to it.
public class ColliderSpawnCheck : MonoBehaviour {

	public static ColliderSpawnCheck instance;

	public float distanceAhead = 120;

	private GameObject player;

	void Awake () {
		instance = this;
	}

	public void SetPlayer (GameObject newPlayer) {
		player = newPlayer;
		Follow();
	}

	void Update () {
		Follow();
	}

	void Follow () {
		if (player != null) {
			transform.position = new Vector3(0, 0, player.transform.position.z + distanceAhead);
		}
	}
}
