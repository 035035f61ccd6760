using UnityEngine;

public class CalculateAngle : MonoBehaviour {

	/*
	 * This method return the angle in degrees, between from and to
	 **/
	public static float GetAngle (Vector3 from, Vector3 to) {

		// Only x and y are used. The result is -90..90, equal x gives ±90, and equal points give
		// NaN.
		Vector3 vector = Vector3.zero;

		vector.x = to.x;
		vector.y = from.y;

		float op = to.y - vector.y;

		float ady = vector.x - from.x;

		float tangFormTo = op / ady;

		return RadToDegree (Mathf.Atan (tangFormTo));
	}

	/*
	 * This method converts radians to degrees
	 **/
	public static float RadToDegree (float radians) {

		return (radians * 180) / Mathf.PI;
	}
}
