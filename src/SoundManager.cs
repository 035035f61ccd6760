/*
 * Maps each child AudioSource, inactive ones included, by its GameObject name, then plays, pauses
 * or stops sounds by that name; an unknown name does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

// Its children each hold one AudioSource, named after the sound.
public class SoundManager : MonoBehaviour {

	public static SoundManager instance;

	private Dictionary<string, AudioSource> sounds = new Dictionary<string, AudioSource>();

	void Awake () {
		instance = this;
		foreach (AudioSource source in GetComponentsInChildren<AudioSource>(true)) {
			// The indexer overwrites, so two children with one name do not throw, and the later
			// one in child order wins.
			sounds[source.gameObject.name] = source;
		}
	}

	// All sounds are 2D here: the position is not used.
	public void PlayingSound (string name, bool loop, Vector3 position = default(Vector3)) {
		AudioSource source;
		if (sounds.TryGetValue(name, out source)) {
			// Loop is set again on every play, so one source can be looped by one caller and
			// played once by another.
			source.loop = loop;
			source.Play();
		}
	}

	void Pause (string name) {
		AudioSource source;
		if (sounds.TryGetValue(name, out source)) {
			source.Pause();
		}
	}

	void Stop (string name) {
		AudioSource source;
		if (sounds.TryGetValue(name, out source)) {
			source.Stop();
		}
	}

	public void PlaySaveMe () {
		PlayingSound("SaveMe", false);
	}

	public void PauseSaveMe () {
		Pause("SaveMe");
	}

	public void StopSaveMe () {
		Stop("SaveMe");
	}

	public void PlayScore () {
		// Keeps looping until StopScore.
		PlayingSound("Score", true);
	}

	public void StopScore () {
		Stop("Score");
	}

	public void PlayCountDown () {
		PlayingSound("CountDown", false);
	}

	public void StopCountDown () {
		Stop("CountDown");
	}
}
