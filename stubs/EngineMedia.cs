// Stand-in for Unity's engine (UnityEngine): sound, lens flares, shader globals, animators and cameras.
// Nothing is drawn; what a person would hear or see light up prints one line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class AudioSource : Behaviour {
		// Started since the last tap or frame: the engine applies the listener as they play.
		internal static readonly List<AudioSource> started = new List<AudioSource>();

		public float volume = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play () {
			isPlaying = true;
			started.Add(this);
		}

		// Once the tap or frame that started them has run: those still playing are heard if the listener is audible.
		internal static void Heard () {
			foreach (AudioSource source in started) {
				if (source.isPlaying && source.enabled && source.gameObject.activeInHierarchy && !AudioListener.pause && AudioListener.volume > 0f) {
					Console.WriteLine("sound: " + source.name);
				}
			}
			started.Clear();
		}

		public void Stop () {
			isPlaying = false;
		}

		public void Pause () {
			isPlaying = false;
		}
	}

	public static class AudioListener {
		public static float volume = 1f;
		public static bool pause;
	}

	public class LensFlare : Behaviour {
		public float fadeSpeed;
		private float shown;

		// A flare that lights up (its brightness rises from 0) is seen.
		public float brightness {
			get { return shown; }
			set {
				if (shown <= 0f && value > 0f && enabled && gameObject.activeInHierarchy) {
					Console.WriteLine("light: " + name);
				}
				shown = value;
			}
		}
	}

	// Nothing is drawn, so the globals go nowhere.
	public static class Shader {
		public static void SetGlobalFloat (string name, float value) {}
		public static void SetGlobalVector (string name, Vector4 value) {}
	}

	public class RuntimeAnimatorController : Object {}

	public class Animator : Behaviour {
		public float speed = 1f;
		public RuntimeAnimatorController runtimeAnimatorController;

		public void Play (string stateName) {}
	}

	public class Camera : Behaviour {
		// The active camera tagged MainCamera.
		public static Camera main {
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
		}
	}
}
