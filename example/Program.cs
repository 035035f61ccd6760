using System;

// The start: builds the game's scene and plays it from commands on standard input, one a line.
public static class Program {
	public static int Main (string[] args) {
		Commands commands;
		try {
			commands = Commands.FromArgs(args);
		} catch (ArgumentException e) {
			Console.Error.WriteLine(e.Message);
			Console.Error.WriteLine(Commands.Usage);
			return 2;
		}
		string line;
		while ((line = Console.ReadLine()) != null) {
			if (!commands.Execute(line)) return 0;
		}
		// End of input: the app is closed.
		commands.Quit();
		return 0;
	}
}
