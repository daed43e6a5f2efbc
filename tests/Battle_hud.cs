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

	static void Serve()
	{
		if (server != null) return;
		server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:80/");
		server.Start();
		Task.Run(async () => {
			while (true)
			{
				HttpListenerContext c = await server.GetContextAsync();
				string file = Path.Combine(Root(), "stubs", "assets", c.Request.Url.AbsolutePath.TrimStart('/'));
				if (File.Exists(file)) c.Response.OutputStream.Write(File.ReadAllBytes(file));
				else c.Response.StatusCode = 404;
				c.Response.Close();
			}
		});
	}

	static string root;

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
		Game game = new Game().Run("1:200:" + Path.Combine(Root(), "stubs", "assets") + "/", "2:202:1",
			"3:" + load + ":12_1:10:1:armor(6#4098,6#4097);head(3,0,8,152);skin(0,5,7)", "4:100:1:11:armor(4#2)", "@mouse 400 300").Finish();
		game.Clear();
		return game;
	}

	static string[] Screen()
	{
		return EngineHost.ScreenLines.ToArray();
	}

	[Fact]
	public void MouseAndKeysGoToThePage()
	{
		Game game = new Game();
		game.Clear();
		game.Run("@mouse 400 300", "@mouse 410 300", "@click 410 300 1", "@key Return", "@key RightControl", "@key A", "@mouse -5 300");
		Assert.Equal(new[] { "913", "912", "915:enter", "916:enter", "915:control", "916:control", "915:a", "916:a", "914" }, game.Received);
	}

	[Fact]
	public void InTheEditorNoInputGoesToThePage()
	{
		Game game = new Game(editor: true).Run("@mouse 400 300", "@click 400 300", "@key A");
		Assert.DoesNotContain(game.Received, r => r.StartsWith("91"));
	}

	[Fact]
	public void DoubleclickIsAPressSoonAfterARelease()
	{
		Game game = new Game();
		doubleclick d = new doubleclick();
		Assert.False(d.OnMouseDown());
		d.OnMouseUp();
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
		Assert.Contains("texture [134,104,32,32] ", Screen());
		game.Run("@click 300 200");
		Assert.Equal(new[] { "910:100:500", "910:150:480", "910:300:400", "911" }, game.Received.Where(r => r.StartsWith("91") && r != "913" && r != "912"));
		// Outside the window it hides and, with the button up, is dropped without a page message.
		game.Clear();
		game.Run("2:503:32:127.0.0.1/icons/1.png", "@wait 0.1", "@mouse 250 250");
		Assert.Contains("texture [234,234,32,32] ", Screen());
		game.Run("@mouse -40 100", "@mouse 200 100");
		Assert.DoesNotContain(Screen(), l => l.StartsWith("texture"));
		Assert.Equal(new[] { "910:250:350" }, game.Received.Where(r => r.StartsWith("910") || r == "911"));
	}

	[Fact]
	public void QuitOutsideABattleClearsTheSceneAndRestartReloadsIt()
	{
		Game game = new Game();
		game.Clear();
		game.Run("1:300").Wait(0.3f);
		Assert.Contains("page <- unity_hide()", game.Player.Output);
		GameObject core = GameObject.Find("core");
		Assert.Equal(new[] { core }, EngineHost.SceneObjects());
		Assert.NotNull(core.GetComponent("gui_console"));
		Assert.DoesNotContain(game.Received, r => r == "940" || r == "941");
		game.Clear();
		game.Run("msg:2:304").Wait(0.3f);
		Assert.Contains("900", game.Received);
		Assert.NotNull(GameObject.Find("core").GetComponent("flash_messages"));
	}

	[Fact]
	public void TurnButtonsShowAfterScenariosAndAClickSendsTheMove()
	{
		Game game = Battle().Run("5:608:30", "6:601:1").Finish();
		Assert.Equal(new[] { "904:6", "906:6", "804" }, game.Received);
		Assert.Contains("button [321,534,158,34] actionbutton_forward", Screen());
		Assert.Contains("guitext timeout \"00:29\"", Screen());
		game.Run("@click 400 550", "@wait 0.5");
		Assert.Equal(new[] { "904:6", "906:6", "804", "912", "930:2", "805" }, game.Received);
		Assert.DoesNotContain(Screen(), l => l.StartsWith("button"));
	}
}
