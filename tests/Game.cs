// Test helper: the player's own start scene, driven as a script drives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Game
{
	public readonly Player Player;

	/// <summary>The page's US_GAME_URL: stubs/assets/ as an absolute path, found above the test's folder.</summary>
	public static readonly string Url = FindAssets();

	static string FindAssets()
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "game.slnx")))
		{
			dir = dir.Parent;
		}
		return Path.Combine(dir.FullName, "stubs", "assets") + "/";
	}

	public Game(bool demoScene = false, bool editor = false, string prefsFile = null)
	{
		Player = new Player(demoScene, editor, prefsFile ?? Path.GetTempFileName());
		Player.Wait(0.2f);
	}

	/// <summary>Script lines: page messages, or host commands starting with "@".</summary>
	public Game Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			Player.Line(line);
		}
		return this;
	}

	public Game Wait(float seconds)
	{
		Player.Wait(seconds);
		return this;
	}

	public Game Finish()
	{
		Player.Finish();
		return this;
	}

	/// <summary>What the page received through unity_receive, in order.</summary>
	public List<string> Received => Player.Output.Where(l => l.StartsWith("page <- unity_receive(")).Select(l => l.Substring(22, l.Length - 23)).ToList();

	public List<string> Errors => Player.Output.Where(l => l.StartsWith("error: ")).ToList();

	public void Clear()
	{
		Player.Output.Clear();
	}
}
