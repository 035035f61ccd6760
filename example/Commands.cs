using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

// The host: does what Unity does for the game (builds the scene, runs the frames) and turns typed
// commands into a player's input.
public class Commands {
	public const string Usage = "usage: [--android] [--prefs FILE] [--seed N]";
	public const string Help = "commands: wait SECONDS | tap NAME | swipe left|right|up|down | key escape | " +
		"answer yes|no|ok | background | foreground | screen | quit";

	static readonly Vector3 centre = new Vector3(400, 300, 0);
	const float dragStep = 30;
	const int dragFrames = 4;

	public Commands (string prefsPath = "prefs.txt", bool android = false, int seed = 1) {
		GameStatics.Restore();
		EngineLoop.Reset(prefsPath, android ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer, seed);
		Scene.Build();
		EngineLoop.Begin();
	}

	// Options as typed on the command line; throws ArgumentException on a bad one.
	public static Commands FromArgs (string[] args) {
		string prefs = "prefs.txt";
		bool android = false;
		int seed = 1;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--android") {
				android = true;
			} else if (args[i] == "--prefs" && i + 1 < args.Length) {
				prefs = args[++i];
			} else if (args[i] == "--seed" && i + 1 < args.Length && int.TryParse(args[i + 1], out seed)) {
				i++;
			} else {
				throw new ArgumentException("bad option: " + args[i]);
			}
		}
		return new Commands(prefs, android, seed);
	}

	// Runs one command line; false once the game has quit.
	public bool Execute (string line) {
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return !EngineLoop.quit;
		Console.WriteLine("> " + line);
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string arg = words.Length > 1 ? line.Substring(words[0].Length).Trim() : null;
		switch (words[0]) {
		case "wait":
			float seconds;
			if (arg != null && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0)
				EngineLoop.Run(seconds);
			else
				Console.WriteLine("usage: wait SECONDS");
			break;
		case "tap":
			if (arg == null) Console.WriteLine("usage: tap NAME");
			else Tap(arg);
			break;
		case "swipe":
			if (!Swipe(arg)) Console.WriteLine("usage: swipe left|right|up|down");
			break;
		case "key":
			if (arg == "escape") {
				Input.PressKeyUp(KeyCode.Escape);
				EngineLoop.Frame();
			} else {
				Console.WriteLine("usage: key escape");
			}
			break;
		case "answer":
			if (arg == "yes" || arg == "no" || arg == "ok") {
				if (!AndroidPopup.AnswerNewest(arg)) Console.WriteLine("no popup open");
				EngineLoop.Frame();
			} else {
				Console.WriteLine("usage: answer yes|no|ok");
			}
			break;
		case "background":
			EngineLoop.ApplicationPause(true);
			EngineLoop.Frame();
			break;
		case "foreground":
			EngineLoop.ApplicationPause(false);
			EngineLoop.Frame();
			break;
		case "screen":
			Console.Write(Screen());
			break;
		case "quit":
			Quit();
			return false;
		default:
			Console.WriteLine("unknown command: " + words[0]);
			Console.WriteLine(Help);
			break;
		}
		return !EngineLoop.quit;
	}

	// Ends the game as the player closing the app would, once.
	public void Quit () {
		if (!EngineLoop.quit) EngineLoop.ApplicationQuit();
	}

	// The first button of that name on screen: tapped, then one frame.
	public bool Tap (string name) {
		UIButton button = FindButton(name);
		if (button == null) {
			Console.WriteLine("no button " + name + " on screen");
			return false;
		}
		button.OnClick();
		EngineLoop.Frame();
		return true;
	}

	public static UIButton FindButton (string name) {
		foreach (GameObject go in EngineLoop.objects) {
			if (go.name == name && go.activeInHierarchy) {
				UIButton button = go.GetComponent<UIButton>();
				if (button != null) return button;
			}
		}
		return null;
	}

	// Press at the centre, drag 30 px a frame for 4 frames, release; a frame each.
	public bool Swipe (string direction) {
		Vector3 step;
		switch (direction) {
		case "left": step = new Vector3(-dragStep, 0, 0); break;
		case "right": step = new Vector3(dragStep, 0, 0); break;
		case "up": step = new Vector3(0, dragStep, 0); break;
		case "down": step = new Vector3(0, -dragStep, 0); break;
		default: return false;
		}
		Vector3 position = centre;
		Input.Press(position);
		EngineLoop.Frame();
		for (int i = 0; i < dragFrames; i++) {
			position += step;
			Input.Drag(position);
			EngineLoop.Frame();
		}
		Input.Release();
		EngineLoop.Frame();
		return true;
	}

	// The active panels, each with its active labels (and their colour, if not white), sliders and buttons; then the
	// open popups.
	public string Screen () {
		StringBuilder text = new StringBuilder();
		if (Scene.uiRoot != null) {
			foreach (Transform panel in Scene.uiRoot.transform) {
				if (!panel.gameObject.activeInHierarchy) continue;
				text.Append(panel.name).Append('\n');
				List<string> buttons = new List<string>();
				Describe(panel, text, buttons);
				if (buttons.Count > 0) text.Append("  ").Append(string.Join(" ", buttons)).Append('\n');
			}
		}
		Road(text);
		foreach (string title in AndroidPopup.OpenTitles())
			text.Append("popup: ").Append(title).Append('\n');
		return text.ToString();
	}

	// During a run, what the 3D view would show: the player's lane and, lane by lane, what lies
	// ahead (metres from the car's front; what is still beside the car and police cars also behind);
	// then the buildings standing.
	static void Road (StringBuilder text) {
		GameController game = GameController.instace;
		bool running = game != null && game.IsPlaying() && GameAttribute.gameAttribute.isPlaying;
		Controller player = running ? game.GetPlayerController() : null;
		if (player == null || PatternSystem.instance == null) return;
		string[] names = { "left", "middle", "right" };
		float width = PatternSystem.instance.laneWidth, front = player.GetBoxMax().z;
		Func<float, int> lane = x => Mathf.Clamp(Mathf.RoundToInt(x / width) + 1, 0, 2);
		List<(float d, string what)>[] lanes = { new List<(float, string)>(), new List<(float, string)>(), new List<(float, string)>() };
		foreach (Item item in PatternSystem.instance.GetActiveItems()) {
			float d = item.GetBoxMin().z - front;
			if (item.GetBoxMax().z > player.GetBoxMin().z && d < 60) lanes[lane(item.transform.position.x)].Add((d, item.type.ToString()));
		}
		foreach (ControllerEnemyRandom police in game.GetEnemyRandomController())
			if (police.gameObject.activeSelf && !police.isAvailable()) lanes[lane(police.transform.position.x)].Add((police.GetBoxMin().z - front, "Police"));
		text.Append("road (you: ").Append(names[lane(player.transform.position.x)]).Append(" lane)\n");
		for (int i = 0; i < 3; i++) {
			List<string> seen = new List<string>();
			foreach (var group in lanes[i].OrderBy(t => t.d).GroupAdjacent()) {
				seen.Add(group.Count == 1 ? group[0].what + " " + (int)group[0].d + "m"
					: group.Count + " " + group[0].what + "s " + (int)group[0].d + "-" + (int)group[group.Count - 1].d + "m");
			}
			text.Append("  ").Append(names[i]).Append(": ").Append(seen.Count > 0 ? string.Join(", ", seen) : "-").Append('\n');
		}
		List<float> buildings = PatternSystem.instance.buildings.Select(b => b.GetComponent<Building>())
			.Where(b => b.buildingActive).Select(b => b.transform.position.z - front).ToList();
		text.Append("  buildings: ").Append(buildings.Count);
		if (buildings.Count > 0) text.Append(", ").Append((int)buildings.Min()).Append(" to ").Append((int)buildings.Max()).Append("m");
		text.Append('\n');
	}

	static void Describe (Transform parent, StringBuilder text, List<string> buttons) {
		foreach (Transform child in parent) {
			if (!child.gameObject.activeSelf) continue;
			UILabel label = child.GetComponent<UILabel>();
			if (label != null && label.enabled) {
				text.Append("  ").Append(child.name).Append(": ").Append(label.text);
				if (label.color != Color.white) text.Append(" (").Append(label.color).Append(')');
				text.Append('\n');
			}
			// A slider is seen through its sprites, where it has any.
			UISlider slider = child.GetComponent<UISlider>();
			if (slider != null) {
				UISprite[] parts = slider.GetComponentsInChildren<UISprite>();
				if (parts.Length == 0 || parts.Any(s => s.enabled))
					text.Append("  ").Append(child.name).Append(": ").Append(slider.value.ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
			}
			UIButton button = child.GetComponent<UIButton>();
			if (button != null) buttons.Add(button.isEnabled ? "[" + child.name + "]" : "[" + child.name + " (disabled)]");
			Describe(child, text, buttons);
		}
	}
}

