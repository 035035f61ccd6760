// Stand-in for Unity's engine (UnityEngine): MonoBehaviour messages, coroutines, time, input, the application,
// PlayerPrefs, and the small frame loop that the start drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class YieldInstruction {}

	public sealed class WaitForFixedUpdate : YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int resumeFrame;
		internal float resumeTime;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awakened;
		internal bool started;
		private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		// Finds a message method of any access, the most derived first, as Unity does.
		internal static MethodInfo Find (Type type, string methodName, int argCount) {
			MethodInfo found;
			if (!methods.TryGetValue((type, methodName, argCount), out found)) {
				for (Type t = type; t != null && found == null; t = t.BaseType) {
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == argCount);
				}
				methods[(type, methodName, argCount)] = found;
			}
			return found;
		}

		internal object Send (string methodName, params object[] args) {
			MethodInfo method = Find(GetType(), methodName, args.Length);
			if (method == null) {
				return null;
			}
			try {
				return method.Invoke(this, args);
			} catch (TargetInvocationException e) {
				// The inner exception is rethrown with its own stack, so it leaves Frame and stops
				// the run; Unity instead logs an exception thrown in a message and goes on with
				// the other behaviours.
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		public Coroutine StartCoroutine (IEnumerator routine) {
			return EngineLoop.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine (string methodName) {
			return EngineLoop.StartCoroutine(this, (IEnumerator)Send(methodName), methodName);
		}

		public void StopCoroutine (string methodName) {
			foreach (Coroutine c in EngineLoop.coroutines.Where(c => c.owner == this && c.methodName == methodName)) {
				c.done = true;
			}
		}

		public void StopAllCoroutines () {
			foreach (Coroutine c in EngineLoop.coroutines.Where(c => c.owner == this)) {
				c.done = true;
			}
		}

		public void Invoke (string methodName, float time) {
			EngineLoop.invokes.Add((this, methodName, Time.time + time));
		}
	}

	public static class Time {
		public static float timeScale = 1f;
		public static float time { get; internal set; }

		// A fixed frame of 1/30 s, so runs are repeatable.
		public static float deltaTime {
			get { return timeScale / 30f; }
		}
	}

	public enum KeyCode { None, Escape }

	public static class Input {
		private static bool mouseDown, mouseUp;
		private static Vector3 mouse;
		private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition {
			get { return mouse; }
		}

		public static bool GetMouseButtonDown (int button) {
			// Only button 0 can read as down here; Unity reports a press of any mouse button.
			return button == 0 && mouseDown;
		}

		public static bool GetMouseButtonUp (int button) {
			return button == 0 && mouseUp;
		}

		public static bool GetKeyUp (KeyCode key) {
			return keysUp.Contains(key);
		}

		// Set by the start for the frame that follows.
		public static void Press (Vector3 position) {
			mouse = position;
			mouseDown = true;
		}

		public static void Drag (Vector3 position) {
			mouse = position;
		}

		public static void Release () {
			mouseUp = true;
		}

		public static void PressKeyUp (KeyCode key) {
			keysUp.Add(key);
		}

		internal static void EndFrame () {
			mouseDown = mouseUp = false;
			keysUp.Clear();
		}

		internal static void Clear () {
			EndFrame();
			mouse = Vector3.zero;
		}
	}

	public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, Android, IPhonePlayer }

	public static class Application {
		public static RuntimePlatform platform { get; internal set; }
		public static bool isPlaying { get; internal set; }

		public static void Quit () {
			// Quit here only prints and stops the loop, without sending OnApplicationQuit to the
			// behaviours; Unity sends that message to every object before a player exits.
			Console.WriteLine("application quits");
			EngineLoop.quit = true;
		}
	}

	// Held in memory; Save() writes them to a plain text file (one "type<TAB>key<TAB>value" a line).
	public static class PlayerPrefs {
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private static string path;

		internal static void Load (string file) {
			path = file;
			values.Clear();
			if (file == null || !File.Exists(file)) {
				return;
			}
			foreach (string line in File.ReadAllLines(file)) {
				string[] parts = line.Split('\t');
				if (parts.Length != 3) {
					continue;
				}
				if (parts[0] == "i") {
					values[parts[1]] = int.Parse(parts[2]);
				} else {
					values[parts[1]] = parts[2];
				}
			}
		}

		public static void Save () {
			if (path == null) {
				return;
			}
			File.WriteAllLines(path, values.Select(v => (v.Value is int ? "i" : "s") + "\t" + v.Key + "\t"
				+ Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture)));
		}

		public static int GetInt (string key, int defaultValue = 0) {
			object v;
			return values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
		}

		public static string GetString (string key, string defaultValue = "") {
			object v;
			return values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
		}

		public static void SetInt (string key, int value) {
			values[key] = value;
		}

		public static void SetString (string key, string value) {
			values[key] = value;
		}
	}

	// The frame loop: what Unity's player does for a loaded scene, driven by the start.
	public static class EngineLoop {
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static bool quit;
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		private static bool running;
		private static int frame;

		// A new, empty scene over the given prefs file.
		public static void Reset (string prefsPath, RuntimePlatform platform, int seed) {
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			running = quit = false;
			frame = 0;
			Time.time = 0f;
			Time.timeScale = 1f;
			Input.Clear();
			PlayerPrefs.Load(prefsPath);
			Application.platform = platform;
			Application.isPlaying = true;
			Random.InitState(seed);
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			AudioSource.started.Clear();
			PluginState.ResetScene();
		}

		// Once the scene is built: Awake, then OnEnable, of each component of the active objects.
		public static void Begin () {
			running = true;
			foreach (MonoBehaviour mb in behaviours.ToList()) {
				if (!mb.awakened && mb.gameObject.activeInHierarchy) {
					Wake(mb);
				}
			}
		}

		public static void Frame () {
			AudioSource.Heard();
			frame++;
			Time.time += Time.deltaTime;
			PluginState.Frame();
			foreach (MonoBehaviour mb in behaviours.ToList()) {
				if (!mb.started && mb.awakened && mb.enabled && mb.gameObject.activeInHierarchy) {
					mb.started = true;
					IEnumerator routine = mb.Send("Start") as IEnumerator;
					if (routine != null) {
						mb.StartCoroutine(routine);
					}
				}
			}
			foreach (MonoBehaviour mb in behaviours.ToList()) {
				if (mb.started && mb.enabled && mb.gameObject.activeInHierarchy) {
					mb.Send("Update");
				}
			}
			foreach (Coroutine c in coroutines.ToList()) {
				if (!c.done && Ready(c)) {
					Step(c);
				}
			}
			coroutines.RemoveAll(c => c.done);
			foreach (var call in invokes.Where(i => i.time <= Time.time).ToList()) {
				invokes.Remove(call);
				call.owner.Send(call.method);
			}
			Input.EndFrame();
			AudioSource.Heard();
		}

		public static void Run (float seconds) {
			int frames = (int)Math.Round(seconds * 30f);
			for (int i = 0; i < frames && !quit; i++) {
				Frame();
			}
		}

		public static void ApplicationPause (bool paused) {
			foreach (MonoBehaviour mb in behaviours.Where(b => b.awakened).ToList()) {
				mb.Send("OnApplicationPause", paused);
			}
		}

		public static void ApplicationQuit () {
			foreach (MonoBehaviour mb in behaviours.Where(b => b.awakened).ToList()) {
				mb.Send("OnApplicationQuit");
			}
			quit = true;
		}

		internal static void Added (Component component) {
			MonoBehaviour mb = component as MonoBehaviour;
			if (mb != null) {
				behaviours.Add(mb);
				if (running && mb.gameObject.activeInHierarchy) {
					Wake(mb);
				}
			}
		}

		private static void Wake (MonoBehaviour mb) {
			mb.awakened = true;
			mb.Send("Awake");
			if (mb.enabled && mb.gameObject.activeInHierarchy) {
				mb.Send("OnEnable");
			}
		}

		// An object and those of its children that follow it became active or inactive.
		internal static void ActivationChanged (GameObject go, bool active) {
			if (!running) {
				return;
			}
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) {
				if (active) {
					if (!mb.awakened) {
						Wake(mb);
					} else if (mb.enabled) {
						mb.Send("OnEnable");
					}
				} else {
					if (mb.awakened && mb.enabled) {
						mb.Send("OnDisable");
					}
					// Deactivating an object stops its coroutines, as in Unity.
					mb.StopAllCoroutines();
				}
			}
			foreach (Transform child in go.transform.children.ToList()) {
				if (child.gameObject.activeSelf) {
					ActivationChanged(child.gameObject, active);
				}
			}
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (!owner.gameObject.activeInHierarchy) {
				Console.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, methodName = methodName };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		private static bool Ready (Coroutine c) {
			if (c.wait is WaitForSeconds) {
				return Time.time >= c.resumeTime;
			}
			// Every yield other than WaitForSeconds resumes in the next frame's coroutine pass.
			// That includes WaitForFixedUpdate and a yielded Coroutine, whereas Unity resumes the
			// first after the next physics step and the second only once that coroutine has ended.
			return frame >= c.resumeFrame;
		}

		// Runs the coroutine up to its next yield; a yielded IEnumerator runs nested until it ends.
		private static void Step (Coroutine c) {
			while (!c.done) {
				if (c.stack.Count == 0) {
					c.done = true;
					return;
				}
				IEnumerator top = c.stack.Peek();
				if (!top.MoveNext()) {
					c.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator) {
					c.stack.Push((IEnumerator)current);
					continue;
				}
				c.wait = current;
				c.resumeFrame = frame + 1;
				if (current is WaitForSeconds) {
					c.resumeTime = Time.time + ((WaitForSeconds)current).seconds;
				}
				return;
			}
		}
	}
}
