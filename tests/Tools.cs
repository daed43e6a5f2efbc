// The tester's tools and the demo: the console, the control panel, local mode and the demo scene, driven
// through the player's scenes with its simulated mouse and keys.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new Tools instance for each test and calls Dispose after it, so the statics below
/// are restored after every test, including tests that fail partway.
/// </summary>
public class Tools : IDisposable
{
	/// <summary>Settings that these tests change, back to their defaults after each test.</summary>
	public void Dispose()
	{
		// These statics live for the whole test process; without this reset, a test that turns FPS
		// on or changes the camera mode would leave that value set for the tests after it.
		@params.DISPLAY_FPS = false;
		@params.CAMERA_MODE = 0;
		@params.opponent_hp_stage = -1;
		// The console's Stop log button sets this; resetting it here keeps logging on even when a
		// test stops before pressing Restore log.
		funcs.pause_logging = false;
	}

	/// <summary>
	/// Two Start calls given the same prefs path share stored values, which the restart tests rely
	/// on; every game first gets message 200 with Game.Url.
	/// </summary>
	static Game Start(string prefs = null, bool editor = false) => new Game(editor: editor, prefsFile: prefs).Run("1:200:" + Game.Url);

	/// <summary>Arena 12_1, player 10 of model 1 with pet 21, opponent 11 (or the given one); the panel open.</summary>
	static Game Panel(string prefs = null, string opponent = "11:11:armor(4#2)")
	{
		// The arena and player are loaded with 402 and the opponent with 100; Finish drains the
		// queue, and Wait(3) lets three game seconds pass before the panel is opened.
		Game g = Start(prefs).Run("2:402:12_1:10:1:armor(6#4098);head(3,0,8,152);skin():21", "3:100:" + opponent).Finish().Wait(3);
		g.Run("@key Return");
		// The exact window line is compared, so any change to the panel's rectangle fails every
		// test that calls Panel.
		Assert.True(Shows("window [200,10,245,360] \"Control panel\""));
		return g;
	}

	static string[] Screen() => EngineHost.ScreenLines.ToArray();

	/// <summary>
	/// The comparison is against whole drawn lines, so the expected text must include the rectangle
	/// or toggle mark exactly.
	/// </summary>
	static bool Shows(string line) => Screen().Contains(line);

	/// <summary>The text field drawn after the label.</summary>
	static string Field(string label) => Screen().SkipWhile(l => l != "label \"" + label + "\"").ElementAt(1);

	/// <summary>The last message waiting in the queue.</summary>
	static string Queued() => (string)((object[])flash_messages.messages[flash_messages.messages.length - 1])[0];

	/// <summary>
	/// GetComponent returns null when there is no "character" component, so reading pet then throws
	/// a NullReferenceException.
	/// </summary>
	static GameObject Pet(GameObject owner) => ((character)owner.GetComponent("character")).pet;

	[Fact]
	public void ConsoleShowsOnMiddleClickAndRunsTypedCommands()
	{
		// GetTempFileName creates an empty file; the same path is reused below so the second game
		// reads what the first one saved.
		string prefs = Path.GetTempFileName();
		Game g = Start(prefs).Run("@click 400 300 2");
		Assert.True(Shows("button \"Clear Console\""));
		// Both commands run: 211:1 turns DISPLAY_FPS on and 203:2 sets CAMERA_MODE to 2, as the
		// next asserts check.
		g.Run("@type command 211:1;;203:2", "@key Return").Finish();
		Assert.True(@params.DISPLAY_FPS);
		Assert.Equal(2, @params.CAMERA_MODE);
		// The FPS label's text changes from frame to frame, so only its rectangle prefix is
		// checked.
		Assert.Contains(Screen(), l => l.StartsWith("label [5,5,100,20] "));
		g.Run("@click 400 300 2");
		Assert.False(Shows("button \"Clear Console\""));

		// The new game starts from the same prefs file, and its console shows the last typed
		// command again.
		Start(prefs).Run("@click 400 300 2");
		Assert.True(Shows("textfield \"211:1;;203:2\""));
	}

