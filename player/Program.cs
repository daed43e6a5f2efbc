// The host program's start: `player [--demo] [--editor] [--prefs FILE] < script`.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		bool demoScene = false, editor = false;
		string prefs = null;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--demo": demoScene = true; break;
				case "--editor": editor = true; break;
				// The path is the following argument, which the loop then skips.
				case "--prefs": prefs = args[++i]; break;
				// Any other argument prints usage and exits with code 2 before a Player is built.
				default:
					Console.Error.WriteLine("usage: player [--demo] [--editor] [--prefs FILE] < script");
					return 2;
			}
		}
		Player player = new Player(demoScene, editor, prefs, Console.Out);
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			// Blank lines are dropped, and lines are trimmed so an "@" command may follow leading
			// spaces.
			if (line.Trim().Length > 0)
			{
				player.Line(line.Trim());
			}
		}
		// Keeps running frames after the script ends until the game is ready and idle, for at most
		// 60 seconds.
		player.Finish();
		return 0;
	}
}
