// Start, the page's message protocol and the settings commands, driven through the player's start scene.
using System.Linq;
using UnityEngine;
using Xunit;

public class Protocol
{
	/// <summary>Process start / finish of message ids and stats updates, in order.</summary>
	static string[] Processes(Game game)
	{
		return game.Received.Where(r => r.StartsWith("904:") || r.StartsWith("906:") || r.StartsWith("802:")).ToArray();
	}

	[Fact]
	public void StartTellsThePageCreatedThenReady()
	{
		Game game = new Game();
		var calls = game.Player.Output.Where(l => l.StartsWith("page <- unity_callback_created") || l == "page <- unity_receive(" + @params.UR_READY + ")").ToList();
		Assert.Equal(new[] { "page <- unity_callback_created()", "page <- unity_receive(900)" }, calls);
	}

	[Fact]
	public void QueuedMessagesRunInOrderAndImmediateOnesBesideThem()
	{
		// 609 holds the queue for half a game second; the queued 102 waits behind it, "!" does not.
		Game game = new Game().Run("1:609:30", "2:102:7", "!3:102:8", "msg:#4:102:7", "5:999:x", "6:102:7").Wait(0.2f);
		Assert.Equal(new[] { "904:3", "906:3" }, Processes(game));
		game.Finish();
		Assert.Equal(new[] { "904:3", "906:3", "904:2", "906:2", "904:4", "906:4", "904:6", "906:6" }, Processes(game));
		Assert.Empty(game.Errors);
	}

	[Fact]
	public void HeldMessageWaitsForItsIdToBeReleased()
	{
		// With nobody on the scene, a scenario finishes its id and releases what was held under it.
		Game game = new Game().Run("~7:102:9", "8:102:9").Finish();
		Assert.DoesNotContain("904:7", game.Received);
		game.Run("7:103:1:2:hit:2:10:20").Finish();
		Assert.Equal(new[] { "904:8", "906:8", "904:7", "802:1:10", "906:7", "904:7", "906:7" }, Processes(game));
	}

	[Fact]
	public void InternalMessagesQueueAsTheirNamesSay()
	{
		Game game = new Game();
		game.Clear();
		flash.messages.InternalMSG(@params.US_CHAR_RESURECT + ":7");
		flash.messages.InternalMSGWithMsgId("5", @params.US_CHAR_RESURECT + ":7");
		flash.messages.InternalImmMSG(@params.US_CHAR_RESURECT + ":7");
		Assert.Equal(new[] { "904:1", "906:1" }, game.Received);
		game.Finish();
		Assert.Equal(new[] { "904:1", "906:1", "904:5", "906:5" }, game.Received);
	}

	[Fact]
	public void SettingsSetWhatTheirHandlersSet()
	{
		Game game = new Game().Run("1:200:/srv/assets/", "2:202:2", "3:206:0.5", "4:205:en", "5:201:4", "6:203:2",
			"7:207:0", "8:208", "9:209:1", "10:210:0.25:0", "11:211:1", "12:204:3", "13:301").Finish();
		Assert.Equal("/srv/assets/", @params.url_assets);
		Assert.Equal(2.2f, @params.game_speed, 3);
		Assert.Equal(0.5f, Time.timeScale, 3);
		Assert.Equal("en", @params.LANGUAGE);
		Assert.Equal(QualityLevel.Beautiful, QualitySettings.currentLevel);
		Assert.True(((Behaviour)GameObject.Find("camera").GetComponent("GlowThresholdEffect")).enabled);
		Assert.Equal(2, @params.CAMERA_MODE);
		Assert.False(@params.ADDITIONAL_ANIMATIONS);
		Assert.True(@params.LOAD_ARMOR);
		Assert.True(@params.LOAD_LIGHT_ARENA);
		Assert.Equal(0.25f, assets.sounds.sound_volume);
		Assert.False(@params.SOUND_ENABLED);
		Assert.True(@params.DISPLAY_FPS);
		Assert.Empty(game.Errors);
		game.Run("14:201:11", "15:208:1", "16:207").Finish();
		Assert.False(((Behaviour)GameObject.Find("camera").GetComponent("GlowThresholdEffect")).enabled);
		Assert.False(@params.LOAD_ARMOR);
		Assert.True(@params.ADDITIONAL_ANIMATIONS);
		// Back to the defaults for the tests that follow.
		game.Run("17:202:1", "18:205:ru", "19:203:0", "20:209:0", "21:210:1:1", "22:211:0", "23:208:0").Finish();
	}
}
