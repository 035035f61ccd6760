using UnityEngine;

public class CalculateAngle : MonoBehaviour {

	/*
	 * This method return the angle in degrees, between form and to
	 **/
	public static float GetAngle (Vector3 form, Vector3 to) {

		Vector3 vector = Vector3.zero;

		vector.x = to.x;
		vector.y = form.y;

		float op = to.y - vector.y;

		float ady = vector.x - form.x;

		float tangFormTo = op / ady;

		return RadToDegree (Mathf.Atan (tangFormTo));
	}

	/*
	 * This method converts radians to degrees
	 **/
	public static float RadToDegree (float radius) {

		return (radius * 180) / Mathf.PI;
	}
}
