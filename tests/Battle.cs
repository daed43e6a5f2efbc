// Battle jobs: attacks and reactions, the scenario language, pets and named effects, hp and life,
// the maneken opponent, berserk and stat indicators, each driven through the page protocol.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Battle : IDisposable
{
	/// <summary>
	/// Worked out once for the class; the trailing slash lets messages such as "1:200:" + Url use
	/// it as a folder prefix.
	/// </summary>
	static readonly string Url = FindAssets();

	/// <summary>
	/// Climbs from the test binaries' folder to the first ancestor that holds game.slnx and points
	/// into its stubs/assets; precondition: some ancestor folder holds that file.
	/// </summary>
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

	/// <summary>
	/// xUnit builds a new instance for each test and disposes it afterwards, so Defaults runs both
	/// before and after every test.
	/// </summary>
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
		// A new assets_cache_with_priorities goes into the static field before each fight, so no
		// fight shares one with an earlier test's fight.
		assets_downloader.assets = new assets_cache_with_priorities();
		// The first Run sends messages 1 to 3, and Finish lets them end before message 4 brings in
		// opponent 11. The pet id is the last field of message 2 and the opponent model is a field
		// of message 4.
		return new Game().Run("1:200:" + Url, "2:402:12_1:10:1:armor(6#4098,6#4097):" + pet, "3:107:1").Finish().Run("4:100:11:" + opponent + ":armor(4#2)").Finish();
	}

	/// <summary>
	/// Fetches the component by its type name and casts it; an absent component makes the cast give
	/// null rather than throw.
	/// </summary>
	static character Char(GameObject go) => (character)go.GetComponent("character");

	static character_actions Actions(GameObject go) => (character_actions)go.GetComponent("character_actions");

	/// <summary>Runs frames until the condition holds, at most the given seconds; false if it never did.</summary>
	static bool Until(Game g, Func<bool> condition, float seconds = 5)
	{
		// Checks at most seconds × 30 times with 1/30 s between checks, so the default 5 s gives
		// 150 checks. The check after the loop counts a condition that became true during the
		// final wait.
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
		// Unity names instantiated copies "<prefab>(Clone)", so this matches popups made from that
		// prefab; when there are several, the first in child order wins.
		var popup = fighter.GetComponentsInChildren(typeof(sfx_react)).Cast<sfx_react>().FirstOrDefault(s => s.name == name + "(Clone)");
		// UnityEngine.Object's bool conversion is false for null or destroyed objects, so a
		// destroyed popup also gives null.
		return popup ? popup.text : null;
	}

	static GameObject Fx(string name) => GameObject.Find(name);

	[Fact]
	public void AttackPlaysTheScenarioAndTheTargetReactsWithItsNumber()
	{
		Game g = Fight();
		GameObject player = assets.player, enemy = assets.enemy;
		// After this Clear, g.Received holds only the replies to the messages that follow.
		g.Clear();
		// Message 5's last two numbers, -30 and 10, show up as the "-30(10)" popup. The "~"
		// message for fighter 10 must give no reply while message 5 plays.
		g.Run("5:103:10:11:attack:2:0:-30:0:10", "~5:105:10:2:-3");
		Assert.True(Until(g, () => Actions(player).currentanimation == "attack"));
		// While the attack still plays, the "~" message has not yet given its 802:10:-3.
		Assert.DoesNotContain("802:10:-3", g.Received);
		Assert.True(Until(g, () => Popup(enemy, "sfx_react_dmg") != null));
		Assert.Equal("-30(10)", Popup(enemy, "sfx_react_dmg"));
		Assert.Equal("damage", Actions(enemy).currentanimation);
		g.Finish();
		// Takes the replies that end in ":5" or start with "802:", without duplicates. The
		// expected order is 904, 905, the target's 802:11:-30, then 906 for message 5, and only
		// after that the "~" message's 802:10:-3.
		Assert.Equal(new[] { "904:5", "905:5", "802:11:-30", "906:5", "802:10:-3" }, g.Received.Where(r => r.EndsWith(":5") || r.StartsWith("802:")).Distinct().ToArray());
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void ReactionBitsAndTheBlockFieldPickTheReactionAndItsPopup()
	{
		Game g = Fight();
		GameObject player = assets.player, enemy = assets.enemy;
		// The reaction bits after the skill name pick the outcome. 1 is a dodge, 6 with a trailing
		// block flag of 1 is a block, and 6 alone is damage. 32 gives a "+20" hp popup while the
		// target stays idle. The sfx_react_dmgf popup shows the bare number, with no bracket.
		var cases = new (string msg, GameObject target, string anim, string popup, string text)[] {
			("5:103:10:11:attack:1", enemy, "dodge", "sfx_react_dodge", ""),
			("6:103:10:11:attack:6:0:-5:0:0:1", enemy, "block", "sfx_react_dmgf", "-5"),
			("7:103:10:11:attack:6:0:-9", enemy, "damage", "sfx_react_dmgf", "-9"),
			("8:103:11:10:attack:32:0:20", player, "idle", "sfx_react_hp", "+20"),
		};
		foreach (var c in cases)
		{
			g.Run(c.msg);
			Assert.True(Until(g, () => Actions(c.target).currentanimation == c.anim), c.msg);
			Assert.True(Until(g, () => Popup(c.target, c.popup) != null), c.msg);
			Assert.Equal(c.text, Popup(c.target, c.popup));
			// Cases 2 and 3 both read sfx_react_dmgf, and Popup takes the first match, so the
			// pause after each case lets the older popup go before the next one is read.
			g.Finish().Wait(2);
		}
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void FatalHitKillsAndSinksTheTargetAndASelfHitQueuesItsDeath()
	{
		Game g = Fight();
		GameObject player = assets.player, enemy = assets.enemy;
		// Recorded so the test can measure how far the dead fighter sinks.
		float y = enemy.transform.Find("bones").position.y;
		// Bits 8 with -100 kill the enemy. Three more seconds let it sink 1.8 below its start,
		// which is compared to one decimal place.
		g.Run("5:103:10:11:attack:8:0:-100").Finish().Wait(3);
		Assert.True(Char(enemy).dead);
		Assert.True(Char(enemy).godown);
		Assert.Equal(y - 1.8f, enemy.transform.Find("bones").position.y, 1);
		Assert.False(Char(player).dead);

		// Fighter 10 targeting itself with bits 8 also dies, after Finish and one second.
		g.Run("6:103:10:10:drink:8:0:-20").Finish().Wait(1);
		Assert.True(Char(player).dead);
		Assert.True(Char(player).godown);
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void FightersOffTheSceneGetTheCastOrBuffVariantOrOnlyStats()
	{
		Game g = Fight();
		// Fighter 77 is not on the scene; the test expects the attack's effect in its "_cast"
		// variant.
		g.Run("5:103:10:77:attack:2:0:-10").Finish();
		Assert.NotNull(Fx("fx_default(Clone)_cast"));
		// A heal from off-scene fighter 77 on the enemy puts the "_buff" variant under the enemy's
		// transform.
		g.Run("6:103:77:11:heal:32:0:15").Finish();
		Assert.Equal(assets.enemy.transform, Fx("fx_ring(Clone)_heal_buff").transform.parent);
		g.Clear();
		// Between two off-scene fighters only the stats remain. The 5 after the bits comes back as
		// 802:77:5, and nothing is sent for 78.
		g.Run("7:103:77:78:attack:2:5:-10").Finish();
		Assert.Equal(new[] { "904:7", "802:77:5", "906:7" }, g.Received.ToArray());
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void QueuedMessagesWaitForScenariosAndImmediateOnesForTheActorsIdle()
	{
		Game g = Fight();
		GameObject player = assets.player, enemy = assets.enemy;
		// Message 5 carries the "!" mark; message 6 is the enemy's attack on the player.
		g.Run("!5:103:10:11:attack:2:0:-30", "6:103:11:10:attack:2:0:-10");
		// By the time the enemy attacks, the player is still idle, yet message 5's 802:11:-30 has
		// already arrived.
		Assert.True(Until(g, () => Actions(enemy).currentanimation == "attack"));
		Assert.Equal("idle", Actions(player).currentanimation);
		Assert.Contains("802:11:-30", g.Received);
		g.Finish();

		g.Run("7:103:10:11:attack:2:0:-7");
		Assert.True(Until(g, () => Actions(player).currentanimation == "attack"));
		// Sent while message 7's attack plays. The test expects its 802:11:-5 to come more than
		// 0.6 s after the -7 reply, but within 5 s.
		g.Run("!8:103:10:11:attack:2:0:-5");
		Assert.True(Until(g, () => g.Received.Contains("802:11:-7")));
		Assert.False(Until(g, () => g.Received.Contains("802:11:-5"), 0.6f));
		Assert.True(Until(g, () => g.Received.Contains("802:11:-5")));
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void WithoutAdditionalAnimationsTheVariantsFallBackToTheirBase()
	{
		Game g = Fight();
		// With the flag on, attack_force makes both the _force and the _left effects.
		g.Run("5:103:10:11:attack_force:6:0:-1").Finish();
		Assert.NotNull(Fx("fx_default(Clone)_force"));
		Assert.NotNull(Fx("fx_default(Clone)_left"));
		// 207:0 goes first; Defaults sets ADDITIONAL_ANIMATIONS back to true after the test.
		g.Run("6:207:0", "7:103:10:11:attack_force:2:0:-1").Finish();
		// There is still one of each, so the second attack_force, sent after 207:0, made neither
		// variant.
		Assert.Single(GameObject.FindObjectsOfType(typeof(GameObject)), o => o.name == "fx_default(Clone)_force");
		Assert.Single(GameObject.FindObjectsOfType(typeof(GameObject)), o => o.name == "fx_default(Clone)_left");
		Assert.Empty(g.Errors);
	}

	/// <summary>
	/// Counts every live GameObject with exactly that name, where Find stops at the first.
	/// </summary>
	static int Count(string name) => GameObject.FindObjectsOfType(typeof(GameObject)).Count(o => o.name == name);

	[Fact]
	public void ConditionsRandomGroupsNestedScenariosAndBreakSteerAScript()
	{
		Game g = Fight();
		// lang_flow's effect names show which branches ran. _after appears once the nested part
		// has passed, and _sub exists once before Finish and twice after it. Two "log: GC = "
		// lines go to the player's output.
		g.Run("5:103:10:11:lang_flow:2");
		Assert.True(Until(g, () => Fx("fx_default(Clone)_after")));
		Assert.Equal(1, Count("fx_default(Clone)_sub"));
		g.Finish().Wait(1);
		Assert.Equal(2, Count("fx_default(Clone)_sub"));
		Assert.Equal(2, g.Player.Output.Count(l => l.StartsWith("log: GC = ")));
		// Each suffix names an effect that only its own branch creates, so a branch counts as
		// taken when its effect exists and as skipped when it does not.
		foreach (string taken in new[] { "dmg", "weapon", "r1" })
		{
			Assert.NotNull(Fx("fx_default(Clone)_" + taken));
		}
		foreach (string skipped in new[] { "notdmg", "notweapon", "r2", "r3", "never" })
		{
			Assert.Null(Fx("fx_default(Clone)_" + skipped));
		}
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void CameraLinesGlideSlowAndShakeTheCameraTurnedByTheArena()
	{
		Game g = Fight();
		Transform cam = GameObject.Find("camera").transform, enemy = assets.enemy.transform;
		Vector3 home = cam.position, head = Char(assets.enemy).effects.BodyPart("pos_head").position;
		// Builds the expected camera point: half a unit up and one back from the enemy, turned 90°
		// about y, added to the head. For example, an enemy facing +z gives d = (0, 0.5, -1),
		// which turns to (-1, 0.5, 0).
		Vector3 d = enemy.up * 0.5f - enemy.forward;
		Vector3 point = head + new Vector3(d.z, d.y, -d.x);
		g.Run("5:103:10:11:lang_cam:2").Wait(0.2f);
		// At 0.2 s the camera is still gliding and has not reached the point.
		Assert.True(Vector3.Distance(cam.position, point) > 0.1f);
		Assert.True(Until(g, () => Vector3.Distance(cam.position, point) < 0.001f));
		// The head lies on the camera's forward ray at the head's distance, so the camera is aimed
		// at it.
		Assert.True(Vector3.Distance(head, cam.position + cam.forward * Vector3.Distance(head, cam.position)) < 0.001f);
		// Slow motion brings timeScale to half the game speed. The shake then moves the camera
		// more than 0.02 off the point within 0.3 s.
		Assert.True(Until(g, () => Time.timeScale == 0.5f * @params.game_speed));
		Assert.True(Until(g, () => Vector3.Distance(cam.position, point) > 0.02f, 0.3f));
		Assert.Contains("920:2", g.Received);
		Assert.True(Until(g, () => Time.timeScale == 0.5f));
		g.Finish();
		// Finish restores the game speed and the camera's start position. The path gizmo keeps the
		// two points, the glide point and then home.
		Assert.Equal(@params.game_speed, Time.timeScale);
		Assert.Equal(home, cam.position);
		Assert.Equal(new object[] { point, home }, ((cameramove_path_gizmos)cam.GetComponent("cameramove_path_gizmos")).points.Cast<object>().ToArray());
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void EffectLinesPlaceTurnAndRemoveEffectsSoundAndFadeTheArenaLight()
	{
		Game g = Fight();
		GameObject player = assets.player;
		Light light = ((scene_parameters)assets.scene_parameters).MainLight;
		g.Run("5:103:10:11:lang_fx:2");
		Assert.True(Until(g, () => Fx("fx_ring(Clone)_9")));
		Transform ring = Fx("fx_ring(Clone)_9").transform;
		// The ring sits at the player's head plus one unit up, turned 90° from the player's yaw
		// (checked to two decimals).
		Assert.Equal(Char(player).effects.BodyPart("pos_head").position + new Vector3(0, 1, 0), ring.position);
		Assert.Equal(player.transform.eulerAngles.y + 90, ring.eulerAngles.y, 2);
		Assert.True(((character_scenarios)Char(player).scenarios).weapon_trail);
		Assert.True(Until(g, () => Fx("One shot audio")));
		// The arena light fades to 0 and then back to 1.2.
		Assert.True(Until(g, () => light.intensity == 0));
		Assert.True(Until(g, () => light.intensity == 1.2f));
		g.Finish();
		// The ring is destroyed by Finish, so its bool conversion is false.
		Assert.True(!ring);
		Assert.False(((character_scenarios)Char(player).scenarios).weapon_trail);
		// The berserk blood goes into the sword's second material slot and the torso's last one.
		Assert.Same(assets.berserk_blood, funcs.FindChildByName(player.transform, "sword_6").renderer.sharedMaterials[1]);
		Assert.Same(assets.berserk_blood, player.transform.Find("torso").renderer.sharedMaterials.Last());
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void BodyLinesAnimateStepMoveTurnGrowAndHideTheFighter()
	{
		Game g = Fight();
		GameObject player = assets.player;
		Transform t = player.transform;
		// stepped is the player's position turned 30° about arena_center. For example, an offset
		// of (0, 0, 4) becomes (2, 0, 3.464).
		Vector3 center = GameObject.Find("arena_center").transform.position, d = t.position - center;
		float cos = (float)Math.Cos(Math.PI / 6), sin = (float)Math.Sin(Math.PI / 6);
		Vector3 stepped = center + new Vector3(d.x * cos + d.z * sin, d.y, d.z * cos - d.x * sin);
		g.Run("5:103:10:11:lang_body:2:55");
		// The lang_body clip plays as a "__play_part__attack_0_18_" part at speed 2.
		Assert.True(Until(g, () => Actions(player).currentanimation.StartsWith("__play_part__attack_0_18_")));
		Assert.Equal(2f, player.animation[Actions(player).currentanimation].speed);
		Assert.True(Until(g, () => Actions(player).currentanimation == "step"));
		Assert.True(Until(g, () => Vector3.Distance(t.position, stepped) < 0.001f));
		// Forward and yaw are read after the step. The next move goes one unit along this forward,
		// and the final turn is measured from this yaw.
		Vector3 forward = t.forward;
		float yaw = t.eulerAngles.y;
		Assert.True(Until(g, () => Vector3.Distance(t.position, stepped + forward) < 0.001f));
		g.Finish();
		// After Finish the yaw is up 90 (modulo 360) and the scale is 1.5. The 55 after the bits
		// comes back as 802:10:55, and the _foe effect stands at the enemy. The weapon child is
		// gone, and the fighter is hidden with every renderer off.
		Assert.Equal((yaw + 90) % 360, t.eulerAngles.y, 2);
		Assert.Equal(1.5f, t.localScale.x, 3);
		Assert.Contains("802:10:55", g.Received);
		Assert.Equal(assets.enemy.transform.position, Fx("fx_default(Clone)_foe").transform.position);
		Assert.Null(funcs.FindChildByName(t, "weapon"));
		Assert.True(Char(player).hided);
		Assert.All(player.GetComponentsInChildren(typeof(Renderer)), r => Assert.False(((Renderer)r).enabled));
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void PetActionsAndNamedEffectsPlayOnTheirFighter()
	{
		Game g = Fight("21").Wait(3);
		GameObject player = assets.player, pet = Char(player).pet;
		var p = (character_pet)pet.GetComponent("character_pet");
		// Type 104 makes the pet, not the player, play the attack.
		g.Run("5:104:10:11:attack:2");
		Assert.True(Until(g, () => Actions(pet).currentanimation == "attack"));
		Assert.Equal(3f, p.walk_speed);
		Assert.Equal(new[] { 2f, 0f, 1f }, new[] { p.offset_x, p.offset_y, p.offset_z });
		g.Finish().Wait(3);
		// The offsets (2, 0, 1) put the pet at the player's local point (-2, 0, 1), within 0.1.
		Assert.True(Vector3.Distance(pet.transform.position, player.transform.TransformPoint(-2, 0, 1)) < 0.1f);

		g.Clear();
		// 111 on fighter 10 plays on its pet, and 110 on fighter 11 plays the buff variant on the
		// enemy. The messages for 99, an empty name and 111 on fighter 11 are also sent; each of
		// the five gives only its 904 and 906 replies.
		g.Run("6:111:10:heal", "7:110:11:heal:1", "8:110:99:heal", "9:110:10:", "10:111:11:heal").Finish();
		Assert.Equal(pet.transform, Fx("fx_ring(Clone)_heal").transform.parent);
		Assert.Equal(assets.enemy.transform, Fx("fx_ring(Clone)_heal_buff").transform.parent);
		Assert.Equal(new[] { "904:6", "906:6", "904:7", "906:7", "904:8", "906:8", "904:9", "906:9", "904:10", "906:10" }, g.Received.ToArray());
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void InventoryLinesPlaceThePersonAndThePet()
	{
		// A type 400 scene with pet 21, set up without the arena fight.
		Game g = new Game().Run("1:200:" + Url, "2:400:20:5:1:armor(6#4097):21:").Finish().Wait(3);
		GameObject player = assets.player, pet = Char(player).pet;
		Vector3 at = player.transform.position;
		// pose moves the person 0.5 along z. pet_pose sets offset_x to 1, which places the pet at
		// the player's local point (1, 0, 1).
		g.Run("3:110:5:pose", "4:111:5:pet_pose").Finish().Wait(3);
		Assert.Equal(at + new Vector3(0, 0, 0.5f), player.transform.position);
		Assert.Equal(1f, ((character_pet)pet.GetComponent("character_pet")).offset_x);
		Assert.True(Vector3.Distance(pet.transform.position, player.transform.TransformPoint(1, 0, 1)) < 0.1f);
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void CharHpPlaysDeathOrBlockOrShowsTheNumberAndUnknownFightersFinish()
	{
		// With no fight, fighter 10 is unknown, yet types 105 and 102 for it still end with 904
		// and 906.
		Game g = new Game().Run("1:200:" + Url, "2:105:10:2:-5", "3:102:10").Finish();
		// Keeps the replies that start with "90" and have four or five characters, which here are
		// just those pairs.
		Assert.Equal(new[] { "904:2", "906:2", "904:3", "906:3" }, g.Received.Where(r => r.StartsWith("90") && r.Length > 3 && r.Length < 6).ToArray());

		g = Fight();
		GameObject player = assets.player, enemy = assets.enemy;
		g.Clear();
		// The -3 and the trailing 4 make the "-3(4)" popup.
		g.Run("5:105:10:2:-3:0:4");
		Assert.True(Until(g, () => Popup(player, "sfx_react_dmg") != null));
		Assert.Equal("-3(4)", Popup(player, "sfx_react_dmg"));
		// A trailing block flag of 1 plays the block.
		g.Run("6:105:10:2:-7:0:0:1");
		Assert.True(Until(g, () => Actions(player).currentanimation == "block"));
		// Bits 8 with -40 kill the enemy.
		g.Run("7:105:11:8:-40").Finish();
		Assert.True(Char(enemy).dead);
		g.Run("8:105:11:8:-1").Finish();
		// Message 5 ends at once, and its 802:10:-3 comes only after 904:6. Messages 6 and 7 each
		// send 904 twice and send their 802 both before and after 905. Message 8, on the dead
		// enemy, ends first and sends 802:11:-1 after its 906.
		Assert.Equal("904:5 906:5 904:6 802:10:-3 904:6 802:10:-7 905:6 802:10:-7 906:6 904:7 904:7 802:11:-40 905:7 802:11:-40 906:7 904:8 906:8 802:11:-1", string.Join(" ", g.Received));
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void ResurrectionClearsTheDeadFlagThenPlaysOnresurect()
	{
		Game g = Fight();
		GameObject enemy = assets.enemy;
		g.Run("5:105:11:8:-40").Finish();
		Assert.True(Char(enemy).dead);
		// Type 102 on the dead enemy clears dead before the resurect effect appears. The effect
		// then sits under the enemy's transform.
		g.Run("6:102:11");
		Assert.True(Until(g, () => !Char(enemy).dead));
		Assert.Null(Fx("fx_ring(Clone)_resurect"));
		Assert.True(Until(g, () => Fx("fx_ring(Clone)_resurect")));
		Assert.Equal(enemy.transform, Fx("fx_ring(Clone)_resurect").transform.parent);
		Assert.True(Until(g, () => Actions(enemy).currentanimation == "idle"));
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void PlayerHpPulsesTheBloodMaskBelow031AndRampsTheColourAtZero()
	{
		Game g = Fight();
		GUITexture mask = GameObject.Find("fx2d_screenmask").guiTexture;
		var colour = (ColorCorrectionEffect)GameObject.Find("camera").GetComponent("ColorCorrectionEffect");
		// With 0.5 from type 106, a hit leaves the blood mask off.
		g.Run("5:106:0.5", "6:105:10:2:-3").Finish().Wait(0.5f);
		Assert.False(mask.enabled);
		// At 0.2 the mask shows with red 0.3, and its alpha changes over the next half second.
		g.Run("7:106:0.2", "8:105:10:2:-3").Finish().Wait(0.5f);
		Assert.True(mask.enabled);
		Assert.Equal(0.3f, mask.color.r, 3);
		float alpha = mask.color.a;
		g.Wait(0.5f);
		Assert.NotEqual(alpha, mask.color.a);
		Assert.False(colour.enabled);
		// At 0, a bits-8 hit turns the mask off. The colour correction then ramps red up and green
		// and blue down.
		g.Run("9:106:0", "10:105:10:8:-1").Finish().Wait(1);
		Assert.False(mask.enabled);
		Assert.True(colour.enabled);
		Assert.True(colour.rampOffsetR > 0 && colour.rampOffsetG < 0 && colour.rampOffsetB < 0);
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void ManekenShowsTheHpStageFrameNeverStepsBackAndPlaysTheStageScenario()
	{
		Game g = Fight(opponent: "31");
		var dummy = (maneken_impl)assets.enemy.GetComponent("maneken_impl");
		// frame_no starts at -1, before any stage.
		Assert.Equal(-1f, dummy.frame_no);
		// Type 107 with 0.5, followed by a hit, gives frame 1 and one _stage2 effect.
		g.Run("5:107:0.5", "6:103:10:11:attack:2:0:-30").Finish().Wait(0.5f);
		Assert.Equal(1f, dummy.frame_no);
		Assert.Equal(1, Count("fx_default(Clone)_stage2"));
		// At 0.2 the frame is 2 and a _stage3 effect appears.
		g.Run("7:107:0.2", "8:103:10:11:attack:2:0:-30").Finish().Wait(0.5f);
		Assert.Equal(2f, dummy.frame_no);
		Assert.Equal(1, Count("fx_default(Clone)_stage3"));
		// Back at 0.5, the frame stays 2 and no second _stage2 effect is made.
		g.Run("9:107:0.5", "10:103:10:11:attack:2:0:-30").Finish().Wait(0.5f);
		Assert.Equal(2f, dummy.frame_no);
		Assert.Equal(1, Count("fx_default(Clone)_stage2"));
		// At 0, a bits-8 -50 hit shows the bare "-50" popup and ends on frame 3.
		g.Run("11:107:0", "12:103:10:11:attack:8:0:-50");
		Assert.True(Until(g, () => Popup(assets.enemy, "sfx_react_dmg") == "-50"));
		g.Finish().Wait(0.5f);
		Assert.Equal(3f, dummy.frame_no);
		// full health again keeps the last stage's pose
		AnimationState hit = assets.enemy.animation["hit"];
		float pose = hit.time;
		g.Run("13:107:1", "14:103:10:11:attack:2:0:-30").Finish().Wait(0.5f);
		Assert.Equal(3f, dummy.frame_no);
		Assert.Equal(pose, hit.time);
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void BerserkBloodsTheWeaponThenTheBodyAndGrowsTheFighterOnce()
	{
		assets_downloader.assets = new assets_cache_with_priorities();
		Game g = new Game().Run("1:200:" + Url, "2:402:12_1:10:1:armor(6#4098,6#4097)").Finish();
		// "!3:108:11:2" is sent before message 4 brings in fighter 11, yet the enemy's body ends
		// up with the blood material last.
		g.Run("!3:108:11:2", "4:100:11:11:armor(4#2)", "5:103:11:10:attack:2:0:-5").Finish();
		GameObject player = assets.player, enemy = assets.enemy;
		Assert.Same(assets.berserk_blood, enemy.transform.Find("body").renderer.sharedMaterials.Last());
		Renderer sword = funcs.FindChildByName(player.transform, "sword_6").renderer, torso = player.transform.Find("torso").renderer;
		// Level 1 bloods only the sword's second slot; the torso keeps a single material.
		g.Run("6:108:10:1", "6:103:10:11:attack:2:0:-5").Finish();
		Assert.Same(assets.berserk_blood, sword.sharedMaterials[1]);
		Assert.Single(torso.sharedMaterials);
		// Level 3 bloods the torso and scales the fighter to 1.2.
		g.Run("7:108:10:3", "8:103:10:11:attack:2:0:-5").Finish().Wait(1);
		Assert.Same(assets.berserk_blood, torso.sharedMaterials.Last());
		Assert.Equal(1.2f, player.transform.localScale.x, 3);
		g.Run("9:103:10:11:attack:2:0:-5");
		// A further attack adds no activity_scale within 3 s, so the growth happens only once.
		Assert.False(Until(g, () => player.GetComponent(typeof(activity_scale)), 3));
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void StatIndicatorsAppearApartSignedAndTiltedAlternately()
	{
		Game g = Fight();
		GameObject player = assets.player;
		// Stat indices 0, 1 and 4 show as the DEF, DEX and VIT popups, each with a sign.
		g.Run("5:109:10:0:5", "6:109:10:1:-3", "7:109:10:4:7");
		Assert.True(Until(g, () => Popup(player, "sfx_react_buf_DEF") != null));
		float shown = Time.time;
		Assert.Equal("+5", Popup(player, "sfx_react_buf_DEF"));
		Assert.True(Until(g, () => Popup(player, "sfx_react_buf_DEX") != null));
		// DEX appears at least 0.43 s after DEF.
		Assert.True(Time.time - shown >= 0.43f);
		Assert.Equal("-3", Popup(player, "sfx_react_buf_DEX"));
		Assert.True(Until(g, () => Popup(player, "sfx_react_buf_VIT") != null));
		Assert.Equal("+7", Popup(player, "sfx_react_buf_VIT"));
		// Each translating popup's tan, divided by tan 15° and rounded, is ±1: +, -, + in child
		// order.
		float tan = (float)Math.Tan(Math.PI / 12);
		var tilts = player.GetComponentsInChildren(typeof(sfx_react)).Cast<sfx_react>().Where(s => s.do_translate).Select(s => Math.Round(s.tan / tan, 3));
		Assert.Equal(new[] { 1.0, -1.0, 1.0 }, tilts.ToArray());
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void SampledAnimationHoldsTheIdleUntilItsRangeEnds()
	{
		Game g = Fight();
		GameObject player = assets.player;
		// Adds a sampled attack to the player directly, without a message.
		activity_sample_animation.Add(player, 2, 0, 0.5f, player, "attack");
		g.Wait(0.2f);
		Assert.Equal("attack", Actions(player).currentanimation);
		Assert.True(Actions(player).dont_idle);
		// The attack is sampled, not played. currentanimation says attack, but no clip is playing,
		// and dont_idle keeps the idle from starting.
		Assert.False(player.animation.isPlaying);
		g.Wait(0.2f);
		// By 0.4 s the component has removed itself and cleared dont_idle, and the idle returns.
		Assert.False(Actions(player).dont_idle);
		Assert.Null(player.GetComponent(typeof(activity_sample_animation)));
		Assert.True(Until(g, () => Actions(player).currentanimation == "idle"));
		Assert.Empty(g.Errors);
	}
}
