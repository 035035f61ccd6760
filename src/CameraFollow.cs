using UnityEngine;

// The main camera: behind the player during a run.
public class CameraFollow : MonoBehaviour {

	public static CameraFollow instace;

	public Vector3 offset = new Vector3(0, 4, -8);
	public Vector3 angles = new Vector3(15, 0, 0);

	private Transform target;

	void Awake () {
		instace = this;
	}

	public void Init (Transform newTarget) {
		target = newTarget;
		Reset();
	}

	void Update () {
		if (target != null && GameAttribute.gameAttribute.isPlaying) {
			Reset();
		}
	}

	// Straight behind the target at once.
	public void Reset () {
		if (target != null) {
			transform.position = target.position + offset;
			transform.rotation = Quaternion.Euler(angles);
		}
	}
}
