using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A player at the start: the scene the start builds over a prefs file of its own, driven by the start's
// commands, with what the game printed kept.
sealed class Player : IDisposable {
	public readonly string prefs = Path.GetTempFileName();
	readonly bool android;
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	Commands game;

	// Saved lines as the prefs file holds them: "i\tCoin\t500", "s\tFirstPlay\tFalse".
	public Player (bool android = false, params string[] saved) {
		this.android = android;
		File.WriteAllLines(prefs, saved);
		Console.SetOut(output);
		// A fresh device: no Google Play scores or achievements left by another test.
		PluginState.ResetAll();
		game = new Commands(prefs, android);
	}

	// Runs the commands; returns what they printed.
	public string Do (params string[] lines) {
		int from = output.GetStringBuilder().Length;
		foreach (string line in lines) {
			game.Execute(line);
		}
		return output.ToString().Substring(from);
	}

	// All the game printed since it started.
	public string Printed {
		get { return output.ToString(); }
	}

	// Waits, a second at a time, until the condition holds; false when it never did.
	public bool WaitFor (Func<bool> condition, int seconds) {
		for (int i = 0; i < seconds && !condition(); i++) {
			Do("wait 1");
		}
		return condition();
	}

	public string Screen {
		get { return game.Screen(); }
	}

	// The text of the active label of that name, or null.
	public string Label (string name) {
		GameObject go = EngineLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy && o.GetComponent<UILabel>() != null);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	public bool Shows (string panel) {
		return EngineLoop.objects.Any(o => o.name == panel && o.activeInHierarchy);
	}

	// The app closed and started again over the same prefs file.
	public void Restart () {
		game.Quit();
		game = new Commands(prefs, android);
	}

	public void Dispose () {
		Console.SetOut(console);
		File.Delete(prefs);
	}
}
