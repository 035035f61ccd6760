/*
 * Plays the Idle and Run states and restores speed on the first Animator among its children,
 * inactive ones included; with none found, each call does nothing.
 */
using UnityEngine;

// Drives the Animator of a character with bones.
public class AnimatorController : MonoBehaviour {

	private Animator animator;
	private int playerId;

	void Awake () {
		Animator[] animators = GetComponentsInChildren<Animator>(true);
		if (animators.Length > 0) {
			animator = animators[0];
		}
	}

	public void Resume () {
		if (animator != null) {
			// Undoes the speed 0 that Controller.UpdateAnimatorSpeed sets when the car dies.
			animator.speed = 1;
		}
	}

	public void SetPlayerId (int id) {
		playerId = id;
	}

	public void PlayerIdle () {
		if (animator != null) {
			animator.Play("Idle");
		}
	}

	public void CharacterRun () {
		if (animator != null) {
			animator.Play("Run");
		}
	}
}
