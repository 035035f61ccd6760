using UnityEngine;

// The curved-world shader values; the road's curve drifts during a run.
public class SettingMaterial : MonoBehaviour {

	public static SettingMaterial instance;

	public float distance = 0.002f;
	public Vector4 offset;
	public float curveMax = 5;
	public float curveChangeTime = 6;

	private float targetCurve;
	private float curveTime;

	void Awake () {
		instance = this;
	}

	void Update () {
		GameAttribute run = GameAttribute.gameAttribute;
		if (run != null && run.isPlaying && !run.pause) {
			if (Time.time - curveTime >= curveChangeTime) {
				targetCurve = Random.Range(-curveMax, curveMax);
				curveTime = Time.time;
			}
			// Slowly: a full swing takes one change time.
			offset.x = Mathf.MoveTowards(offset.x, targetCurve, curveMax / curveChangeTime * Time.deltaTime);
		}
		Shader.SetGlobalFloat("_Dist", distance);
		Shader.SetGlobalVector("_QOffset", offset);
	}

	public void ResetCurve () {
		offset.x = 0;
		offset.y = 0;
		targetCurve = 0;
	}
}
