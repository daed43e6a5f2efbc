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
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "game.slnx"))) root = Path.GetDirectoryName(root);
		server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:80/");
		server.Start();
		Task.Run(async () => {
			while (true)
			{
				HttpListenerContext c = await server.GetContextAsync();
				string file = Path.Combine(root, "stubs", "assets", c.Request.Url.AbsolutePath.TrimStart('/'));
				if (File.Exists(file)) c.Response.OutputStream.Write(File.ReadAllBytes(file));
				else c.Response.StatusCode = 404;
				c.Response.Close();
			}
		});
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
}
