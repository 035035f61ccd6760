/*
 * Tracks whether building is active; Awake publishes the component as the static instance, and
 * Enable/Disable switch the GameObject and flag together.
 */
using UnityEngine;

public class Building : MonoBehaviour {

	[HideInInspector]
	public bool buildingActive;

	[HideInInspector]
	public int buildIndex;
	
	public static Building instance;

	private void Awake () {
		// If several exist, the last one to wake replaces the earlier reference.
		instance = this;
	}

	public void Reset () {
		buildingActive = false;
		transform.parent = null;
	}

	public void Enable() {
		gameObject.SetActive(true);
		buildingActive = true;
	}
	
	public void Disable() {
		gameObject.SetActive(false);
		buildingActive = false;
	}
}
