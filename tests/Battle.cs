// Battle jobs: attacks and reactions, the scenario language, pets and named effects, hp and life,
// the maneken opponent, berserk and stat indicators, each driven through the page protocol.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Battle : IDisposable
{
	static readonly string Url = FindAssets();

	static string FindAssets()
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "game.slnx")))
		{
			dir = dir.Parent;
		}
		return Path.Combine(dir.FullName, "stubs", "assets") + "/";
	}

	/// <summary>Shared state that these tests change, back to its defaults before and after each test.</summary>
	static void Defaults()
	{
		@params.ADDITIONAL_ANIMATIONS = true;
		@params.opponent_updated_hp = -1;
		@params.opponent_hp_stage = -1;
		@params.is_opponent_in_react_dmg = false;
		flash_messages.dependedMessages.Clear();
	}

	public Battle()
	{
		Defaults();
	}

	public void Dispose()
	{
		Defaults();
	}

	/// <summary>Arena 12_1 with player 10 (model 1, sword) and opponent 11 (model 11, or 31 the maneken).</summary>
	static Game Fight(string pet = "", string opponent = "11")
	{
		assets_downloader.assets = new assets_cache_with_priorities();
		return new Game().Run("1:200:" + Url, "2:402:12_1:10:1:armor(6#4098,6#4097):" + pet).Finish().Run("3:100:11:" + opponent + ":armor(4#2)").Finish();
	}

	static character Char(GameObject go) => (character)go.GetComponent("character");

	static character_actions Actions(GameObject go) => (character_actions)go.GetComponent("character_actions");

	/// <summary>Runs frames until the condition holds, at most the given seconds; false if it never did.</summary>
	static bool Until(Game g, Func<bool> condition, float seconds = 5)
	{
		for (int i = 0; i < seconds * 30; i++)
		{
			if (condition())
			{
				return true;
			}
			g.Wait(1 / 30f);
		}
		return condition();
	}

	/// <summary>The text of a fighter's reaction popup of that prefab, or null while there is none.</summary>
	static string Popup(GameObject fighter, string name)
	{
		var popup = fighter.GetComponentsInChildren(typeof(sfx_react)).Cast<sfx_react>().FirstOrDefault(s => s.name == name + "(Clone)");
		return popup ? popup.text : null;
	}

	static GameObject Fx(string name) => GameObject.Find(name);

	[Fact]
	public void AttackPlaysTheScenarioAndTheTargetReactsWithItsNumber()
	{
		Game g = Fight();
		GameObject player = assets.player, enemy = assets.enemy;
		g.Clear();
		g.Run("5:103:10:11:attack:2:0:-30:0:10", "~5:105:10:2:-3");
		Assert.True(Until(g, () => Actions(player).currentanimation == "attack"));
		Assert.DoesNotContain("802:10:-3", g.Received);
		Assert.True(Until(g, () => Popup(enemy, "sfx_react_dmg") != null));
		Assert.Equal("-30(10)", Popup(enemy, "sfx_react_dmg"));
		Assert.Equal("damage", Actions(enemy).currentanimation);
		g.Finish();
		Assert.Equal(new[] { "904:5", "905:5", "802:11:-30", "906:5", "802:10:-3" }, g.Received.Where(r => r.EndsWith(":5") || r.StartsWith("802:")).Distinct().ToArray());
		Assert.Empty(g.Errors);
	}
}
