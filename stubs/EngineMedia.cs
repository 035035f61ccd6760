// Stand-in for Unity's engine (UnityEngine): sound, lens flares, shader globals, animators and cameras.
// Nothing is drawn; what a person would hear prints one line.
using System;
using System.Linq;

namespace UnityEngine {

	public class AudioSource : Behaviour {
		public float volume = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play () {
			isPlaying = true;
			if (enabled && gameObject.activeInHierarchy && !AudioListener.pause && AudioListener.volume > 0f) {
				Console.WriteLine("sound: " + name);
			}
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
		public float brightness;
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
