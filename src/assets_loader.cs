/*
 * Coroutines that download asset bundles through the downloader held on the shared `assets`
 * holder, build scenes, effects, sounds, GUI, characters and pets from them, and store the results
 * back on `assets`. Every member of the downloaded objects is reached late-bound through the Boo
 * and UnityScript runtime services, so a misspelt member or component name fails only when that
 * call runs. LoadCharacter is the main flow. It picks the player or enemy role and, on loads after
 * the first, shows a placeholder ghost while the real model downloads. It parks the model out of
 * view, waits for scenarios to stop, then registers the model, plays its scenarios and starts
 * LoadPet without waiting. The two private fields are shared between overlapping LoadCharacter and
 * ShowGhost runs.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class assets_loader : MonoBehaviour
{
	/// <summary>
	/// Count of characters shown so far. It is incremented only while below 2, so it stops at 2. At
	/// 0 no ghost is made, and at 2 or more characters and ghosts play "onshow".
	/// </summary>
	private int character_loadings = 0;
	/// <summary>
	/// Set by ShowGhost when its timer starts and cleared by LoadCharacter once a real model is
	/// shown. One field serves every pending ghost, so showing any character cancels all ghost
	/// swaps waiting at that moment.
	/// </summary>
	private bool showghost = false;
	
	/// <summary>
	/// Downloads the scene bundle "scenes/&lt;id&gt;", instantiates it at y=100, records its
	/// scene_parameters component and, when that component has a MoreFx object, instantiates and
	/// parents that object to the scene.
	/// </summary>
	public IEnumerator LoadArena( string id )
	{
		funcs.Print( "LoadArena " + @params.LOAD_LIGHT_ARENA + " " + id );
		// A light arena is the "_0" variant of the scene, which LoadArena2 loads.
		if( @params.LOAD_LIGHT_ARENA )
		{
			// The early yield break keeps the full-scene path below from running as well.
			yield return StartCoroutine( LoadArena2( id ) );
			yield break;
		}
		var sid = "scenes/" + id;
		// AssetCreate has to come after this yield, because it instantiates from the bundle that
		// AssetDownload fetches.
		yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownload",  new object[]{  sid, false }, typeof(MonoBehaviour));
		var scene = (UnityEngine.Object) UnityRuntimeServices.Invoke(assets.downloader, "AssetCreate",  new object[]{  sid }, typeof(MonoBehaviour));
		if( scene )
		{
			funcs.Print( "Loaded Arena" );
			var p = new Vector3( 0, 100, 0 );
			object scene_transform;
			// The transform is read into an object, its position is set, and
			// PropagateValueTypeChanges writes the member back, as late binding cannot tell
			// whether it holds a value-type copy.
			Boo.Lang.Runtime.RuntimeServices.SetProperty(scene_transform=RuntimeServices.GetProperty(scene, "transform"), "position", p );
			UnityScript.Lang.UnityRuntimeServices.PropagateValueTypeChanges(new UnityScript.Lang.UnityRuntimeServices.ValueTypeChange[]{ new UnityScript.Lang.UnityRuntimeServices.MemberValueTypeChange(scene, "transform", scene_transform ) });
			// GetComponent by string name. The stored value is whatever it returns, including
			// nothing when the scene lacks that component.
			assets.scene_parameters = UnityRuntimeServices.Invoke(scene, "GetComponent",  new object[]{  "scene_parameters" }, typeof(MonoBehaviour));
		}
		if( scene && ! @params.LOAD_LIGHT_ARENA )
		{
			var scene_params = UnityRuntimeServices.Invoke(scene, "GetComponent",  new object[]{  "scene_parameters" }, typeof(MonoBehaviour));
			funcs.Print( "LoadArena gf" );
			if( RuntimeServices.ToBool( RuntimeServices.GetProperty(scene_params, "MoreFx") ) )
			{
				// Parenting the instantiated effects to the scene transform makes them move, and
				// be destroyed, together with the scene.
				var more_fx = UnityEngine.Object.Instantiate( (UnityEngine.Object) RuntimeServices.Coerce(RuntimeServices.GetProperty(scene_params, "MoreFx"), typeof(UnityEngine.Object)) );
				object more_fx_transform;
				object scene_transform = RuntimeServices.GetProperty(scene, "transform");
				Boo.Lang.Runtime.RuntimeServices.SetProperty(more_fx_transform=RuntimeServices.GetProperty(more_fx, "transform"), "parent", scene_transform);
				UnityScript.Lang.UnityRuntimeServices.PropagateValueTypeChanges(new UnityScript.Lang.UnityRuntimeServices.ValueTypeChange[]{ new UnityScript.Lang.UnityRuntimeServices.MemberValueTypeChange(more_fx, "transform", more_fx_transform ) });
			}
		}
	}
	
	/// <summary>
	/// Same download and placement as LoadArena, without the MoreFx step, but it reports a failed
	/// load through flash.Progress.
	/// </summary>
	public IEnumerator LoadArena2( string id )
	{
		var original_id = id;
		// With the light flag, "arena1" becomes "scenes/arena1_0"; otherwise the path is
		// "scenes/arena1".
		if (@params.LOAD_LIGHT_ARENA){
			id = id + "_0";
		}
		Debug.Log( "LoadArena " + @params.LOAD_LIGHT_ARENA + " " + id );
		var sid = "scenes/" + id;
		yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownload",  new object[]{  sid, false }, typeof(MonoBehaviour));
		var scene = (UnityEngine.Object) UnityRuntimeServices.Invoke(assets.downloader, "AssetCreate",  new object[]{  sid }, typeof(MonoBehaviour));
		if( scene )
		{
			var p = new Vector3( 0, 100, 0 );
			object scene_transform;
			Boo.Lang.Runtime.RuntimeServices.SetProperty(scene_transform=RuntimeServices.GetProperty(scene, "transform"), "position", p );
			UnityScript.Lang.UnityRuntimeServices.PropagateValueTypeChanges(new UnityScript.Lang.UnityRuntimeServices.ValueTypeChange[]{ new UnityScript.Lang.UnityRuntimeServices.MemberValueTypeChange(scene, "transform", scene_transform ) });
			assets.scene_parameters = UnityRuntimeServices.Invoke(scene, "GetComponent",  new object[]{  "scene_parameters" }, typeof(MonoBehaviour));
		}
		else
			flash.Progress( "Error: can't load scene file" );
	}
	
	/// <summary>
	/// Instantiates an inventory scene without moving it or recording scene_parameters; only its
	/// MoreFx object is added, and only when the light flag is off.
	/// </summary>
	public IEnumerator LoadInventoryScene( string scene_id)
	{
		var sid = "scenes/" + scene_id;
		yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownload",  new object[]{  sid, false }, typeof(MonoBehaviour));
		var scene = (UnityEngine.Object) UnityRuntimeServices.Invoke(assets.downloader, "AssetCreate",  new object[]{  sid }, typeof(MonoBehaviour));
		if( scene && ! @params.LOAD_LIGHT_ARENA )
		{
			var scene_params = UnityRuntimeServices.Invoke(scene, "GetComponent",  new object[]{  "scene_parameters" }, typeof(MonoBehaviour));
			if( RuntimeServices.ToBool( RuntimeServices.GetProperty(scene_params, "MoreFx") ) )
			{
				var more_fx = UnityEngine.Object.Instantiate( (UnityEngine.Object) RuntimeServices.Coerce(RuntimeServices.GetProperty(scene_params, "MoreFx"), typeof(UnityEngine.Object)) );
				// Logs the effects position before parenting, when it is still in world space as
				// instantiated.
				Debug.Log(RuntimeServices.GetProperty(RuntimeServices.GetProperty(more_fx, "transform"), "position"));
				object more_fx_transform;
				object scene_transform = RuntimeServices.GetProperty(scene, "transform");
				Boo.Lang.Runtime.RuntimeServices.SetProperty(more_fx_transform=RuntimeServices.GetProperty(more_fx, "transform"), "parent", scene_transform);
				UnityScript.Lang.UnityRuntimeServices.PropagateValueTypeChanges(new UnityScript.Lang.UnityRuntimeServices.ValueTypeChange[]{ new UnityScript.Lang.UnityRuntimeServices.MemberValueTypeChange(more_fx, "transform", more_fx_transform ) });
			}
		}
	}
	
	/// <summary>
	/// Fetches both effect bundles in one AssetsDownload call and then reads each bundle
	/// separately.
	/// </summary>
	public IEnumerator LoadEffects()
	{
		yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetsDownload",  new object[]{  new string[]{ "effects", "effects2" }, false }, typeof(MonoBehaviour));
		var effects_assetbundle = UnityRuntimeServices.Invoke(assets.downloader, "AssetGetBundle",  new object[]{  "effects" }, typeof(MonoBehaviour));
		var effects2_assetbundle = UnityRuntimeServices.Invoke(assets.downloader, "AssetGetBundle",  new object[]{  "effects2" }, typeof(MonoBehaviour));
		funcs.Print( "EFFECTS LOADED " + (effects_assetbundle != null) + " " + (effects2_assetbundle != null) );
		// Only a missing first bundle is reported. When the first is present, the pair is built
		// from whatever the second lookup returned.
		if( ! RuntimeServices.ToBool( effects_assetbundle ) )
			flash.Progress( "Error: can't load effects" );
		else
			assets.effects = asset_proxy_pair.NewPair( (UnityEngine.AssetBundle) RuntimeServices.Coerce(effects_assetbundle, typeof(UnityEngine.AssetBundle)), (UnityEngine.AssetBundle) RuntimeServices.Coerce(effects2_assetbundle, typeof(UnityEngine.AssetBundle)) );
	}
	
	/// <summary>
	/// Loads a single demo bundle and wraps it with asset_proxy.New instead of a pair, replacing
	/// any earlier assets.effects.
	/// </summary>
	public IEnumerator LoadDemoEffects()
	{
		yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownload",  new object[]{  "demo/effects", false }, typeof(MonoBehaviour));
		var effects_assetbundle = UnityRuntimeServices.Invoke(assets.downloader, "AssetGetBundle",  new object[]{  "demo/effects" }, typeof(MonoBehaviour));
		if( ! RuntimeServices.ToBool( effects_assetbundle ) )
			flash.Progress( "Error: can't load demo effects" );
		else
			assets.effects = asset_proxy.New( (UnityEngine.AssetBundle) RuntimeServices.Coerce(effects_assetbundle, typeof(UnityEngine.AssetBundle)) );
	}
	
	public IEnumerator LoadSounds()
	{
		// Defers the download by one frame before starting it.
		yield return null;
		yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownload",  new object[]{  "sounds", false }, typeof(MonoBehaviour));
		// Stores the bundle lookup result with no check, so a failed download leaves sounds_assets
		// holding whatever AssetGetBundle returned.
		assets.sounds.sounds_assets = (UnityEngine.AssetBundle) RuntimeServices.Coerce(UnityRuntimeServices.Invoke(assets.downloader, "AssetGetBundle",  new object[]{  "sounds" }, typeof(MonoBehaviour)), typeof(UnityEngine.AssetBundle));
	}
	
	/// <summary>
	/// Fetches the colors list as raw text from the asset URL with WWW, not through the downloader.
	/// </summary>
	public IEnumerator LoadColors()
	{
		var url_assets_colors = @params.url_assets + "characters/colors.list";
		var colors = new UnityEngine.WWW( url_assets_colors );
		yield return colors;
		// On a request error assets.colors keeps its previous value. The error below therefore
		// appears only if colors were never loaded.
		if( colors.error == null )
			assets.colors = colors.data;
		if( assets.colors == null )
			flash.Progress( "Error: can't load colors file" );
	}
	
	/// <summary>
	/// Downloads and instantiates "gui/&lt;name&gt;". The created object is not kept here; it is
	/// only checked for success.
	/// </summary>
	public IEnumerator LoadGUI( string name )
	{
		funcs.PrintTemp( "LoadGUI " + name );
		yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownload",  new object[]{  "gui/" + name, false }, typeof(MonoBehaviour));
		var guitemplate = UnityRuntimeServices.Invoke(assets.downloader, "AssetCreate",  new object[]{  "gui/" + name }, typeof(MonoBehaviour));
		if( ! RuntimeServices.ToBool( guitemplate ) )
			flash.Progress( "Error: can't load gui" );
	}
	
	/// <summary>
	/// Downloads the global scenarios text and stores it in assets.scenarios.
	/// </summary>
	public IEnumerator LoadGlobalScenarios()
	{
		var url_assets_gs = @params.url_assets + "characters/global.scenarios";
		var gs = new UnityEngine.WWW( url_assets_gs );
		yield return gs;
		if( gs.error == null )
		{
			assets.scenarios = gs.data;
			// The SortedList cache is built only the first time. Later calls replace
			// assets.scenarios but leave the cache built from the first text.
			if( assets.scenarios_cache == null )
			{
				assets.scenarios_cache = new System.Collections.SortedList();
				assets.CreateScenariosCache( assets.scenarios, assets.scenarios_cache, null );
			}
		}
		else
			flash.Progress( "Error: can't load global scenarios file" );
	}
	
	/// <summary>
	/// Returns true and calls ManekenInit when the object has a maneken_impl component. It returns
	/// false for a null object or when the component is missing. current_hp_level is coerced to
	/// string and converted by funcs.StrToFloat before the call.
	/// </summary>
	public bool LoadCharacterCheckManeken( object character, object current_hp_level )
	{
		if( character != null )
		{
			var maneken = UnityRuntimeServices.Invoke(character, "GetComponent",  new object[]{  typeof(maneken_impl) }, typeof(MonoBehaviour));
			if( Boo.Lang.Runtime.RuntimeServices.ToBool(maneken) )
			{
				funcs.Print( ( string )((RuntimeServices.InvokeBinaryOperator("op_Addition", "MANEKEN LOAD ", current_hp_level ))) );
				UnityRuntimeServices.Invoke(maneken, "ManekenInit",  new object[]{  funcs.StrToFloat( (string) (RuntimeServices.Coerce( current_hp_level, typeof(string))) ) }, typeof(MonoBehaviour));
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Loads one user's character model, picks its role, shows a ghost while loading if this is not
	/// the first load, then registers the model under that role and starts its pet load.
	/// </summary>
	public IEnumerator LoadCharacter( string user_id, string model_id_str, string body_parameters, string pet_id, string pet_parameters, string current_hp_level )
    {
		UnityEngine.GameObject player, enemy;
		player = assets.player;
		enemy = assets.enemy;
		string character_type = null;
		string model_id = model_id_str;
		
		// Role selection: with no player the role is "player"; with a player but no enemy it is
		// "enemy"; with both it is whichever one's character user_id matches. A match on both
		// gives "enemy", because that check comes second. With no match the role falls back to
		// "enemy", and an "inventory" object in the scene forces "player".
		if( ! player )
			character_type = "player";
		if( player && ! enemy )
			character_type = "enemy";
		if( player && enemy )
		{
			if( RuntimeServices.EqualityOperator( RuntimeServices.GetProperty(player.GetComponent("character"), "user_id"), user_id ) )
				character_type = "player";
			if( RuntimeServices.EqualityOperator( RuntimeServices.GetProperty(enemy.GetComponent("character"), "user_id"), user_id ) )
				character_type = "enemy";
		}
		if( character_type == null )
			character_type = "enemy";
		if( (bool)GameObject.Find("inventory"))
			character_type = "player";

		funcs.PrintForce( "\tLoad character as " + character_type + ": user_id=" + user_id + ", model_id=" + model_id + ", parameters=" + body_parameters + ", current_hp_level=" + current_hp_level );
		@params.is_opponent_in_react_dmg_set("LOADCHAR", false); //dmg reaction limit reset
		
		funcs.PrintForce( "LC1" );
		var ghost = (UnityEngine.Object) null;
		object ghost_controller = null;
		// On every load after the first, a placeholder model "characters/0/0" stands in. The
		// existing character of the same role is destroyed, waiting for DestroyCharacter, before
		// the ghost's Init runs.
		if( character_loadings != 0 )
		{
			funcs.PrintForce( "LC1-1" );
			yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownload",  new object[]{  "characters/0/0", false }, typeof(MonoBehaviour));
			funcs.PrintForce( "LC1-2" );
			ghost = (UnityEngine.Object) UnityRuntimeServices.Invoke(assets.downloader, "AssetCreate",  new object[]{  "characters/0/0" }, typeof(MonoBehaviour));
			funcs.PrintForce( "LC1-3" );
			RuntimeServices.SetProperty(ghost, "name", "user_" + user_id + "_ghost" );
			ghost_controller = UnityRuntimeServices.Invoke(ghost, "AddComponent",  new object[]{  "character" }, typeof(MonoBehaviour));
			RuntimeServices.SetProperty(ghost_controller, "user_id", user_id );
			RuntimeServices.SetProperty(ghost_controller, "model_id", "0" );
			funcs.PrintForce( "LC1-4" );
			var to_delete = (UnityEngine.GameObject) RuntimeServices.Coerce(assets.GetCharOfType( character_type ), typeof(UnityEngine.GameObject));
			funcs.PrintForce( "LC1-5" );
			if( to_delete && to_delete.GetComponent("character") )
			{
				funcs.PrintForce( "LC1-6" );
				yield return UnityRuntimeServices.Invoke(to_delete.GetComponent("character"), "DestroyCharacter",  new object[]{  "loadcharacter" }, typeof(MonoBehaviour));
				funcs.PrintForce( "LC1-7" );
			}
			funcs.PrintForce( "LC1-8" );
			yield return UnityRuntimeServices.Invoke(ghost_controller, "Init",  new object[]{ }, typeof(MonoBehaviour));
			funcs.PrintForce( "LC1-9" );
			// ShowGhost runs alongside, and this coroutine carries on with the real download at
			// once.
			StartCoroutine_Auto( ShowGhost( (UnityEngine.GameObject) (RuntimeServices.Coerce(ghost, typeof(UnityEngine.GameObject))), ghost_controller, character_type ) );
			funcs.PrintForce( "LC1-10" );
		}
		var maneken_loaded = false;
		funcs.PrintForce( "LC2" );
		
		// Model "12" becomes "characters/12/12".
		var url_assets_c = "characters/" + model_id + "/" + model_id;
		
		if( ghost )
		{	
			// With a ghost present the download goes through AssetDownloadWhileExists, which is
			// given the ghost; otherwise plain AssetDownload is used.
			yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownloadWhileExists",  new object[]{  ghost, url_assets_c, false }, typeof(MonoBehaviour));
		}
		else
		{
			yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownload",  new object[]{  url_assets_c, false }, typeof(MonoBehaviour));
		}
		var charact = (UnityEngine.Object) UnityRuntimeServices.Invoke(assets.downloader, "AssetCreate",  new object[]{  url_assets_c }, typeof(MonoBehaviour));
		funcs.PrintForce( "LC3" );

		// Each ManekenInit check is guarded by maneken_loaded, so ManekenInit runs at most once
		// per load even though the check is repeated at three points.
		if( ! maneken_loaded )
			maneken_loaded = LoadCharacterCheckManeken( charact, current_hp_level );
		
		if( charact )
		{
			// The fresh model is lifted to y=10000. Position is a value type, so two changes are
			// propagated: the new position into the transform and the transform into the model.
			var undershelter_offset = 10000;
			object model_transform;
			object model_position;
			model_transform = RuntimeServices.GetProperty(charact, "transform");
			model_position = RuntimeServices.GetProperty(model_transform, "position");
			RuntimeServices.SetProperty(model_position, "y", undershelter_offset );
			UnityScript.Lang.UnityRuntimeServices.PropagateValueTypeChanges(new UnityScript.Lang.UnityRuntimeServices.ValueTypeChange[]{ new UnityScript.Lang.UnityRuntimeServices.MemberValueTypeChange(model_transform, "position", model_position ), new UnityScript.Lang.UnityRuntimeServices.MemberValueTypeChange(charact, "transform", model_transform ) });
		}
		
		funcs.PrintForce( "LC4" );
		// Later loads poll once per frame until no scenario is playing, so the model is not set up
		// in the middle of one.
		if( charact && character_loadings != 0 )
		{
			while(funcs.IsScenariosPlaying())
				yield return null;
		}
		funcs.PrintForce( "LC5" );
		
		if( ! maneken_loaded )
			maneken_loaded = LoadCharacterCheckManeken( charact, current_hp_level );
		
		object controller = null;
		if( charact )
		{
			// If the ghost died while loading, the model is destroyed. Object.Destroy takes effect
			// at the end of the frame, so the setup below still runs on it, but after the
			// following yields the model tests false and it is never registered or shown.
			if( ghost && (RuntimeServices.ToBool(RuntimeServices.GetProperty(ghost_controller, "dead"))) )
				UnityEngine.Object.Destroy( charact );
			RuntimeServices.SetProperty(charact, "name", "user_" + user_id + "_character" );
			var undershelter_offset2 = 1000;
			object model_transform;
			// The model is then parked at y=-1000 until SetCharacterPosition places it.
			Boo.Lang.Runtime.RuntimeServices.SetProperty(model_transform=RuntimeServices.GetProperty(charact, "transform"), "position", new Vector3( 0, -undershelter_offset2, 0 ) );
			UnityScript.Lang.UnityRuntimeServices.PropagateValueTypeChanges(new UnityScript.Lang.UnityRuntimeServices.ValueTypeChange[]{ new UnityScript.Lang.UnityRuntimeServices.MemberValueTypeChange(charact, "transform", model_transform ) });
			// The character component is added and given user_id and model_id before Init, which
			// runs ahead of loading the body parameters.
			controller = UnityRuntimeServices.Invoke(charact, "AddComponent",  new object[]{  "character" }, typeof(MonoBehaviour));
			RuntimeServices.SetProperty(controller, "user_id", user_id );
			RuntimeServices.SetProperty(controller, "model_id", model_id );
			yield return UnityRuntimeServices.Invoke(controller, "Init",  new object[]{ }, typeof(MonoBehaviour));
			
			// load character's data from user profile
			yield return UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(controller, "body"), "Load",  new object[]{  body_parameters }, typeof(MonoBehaviour));
			
			funcs.Print( " !!! " + user_id + " BEGIN WAIT for IsScenariosPlaying() at assets_loader" );
			while(funcs.IsScenariosPlaying())
				yield return null;
			funcs.Print( "     " + user_id + " BEGIN END for IsScenariosPlaying() at assets_loader" );

			// character_loadings is read again here after several yields, so another load
			// finishing meanwhile can change the outcome. A later load that has no ghost, for
			// example because the placeholder failed to create, discards the model.
			if( character_loadings != 0 && ! ghost )
				UnityEngine.Object.Destroy( charact );
			
			if( ghost && (RuntimeServices.ToBool(RuntimeServices.GetProperty(ghost_controller, "dead"))) )
				UnityEngine.Object.Destroy( charact );
		}
		
		funcs.PrintForce( "LC6" );
		funcs.PrintForce( "SHOW " + character_type + " " + model_id_str + " " + character_loadings );
		if( ! maneken_loaded )
			maneken_loaded = LoadCharacterCheckManeken( charact, current_hp_level );
		
		funcs.PrintForce( "LC6-1" );
		if( charact )
		{
			// Clearing the flag stops any waiting ShowGhost from replacing the model registered
			// next.
			showghost = false;
			UnityRuntimeServices.Invoke(controller, "SetCharacterPosition",  new object[]{  character_type }, typeof(MonoBehaviour));
			funcs.Print("LC6-2");
			assets.SetCharOfType( (UnityEngine.GameObject) (RuntimeServices.Coerce(charact, typeof(UnityEngine.GameObject))), character_type);
			funcs.Print("LC6-3");
			
			funcs.Print("LC6-4");
			// Trace: the first load (count 0) plays "onstart" only if its role is enemy, and the
			// count becomes 1. The second load (count 1) as enemy plays "onstart", and the count
			// becomes 2. From the third load on, "onshow" plays and the count stays at 2.
			if( character_type == "enemy" && character_loadings < 2 )
			{
				funcs.Print("LC6-5");
				UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(controller, "scenarios"), "Play",  new object[]{  false, "onstart", "0", "0", "0", "-1", "0", "0", false, false, false, true }, typeof(MonoBehaviour));
			}
			if( character_loadings >= 2 )
				UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(controller, "scenarios"), "Play",  new object[]{  false, "onshow", "0", "0", "0", "-1", "0", "0", false, false, false, true }, typeof(MonoBehaviour));
			else
			{
				// Before the count reaches 2, "onshow" plays only when an inventory object exists
				// in the scene.
				if( (bool)GameObject.Find("inventory"))
					UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(controller, "scenarios"), "Play",  new object[]{  false, "onshow", "0", "0", "0", "-1", "0", "0", false, false, false, true }, typeof(MonoBehaviour));
				character_loadings = checked(character_loadings + 1);
			}
			
			// The berserk scenario starts only when the controller has an effects object.
			if( (RuntimeServices.ToBool(RuntimeServices.GetProperty(controller, "effects"))) )
				UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(controller, "effects"), "BerserkScenario",  new object[]{ }, typeof(MonoBehaviour));
			
			funcs.Print("LC6-6 " + pet_id + " " + pet_parameters);
			// Started without waiting, so the pet may finish loading after this coroutine ends.
			StartCoroutine_Auto( LoadPet( user_id, pet_id, pet_parameters ) );
		}
		
		funcs.PrintForce( "LC7" );
		// The ghost is destroyed at the end whether or not the real model loaded.
		if( ghost )
			UnityEngine.Object.Destroy( ghost );
		
		// force update scenarios 
		if( RuntimeServices.ToBool( gui.controlpanel ) )
			UnityRuntimeServices.Invoke(gui.controlpanel, "ScenariosUpdate",  new object[]{ }, typeof(MonoBehaviour));
	}

	/// <summary>
	/// Waits GHOST_TIMEOUT scaled by game_speed (for example 2 × 1.5 = 3 seconds of scaled time).
	/// If by then the ghost still exists and no real model has cleared showghost, it positions the
	/// ghost and registers it as the character of that role.
	/// </summary>
	public IEnumerator ShowGhost( GameObject ghost, object ghost_controller, string character_type )
	{
		showghost = true;
		// WaitForSeconds follows Time.timeScale, so a paused game also pauses this timer.
		yield return new WaitForSeconds( (@params.GHOST_TIMEOUT * @params.game_speed) );
		// The ghost may already have been destroyed by LoadCharacter finishing early, in which
		// case nothing is registered.
		if( ! ghost )
			yield break;
		if(showghost)
		{
			UnityRuntimeServices.Invoke(ghost_controller, "SetCharacterPosition",  new object[]{  character_type }, typeof(MonoBehaviour));
			if( character_loadings >= 2 )
				UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(ghost_controller, "scenarios"), "Play",  new object[]{  false, "onshow", "0", "0", "0", "-1", "0", "0", false, false, false, true }, typeof(MonoBehaviour));
		}
		if( showghost && ghost )
			assets.SetCharOfType( ghost, character_type );	
	}
	
	/// <summary>
	/// Adds, swaps or removes the pet of the user's character. An empty id or "-1" does nothing,
	/// and "0" means remove.
	/// </summary>
	public IEnumerator LoadPet( string user_id, string pet_model_id, string parameters )
    {
		funcs.Print("LP1 " + user_id + " " + pet_model_id);
		if( pet_model_id != string.Empty && pet_model_id != "-1")
		{
			funcs.Print("LP2 " + user_id + " " + pet_model_id);
			var character = funcs.GetUserCharacter( user_id );
			if( character == null )
			{
				funcs.Print( "Pet's " + pet_model_id + " character " + user_id + " not found");
			}
			else
			{
				var chc = character.GetComponent("character");
				// Existing pet: with id "0" it is destroyed and the coroutine stops. With
				// different loadparameters it is destroyed and reloaded. With equal parameters and
				// the same model nothing is done. With equal parameters but another model, the
				// check below destroys it.
				if( RuntimeServices.ToBool( RuntimeServices.GetProperty(chc, "pet") ) )
				{
					if( pet_model_id == "0" )
					{
						UnityRuntimeServices.Invoke(RuntimeServices.Invoke( RuntimeServices.GetProperty(chc, "pet"), "GetComponent",  new object[]{  "character_pet" } ), "DestroyPet",  new object[]{ }, typeof(MonoBehaviour));
						yield break;
					}
					else
					if(!(RuntimeServices.EqualityOperator( RuntimeServices.GetProperty(RuntimeServices.Invoke( RuntimeServices.GetProperty(chc, "pet"), "GetComponent",  new object[]{  "character_pet" } ), "loadparameters"), parameters )))
					{
						UnityRuntimeServices.Invoke(RuntimeServices.Invoke( RuntimeServices.GetProperty(chc, "pet"), "GetComponent",  new object[]{  "character_pet" } ), "DestroyPet",  new object[]{ }, typeof(MonoBehaviour));
					}
					else 
					if((RuntimeServices.EqualityOperator( RuntimeServices.GetProperty(RuntimeServices.Invoke( RuntimeServices.GetProperty(chc, "pet"), "GetComponent",  new object[]{  "character_pet" } ), "model_id"), pet_model_id )))
					{
						yield break;
					}
				}
				if(RuntimeServices.ToBool( RuntimeServices.GetProperty(chc, "pet") ) && !(RuntimeServices.EqualityOperator( pet_model_id, RuntimeServices.GetProperty(RuntimeServices.Invoke( RuntimeServices.GetProperty(chc, "pet"), "GetComponent",  new object[]{  "character_pet" } ), "model_id"))))
					UnityRuntimeServices.Invoke(RuntimeServices.Invoke( RuntimeServices.GetProperty(chc, "pet"), "GetComponent",  new object[]{  "character_pet" } ), "DestroyPet",  new object[]{ }, typeof(MonoBehaviour));
				
				funcs.Print("LP3 " + user_id + " " + pet_model_id);
				UnityEngine.Object charact = null;
				// With id "0" and no existing pet, nothing is downloaded, and the "Pet not found"
				// message is printed.
				if( pet_model_id != "0" )
				{
					var url_assets_c = "characters/" + pet_model_id + "/" + pet_model_id;
					// The download is given the owner character instead of a ghost.
					yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownloadWhileExists",  new object[]{  character, url_assets_c, false }, typeof(MonoBehaviour));
					charact = (UnityEngine.Object) UnityRuntimeServices.Invoke(assets.downloader, "AssetCreate",  new object[]{  url_assets_c }, typeof(MonoBehaviour));
				}
				funcs.Print("LP4 " + user_id + " " + pet_model_id);
				if( charact )
				{
					var undershelter_offset2 = 1000;
					object model_transform;
					Boo.Lang.Runtime.RuntimeServices.SetProperty(model_transform=RuntimeServices.GetProperty(charact, "transform"), "position", new Vector3( 0, -undershelter_offset2, 0 ) );
					UnityScript.Lang.UnityRuntimeServices.PropagateValueTypeChanges(new UnityScript.Lang.UnityRuntimeServices.ValueTypeChange[]{ new UnityScript.Lang.UnityRuntimeServices.MemberValueTypeChange(charact, "transform", model_transform ) });
					var pet_controller = UnityRuntimeServices.Invoke(charact, "AddComponent",  new object[]{  "character_pet" }, typeof(MonoBehaviour));
					RuntimeServices.SetProperty(pet_controller, "user_id", user_id );
					RuntimeServices.SetProperty(pet_controller, "model_id", pet_model_id );
					RuntimeServices.SetProperty(pet_controller, "character", character );
					RuntimeServices.SetProperty(pet_controller, "loadparameters", parameters );
					// The pet is linked to its owner before Init, so a later LoadPet call for this
					// user sees it even while this one is still loading.
					RuntimeServices.SetProperty(chc, "pet", charact);
					yield return UnityRuntimeServices.Invoke(pet_controller, "Init",  new object[]{ }, typeof(MonoBehaviour));
					yield return UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(pet_controller, "body"), "Load",  new object[]{  parameters }, typeof(MonoBehaviour));
					// One extra frame passes after the body load, before Spawn and the "onshow"
					// scenario.
					yield return null;
					UnityRuntimeServices.Invoke(pet_controller, "Spawn",  new object[]{ }, typeof(MonoBehaviour));
					UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(pet_controller, "scenarios"), "Play",  new object[]{  false, "onshow", "0", "0", "0", "-1", "0", "0", false, false, false, true }, typeof(MonoBehaviour));
					// The name comes from funcs.PetName, given whether the owner is assets.player.
					RuntimeServices.SetProperty(charact, "name", funcs.PetName( assets.player == character ));
				}
				else
					funcs.Print("\tPet not found " + pet_model_id);
				funcs.Print("LP5 " + user_id + " " + pet_model_id);
			}
		}
    }

	public void Main()
	{
	}
}