	[Fact]
	public void ConsoleButtonsFpsKeyAndLogPause()
	{
		Game g = Start().Run("@key F");
		Assert.True(@params.DISPLAY_FPS);
		// After the F key has turned FPS on, the console's Display FPS toggle turns it back off,
		// and pressing Auto Scroll draws it as off.
		g.Run("@click 400 300 2", "@press Display FPS", "@press Auto Scroll");
		Assert.False(@params.DISPLAY_FPS);
		Assert.True(Shows("toggle [ ] \"Auto Scroll\""));
		g.Run("@press Stop log");
		string log = @params.log;
		// While the log is stopped, a processed 203 message leaves @params.log unchanged.
		g.Run("2:203:1").Finish();
		Assert.Equal(log, @params.log);
		g.Run("@press Restore log", "3:203:1").Finish();
		Assert.NotEqual(log, @params.log);
		g.Run("@press Clear Console");
		Assert.Equal("", @params.log);
	}

	[Fact]
	public void EngineLogLinesReachTheConsoleAndThePage()
	{
		Game g = Start();
		Debug.Log("probe\nline");
		// Engine log lines get a "Log: " prefix and a trailing newline in the console output.
		Assert.EndsWith("Log: probe\nline\n", gui_console.output);
		g.Run("2:301").Finish();
		Assert.Contains("Log: probe\nline", @params.log);
		gui.console.SendLog();
		// SendLog turns each newline into <br>; for example, a log of "a\nb" is sent as
		// "902:a<br>b".
		Assert.Equal("902:" + @params.log.Replace("\n", "<br>"), g.Received.Last());
	}

