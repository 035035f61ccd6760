// Stand-in for Unity's engine (UnityEngine): sound, lens flares, shader globals, animators, cameras and the log.
// Nothing is drawn; what a person would hear prints one line.
using System;
using System.Collections.Generic;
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

	public static class Shader {
		private static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		private static readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		public static void SetGlobalFloat (string name, float value) { floats[name] = value; }
		public static void SetGlobalVector (string name, Vector4 value) { vectors[name] = value; }
		public static float GetGlobalFloat (string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public static Vector4 GetGlobalVector (string name) { Vector4 v; return vectors.TryGetValue(name, out v) ? v : Vector4.zero; }

		internal static void Clear () {
			floats.Clear();
			vectors.Clear();
		}
	}

	public class RuntimeAnimatorController : Object {}

	public class Animator : Behaviour {
		public float speed = 1f;
		public RuntimeAnimatorController runtimeAnimatorController;
		public string state;
		private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void Play (string stateName) { state = stateName; }
		public void SetTrigger (string trigger) { state = trigger; }
		public void SetBool (string key, bool value) { bools[key] = value; }
		public bool GetBool (string key) { bool v; return bools.TryGetValue(key, out v) && v; }
	}

	public class Camera : Behaviour {
		// The active camera tagged MainCamera.
		public static Camera main {
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine(message);
		}
	}
}
