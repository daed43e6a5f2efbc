// The battle HUD, its dialogs, leaving the battle, effect icons and the input sent to the page, driven
// through the player's start scene.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class Battle_hud
{
	/// <summary>
	/// Serves stubs/assets/ over http on 127.0.0.1 port 80: the page gives icon addresses without the
	/// scheme, and fields are split on ":", so no other port can be named.
	/// </summary>
	static HttpListener server;

	/// <summary>
	/// Starts one listener for the whole run and answers each request from a background loop. The
	/// URL path is looked up under stubs/assets, so a request for /icons/1.png returns
	/// stubs/assets/icons/1.png, and a missing file gets 404.
	/// </summary>
	static void Serve()
	{
		// Several tests call Serve, and the shared static keeps later calls from starting a second
		// listener on the same prefix.
		if (server != null) return;
		server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:80/");
		server.Start();
		Task.Run(async () => {
			// The loop never exits, so the listener serves until the test process ends.
			while (true)
			{
				HttpListenerContext c = await server.GetContextAsync();
				// TrimStart is needed because Path.Combine drops the earlier parts when the last
				// one begins with a slash.
				string file = Path.Combine(Root(), "stubs", "assets", c.Request.Url.AbsolutePath.TrimStart('/'));
				if (File.Exists(file)) c.Response.OutputStream.Write(File.ReadAllBytes(file));
				else c.Response.StatusCode = 404;
				// Closing sends the body or the 404 and ends the request; without it the client
				// would keep waiting.
				c.Response.Close();
			}
		});
	}

	static string root;

	/// <summary>
	/// Walks up from the test binaries' folder to the first folder holding game.slnx, the same
	/// search Game.FindAssets makes, and caches the result in root.
	/// </summary>
	static string Root()
	{
		if (root != null) return root;
		root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "game.slnx"))) root = Path.GetDirectoryName(root);
		return root;
	}

	/// <summary>The sample battle: arena 12_1, player 10 of model 1, opponent 1 of model 11; the mouse over the window.</summary>
	static Game Battle(string load = "402")
	{
		// The first line points the page at the asset folder. The third takes load as its message
		// code, so a test can pass 403 for a sputnik battle. The last line moves the mouse into
		// the window.
		Game game = new Game().Run("1:200:" + Path.Combine(Root(), "stubs", "assets") + "/", "2:202:1",
			"3:" + load + ":12_1:10:1:armor(6#4098,6#4097);head(3,0,8,152);skin(0,5,7)", "4:100:1:11:armor(4#2)", "@mouse 400 300").Finish();
		// Clearing the output here leaves game.Received holding only what the test itself causes,
		// without the loading messages.
		game.Clear();
		return game;
	}

	static string[] Screen()
	{
		// ToArray copies the lines drawn so far, so later frames cannot change what an assertion
		// checks.
		return EngineHost.ScreenLines.ToArray();
	}

	[Fact]
	public void MouseAndKeysGoToThePage()
	{
		Game game = new Game();
		game.Clear();
		game.Run("@mouse 400 300", "@mouse 410 300", "@click 410 300 1", "@key Return", "@key RightControl", "@key A", "@key M", "@mouse -5 300");
		// Each key gives a 915 and then a 916 carrying a lowercase name, with Return becoming
		// enter and RightControl becoming control. The list fixes the whole order, so any extra or
		// missing message fails the test.
		Assert.Equal(new[] { "913", "912", "915:enter", "916:enter", "915:control", "916:control", "915:a", "916:a", "915:m", "916:m", "914" }, game.Received);
	}

	[Fact]
	public void InTheEditorNoInputGoesToThePage()
	{
		Game game = new Game(editor: true).Run("@mouse 400 300", "@click 400 300", "@key A");
		// Every page message in the test above starts with 91, so this prefix covers moves, clicks
		// and keys alike.
		Assert.DoesNotContain(game.Received, r => r.StartsWith("91"));
	}

	[Fact]
	public void DoubleclickIsAPressSoonAfterARelease()
	{
		Game game = new Game();
		doubleclick d = new doubleclick();
		// The first press has no release before it, so it cannot be a doubleclick.
		Assert.False(d.OnMouseDown());
		d.OnMouseUp();
		// A 0.2 s gap between release and press counts as a doubleclick, while the 0.4 s gap below
		// does not.
		game.Wait(0.2f);
		Assert.True(d.OnMouseDown());
		// A third quick press is not a second doubleclick.
		d.OnMouseUp();
		Assert.False(d.OnMouseDown());
		d.OnMouseUp();
		game.Wait(0.4f);
		Assert.False(d.OnMouseDown());
	}

	[Fact]
	public void DraggedIconFollowsTheMouseAndDrops()
	{
		Serve();
		Game game = new Game().Run("@mouse 100 100", "1:503:32:127.0.0.1/icons/1.png", "@wait 0.1", "@mouse 150 120");
		// The icon is drawn centred on the cursor: 150 minus half of the 32-pixel size gives 134,
		// and 120 minus 16 gives 104.
		Assert.Contains("texture [134,104,32,32] ", Screen());
		game.Run("@click 300 200");
		// Each 910 carries x and then 600 minus y, so the move to 150,120 gives 910:150:480. The
		// click ends the drag with 911. The 913 and 912 messages are filtered out.
		Assert.Equal(new[] { "910:100:500", "910:150:480", "910:300:400", "911" }, game.Received.Where(r => r.StartsWith("91") && r != "913" && r != "912"));
		// Outside the window it hides and, with the button up, is dropped without a page message.
		game.Clear();
		game.Run("2:503:32:127.0.0.1/icons/1.png", "@wait 0.1", "@mouse 250 250");
		// Here 250 minus 16 gives 234 on both axes.
		Assert.Contains("texture [234,234,32,32] ", Screen());
		game.Run("@mouse -40 100", "@mouse 200 100");
		Assert.DoesNotContain(Screen(), l => l.StartsWith("texture"));
		// Only the first move is reported; leaving the window and coming back sends neither a 910
		// nor a 911.
		Assert.Equal(new[] { "910:250:350" }, game.Received.Where(r => r.StartsWith("910") || r == "911"));
	}

	[Fact]
	public void QuitOutsideABattleClearsTheSceneAndRestartReloadsIt()
	{
		Game game = new Game();
		game.Clear();
		// The wait gives the quit time to clear the scene before the checks.
		game.Run("1:300").Wait(0.3f);
		Assert.Contains("page <- unity_hide()", game.Player.Output);
		GameObject core = GameObject.Find("core");
		// Only the core object is left, with its console component, and no 940 or 941 is sent
		// because no battle was running.
		Assert.Equal(new[] { core }, EngineHost.SceneObjects());
		Assert.NotNull(core.GetComponent("gui_console"));
		Assert.DoesNotContain(game.Received, r => r == "940" || r == "941");
		game.Clear();
		// The output was cleared first, so the 900 checked below comes from the restart.
		game.Run("msg:2:304").Wait(0.3f);
		Assert.Contains("900", game.Received);
		Assert.NotNull(GameObject.Find("core").GetComponent("flash_messages"));
	}

	[Fact]
	public void TurnButtonsShowAfterScenariosAndAClickSendsTheMove()
	{
		Game game = Battle().Run("5:608:30", "6:601:1", "7:602:2").Finish();
		// 904 and 906 carry the leading number of the script line they answer, which is 6 here.
		Assert.Equal(new[] { "904:6", "906:6", "804" }, game.Received);
		// The click at 400,550 below falls inside this button's box, which spans x 321 to 479 and
		// y 534 to 568.
		Assert.Contains("button [321,534,158,34] actionbutton_nextforward", Screen());
		Assert.Contains("guitext timeout \"00:29\"", Screen());
		game.Run("@click 400 550", "@wait 0.5");
		// After the click the move goes out as 930:2, followed by 805, and the turn buttons are
		// hidden.
		Assert.Equal(new[] { "904:6", "906:6", "804", "912", "930:2", "805" }, game.Received);
		Assert.DoesNotContain(Screen(), l => l.StartsWith("button"));
	}

	[Fact]
	public void ActionOffRevokesTheTurnAndAChosenMoveIgnoresTheNextAction()
	{
		Game game = Battle().Run("5:608:30", "6:601:1", "7:601:0").Finish();
		// 601 with 0 takes the turn away, which adds 904:7, 906:7 and 805.
		Assert.False(gui.dialogs.battle_action);
		Assert.Equal(new[] { "904:6", "906:6", "804", "904:7", "906:7", "805" }, game.Received);
		// The opponent's hit gives the turn back from its react line; the page's next turn is then ignored.
		game.Run("8:103:1:10:attack:2:0:-10").Finish();
		Assert.True(gui.dialogs.action_displayed_from_react);
		// A move clicked while the turn came from the react line sends 930:1, and the 601 that
		// follows gives no turn. battle_action stays false, and 804 has been sent twice in all.
		game.Run("@click 200 580", "9:601:1").Finish();
		Assert.Equal(2, game.Received.Count(r => r == "804"));
		Assert.Contains("930:1", game.Received);
		Assert.False(gui.dialogs.battle_action);
		// Once the ignored message has passed, the next 601 gives the turn as usual.
		game.Run("10:601:1").Finish();
		Assert.True(gui.dialogs.battle_action);
		// A move followed by the 609 line leaves no ignore pending.
		game.Run("@click 200 580", "11:609:20").Finish();
		Assert.False(gui.dialogs.action_ignore_next_message);
		// the player's own magic attack, as it is queued, takes the turn at once
		game.Run("12:601:1").Finish();
		Assert.True(gui.dialogs.battle_action);
		game.Run("13:609:20", "14:103:10:1:magic_fire:2:0:0:5").Wait(0.1f);
		Assert.False(gui.dialogs.battle_action);
	}

	[Fact]
	public void CountdownsRunOnRealTimeLessTheQueueWaitAndShowDefenceThenBackstabThenOpponent()
	{
		// 609 holds the queue 0.55 game seconds, 1.1 s at half speed, and 608 waited longer than that.
		Game game = Battle().Run("5:206:0.5", "6:605:8", "7:609:20", "8:608:30").Finish();
		// From 30, about 1.1 s of queue wait and a little frame time are taken off, which gives
		// the range 28.3 to 28.9.
		float timeout = gui.dialogs.timeout;
		Assert.InRange(timeout, 28.3f, 28.9f);
		// The 605 line left a backstab pending, so its label is shown first.
		Assert.Contains("guitexture timeout_label timeout_label_backstab_texture", Screen());
		game.Wait(2);
		// Two seconds of real time take two seconds off, to two decimals, even at half game speed.
		Assert.Equal(timeout - 2, gui.dialogs.timeout, 2);
		// 610:3 starts a 3 second defence countdown, shown as 00:02 after 0.2 s. Once it runs out,
		// the label moves to the opponent's.
		game.Run("9:610:3").Wait(0.2f);
		Assert.Contains("guitext timeout \"00:02\"", Screen());
		Assert.Contains("guitexture timeout_label timeout_label_defense_texture", Screen());
		game.Wait(3);
		Assert.Contains("guitexture timeout_label timeout_label_opponent_texture", Screen());
	}

	[Fact]
	public void SputnikBlocksChooseABlockSentWithTheMoveSwapped()
	{
		// Clicking at 350,585 picks the left block, whose texture spans x 324 to 377.
		Game game = Battle("403").Run("5:602:1", "6:608:30", "7:601:1").Finish().Run("@click 350 585");
		Assert.Contains("button [160,565,153,34] actionbutton_left", Screen());
		Assert.Contains("texture [324,566,53,35] block_left active", Screen());
		game.Run("@click 200 580", "8:611:1").Finish();
		// The click at 200,580 hits actionbutton_left, which spans x 160 to 313. After the 611
		// line it is sent as 931:1:3, and the right block turns active.
		Assert.Contains("931:1:3", game.Received);
		Assert.Contains("texture [426,566,53,35] block_right active", Screen());
		// is_sputnik_battle is static and is set by the 403 load, so it is cleared here for later
		// tests that expect a normal battle.
		@params.is_sputnik_battle = false;
	}

	[Fact]
	public void FuryDamageAndBackstab()
	{
		Game game = Battle().Run("5:607:50", "6:608:30", "7:601:1").Finish();
		// fury_width grows with time: the second read, 0.5 s later, must exceed the first by at
		// least 1 and stay within 72.
		float width = gui.dialogs.fury_width;
		Assert.InRange(width, 1, 71);
		game.Wait(0.5f);
		Assert.InRange(gui.dialogs.fury_width, width + 1, 72);
		// The click sends 933 and uses up the fury, bringing it back to 0.
		game.Run("@click 400 585", "8:606:25").Wait(0.2f);
		Assert.Contains("933", game.Received);
		Assert.Equal(0, gui.dialogs.fury);
		// The damage number is already shown, but not yet at its final 25 so soon after the 606
		// line.
		Assert.Contains(Screen(), l => l.StartsWith("guitext damage") && l != "guitext damage \"25\"");
		game.Run("9:605:4", "10:600").Finish();
		Assert.Contains(Screen(), l => l.StartsWith("guitext backstab_percent"));
		game.Wait(4.5f);
		Assert.Contains("guitext damage \"25\"", Screen());
		// After 4.5 s the damage reads 25 and an unlabelled button appears. The point 469,190 is
		// its centre (428 plus 41, 149 plus 41), and clicking it sends 932.
		Assert.Contains("button [428,149,82,83] \"\"", Screen());
		game.Run("@click 469 190");
		Assert.Contains("932", game.Received);
	}

	[Fact]
	public void WaitingDestroysTheOpponentAndShowsItsWindowOnce()
	{
		Game game = Battle().Run("5:600").Finish();
		// The 600 line destroys the opponent at once; Unity's bool conversion is false for a
		// destroyed object.
		Assert.False(assets.enemy);
		game.Wait(7);
		Assert.Contains("texture [237,222,326,157] wnd_wait_opponent", Screen());
		// The wait window appears after 7 seconds, and the exact list shows 806 is sent only once.
		Assert.Equal(new[] { "904:5", "801", "806" }, game.Received);
		// A backstab pending keeps the wait window away, so the wait for the battle shows.
		game.Run("6:605:10", "7:603").Finish();
		Assert.Contains("texture [237,222,326,157] wnd_wait_battle", Screen());
		Assert.Contains("906:5", game.Received);
	}

	[Fact]
	public void MessagesDialogsAndInfoText()
	{
		Game game = Battle().Run("5:500:Hello").Wait(0.1f);
		Assert.Contains("label \"Hello\"", Screen());
		// @press Ok dismisses the message. The 501 line's fields are a title, a text, a key and an
		// optional command.
		game.Run("@press Ok", "6:501:Leave?:Leave the battle:k1:cmd77").Wait(0.1f);
		Assert.DoesNotContain("label \"Hello\"", Screen());
		Assert.Contains("guitext dialog_label \"Leave the battle\"", Screen());
		game.Run("@click 340 360", "7:501:t:x:k2").Wait(0.1f).Run("@click 340 360", "8:501:t:x:k3:cmd78").Wait(0.1f).Run("@click 460 360").Wait(0.1f);
		// The three clicks show the possible answers. The left button with a command sends only
		// the command. The left button without a command sends 934:1 and the key. The right button
		// sends 934:0 with the key and the command.
		Assert.Equal(new[] { "cmd77", "934:1:k2", "934:0:k3:cmd78" }, game.Received.Where(r => r != "912"));
		Assert.DoesNotContain(Screen(), l => l.StartsWith("guitext dialog"));
		game.Run("9:502:Round two:1").Wait(0.5f);
		Material text = GameObject.Find("infotext").guiText.material;
		Assert.Contains("guitext infotext \"Round two\"", Screen());
		// The info text is fully opaque at 0.5 s, has faded by 1.1 s and is gone by 2.6 s.
		Assert.Equal(1, text.color.a);
		game.Wait(0.6f);
		Assert.InRange(text.color.a, 0, 0.9f);
		game.Wait(1.5f);
		Assert.DoesNotContain("guitext infotext \"Round two\"", Screen());
	}

	[Fact]
	public void VictoryWindowsStatsButtonLeavesTheBattle()
	{
		Game game = Battle().Run("5:604:1").Finish();
		// gameover is private, so reflection reads it from the battle_camera component.
		Assert.True((bool)typeof(battle_camera).GetField("gameover", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameObject.Find("battle").GetComponent("battle_camera")));
		Assert.Contains("texture [237,222,326,157] wnd_victory", Screen());
		game.Run("@click 360 360").Wait(0.2f);
		// The 902 messages are filtered out; the stats button sends 940, and the page is hidden.
		Assert.Equal(new[] { "803", "912", "940" }, game.Received.Where(r => !r.StartsWith("902")));
		Assert.Contains("page <- unity_hide()", game.Player.Output);
		GameObject core = GameObject.Find("core");
		// As after a quit, only core with its console remains.
		Assert.Equal(new[] { core }, EngineHost.SceneObjects());
		Assert.NotNull(core.GetComponent("gui_console"));
	}

	[Fact]
	public void LeavingReportsTheEndOnlyAsAsked()
	{
		// result 0: stats and exit, exit skips the statistics; result 3: one exit button, with them
		foreach (var (lines, end) in new[] {
			(new[] { "5:604:0", "@click 460 360" }, "941"),
			(new[] { "5:604:3", "@screen", "@click 400 360" }, "940"),
			(new[] { "5:302" }, null), (new[] { "5:303" }, null), (new[] { "5:300" }, "") })
		{
			// The first line of each case runs and is finished on its own. The rest, such as the
			// clicks, run after it, and then 0.2 s passes.
			Game game = Battle().Run(lines.Take(1).ToArray()).Finish().Run(lines.Skip(1).ToArray()).Wait(0.2f);
			// The expected end is the first 940 or 941. Without one, null means the page was
			// hidden and an empty string means it was not, so 5:300 must leave the page shown.
			Assert.Equal(end, game.Received.FirstOrDefault(r => r == "940" || r == "941") ?? (game.Player.Output.Contains("page <- unity_hide()") ? null : ""));
			// The @screen line writes the drawn screen to the output with a screen: prefix, so the
			// case ending in 940 also checks that the closed window was shown.
			if (end == "940") Assert.Contains("screen: texture [237,222,326,157] wnd_closed", game.Player.Output);
		}
		// Puts the shared static back to true for the tests that follow.
		@params.SS_SEND_FINISH_BATTLE = true;
	}

	[Fact]
	public void EffectIconsFromThePageShowGroupedAndAnswerClicks()
	{
		Serve();
		// Fields are split on ":", so this piece supplies the address, 30 and the prefix art,
		// which joins the next number. For e1 this gives art5, and a click on that icon sends
		// 935:art5.
		const string icon = ":127.0.0.1/icons/1.png:30:art";
		Game game = Battle().Run("5:504:e1:10" + icon + "5:Shield:sec:Blocks", "6:504:e2:10" + icon + "5:Shield", "7:504:e3:1" + icon + "6:Poison", "8:504:e4:99" + icon + "7:Other").Wait(0.3f);
		// The four effects draw two icons. One is at x 2 with a backdrop and a count of 2, and the
		// other is at the right edge, at x 766.
		Assert.Equal(new[] { "texture [2,84,32,32] ", "texture [2,105,15,10] black_ac", "label [7,98,30,30] \"2\"", "texture [766,84,32,32] " }, Icons());
		object[] entry = (object[])((UnityScript.Lang.Array)typeof(gui_icons).GetField("icons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gui.icons))[0];
		// The loaded icon's pixels come out at 0.7 alpha.
		Assert.Equal(0.7f, ((Texture2D)entry[1]).GetPixel(0, 0).a);
		game.Run("@mouse 18 100", "@wait 1.5");
		// After 1.5 s of hovering, the cursor changes and a box shows the effect's name.
		Assert.Contains("texture [2,100,32,32] cursor_link", Screen());
		Assert.Contains("box [28,100,156,34] \"Shield\"", Screen());
		game.Run("@click 18 100", "9:505:e1").Wait(0.2f);
		Assert.Contains("935:art5", game.Received);
		// Removing e1 with the 505 line drops the count, so the backdrop and the label go.
		Assert.Equal(new[] { "texture [2,84,32,32] ", "texture [766,84,32,32] " }, Icons());
		game.Run("10:600").Finish();
		// The 600 line leaves only the left icon.
		Assert.Equal(new[] { "texture [2,84,32,32] " }, Icons());
	}

	static string[] Icons()
	{
		// Keeps only the lines on the icon row at y 84, the count backdrop, and labels starting at
		// x 7.
		return Screen().Where(l => l.Contains(",84,") || l.Contains("black_ac") || l.StartsWith("label [7,")).ToArray();
	}
}
