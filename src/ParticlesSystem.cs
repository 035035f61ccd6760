/*
 * Shows the start-skid object assigned in derrapeInicial, and a coroutine hides it again 1.5
 * seconds later; an unassigned object does nothing.
 */
using UnityEngine;
using System.Collections;

// The start skid's particles, shown for a moment.
public class ParticlesSystem : MonoBehaviour {

	public GameObject derrapeInicial;

	public void EnableDerrapeInicial () {
		if (derrapeInicial != null) {
			derrapeInicial.SetActive(true);
			StartCoroutine(HideDerrapeInicial());
		}
	}

	IEnumerator HideDerrapeInicial () {
		yield return new WaitForSeconds(1.5f);
		derrapeInicial.SetActive(false);
	}
}