	[Fact]
	public void ControlPanelLoadsTheSetOnThePlayerAndMovesThePet()
	{
		Game g = Panel();
		Assert.Equal("textfield \"1.2\"", Field(" pet coord x"));
		g.Run("@type \" pet coord x\" 2.5", "@press SET").Wait(3);
		GameObject pet = Pet(assets.player);
		Assert.Equal(2.5f, ((character_pet)pet.GetComponent("character_pet")).offset_x);
		// A range is checked instead of 2.5 because the pet moves toward its offset over the three
		// seconds.
		Assert.InRange(pet.transform.position.x - assets.player.transform.position.x, 2.3f, 2.6f);

		g.Run("@type \"model id\" 1", "@type \"both set\" 6", "@type size 1.3", "@press Load");
		// Load queues message 101 with id -1 for player 10, and the "both set" value 6 appears
		// inside armor(6#...).
		Assert.Equal("-1:101:10:armor(6#2047);skin(0,0,0,0,0,0,0,0);head(0,0,0,0);size(1.3)::", Queued());
		g.Wait(0.05f);
		// A moment later, the both-set field is empty and the boots field holds 6, so the set
		// value was spread over the part fields.
		Assert.Equal("textfield \"\"", Field("both set"));
		Assert.Equal("textfield \"6\"", Field("boots"));
		g.Finish();
		Assert.Equal(1.3f, assets.player.transform.localScale.x, 3);
		Assert.NotNull(assets.player.transform.Find("boots_6"));
		g.Run("@key Escape");
		Assert.False(Shows("window [200,10,245,360] \"Control panel\""));
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void ControlPanelLoadsANewModelForTheOpponentAndKeepsItsFieldsAcrossARestart()
	{
		string prefs = Path.GetTempFileName();
		// Once Opponent is toggled on, Load queues message 100 for opponent 11 with model 2, and
		// the ghost value is added at the end.
		Game g = Panel(prefs).Run("@press Opponent", "@type \"model id\" 2", "@type weapon 6", "@type ghost 1,0,0", "@press Load");
		Assert.Equal("-1:100:11:2:armor(6#2049,0#4098,0#4100,0#8200,0#2064,0#4128,0#4160,0#4224,0#8448,0#8704);skin(0,0,0,0,0,0,0,0);head(0,0,0,0);size(1);ghost(1,0,0)::", Queued());
		g.Run("@key Escape").Finish();
		Assert.Equal("user_11_character", assets.enemy.name);
		Assert.Equal("2", ((character)assets.enemy.GetComponent("character")).model_id);

		Panel(prefs);
		// The second Panel call uses the same prefs file, so the Opponent toggle and the typed
		// fields come back.
		Assert.True(Shows("toggle [x] \"Opponent\""));
		Assert.Equal("textfield \"2\"", Field("model id"));
		Assert.Equal("textfield \"1,0,0\"", Field("ghost"));
	}

	[Fact]
	public void ControlPanelNeedsAPlayerFillsTheDressingRoomAndClosesForTheConsole()
	{
		Game g = Start().Run("@key Return");
		// Without a loaded player, Return opens no panel.
		Assert.DoesNotContain(Screen(), l => l.Contains("Control panel"));
		g.Run("2:401:20:5:1:armor(6#4097);head(0,0,8,152);skin()").Finish().Run("@key Tab");
		// After scene load 401, Tab opens a wider panel; only the window's prefix is matched
		// because its height has more digits.
		Assert.Contains(Screen(), l => l.StartsWith("window [10,10,790,535.71") && l.EndsWith("\"Control panel\""));
		Assert.DoesNotContain(Screen(), l => l.StartsWith("toolbar") || l.Contains("Opponent"));
		// The middle click closes the panel and opens the console in its place.
		g.Run("@click 400 300 2");
		Assert.DoesNotContain(Screen(), l => l.Contains("Control panel"));
		Assert.True(Shows("button \"Clear Console\""));
	}

	[Fact]
	public void ScenariosTabListsFiltersAndSendsWithTheSlidersReaction()
	{
		string prefs = Path.GetTempFileName();
		// The prefs file is filled with a tab-separated scenarios_command entry before the panel
		// first opens.
		File.WriteAllText(prefs, "scenarios_command\ts\ton start\\n\n");
		Game g = Panel(prefs).Run("@press Scenarios").Wait(0.1f);
		Assert.True(Shows("button \"onstart\"") && Shows("button \"PET_onshow\"") && Shows("label \"block (0)\""));
		g.Run("@type \"Filter \" PET_");
		// The PET_ filter leaves three buttons, drawn in the order asserted.
		Assert.Equal(new[] { "button \"PET_attack\"", "button \"PET_onhide\"", "button \"PET_onshow\"" }, Screen().Where(l => l.StartsWith("button")).ToArray());
		g.Run("@press PET_onshow");
		// The pressed PET_onshow name is sent without its PET_ prefix, as message 104 for player
		// 10 and opponent 11.
		Assert.StartsWith("-1:104:10:11:onshow:17:0:-", Queued());
		g.Finish();
		Assert.DoesNotContain(Screen(), l => l.Contains("Control panel"));

		// The empty filter shows the full list again, and the block field is set to 4 before
		// onstart is pressed.
		g.Run("@key Return", "@type \"Filter \" ", "@type \"block (0)\" 4", "@press onstart");
		Assert.StartsWith("-1:103:10:11:onstart:8:0:-", Queued());
		// Execute on the Exec tab queues the same onstart message again.
		g.Finish().Run("@key Return", "@press Exec", "@press Execute");
		Assert.StartsWith("-1:103:10:11:onstart:8:0:-", Queued());
		g.Finish();
		// with the pet chosen the list holds the pet's own scenarios, sent for the pet
		g.Run("@key Return", "@press List", "@press pet").Wait(0.1f);
		Assert.False(Shows("button \"onstart\""));
		g.Run("@press attack");
		// With the pet chosen, attack goes out as message 104.
		Assert.StartsWith("-1:104:10:11:attack:8:0:-", Queued());
		g.Finish();
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void ManekenEntriesSetTheOpponentsHpStage()
	{
		// Opponent 12 has nothing after its model field, and the scenarios list shows the maneken
		// entries.
		Game g = Panel(opponent: "12:31:").Run("@press Opponent", "@press Scenarios").Wait(0.1f);
		Assert.True(Shows("button \"onshow::maneken::1->stage2\"") && Shows("button \"No manekens\""));
		g.Run("@press onshow::maneken::2->stage3");
		// The entry marked 2->stage3 sets the stage to 2, No manekens sets it to 0, and Dispose
		// puts it back to -1.
		Assert.Equal(2f, @params.opponent_hp_stage);
		g.Run("@press No manekens");
		Assert.Equal(0f, @params.opponent_hp_stage);
	}

	[Fact]
	public void LocalModeLoadsTheDressingRoomChosenInItsPanel()
	{
		string prefs = Path.GetTempFileName();
		// In editor mode, holding LeftControl for 0.1 s opens the local-mode panel; pressing
		// Battle and then Atelye leaves only Atelye checked.
		Game g = Start(prefs, true).Run("@hold LeftControl", "@wait 0.1", "@release LeftControl", "@press Battle mode", "@press Atelye mode", "@wait 0.05");
		Assert.True(Shows("toggle [ ] \"Inventory mode\"") && Shows("toggle [x] \"Atelye mode\"") && Shows("toggle [ ] \"Battle mode\""));
		g.Run("@type \"Scene id\" 20", "@type \"Model id\" 2", "@press LOAD").Finish();
		Assert.Contains("901", g.Received);
		Assert.NotNull(GameObject.Find("inventory").GetComponent("inventory"));
		Assert.Equal("2", ((character)assets.player.GetComponent("character")).model_id);
		Assert.DoesNotContain(Screen(), l => l.Contains("LOCAL MODE"));
		// LOAD saves the scene id to PlayerPrefs, and the mode read back here is 0.
		Assert.Equal("20", PlayerPrefs.GetString("loader_scene"));
		Assert.Equal(0, PlayerPrefs.GetInt("loader_mode"));
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void LocalModeRemembersInventoryModeAndLoadsABattleWithAnOpponent()
	{
		string prefs = Path.GetTempFileName();
		Start(prefs, true).Run("@hold LeftControl", "@wait 0.1", "@release LeftControl", "@press Inventory mode", "@type \"Scene id\" 20", "@press LOAD").Finish();
		Assert.NotNull(GameObject.Find("inventory"));
		Game g = Start(prefs, true).Run("@hold LeftControl", "@wait 0.1", "@release LeftControl");
		// Restarting with the same prefs shows Inventory mode still checked and scene 20 filled
		// in.
		Assert.True(Shows("toggle [x] \"Inventory mode\"") && Shows("textfield \"20\""));
		g.Run("@press Battle mode", "@type \"Scene id\" 12_1", "@press LOAD").Finish();
		Assert.NotNull(GameObject.Find("12_1"));
		Assert.Equal("user_2_character", assets.enemy.name);
		Assert.Equal(0, PlayerPrefs.GetInt("loader_mode"));
	}

	[Fact]
	public void LocalModeWithoutTheKeyLoadsTheSampleBattle()
	{
		// Without the key, the editor start loads the sample battle: arena 12_1, player 10 and
		// opponent 11 of model 1.
		Game g = Start(editor: true).Finish();
		Assert.NotNull(GameObject.Find("12_1"));
		Assert.Equal("user_10_character", assets.player.name);
		Assert.Equal("user_11_character", assets.enemy.name);
		Assert.Equal("1", ((character)assets.enemy.GetComponent("character")).model_id);
		Assert.Empty(g.Errors);
	}

	/// <summary>Runs the demo until its round waits for the player's action and shows the buttons, at most 20 seconds.</summary>
	static void AwaitAction(Game g)
	{
		// The loop runs at most 600 steps of 1/30 s, which is 20 seconds; if the condition never
		// holds it returns quietly, and the test's later asserts fail instead.
		for (int i = 0; i < 600 && !(gui.dialogs.action_last == -1 && gui.dialogs.timeout > 9000 && Screen().Any(l => l.StartsWith("button [321,534,158,34]"))); i++)
		{
			g.Wait(1 / 30f);
		}
	}

	[Fact]
	public void DemoPlaysTheScriptedBattleAndEndsOnTheEndScreen()
	{
		// as in a new process: no bundle downloaded yet, no load text shown yet
		assets_downloader.assets = new assets_cache_with_priorities();
		demo.loadscreen_text = "";
		Game g = new Game(demoScene: true).Run("1:200:" + Game.Url, "@click 400 200", "@wait 0.05");
		Assert.True(Shows("button [160,145,117,116] male_off") && Shows("button [347,145,117,116] female_on"));
		g.Run("@click 300 300");
		var texts = new System.Collections.Generic.List<string>();
		// The load-screen label is sampled once per 1/30 s step, for at most 300 steps, while the
		// load screen is shown.
		for (int i = 0; i < 300 && demo.show_loadscreen; i++)
		{
			texts.Add(Screen().FirstOrDefault(l => l.StartsWith("label [10,10,200,100] ")));
			g.Wait(1 / 30f);
		}
		Assert.Equal(new[] { "LOAD EFFECTS", "LOAD GUI", "LOAD SCENARIOS", "LOAD ARENA", "LOAD PLAYER CHARACTER", "LOAD OPPONENT CHARACTER" },
			texts.Where(t => t != null).Select(t => t.Substring(23, t.Length - 24)).Where(t => t != "").Distinct().ToArray());
		Assert.Equal("2", ((character)assets.player.GetComponent("character")).model_id);
		Assert.Equal("15", ((character)assets.enemy.GetComponent("character")).model_original_id);
		g.Wait(0.1f);
		Assert.DoesNotContain(Screen(), l => l.Contains("loadscreen"));

		for (int round = 0; round < 7; round++)
		{
			AwaitAction(g);
			// The click at 400,550 falls inside the action button, which spans x 321 to 479 and y
			// 534 to 568.
			g.Run("@click 400 550");
		}
		g.Wait(6);
		Assert.Equal(new[] { "802:2:-8", "802:1:0", "802:2:-17", "802:1:-4", "802:2:0", "802:1:-12", "802:2:0", "802:1:0", "802:2:-9", "802:1:-6", "802:2:0", "802:1:0" },
			g.Received.Where(r => r.StartsWith("802:")).ToArray());
		// -34 is the sum of the 802:2 values: -8, -17, 0, 0, -9 and 0.
		Assert.Equal(-34, gui.dialogs.damage);
		Assert.True(((character)assets.enemy.GetComponent("character")).dead);
		Assert.True(Shows("texture [160,120,480,360] step4wnd"));
		g.Run("@click 300 250");
		// On the end screen, the click at 300,250 calls opengame on the page, and the click at
		// 300,205 goes back to step2wnd.
		Assert.Contains("page <- opengame()", g.Player.Output);
		g.Run("@click 300 205", "@wait 0.05");
		Assert.True(Shows("texture [160,120,480,360] step2wnd"));
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void DemoRoundTimesOutToAnAttackAndKeepsTheConsoleHidden()
	{
		Game g = new Game(demoScene: true).Run("1:200:" + Game.Url, "@click 400 200", "@click 200 200", "@click 300 300");
		AwaitAction(g);
		Assert.Equal("1", ((character)assets.player.GetComponent("character")).model_id);
		// No action is clicked, so after 5 seconds the round's timeout has produced an 802:2:-8
		// hit, the middle click has not opened the console, and no 930 message was sent.
		g.Run("2:608:1", "@click 400 300 2").Wait(5);
		Assert.DoesNotContain(Screen(), l => l.Contains("Clear Console"));
		Assert.Contains("802:2:-8", g.Received);
		Assert.DoesNotContain(g.Received, r => r.StartsWith("930:"));
	}
}
