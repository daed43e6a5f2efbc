// Loading jobs on the stand-in asset server (stubs/assets/): profile view, dressing room, battle load,
// opponents, appearance, pets, animations and the bundle cache.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Loading : IDisposable
{
	/// <summary>
	/// Used as the player's body in most battles and passed through as it stands.
	/// </summary>
	const string Sample = "armor(6#4098,6#4352,6#4104,6#4224,6#4112,6#4097,6#4100);head(0,0,8,152);skin()";

	static readonly string Url = Game.Url;

	/// <summary>Settings that these tests change, back to their defaults before and after each test.</summary>
	static void Defaults()
	{
		@params.LOAD_LIGHT_ARENA = false;
		@params.LIGHTMODE = false;
		@params.LOAD_ARMOR = true;
		@params.ADDITIONAL_ANIMATIONS = true;
		@params.ASSETS_CACHE_SIZE = 64 * 1024 * 1024;
	}

	public Loading()
	{
		Defaults();
	}

	public void Dispose()
	{
		Defaults();
	}

	/// <summary>A new start scene with an empty bundle cache, pointed at the asset server (or another folder).</summary>
	static Game Start(string prefs = null, string url = null)
	{
		// The cache is static, so a new one keeps bundles from an earlier test from being served.
		assets_downloader.assets = new assets_cache_with_priorities();
		return new Game(prefsFile: prefs).Run("1:200:" + (url ?? Url));
	}

	/// <summary>A copy of the asset server's files in a new folder, changed by the given step; its path with a trailing slash.</summary>
	static string AssetsCopy(Action<string> change)
	{
		// A random folder name keeps each copy apart, and the trailing slash lets the relative
		// paths below be appended directly.
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
		foreach (string file in Directory.GetFiles(Url, "*", SearchOption.AllDirectories))
		{
			// The relative path keeps subfolders, so characters/11/11.scenarios lands under the
			// same path in the copy.
			string to = dir + Path.GetRelativePath(Url, file);
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		// The change runs only after every file is copied, so deleting or editing touches the copy
		// and never stubs/assets.
		change(dir);
		return dir;
	}

	/// <summary>
	/// The stub bundles are text, so replacing a block of lines removes or adds a component entry.
	/// A from string that is not found leaves the file unchanged.
	/// </summary>
	static void Edit(string file, string from, string to) => File.WriteAllText(file, File.ReadAllText(file).Replace(from, to));

	static Game Battle(string body = Sample, string pet = "")
	{
		// The pet follows the last colon; with the default empty pet, the line ends in a colon.
		return Start().Run("2:402:12_1:10:1:" + body + ":" + pet).Finish();
	}

	static GameObject Find(string name) => GameObject.Find(name);

	/// <summary>
	/// Each segment is looked up under the one before it, for example bones, then weapon, then
	/// sword_6. Once a step is missing, the result stays null.
	/// </summary>
	static Transform Child(GameObject go, string path) => path.Split('/').Aggregate(go.transform, (t, n) => t ? t.Find(n) : null);

	/// <summary>
	/// GetComponent by name returns a plain Component, so the cast gives access to character's
	/// members.
	/// </summary>
	static character Char(GameObject go) => (character)go.GetComponent("character");

	static float Distance(GameObject a, Vector3 b) => Vector3.Distance(a.transform.position, b);

	[Fact]
	public void ProfileViewShowsTheCharacterAtTheInventoryCenterWithItsPet()
	{
		Game g = Battle();
		g.Clear();
		g.Run("3:400:20:5:1:armor(6#4097);head(3,152,8,152);skin(0,5,7):21:").Finish().Wait(6);
		// SkipWhile starts the list at the first 903:3, and the exact comparison rejects any extra
		// progress or loaded message.
		Assert.Equal(new[] { "903:3", "903:7", "903:5", "901", "903:" }, g.Received.SkipWhile(r => r != "903:3").ToArray());
		Assert.Contains("page <- unity_callback_loaded()", g.Player.Output);
		// The profile view unloads the arena, so 12_1 is gone.
		Assert.Null(Find("12_1"));
		Assert.NotNull(Find("inventory").GetComponent("inventory"));
		GameObject player = assets.player;
		// The name takes its number from the 400 line's second field, 5.
		Assert.Equal("user_5_character", player.name);
		Assert.True(Distance(player, Find("inventory_center").transform.position) < 0.01f);
		Assert.NotNull(Child(player, "bones/weapon/sword_6"));
		Assert.NotNull(Child(player, "bones/head/face"));
		GameObject pet = Char(player).pet;
		Assert.Equal("pet_player", pet.name);
		// The pet stands within 0.2 of the marker whose name begins with its id, 21.
		Assert.True(Distance(pet, Find("21_pet").transform.position) < 0.2f);
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void DressingRoomStripsShouldersAndHelmAndChangesTheHead()
	{
		Game g = Start().Run("2:401:20:5:1:armor(6#4128,6#4098,6#4097);head(0,0,8,152);skin()").Finish();
		inventory inv = (inventory)Find("inventory").GetComponent("inventory");
		Assert.Equal(2f, inv.scroll_max);
		Assert.Equal(0.8f, inv.cam_zoom_to_y_max);
		Assert.True(inv.cam_zoom_to_y_changed);
		GameObject player = assets.player;
		// the wheel moves the camera toward the character, at most scroll_max from where it began
		GameObject cam = Find("camera");
		Vector3 from = cam.transform.position;
		g.Run("@wheel 0.5");
		// Scrolling the wheel by 0.5 brings the camera 0.5 closer. A further 5 would go past the
		// limit, so the total movement stops at scroll_max, which is 2.
		Assert.Equal(Distance(player, from) - 0.5f, Distance(player, cam.transform.position), 3);
		g.Run("@wheel 5");
		Assert.Equal(2f, Distance(cam, from), 3);
		// The helm is not shown, while the sword and face remain; the hair stays off until the 112
		// lines set it.
		Assert.Null(player.transform.Find("helm_6"));
		Assert.NotNull(Child(player, "bones/weapon/sword_6"));
		Assert.NotNull(Child(player, "bones/head/face"));
		Assert.Null(player.transform.Find("hairs"));

		g.Run("3:112:phair:3", "4:112:chair:3", "5:112:nose:9").Finish();
		// The hair colour comes from the colour table, looked up by the id given, 3.
		Assert.Equal(assets.ColorById(3), player.transform.Find("hairs").renderer.material.color);
		Assert.NotNull(Child(player, "bones/head/face"));
		g.Run("6:112:pbeard:0").Finish();
		// pbeard with 0 removes the face under the head bone while the hair stays.
		Assert.Null(Child(player, "bones/head/face"));
		Assert.NotNull(player.transform.Find("hairs"));
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void BattleLoadsArenaHudAndPlayer()
	{
		Game g = Battle();
		// Six progress steps come before 901, and the empty 903 ends the list.
		Assert.Equal(new[] { "903:1", "903:2", "903:3", "903:4", "903:5", "903:6", "901", "903:" }, g.Received.Where(r => r.StartsWith("903:") || r == "901").ToArray());
		Assert.NotNull(Find("12_1").transform.Find("morefx(Clone)"));
		Assert.NotNull(((scene_parameters)assets.scene_parameters).MainLight);
		Assert.NotNull(Find("battle").GetComponent("battle_camera"));
		Assert.NotNull(Find("battle").GetComponent("battle_fx"));
		Assert.NotNull(Find("gui_battle").GetComponent("asset_gui_battle"));
		Assert.NotNull(assets.effects.Load("fx_ring"));
		Assert.NotNull(assets.effects.Load("sfx_react"));
		Assert.NotNull(assets.sounds.sounds_assets.Load("hit"));
		Assert.True(assets.scenarios_cache.ContainsKey("global_magic_power_ring_green_1"));
		// The player stands at height 100, at CHARACTERS_DISTANCE along z.
		Assert.True(Distance(assets.player, new Vector3(0, 100, @params.CHARACTERS_DISTANCE)) < 0.01f);
		Assert.False(@params.is_sputnik_battle);
		Assert.Empty(g.Errors);

		// files missing on a later load are reported, and the colors loaded before are kept
		string colors = assets.colors;
		// The copy lacks the colour list, the global scenarios and the opponent's scenarios.
		string dir = AssetsCopy(d => Array.ForEach(new[] { "colors.list", "global.scenarios", "11/11.scenarios" }, f => File.Delete(d + "characters/" + f)));
		// Only the folder changes; the battle is loaded again from the copy, and the opponent line
		// follows.
		g.Run("3:200:" + dir, "4:402:12_1:10:1:" + Sample, "#5:100:11:11:armor(4#2)").Finish();
		Assert.Contains("903:Error: can't load global scenarios file", g.Received);
		// The colours from the first load stay in assets.colors after the list goes missing.
		Assert.Equal(colors, assets.colors);
		Assert.Contains("902:Failed to load scenarios", g.Received);
	}

	[Fact]
	public void LightArenaLightModeAndSputnik()
	{
		// After 209:1 the arena loads as 12_1_0 without morefx, and the 403 load marks the battle
		// as a sputnik battle.
		Game g = Start().Run("2:209:1", "3:403:12_1:10:1:" + Sample).Finish();
		Assert.Null(Find("12_1"));
		Assert.Null(Find("12_1_0").transform.Find("morefx(Clone)"));
		Assert.True(@params.is_sputnik_battle);
		Assert.Contains("901", g.Received);

		// These are set directly before the second start so that it runs with light mode on;
		// Dispose restores both.
		@params.LOAD_LIGHT_ARENA = false;
		@params.LIGHTMODE = true;
		g = Start();
		g.Run("2:402:12_1:10:1:" + Sample).Finish();
		// In light mode the player gets model 0 with no bones.
		Assert.Equal("0", Char(assets.player).model_id);
		Assert.Null(assets.player.transform.Find("bones"));
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void OpponentLoadsFacingThePlayerAndPlaysOnstart()
	{
		Game g = Battle().Run("#3:100:11:11:armor(4#2,green)");
		GameObject roar = null;
		// Polls up to 150 frames of 1/30 s, which is five seconds, and stops as soon as an object
		// named One shot audio exists.
		for (int i = 0; i < 150 && !roar; i++)
		{
			g.Wait(1 / 30f);
			roar = Find("One shot audio");
		}
		Assert.NotNull(roar);
		g.Finish();
		// The order is exact: 904:3, then 800:11, then 906:3.
		Assert.Equal(new[] { "904:3", "800:11", "906:3" }, g.Received.SkipWhile(r => r != "904:3").ToArray());
		GameObject enemy = assets.enemy;
		Assert.Equal("user_11_character", enemy.name);
		// The opponent stands at z -1.3 and faces the player with a yaw of 0.
		Assert.True(Distance(enemy, new Vector3(0, 99.98f, -1.3f)) < 0.01f);
		Assert.Equal(0f, enemy.transform.eulerAngles.y, 2);
		// Split drops the suffix Unity adds to instanced material names, leaving plate.
		Assert.Equal("plate", ((character_parameters)Char(enemy).parameters).NPCBody.renderer.material.name.Split(' ')[0]);
		Assert.Equal("sounds", ((character_effects)Char(enemy).effects).localsounds.name);
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void LaterOpponentShowsTheGhostThenReplacesThePrevious()
	{
		Game g = Battle().Run("3:100:11:11:armor(4#2)").Finish();
		GameObject first = assets.enemy;
		g.Clear();
		g.Run("4:206:5", "5:600", "6:100:12:31:armor(4#1022)");
		bool ghostShown = false;
		// Polls up to 300 frames, which is ten seconds, until the new opponent is in place.
		// Meanwhile it notes whether the ghost ever stood at z -1.5.
		for (int i = 0; i < 300 && !(assets.enemy && assets.enemy.name == "user_12_character"); i++)
		{
			g.Wait(1 / 30f);
			ghostShown |= assets.enemy && assets.enemy.name == "user_12_ghost" && Distance(assets.enemy, new Vector3(0, 99.98f, -1.5f)) < 0.01f;
		}
		g.Finish();
		Assert.True(ghostShown);
		// The first opponent was destroyed, and the ghost is gone once the replacement has loaded.
		Assert.True(!first);
		Assert.Null(Find("user_12_ghost"));
		Assert.Equal(new[] { "801", "906:6", "906:5" }, g.Received.Where(r => r == "801" || r == "906:6" || r == "906:5").ToArray());
		Assert.NotNull(assets.enemy.GetComponent("maneken_impl"));
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void AppearanceWeaponArmourRingsAndSize()
	{
		Game g = Battle();
		GameObject player = assets.player;
		character_parameters p = (character_parameters)Char(player).parameters;
		Transform sword = Child(player, "bones/weapon/sword_6");
		// The sword sits 0.1 above its bone for model 1, while the female model in
		// WomanTranslateAndArmourOff gets 0.05.
		Assert.True(Vector3.Distance(new Vector3(0, 0.1f, 0), sword.localPosition) < 0.001f);
		Assert.NotNull(player.transform.Find("helm_6"));
		// The helm hides the head mesh and the hair.
		Assert.False(p.BodyHead.renderer.enabled);
		Assert.True(((character_body)Char(player).body).hairs_off);
		Assert.StartsWith("skin", player.transform.Find("torso_6").renderer.sharedMaterials[1].name);
		Assert.Equal("leather", player.transform.Find("boots_6").renderer.sharedMaterial.name);
		Assert.Equal(AnimationTypes.OneHanded, ((character_animations)player.GetComponent("character_animations")).type);
		Assert.Equal("sounds1", ((character_effects)Char(player).effects).localsounds.name);

		// The new armor has no sword, so the sword node goes and the torso shows. The later
		// entries add a ring and an aura effect, and size scales the player to 1.5.
		g.Run("3:101:10:armor(6#2,red,aura);size(1.5)").Finish();
		Assert.Null(Child(player, "bones/weapon/sword_6"));
		Assert.True(p.BodyTorso.renderer.enabled);
		Assert.Equal(1.5f, player.transform.localScale.x, 3);
		Assert.NotNull(Find("fx_ring(Clone)_ring"));
		Assert.NotNull(Find("local_fx_aura(Clone)_aura"));

		// ghost(1,0,0) swaps the body to the force-field material in that colour, red.
		g.Run("4:101:10:ghost(1,0,0)").Finish();
		Assert.Equal("ForceFieldMat", p.BodyTorso.renderer.sharedMaterial.name);
		Assert.Equal(new Color(1, 0, 0), p.BodyTorso.renderer.sharedMaterial.color);
		Assert.Empty(g.Errors);

		// hair and face removed with -2 come back when the same ones are asked for again
		g = Battle("armor(6#4097);head(3,3,8,152)");
		player = assets.player;
		// -2 removes the hair and the face; asking for 3 and 8 again below brings them back.
		g.Run("3:101:10:armor(6#4097);head(-2,3,-2,152)").Finish();
		Assert.Null(player.transform.Find("hairs"));
		Assert.Null(Child(player, "bones/head/face"));
		g.Run("4:101:10:armor(6#4097);head(3,3,8,152)").Finish();
		Assert.NotNull(player.transform.Find("hairs"));
		Assert.NotNull(Child(player, "bones/head/face"));
		Assert.Empty(g.Errors);

		// boots whose model file has no armor parameters keep the item's own
		string dir = AssetsCopy(d => Edit(d + "characters/1/armors/6_8m.unity3d", "  component armor_parameters\n    Armor = @6_8m/boots_6\n    ArmorType = boots\n", ""));
		g = Start(url: dir).Run("2:402:12_1:10:1:armor(6#4352,6#4097)").Finish();
		Assert.Equal("sounds1", ((character_effects)Char(assets.player).effects).localsounds.name);
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void WomanTranslateAndArmourOff()
	{
		Game g = Start().Run("2:402:12_1:10:2:armor(6#1)").Finish();
		// Model 2 holds the sword 0.05 above its bone, half of model 1's 0.1.
		Assert.True(Vector3.Distance(new Vector3(0, 0.05f, 0), Child(assets.player, "bones/weapon/sword_6").localPosition) < 0.001f);

		// After 208:1 the helm is left off and the head gets the force-field material, while the
		// sword stays and the pet gets its clips.
		g = Start().Run("2:208:1", "3:402:12_1:10:1:armor(6#3):21:armor(6#4098)").Finish().Wait(2);
		GameObject player = assets.player;
		Assert.True(Char(player).pet.animation.GetClipCount() > 0);
		Assert.Null(player.transform.Find("helm_6"));
		Assert.NotNull(Child(player, "bones/weapon/sword_6"));
		Assert.Equal("ForceFieldMat", ((character_parameters)Char(player).parameters).BodyHead.renderer.sharedMaterial.name);
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void PetJoinsStaysIsReplacedAndRemoved()
	{
		Game g = Battle("armor(6#1);pet_size(2)", "21").Wait(6);
		GameObject player = assets.player, pet = Char(player).pet;
		// pet_size(2) scales the pet to 2 and reaches the pet as size(2).
		Assert.Equal(2f, pet.transform.localScale.x, 3);
		Assert.True(Distance(pet, new Vector3(1.2f, 100, 0.9f)) < 0.2f);
		Assert.Equal("size(2)", ((character_pet)pet.GetComponent("character_pet")).loadparameters);

		g.Run("3:101:10:armor(6#1);pet_size(2):21").Finish().Wait(2);
		// Sending the same pet id keeps the same object.
		Assert.Same(pet, Char(player).pet);
		g.Run("4:101:10:armor(6#1):11").Finish().Wait(2);
		// A different id destroys the old pet and loads pet 11; id 0 below removes the pet.
		Assert.True(!pet);
		Assert.Equal("11", ((character_pet)Char(player).pet.GetComponent("character_pet")).model_id);
		g.Run("5:101:10:armor(6#1):0").Finish().Wait(2);
		Assert.True(!Char(player).pet);
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void AnimationPacksFollowTheWeaponAndIdleVaries()
	{
		Game g = Battle();
		Animation anim = assets.player.animation;
		Assert.NotNull(anim["slash"]);
		g.Run("3:101:10:armor(6#2)");
		// Polls up to 60 frames, which is two seconds, for a moment when old_idle is still playing
		// with more than one clip loaded, that is, during the swap.
		bool kept = false;
		for (int i = 0; i < 60 && !kept; i++)
		{
			g.Wait(1 / 30f);
			kept = anim.IsPlaying("old_idle") && anim.GetClipCount() > 1;
		}
		Assert.True(kept);
		g.Finish();
		// Once the swap ends, the old pack's slash and old_idle are gone and idle plays.
		Assert.Null(anim["slash"]);
		Assert.Null(anim["old_idle"]);
		Assert.True(anim.IsPlaying("idle"));

		g.Run("4:100:11:11:armor(4#2)").Finish();
		Animation enemy = assets.enemy.animation;
		bool varied = false;
		// Polls up to 40 times half a second, which is twenty seconds, for one of the other idles.
		for (int i = 0; i < 40 && !varied; i++)
		{
			g.Wait(0.5f);
			varied = enemy.IsPlaying("idle2") || enemy.IsPlaying("idle3");
		}
		Assert.True(varied);
		Assert.Empty(g.Errors);

		// a model whose own clips hold no idle still swaps in the weapon's pack
		string dir = AssetsCopy(d => Edit(d + "characters/1/1.unity3d", "  component Animation\n", "  component Animation\n    clip walk 1\n    clip roar 1\n"));
		g = Start(url: dir).Run("2:402:12_1:10:1:armor(6#4097)").Finish();
		Assert.NotNull(assets.player.animation["slash"]);
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void AdditionalAnimationsOffLoadsOnlyTheBattlePack()
	{
		// With the 207 line's 0, the opponent gets idle2 but not idle3, the pet still gets clips,
		// and model 31 still gets hit.
		Game g = Start().Run("2:207:0", "3:402:12_1:10:1:" + Sample + ":21").Finish().Run("#4:100:11:11:armor(4#2)").Finish();
		Assert.Contains("901", g.Received);
		Assert.NotNull(assets.enemy.animation["idle2"]);
		Assert.Null(assets.enemy.animation["idle3"]);
		Assert.True(Char(assets.player).pet.animation.GetClipCount() > 0);
		g.Run("5:100:12:31:armor(4#1022)").Finish();
		Assert.NotNull(assets.enemy.animation["hit"]);
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void CustomIdleNamesAreTheIdleOfTheFemaleModel()
	{
		Game g = Start().Run("2:402:12_1:10:2:" + Sample, "#3:100:11:11:armor(4#2)", "4:103:10:11:attack:2:0:-30", "5:103:11:10:attack:2:0:-10").Finish();
		Assert.Equal(new[] { "906:3", "906:4", "906:5" }, g.Received.Where(r => r.StartsWith("906")).ToArray());
		// After the attacks the player returns to stand, the custom idle name of the female model.
		Assert.Equal("stand", ((character_actions)assets.player.GetComponent("character_actions")).currentanimation);
		Assert.True(assets.player.animation.IsPlaying("stand"));
		Assert.Empty(g.Errors);
	}

	[Fact]
	public void BundleCacheServesTiersCompressesAndPreloads()
	{
		// The second start below uses the same prefs file, so what the first session recorded is
		// read again.
		string prefs = Path.GetTempFileName();
		Game g = Start(prefs).Run("2:402:12_1:10:1:" + Sample, "3:100:11:11:armor(4#2)").Finish();
		assets_downloader d = assets.downloader;
		// effects is not ready at once after its download starts, while characters/2/2 is.
		d.StartCoroutine(d.AssetDownload("effects", false));
		Assert.Null(d.GetDownloadedAsset("effects"));
		d.StartCoroutine(d.AssetDownload("characters/2/2", false));
		Assert.NotNull(d.GetDownloadedAsset("characters/2/2"));
		g.Wait(0.2f);
		var cache = assets_downloader.assets;
		// The opponent's model is held in the second tier, caches[1], and not in the first.
		Assert.NotNull(((assets_cache_array_simple)cache.caches[1]).GetAsset("characters/11/11"));
		Assert.Null(((assets_cache_array_simple)cache.caches[0]).GetAsset("characters/11/11"));

		int characters = ((assets_cache_array_simple)cache.caches[1]).AssetsTotalSize();
		int effects = (int)new FileInfo(Url + "effects.unity3d").Length;
		// With the character bytes C and the effects bytes E, the limit is C + E. After five
		// requests for effects, compression keeps effects and drops the rest, such as sounds.
		@params.ASSETS_CACHE_SIZE = characters + effects;
		for (int i = 0; i < 5; i++)
		{
			d.GetAsset("effects");
		}
		// After compression the total is C + E, and caches[1] still holds C.
		g.Run("@send CompressCache");
		Assert.Equal(characters + effects, cache.AssetsTotalSize());
		Assert.NotNull(d.GetAsset("effects"));
		Assert.Null(d.GetAsset("sounds"));
		Assert.Equal(characters, ((assets_cache_array_simple)cache.caches[1]).AssetsTotalSize());
		g.Run("@send UnloadAllAssets");
		// Unloading empties every tier.
		Assert.Equal(0, cache.AssetsTotalSize());

		// The new start preloads the last opponent's model 11 and its animation from what the
		// prefs recorded, and logs it.
		g = Start(prefs).Wait(0.05f).Run("@send AssetDownloadCached").Wait(0.5f);
		Assert.NotNull(assets.downloader.GetAsset("characters/11/11"));
		Assert.NotNull(assets.downloader.GetAsset("characters/11/animations/0_2"));
		Assert.Contains("Load last opponent model: 11", @params.log);
	}
}