static class RoadGroups {
	// Rows of coins next to each other, in order; anything else on its own.
	public static IEnumerable<List<(float d, string what)>> GroupAdjacent (this IEnumerable<(float d, string what)> items) {
		List<(float d, string what)> group = new List<(float, string)>();
		foreach (var item in items) {
			if (group.Count > 0 && (group[0].what != item.what || item.what != "Coin")) {
				yield return group;
				group = new List<(float, string)>();
			}
			group.Add(item);
		}
		if (group.Count > 0) yield return group;
	}
}

// A new start of the app begins with the game's static fields as they were when it was loaded,
// as a fresh player process would; this matters when one process builds the scene again (tests).
// Left alone: the billing listeners' flag, since the plug-in stand-in keeps those listeners.
static class GameStatics {
	static readonly string[] kept = { "listnersAddedBilling" };
	static List<(FieldInfo field, object value)> initial;

	public static void Restore () {
		if (initial == null) {
			initial = new List<(FieldInfo, object)>();
			foreach (Type type in typeof(GameController).Assembly.GetTypes()) {
				if (type.Name.Contains("<") || type.ContainsGenericParameters) continue;
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (field.IsLiteral || field.IsInitOnly || field.Name.Contains("<") || Array.IndexOf(kept, field.Name) >= 0) continue;
					initial.Add((field, field.GetValue(null)));
				}
			}
			return;
		}
		foreach (var (field, value) in initial)
			field.SetValue(null, value);
	}
}
