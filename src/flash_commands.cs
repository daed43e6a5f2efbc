/*
 * Executes commands sent by the host, one public method per command, each reading its arguments
 * from the message with funcs.Part by field index, starting at field 1, with a default for each
 * field. Simple handlers copy a value into @params or into gui.dialogs, which is set by member
 * name at run time. Coroutine handlers run loading sequences on assets.loader or play character
 * and pet scenarios, often first waiting until funcs.IsScenariosPlaying() turns false. Handlers
 * given a msg_id report it through @params.SendToFlashProcessStart and SendToFlashProcessFinish,
 * or pass it on to the call that will finish it. US_WAIT_OPPONENT stores its msg_id in gui.dialogs
 * so that a later US_LOAD_CHAR can finish it, and opponent_loading tells US_CHAR_SCENARIO that a
 * character load is still running.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class flash_commands : MonoBehaviour {
    /// <summary>
    /// Set to true when US_LOAD_CHAR starts and back to false when it ends. While it is true,
    /// non-immediate US_CHAR_SCENARIO messages wait until funcs.CharactersAreMissing() turns false
    /// before they go on.
    /// </summary>
    private bool opponent_loading;
    /// <summary>
    /// Cached reference to the bafs component. It is looked up on the first US_BAF call, and looked
    /// up again while it is still null.
    /// </summary>
    private bafs bafs;
    /// <summary>
    /// Leaves the lookup to US_BAF, because the component may not exist yet when this one is
    /// created.
    /// </summary>
    public flash_commands() => this.bafs = null;
    public void US_GAME_URL(string msg, bool immediately, bool callback, bool depended) {
        // Logs the command name before reading it, so the log shows that the command arrived even
        // if reading its fields fails.
        funcs.SendFlashLog("US_GAME_URL");
        // Field 1 is stored as it is. A message with no field 1 leaves url_assets as an empty
        // string.
        @params.url_assets = funcs.Part(msg, 1, string.Empty);
    }
    public void US_GAME_INIT_SPEED(string msg, bool immediately, bool callback, bool depended) {
        // StrToFloat parses field 1, with "1" used when the field is absent.
        float speed = funcs.StrToFloat(funcs.Part(msg, 1, "1"));
        // The value is only stored here, scaled by 1.1: "1" gives 1.1 and "2" gives 2.2.
        // US_LOAD_BATTLE_impl later copies it into Time.timeScale, and several waits in this class
        // multiply their durations by it.
        @params.game_speed = speed * 1.1f;
    }
    /// <summary>
    /// Maps quality levels "0" to "5" onto Unity's six QualityLevel values, from Fastest to
    /// Fantastic. Glow is on only for "4" and "5", and the light arena only for "0" and "1". Levels
    /// "10" and "11" switch glow on or off without touching quality or the light arena. Any other
    /// value changes nothing and only writes the two log lines.
    /// </summary>
    public void US_GRAPHICS_QUALITY(string msg, bool immediately, bool callback, bool depended) {
        funcs.SendFlashLog("US_GRAPHICS_QUALITY>");
        string level = funcs.Part(msg, 1, string.Empty);
        // Both are typed as object so that null can mean "this message does not set it". The two
        // checks further down rely on that.
        object glow = null;
        object quality = null;
        if (level == "0") {
            quality = QualityLevel.Fastest;
            glow = false;
            @params.LOAD_LIGHT_ARENA = true;
        } else if (level == "1") {
            quality = QualityLevel.Fast;
            glow = false;
            @params.LOAD_LIGHT_ARENA = true;
        } else if (level == "2") {
            quality = QualityLevel.Simple;
            glow = false;
            @params.LOAD_LIGHT_ARENA = false;
        } else if (level == "3") {
            quality = QualityLevel.Good;
            glow = false;
            @params.LOAD_LIGHT_ARENA = false;
        } else if (level == "4") {
            quality = QualityLevel.Beautiful;
            glow = true;
            @params.LOAD_LIGHT_ARENA = false;
        } else if (level == "5") {
            quality = QualityLevel.Fantastic;
            glow = true;
            @params.LOAD_LIGHT_ARENA = false;
        }
        // Quality changes only when one of the levels "0" to "5" matched, because only those
        // assign quality.
        if (!RuntimeServices.EqualityOperator(quality, null)) QualitySettings.currentLevel = (QualityLevel) quality;
        // Checked after the level table so that "10" and "11" can set glow even though quality
        // stays null.
        if (level == "10") glow = true; else if (level == "11") glow = false;
        // Finds the GameObject named "camera" and its component named "GlowThresholdEffect", then
        // sets that component's enabled property by name at run time.
        if (!RuntimeServices.EqualityOperator(glow, null)) RuntimeServices.SetProperty(GameObject.Find("camera").GetComponent("GlowThresholdEffect"), "enabled", glow);
        funcs.SendFlashLog("US_GRAPHICS_QUALITY");
    }
    /// <summary>
    /// int.Parse throws on a field that is not an integer. A missing field is parsed as "0".
    /// </summary>
    public void US_CAMERA_MODE(string msg, bool immediately, bool callback, bool depended) => @params.CAMERA_MODE = int.Parse(funcs.Part(msg, 1, "0"));
    /// <summary>
    /// Quits only when no GameObject named "battle" exists, so during a battle this command changes
    /// nothing. The bool cast is false for a missing or destroyed object.
    /// </summary>
    public void US_UNITY_UNLOAD(string msg, bool immediately, bool callback, bool depended) {
        if (!(bool) GameObject.Find("battle")) UnityRuntimeServices.Invoke(this.GetComponent("flash"), "QuitGame", new object[0], typeof(MonoBehaviour));
    }
    /// <summary>
    /// Prints whatever gui.console currently exposes as output, converted to a string.
    /// </summary>
    public void SS_UNITY_LOG(string msg, bool immediately, bool callback, bool depended) => funcs.Print((string) RuntimeServices.Coerce(RuntimeServices.GetProperty(gui.console, "output"), typeof(string)));
    public void US_QUIT_GAME(string msg, bool immediately, bool callback, bool depended) {
        // The flag is cleared before QuitGame is invoked, so QuitGame runs with
        // SS_SEND_FINISH_BATTLE already false. US_UNITY_UNLOAD invokes QuitGame without changing
        // it.
        @params.SS_SEND_FINISH_BATTLE = false;
        UnityRuntimeServices.Invoke(this.GetComponent("flash"), "QuitGame", new object[0], typeof(MonoBehaviour));
    }
    /// <summary>
    /// Goes to funcs.DoQuitGame directly, bypassing the QuitGame method on the "flash" component
    /// that the other quit commands use.
    /// </summary>
    public void US_DESTROY_ALL(string msg, bool immediately, bool callback, bool depended) => funcs.DoQuitGame();
    /// <summary>
    /// Accepts the command and does nothing with it.
    /// </summary>
    public void US_GRAPHICS_MODE(string msg, bool immediately, bool callback, bool depended) {
    }
    /// <summary>
    /// A message without field 1 sets the language to "ru".
    /// </summary>
    public void US_LANGUAGE(string msg, bool immediately, bool callback, bool depended) => @params.LANGUAGE = funcs.Part(msg, 1, "ru");
    public void US_GAME_SPEED(string msg, bool immediately, bool callback, bool depended) => Time.timeScale = funcs.StrToFloat(funcs.Part(msg, 1, "1"));
    public void US_ADDITION_ANIMATION(string msg, bool immediately, bool callback, bool depended) {
        // Only "1", which is also the default, turns extra animations on. Any other value, such as
        // "0" or "yes", turns them off.
        if (funcs.Part(msg, 1, "1") == "1") @params.ADDITIONAL_ANIMATIONS = true; else @params.ADDITIONAL_ANIMATIONS = false;
    }
    public void US_LOAD_ARMOR(string msg, bool immediately, bool callback, bool depended) {
        // The mapping is inverted: "0", which is also the default, sets LOAD_ARMOR to true, and
        // any other value sets it to false.
        if (funcs.Part(msg, 1, "0") == "0") @params.LOAD_ARMOR = true; else @params.LOAD_ARMOR = false;
    }
    public void US_LIGHT_ARENA(string msg, bool immediately, bool callback, bool depended) {
        funcs.Print(RuntimeServices.op_Addition("US_LIGHT_ARENA ", funcs.Part(msg, 1, "0")));
        // US_GRAPHICS_QUALITY levels "0" to "5" also write this flag, so whichever of the two
        // commands comes last wins.
        if (funcs.Part(msg, 1, "0") == "1") @params.LOAD_LIGHT_ARENA = true; else @params.LOAD_LIGHT_ARENA = false;
    }
    /// <summary>
    /// Removes the first occurrence of type, together with one neighbouring separator, from a list
    /// written as "(item,item,...)". The returned string is unchanged when type is absent or when
    /// no "," or "(" comes before it.
    /// </summary>
    public string RemoveArmorsText(string body_parameters, string type) {
        // The offsets further down, a + 5 and a + 6, count on type being five characters long, as
        // both callers' tokens are.
        int a = body_parameters.IndexOf(type);
        if (!(a == -1)) {
            // Walks back from the token to the nearest "," or "(", position 0 included.
            for (int b = a; b >= 0; b--) {
                // At b == a the character read is the token's own first character, so the search
                // can stop there only when type itself starts with "," or "(".
                string c = body_parameters.Substring(b, 1);
                if (c == "," || c == "(") {
                    // With a comma before the token, the comma and the token are cut out, so
                    // "(1,#4128,2)" with a=3, b=2 becomes "(1" + ",2)" = "(1,2)", and "(1,#4128)"
                    // becomes "(1)". With "(" before it, the "(" is kept: "(#4128)" becomes "()",
                    // and "(#4128,2)" with a=1, b=0 becomes "(" + "2)" = "(2)". The third branch
                    // is never reached, since a "," is handled by the first. Substring(a + 5, 1)
                    // throws when the token ends the string.
                    if (c == ",") if (body_parameters.Substring(a + 5, 1) == ")") body_parameters = RuntimeServices.op_Addition(body_parameters.Substring(0, b), body_parameters.Substring(a + 5)); else body_parameters = RuntimeServices.op_Addition(body_parameters.Substring(0, b), body_parameters.Substring(a + 5)); else if (body_parameters.Substring(b, 1) == "(" && body_parameters.Substring(a + 5, 1) == ")") body_parameters = RuntimeServices.op_Addition(body_parameters.Substring(0, b + 1), body_parameters.Substring(a + 5)); else if (body_parameters.Substring(b, 1) == "," && body_parameters.Substring(a + 5, 1) == ")") body_parameters = RuntimeServices.op_Addition(body_parameters.Substring(0, b + 1), body_parameters.Substring(a + 5)); else body_parameters = RuntimeServices.op_Addition(body_parameters.Substring(0, b + 1), body_parameters.Substring(a + 6));
                    // Stops at the nearest separator, so only the token closest to it is edited.
                    break;
                }
            }
        }
        return body_parameters;
    }
    /// <summary>
    /// Loads the wardrobe view. Fields 1 to 6 are scene, user id, model id, body parameters, pet id
    /// and pet parameters. Sounds and objects are cleared and the old "inventory" object is
    /// removed; colours, the scene and a fresh "inventory" object follow, then the character. The
    /// host is told only after the character has loaded.
    /// </summary>
    public IEnumerator US_LOAD_ATELYE(string msg, bool immediately, bool callback, bool depended) {
        string scene_id = funcs.Part(msg, 1, "0");
        string user_id = funcs.Part(msg, 2, "1");
        string model_id = funcs.Part(msg, 3, "1");
        string body_parameters = funcs.Part(msg, 4, "0");
        string pet_id = funcs.Part(msg, 5, string.Empty);
        string pet_parameters = funcs.Part(msg, 6, string.Empty);
        // HackPetSize returns both strings adjusted together: element 0 replaces the body
        // parameters and element 1 the pet parameters.
        string[] adjusted = funcs.HackPetSize(body_parameters, pet_id, pet_parameters);
        body_parameters = adjusted[0];
        pet_parameters = adjusted[1];
        funcs.PrintTemp(RuntimeServices.op_Addition("body_parameters= ", body_parameters));
        // Each call removes at most one occurrence. A second "#4128" in the string stays in place.
        body_parameters = this.RemoveArmorsText(body_parameters, "#4128");
        funcs.PrintTemp(RuntimeServices.op_Addition("body_parameters= ", body_parameters));
        body_parameters = this.RemoveArmorsText(body_parameters, "#4098");
        funcs.PrintTemp(RuntimeServices.op_Addition("body_parameters= ", body_parameters));
        // Sounds are destroyed only when the sounds holder exists, so this runs even before any
        // audio has loaded.
        if (assets.sounds != null) assets.sounds.DestroyAllSounds();
        // Every loader step is invoked by name and yielded, so the next step waits on the value
        // the call returns.
        yield return UnityRuntimeServices.Invoke(assets.downloader, "DeleteAllObjects", new object[0], typeof(MonoBehaviour));
        GameObject old_inventory = GameObject.Find("inventory");
        // Destroy takes effect at the end of the frame. The yields that come before the new
        // "inventory" object is created make sure the old one is gone, so
        // GameObject.Find("inventory") cannot return the wrong one later.
        if ((bool) old_inventory) UnityEngine.Object.Destroy(old_inventory);
        flash.Progress("3");
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadColors", new object[0], typeof(MonoBehaviour));
        flash.Progress("7");
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadInventoryScene", new object[] { scene_id }, typeof(MonoBehaviour));
        GameObject inventory_object = new GameObject("inventory");
        // The component is added and read back by its name, and its members are then set by name
        // at run time, so a renamed member fails only when this line runs.
        inventory_object.AddComponent("inventory");
        object inventory_script = inventory_object.GetComponent("inventory");
        RuntimeServices.SetProperty(inventory_script, "scroll_max", 2f);
        RuntimeServices.SetProperty(inventory_script, "cam_zoom_to_y_max", 0.8f);
        RuntimeServices.SetProperty(inventory_script, "cam_zoom_to_y_changed", true);
        flash.Progress("5");
        // The last argument is "1" here. US_LOAD_CHAR sends its current_hp_level field in the same
        // place.
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadCharacter", new object[] { user_id, model_id, body_parameters, pet_id, pet_parameters, "1" }, typeof(MonoBehaviour));
        // Face and hair are switched back on, so the head is fully shown in the wardrobe.
        // US_LOAD_USERINFO leaves these flags as LoadCharacter set them.
        if ((bool) assets.player) {
            object body = assets.player.GetComponent(typeof(character_body));
            if (RuntimeServices.ToBool(body)) {
                RuntimeServices.SetProperty(body, "face_off", false);
                RuntimeServices.SetProperty(body, "hairs_off", false);
            }
        }
        // The host is told twice: by the UR_LOAD_COMPLETE message through flash.Send, and by
        // Application.ExternalCall, which calls the JavaScript function "unity_callback_loaded" on
        // the hosting page.
        flash.Send(@params.UR_LOAD_COMPLETE);
        Application.ExternalCall("unity_callback_loaded");
        // An empty progress value follows the step values 3, 7 and 5 sent earlier.
        flash.Progress(string.Empty);
        yield break;
    }
    /// <summary>
    /// Runs the same sequence as US_LOAD_ATELYE but skips the token removal, the inventory camera
    /// settings and the face and hair reset, so the character appears as LoadCharacter leaves it.
    /// </summary>
    public IEnumerator US_LOAD_USERINFO(string msg, bool immediately, bool callback, bool depended) {
        string scene_id = funcs.Part(msg, 1, "0");
        string user_id = funcs.Part(msg, 2, "1");
        string model_id = funcs.Part(msg, 3, "1");
        string body_parameters = funcs.Part(msg, 4, "0");
        string pet_id = funcs.Part(msg, 5, string.Empty);
        string pet_parameters = funcs.Part(msg, 6, string.Empty);
        string[] adjusted = funcs.HackPetSize(body_parameters, pet_id, pet_parameters);
        body_parameters = adjusted[0];
        pet_parameters = adjusted[1];
        if (assets.sounds != null) assets.sounds.DestroyAllSounds();
        yield return UnityRuntimeServices.Invoke(assets.downloader, "DeleteAllObjects", new object[0], typeof(MonoBehaviour));
        GameObject old_inventory = GameObject.Find("inventory");
        if ((bool) old_inventory) UnityEngine.Object.Destroy(old_inventory);
        flash.Progress("3");
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadColors", new object[0], typeof(MonoBehaviour));
        flash.Progress("7");
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadInventoryScene", new object[] { scene_id }, typeof(MonoBehaviour));
        GameObject inventory_object = new GameObject("inventory");
        inventory_object.AddComponent("inventory");
        flash.Progress("5");
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadCharacter", new object[] { user_id, model_id, body_parameters, pet_id, pet_parameters, "1" }, typeof(MonoBehaviour));
        flash.Send(@params.UR_LOAD_COMPLETE);
        Application.ExternalCall("unity_callback_loaded");
        flash.Progress(string.Empty);
        yield break;
    }
    /// <summary>
    /// Loads a battle. Fields 1 to 6 are read as in US_LOAD_ATELYE, with defaults "3" for scene and
    /// user, and field 7 is the battle type. Effects, sounds, GUI, scenarios, colours, the arena
    /// and then the player character are loaded in turn before UR_LOAD_COMPLETE is sent.
    /// </summary>
    public IEnumerator US_LOAD_BATTLE_impl(string msg, bool immediately, bool callback, bool depended) {
        funcs.PrintForce(RuntimeServices.op_Addition("US_LOAD_BATTLE_impl ", msg));
        // These resets happen before the first yield, so no handler that runs during the loading
        // frames sees the previous battle's finish flag, reaction state or opponent hp.
        @params.is_msg_finish_battle = false;
        // Applies the scaled speed from US_GAME_INIT_SPEED. A speed of "1" runs the battle at a
        // time scale of 1.1.
        Time.timeScale = @params.game_speed;
        // The first argument to these two setters is a text label. -1 is the starting value of
        // opponent_updated_hp, which US_UPDATE_OPPONENT_HP later replaces.
        @params.is_opponent_in_react_dmg_set("US_LOAD_BATTLE", false);
        @params.opponent_updated_hp_set("load battle", -1);
        string scene_id = funcs.Part(msg, 1, "3");
        string user_id = funcs.Part(msg, 2, "3");
        string model_id = funcs.Part(msg, 3, "1");
        string body_parameters = funcs.Part(msg, 4, "0");
        string pet_id = funcs.Part(msg, 5, string.Empty);
        string pet_parameters = funcs.Part(msg, 6, string.Empty);
        // The battle type goes straight into gui.dialogs, where the log line below reads it back.
        RuntimeServices.SetProperty(gui.dialogs, "battle_type", funcs.Part(msg, 7, string.Empty));
        funcs.PrintForce((string) RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("US_LOAD_BATTLE_impl battle_type=", scene_id), " "), user_id), " "), model_id), " "), body_parameters), " "), pet_id), " "), pet_parameters), " "), RuntimeServices.GetProperty(gui.dialogs, "battle_type")), typeof(string)));
        string[] adjusted = funcs.HackPetSize(body_parameters, pet_id, pet_parameters);
        body_parameters = adjusted[0];
        pet_parameters = adjusted[1];
        if (assets.sounds != null) assets.sounds.DestroyAllSounds();
        flash.Progress("1");
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadEffects", new object[0], typeof(MonoBehaviour));
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadSounds", new object[0], typeof(MonoBehaviour));
        flash.Progress("2");
        // The GUI is loaded in the language last set by US_LANGUAGE, "ru" if that command never
        // arrived.
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadGUI", new object[] { @params.LANGUAGE }, typeof(MonoBehaviour));
        flash.Progress("3");
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadGlobalScenarios", new object[0], typeof(MonoBehaviour));
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadColors", new object[0], typeof(MonoBehaviour));
        flash.Progress("4");
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadArena", new object[] { scene_id }, typeof(MonoBehaviour));
        flash.Progress("5");
        // In light mode, models "1" and "2" are replaced by model "0" with no body parameters.
        // US_CHAR_SCENARIO and US_BERSERK treat a character whose model_id is "0" as one that is
        // still waiting.
        if (@params.LIGHTMODE) if (model_id == "1" || model_id == "2") {
            model_id = "0";
            body_parameters = string.Empty;
        }
        // The "battle" object exists while the character loads, so US_UNITY_UNLOAD ignores unload
        // requests from this point on. Its "battle" component is added only after LoadCharacter
        // has finished.
        GameObject battle_object = new GameObject("battle");
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadCharacter", new object[] { user_id, model_id, body_parameters, pet_id, pet_parameters, "1" }, typeof(MonoBehaviour));
        flash.Progress("6");
        battle_object.AddComponent("battle");
        // The added component gets one frame before the host is told that loading is complete.
        yield return null;
        flash.Send(@params.UR_LOAD_COMPLETE);
        funcs.Print("\tSTART BATTLE");
        flash.Progress(string.Empty);
        yield break;
    }
    public IEnumerator US_LOAD_BATTLE_SPUTNIK(string msg, bool immediately, bool callback, bool depended) {
        // Set before the shared loader starts, so US_ACTION_NEXT already sees the sputnik flag
        // while the battle loads.
        @params.is_sputnik_battle = true;
        // Yielding the Coroutine from StartCoroutine_Auto makes this handler end only when
        // US_LOAD_BATTLE_impl ends.
        yield return this.StartCoroutine_Auto(this.US_LOAD_BATTLE_impl(msg, immediately, callback, depended));
        yield break;
    }
    public IEnumerator US_LOAD_BATTLE(string msg, bool immediately, bool callback, bool depended) {
        // Cleared so that a sputnik flag left by an earlier battle does not carry over into this
        // one.
        @params.is_sputnik_battle = false;
        yield return this.StartCoroutine_Auto(this.US_LOAD_BATTLE_impl(msg, immediately, callback, depended));
        yield break;
    }
    /// <summary>
    /// Builds a demo battle from one message. Field 1 is the arena, fields 2 and 3 the player's
    /// model and body, fields 4 and 5 the opponent's. The user ids are fixed at "1" and "2" and
    /// neither side has a pet. Each step first sets demo.loadscreen_text, so the load screen names
    /// the part being loaded.
    /// </summary>
    public IEnumerator US_LOAD_DEMO(string msg, bool immediately, bool callback, bool depended) {
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadColors", new object[0], typeof(MonoBehaviour));
        demo.loadscreen_text = "LOAD EFFECTS";
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadEffects", new object[0], typeof(MonoBehaviour));
        demo.loadscreen_text = "LOAD GUI";
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadGUI", new object[] { @params.LANGUAGE }, typeof(MonoBehaviour));
        demo.loadscreen_text = "LOAD SCENARIOS";
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadGlobalScenarios", new object[0], typeof(MonoBehaviour));
        demo.loadscreen_text = "LOAD ARENA";
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadArena", new object[] { funcs.Part(msg, 1, "1") }, typeof(MonoBehaviour));
        demo.loadscreen_text = "LOAD PLAYER CHARACTER";
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadCharacter", new object[] { "1", funcs.Part(msg, 2, "1"), funcs.Part(msg, 3, string.Empty), string.Empty, string.Empty, "1" }, typeof(MonoBehaviour));
        demo.loadscreen_text = "LOAD OPPONENT CHARACTER";
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadCharacter", new object[] { "2", funcs.Part(msg, 4, "1"), funcs.Part(msg, 5, string.Empty), string.Empty, string.Empty, "1" }, typeof(MonoBehaviour));
        demo.loadscreen_text = "LOAD BATTLE MODE";
        // Unlike a normal battle, the "battle" component is added only after both characters
        // exist.
        GameObject battle_object = new GameObject("battle");
        battle_object.AddComponent("battle");
        flash.Send(@params.UR_LOAD_COMPLETE);
        demo.show_loadscreen = false;
        // The load screen is hidden before this short wait. WaitForSeconds counts scaled time, so
        // a higher Time.timeScale shortens it.
        yield return new WaitForSeconds(0.2f);
        yield break;
    }
    /// <summary>
    /// Loads a second fighter into a running battle. msg_id comes first in this signature. Fields 1
    /// to 6 are user id, model, body, pet id, pet parameters and hp level. The process start and
    /// finish for msg_id are both reported here, and the finish of any pending US_WAIT_OPPONENT is
    /// reported too.
    /// </summary>
    public IEnumerator US_LOAD_CHAR(string msg_id, string msg, bool immediately, bool callback, bool depended) {
        @params.SendToFlashProcessStart(msg_id);
        string user_id = funcs.Part(msg, 1, "2");
        string model_id = funcs.Part(msg, 2, "1");
        string body_parameters = funcs.Part(msg, 3, string.Empty);
        string pet_id = funcs.Part(msg, 4, string.Empty);
        string pet_parameters = funcs.Part(msg, 5, string.Empty);
        string current_hp_level = funcs.Part(msg, 6, "1");
        funcs.Print(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("US_LOAD_CHAR- ", msg), " "), current_hp_level));
        string[] adjusted = funcs.HackPetSize(body_parameters, pet_id, pet_parameters);
        body_parameters = adjusted[0];
        pet_parameters = adjusted[1];
        // Raised before any wait, so queued scenario messages for the new fighter hold back until
        // it exists.
        this.opponent_loading = true;
        // Backstab stays disabled during the load. US_WAIT_OPPONENT is the handler that enables
        // it.
        UnityRuntimeServices.Invoke(gui.dialogs, "DisableBackstab", new object[0], typeof(MonoBehaviour));
        // Waits until a player character exists and no scenario is playing, so the new character
        // does not appear in the middle of an animation.
        while (!assets.player || funcs.IsScenariosPlaying()) {
            yield return null;
        }
        yield return UnityRuntimeServices.Invoke(assets.loader, "LoadCharacter", new object[] { user_id, model_id, body_parameters, pet_id, pet_parameters, current_hp_level }, typeof(MonoBehaviour));
        bool loaded = false;
        GameObject fighter = null;
        // Polls every frame with no limit until the player or the enemy carries user_id. If that
        // never happens, the coroutine never finishes.
        while (!loaded) {
            fighter = assets.player;
            // The character's user_id is compared with the requested one at run time. A player
            // that carries another id does not count as loaded.
            if ((bool) fighter && !RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(fighter.GetComponent("character"), "user_id"), user_id)) fighter = null;
            if (!fighter) {
                fighter = assets.enemy;
                if ((bool) fighter && !RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(fighter.GetComponent("character"), "user_id"), user_id)) fighter = null;
            }
            if ((bool) fighter) loaded = true;
            yield return null;
        }
        // Sent only when the message asked for a callback, for example UCB_LOAD_CHAR + ":" + "42"
        // for user id "42".
        if (callback) flash.Send(RuntimeServices.op_Addition(RuntimeServices.op_Addition(@params.UCB_LOAD_CHAR, ":"), user_id));
        @params.SendToFlashProcessFinish(msg_id);
        funcs.PrintTemp("US_LOAD_CHAR battle_wait_opponent = false");
        // When a US_WAIT_OPPONENT stored its msg_id, that process is finished here and the stored
        // id is set to "-1".
        if (RuntimeServices.ToBool(RuntimeServices.GetProperty(gui.dialogs, "battle_wait_opponent"))) {
            @params.SendToFlashProcessFinish((string) RuntimeServices.Coerce(RuntimeServices.GetProperty(gui.dialogs, "battle_wait_opponent_msg"), typeof(string)));
            RuntimeServices.SetProperty(gui.dialogs, "battle_wait_opponent_msg", "-1");
        }
        // Cleared whether or not a US_WAIT_OPPONENT was pending, so the wait-for-opponent state
        // ends with every character load.
        RuntimeServices.SetProperty(gui.dialogs, "battle_wait_opponent", false);
        UnityRuntimeServices.Invoke(gui.dialogs, "ResetActionButtons", new object[0], typeof(MonoBehaviour));
        // Only cleared at this point. Until then, US_CHAR_SCENARIO keeps making non-immediate
        // messages wait for both characters.
        this.opponent_loading = false;
        yield break;
    }
    /// <summary>
    /// Changes one part of the wardrobe character. Field 1 names the part: "phair", "chair",
    /// "pbeard", "cbeard" or "cbody". Field 2 is the new value. Any other part name is logged and
    /// ignored. Without a player character, the handler logs and stops.
    /// </summary>
    public IEnumerator US_CHANGE_ATELYE_PART(string msg, bool immediately, bool callback, bool depended) {
        funcs.PrintTemp(RuntimeServices.op_Addition("US_CHANGE_ATELYE_PART ", msg));
        if (!assets.player) {
            funcs.Print("US_CHANGE_ATELYE_PART failed: no player");
            yield break;
        }
        // Kept as an object as read at run time, and converted to a string only where a lookup
        // needs it.
        object user_id = RuntimeServices.GetProperty(assets.player.GetComponent("character"), "user_id");
        string part_name = funcs.Part(msg, 1, string.Empty);
        string value = funcs.Part(msg, 2, string.Empty);
        funcs.PrintTemp((string) RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "US_CHANGE_ATELYE_PART ", user_id), " "), part_name), " "), value), typeof(string)));
        // Defaults for the parts this message does not change: "0" for a shape id and "-1" for a
        // colour id.
        string hairs_id = "0";
        string hairs_color_id = "-1";
        string face_id = "0";
        string face_color_id = "-1";
        if (part_name == "phair") {
            // A value of "0" becomes "-2". "phair:0" therefore calls LoadHead with "-2", "-1",
            // "0", "-1".
            hairs_id = !(value != "0") ? "-2" : value;
        } else if (part_name == "chair") hairs_color_id = value; else if (part_name == "pbeard") {
            face_id = !(value != "0") ? "-2" : value;
        } else if (part_name == "cbeard") face_color_id = value; else if (part_name == "cbody") {
            funcs.Print("US_CHANGE_ATELYE_PART apply cbody");
            // A body colour reloads only the skin: the value comes first, followed by seven "0"
            // arguments. The handler ends here and does not reach LoadHead.
            yield return UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(funcs.GetUserOrEnemyCharacterScript((string) RuntimeServices.Coerce(user_id, typeof(string))), "body"), "LoadSkin", new object[] { value, "0", "0", "0", "0", "0", "0", "0" }, typeof(MonoBehaviour));
            yield break;
        } else {
            funcs.Print(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("US_CHANGE_ATELYE_PART unknown partName=", part_name), " "), msg));
            yield break;
        }
        funcs.Print("US_CHANGE_ATELYE_PART apply face");
        // LoadHead always receives all four values, so one message changes one part and sends the
        // defaults above for the other three.
        yield return UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(funcs.GetUserOrEnemyCharacterScript((string) RuntimeServices.Coerce(user_id, typeof(string))), "body"), "LoadHead", new object[] { hairs_id, hairs_color_id, face_id, face_color_id }, typeof(MonoBehaviour));
        yield break;
    }
    /// <summary>
    /// Reapplies body and pet parameters to a character already loaded. Fields 1 to 4 are user id,
    /// body, pet id and pet parameters. The logs show the strings before and after HackPetSize.
    /// </summary>
    public IEnumerator US_CHAR_PARAMS(string msg, bool immediately, bool callback, bool depended) {
        string user_id = funcs.Part(msg, 1, "1");
        string body_parameters = funcs.Part(msg, 2, string.Empty);
        string pet_id = funcs.Part(msg, 3, string.Empty);
        string pet_parameters = funcs.Part(msg, 4, string.Empty);
        funcs.Print(RuntimeServices.op_Addition("oldBP=", body_parameters));
        funcs.Print(RuntimeServices.op_Addition("oldPP=", pet_parameters));
        string[] adjusted = funcs.HackPetSize(body_parameters, pet_id, pet_parameters);
        body_parameters = adjusted[0];
        pet_parameters = adjusted[1];
        funcs.Print(RuntimeServices.op_Addition("BP=", body_parameters));
        funcs.Print(RuntimeServices.op_Addition("PP=", pet_parameters));
        // The body load is yielded, so the pet starts loading only after it.
        yield return UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(funcs.GetUserOrEnemyCharacterScript(user_id), "body"), "Load", new object[] { body_parameters }, typeof(MonoBehaviour));
        // Not yielded, so the handler ends without waiting for the pet to finish loading.
        UnityRuntimeServices.Invoke(assets.loader, "LoadPet", new object[] { user_id, pet_id, pet_parameters }, typeof(MonoBehaviour));
        yield break;
    }
    /// <summary>
    /// Resurect receives msg_id and so takes over the finish report for it. When no character has
    /// the id in field 1, the process is finished here at once.
    /// </summary>
    public void US_CHAR_RESURECT(string msg, bool immediately, bool callback, bool depended, string msg_id) {
        @params.SendToFlashProcessStart(msg_id);
        object character_script = funcs.GetUserOrEnemyCharacterScript(funcs.Part(msg, 1, "0"));
        if (RuntimeServices.ToBool(character_script)) UnityRuntimeServices.Invoke(character_script, "Resurect", new object[] { msg_id }, typeof(MonoBehaviour)); else @params.SendToFlashProcessFinish(msg_id);
    }
    /// <summary>
    /// Plays one combat scenario. Fields 1 to 9 are actor, target, scenario name, reaction bit set,
    /// user hp, opponent hp, damage type, absorb and block. Every path that returns after the start
    /// report also reports the finish.
    /// </summary>
    public IEnumerator US_CHAR_SCENARIO(string msg, bool immediately, bool callback, bool depended, string msg_id) {
        @params.SendToFlashProcessStart(msg_id);
        funcs.Print((string) RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.op_Addition(RuntimeServices.op_Addition("US_CHAR_SCENARIO ", msg), " "), funcs.GetPlayerUserId()), " "), funcs.GetEnemyUserId()), " "), msg_id), typeof(string)));
        funcs.PrintForce((string) RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.op_Addition(RuntimeServices.op_Addition("US_CHAR_SCENARIO ", msg), " player= "), funcs.GetPlayerUserId()), " enemy= "), funcs.GetEnemyUserId()), " "), msg_id), typeof(string)));
        string actor = funcs.Part(msg, 1, "1");
        string target = funcs.Part(msg, 2, "2");
        string scenario = funcs.Part(msg, 3, string.Empty);
        string reaction = funcs.Part(msg, 4, "2");
        string user_hp = funcs.Part(msg, 5, "0");
        string opponent_hp = funcs.Part(msg, 6, "0");
        string dmgtype = funcs.Part(msg, 7, "0");
        string absorb = funcs.Part(msg, 8, "0");
        string block = funcs.Part(msg, 9, "0");
        // A nonzero block field rewrites the reaction unless its death bit is set. The result is
        // REACT_BLOCK, or REACT_BLOCK | REACT_CRIT when the crit bit was set. Any other bits are
        // dropped. int.Parse throws when the reaction is not numeric.
        if (block != "0") {
            if ((int.Parse(reaction) & @params.REACT_DEATH) == 0) reaction = (int.Parse(reaction) & @params.REACT_CRIT) == 0 ? @params.REACT_BLOCK.ToString() : (@params.REACT_BLOCK | @params.REACT_CRIT).ToString();
        }
        // For a message where actor and target are the same, the hp shown is taken from field 6
        // and the action buttons are reset.
        if (actor == target) {
            user_hp = opponent_hp;
            UnityRuntimeServices.Invoke(gui.dialogs, "ResetActionButtons", new object[0], typeof(MonoBehaviour));
        }
        // The wait happens only for a queued message while US_LOAD_CHAR is running, with a real
        // target and a name without "backstab". A message that meets these conditions waits with
        // no time limit until funcs.CharactersAreMissing() turns false.
        if (!immediately && this.opponent_loading && !(target == "0") && !scenario.Contains("backstab")) {
            string wait_text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(" !!! ", actor), " is waiting for CharactersIsExists() at flash_messages US_CHAR_SCENARIO");
            while (funcs.CharactersAreMissing()) {
                yield return null;
                funcs.PrintDetailed(wait_text);
            }
        }
        bool target_missing = false;
        bool actor_missing = false;
        bool buff_on_target = false;
        string player_id = string.Empty;
        string enemy_id = string.Empty;
        // The actor or target may not be on the scene, for example the other fighter in a group
        // battle. A missing target plays the actor's "_cast" variant. A missing actor plays
        // "global_<name>_buff" on the target instead, and sets buff_on_target so that
        // play_user_hp becomes "0".
        if (actor != target && actor != "0" && target != "0") {
            // Outside this branch, player_id and enemy_id stay empty. Lines further down that
            // compare against them then see no match.
            if ((bool) assets.player) player_id = (string) RuntimeServices.Coerce(RuntimeServices.GetProperty(assets.player.GetComponent("character"), "user_id"), typeof(string));
            if ((bool) assets.enemy) enemy_id = (string) RuntimeServices.Coerce(RuntimeServices.GetProperty(assets.enemy.GetComponent("character"), "user_id"), typeof(string));
            if (target != player_id && target != enemy_id) target_missing = true;
            if (actor != player_id && actor != enemy_id) actor_missing = true;
            if (target_missing) scenario = RuntimeServices.op_Addition(scenario, "_cast"); else if (actor_missing) {
                scenario = RuntimeServices.op_Addition(RuntimeServices.op_Addition("global_", scenario), "_buff");
                actor = target;
                buff_on_target = true;
            }
        }
        // Sends UCB_UPDATE_STATS:actor:user_hp when neither side is a fighter on the scene. When
        // the branch above was skipped, both ids are empty, so a message with actor = target = "7"
        // always sends this update.
        if (actor != player_id && actor != enemy_id && target != player_id && target != enemy_id) flash.Send(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(@params.UCB_UPDATE_STATS, ":"), actor), ":"), user_hp));
        object actor_script = funcs.GetUserOrEnemyCharacterScript(actor);
        if (!RuntimeServices.ToBool(actor_script)) {
            @params.SendToFlashProcessFinish(msg_id);
            // With no script for the actor, the process is finished and DependedMSG is called with
            // msg_id and two zeros before stopping.
            UnityRuntimeServices.Invoke(flash.messages, "DependedMSG", new object[] { msg_id, 0, 0 }, typeof(MonoBehaviour));
            yield break;
        }
        // When the enemy starts a queued scenario that is not a fury scenario, the opponent's
        // countdown is set to 0.
        if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(actor_script, "gameObject"), assets.enemy) && !immediately && !scenario.Contains("fury")) RuntimeServices.SetProperty(gui.dialogs, "opponent_timeout", 0);
        if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(actor_script, "model_id"), "0")) {
            // Waits while the actor's model_id is "0", for at most GHOST_TIMEOUT seconds.
            // Time.deltaTime is scaled, so at a time scale of 2 a limit of T seconds lasts T/2
            // real seconds. Once the limit runs out, the scenario goes on anyway.
            float wait_left = @params.GHOST_TIMEOUT;
            funcs.Print("GHOST WAIT TIMEOUT");
            while (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(actor_script, "model_id"), "0") && wait_left > 0) {
                wait_left -= Time.deltaTime;
                yield return null;
            }
            funcs.Print("   GHOST WAIT END TIMEOUT");
        }
        bool skip = false;
        // Queued actions wait for every running scenario. Immediate ones wait only for this
        // character to return to idle, and record whether a bottle or magic_baf scenario was
        // running, passed on as skip.
        if (!immediately) {
            string wait_text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(" !!! ", actor), " is waiting for IsScenariosPlaying() at flash_messages");
            if (funcs.IsScenariosPlaying()) {
                funcs.PrintDetailed(wait_text);
                while (funcs.IsScenariosPlaying()) {
                    yield return null;
                }
                funcs.PrintDetailed(RuntimeServices.op_Addition("END ", wait_text));
            }
        } else {
            funcs.Print(RuntimeServices.op_Addition("BEGINw1 ", msg));
            // Reads the character's current and idle animation names again each frame. The
            // "botles_" and "magic_baf_" test is made only while this character is not idle.
            while (!RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(RuntimeServices.GetProperty(actor_script, "actions"), "currentanimation"), RuntimeServices.GetProperty(actor_script, "idle_name"))) {
                object playing_name = RuntimeServices.GetProperty(RuntimeServices.GetProperty(funcs.GetUserCharacter(actor).GetComponent("character"), "scenarios"), "playing_name");
                if (RuntimeServices.ToBool(RuntimeServices.Invoke(playing_name, "Contains", new object[] { "botles_" })) || RuntimeServices.ToBool(RuntimeServices.Invoke(playing_name, "Contains", new object[] { "magic_baf_" }))) skip = true;
                yield return null;
            }
            funcs.Print(RuntimeServices.op_Addition("BEGINw1 END ", msg));
        }
        // The waits above take frames, during which fighters can change. An actor that is no
        // longer the player or the enemy ends the handler with only the finish report.
        if (!RuntimeServices.EqualityOperator(actor, funcs.GetPlayerUserId()) && !RuntimeServices.EqualityOperator(actor, funcs.GetEnemyUserId())) {
            funcs.Print("OUT OF SCENARIO 2");
            @params.SendToFlashProcessFinish(msg_id);
            yield break;
        }
        // Looked up again so that Play goes to the character present now, not the one found before
        // the waits.
        actor_script = funcs.GetUserOrEnemyCharacterScript(actor);
        funcs.Print((string) RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("SC1 ", scenario), " "), msg), " "), actor), " "), target), "  receiver="), actor_script), " "), RuntimeServices.EqualityOperator(actor_script, assets.player)), " "), RuntimeServices.EqualityOperator(actor_script, assets.enemy)), " "), funcs.GetPlayerUserId()), " "), funcs.GetEnemyUserId()), typeof(string)));
        string play_user_hp = user_hp;
        // The "0" is passed only for a scenario turned into a target buff because the actor was
        // missing.
        if (buff_on_target) play_user_hp = "0";
        // True only when the player starts a name longer than ten characters that begins with
        // "magic_aoe_": "magic_aoe_fire" qualifies, "magic_aoe_" alone does not. Outside the
        // actor/target branch player_id is empty, so the value is false there.
        bool called_from_aoe = scenario.Length > 10 && scenario.Substring(0, 10) == "magic_aoe_" && player_id == actor;
        bool is_opponent_real = true;
        // is_opponent_real is cleared when the player acts on someone other than the enemy, or
        // the enemy on someone other than the player.
        if (!RuntimeServices.EqualityOperator(funcs.GetEnemyUserId(), target) && RuntimeServices.EqualityOperator(funcs.GetPlayerUserId(), actor)) is_opponent_real = false; else if (RuntimeServices.EqualityOperator(funcs.GetEnemyUserId(), actor) && !RuntimeServices.EqualityOperator(funcs.GetPlayerUserId(), target)) {
            is_opponent_real = false;
            funcs.Print("OUT OF SCENARIO 2a");
        }
        funcs.Print(RuntimeServices.op_Addition("SC20 ", msg));
        // The ninth argument is true here. Pet scenarios and US_ANIMDATA pass false in that place.
        yield return UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(actor_script, "scenarios"), "Play", new object[] { immediately, scenario, reaction, play_user_hp, opponent_hp, msg_id, dmgtype, absorb, true, skip, called_from_aoe, is_opponent_real }, typeof(MonoBehaviour));
        funcs.Print(RuntimeServices.op_Addition("SC2 ", msg));
        // For a death reaction in a message that does not depend on another, the two fighter ids
        // are logged. A self-targeted death then queues a follow-up "react_death" scenario with
        // the same reaction, and the handler waits 1.5 × game_speed seconds of scaled time, such
        // as 1.65 at a speed of 1.1.
        if (!depended && (int.Parse(reaction) & @params.REACT_DEATH) != 0) {
            object log_player_id = null;
            if ((bool) assets.player) log_player_id = RuntimeServices.GetProperty(assets.player.GetComponent("character"), "user_id");
            object log_enemy_id = null;
            if ((bool) assets.enemy) log_enemy_id = RuntimeServices.GetProperty(assets.enemy.GetComponent("character"), "user_id");
            funcs.Print((string) RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.op_Addition(RuntimeServices.op_Addition("SC3 ", msg), " "), log_player_id), " "), log_enemy_id), typeof(string)));
            if (actor == target) UnityRuntimeServices.Invoke(flash.messages, "InternalMSG", new object[] { RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(@params.US_CHAR_SCENARIO, ":"), actor), ":0:react_death:"), reaction) }, typeof(MonoBehaviour));
            yield return new WaitForSeconds(1.5f * @params.game_speed);
        }
        @params.SendToFlashProcessFinish(msg_id);
    }
    /// <summary>
    /// Plays a scenario on the pet of the character named in field 1. Fields 2 to 8 follow the
    /// order of US_CHAR_SCENARIO. No process start or finish is reported here. A message for an
    /// owner without a pet is logged and dropped.
    /// </summary>
    public IEnumerator US_PET_SCENARIO(string msg, bool immediately, bool callback, bool depended, string msg_id) {
        string owner = funcs.Part(msg, 1, "1");
        string target = funcs.Part(msg, 2, "2");
        string scenario = funcs.Part(msg, 3, string.Empty);
        string reaction = funcs.Part(msg, 4, "2");
        string dmgtype = funcs.Part(msg, 7, "0");
        string absorb = funcs.Part(msg, 8, "0");
        string user_hp = funcs.Part(msg, 5, "0");
        string opponent_hp = funcs.Part(msg, 6, "0");
        object pet = funcs.GetPetCharacterScript(owner);
        if (!RuntimeServices.ToBool(pet)) {
            funcs.Print(RuntimeServices.op_Addition("PET.Play cant find pet. ", msg));
            yield break;
        }
        funcs.Print(RuntimeServices.op_Addition("PET.Play pet waits idle ", msg));
        // Waits with no time limit until the pet's current animation is its idle one.
        while (!RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(RuntimeServices.GetProperty(pet, "actions"), "currentanimation"), RuntimeServices.GetProperty(pet, "idle_name"))) {
            yield return null;
        }
        funcs.Print(RuntimeServices.op_Addition("PET.Play pet Play ", msg));
        // Passes false in the three places after absorb and true for the last one, so the opponent
        // is always treated as real.
        yield return UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(pet, "scenarios"), "Play", new object[] { immediately, scenario, reaction, user_hp, opponent_hp, msg_id, dmgtype, absorb, false, false, false, true }, typeof(MonoBehaviour));
        yield break;
    }
    /// <summary>
    /// Turns an hp message into an action. A death reaction for a living character becomes an
    /// internal "react_death" scenario. A nonzero block becomes a "react_block" scenario. Anything
    /// else calls ShowHP. When no character has the id, the process is finished here.
    /// </summary>
    public void US_CHAR_HP(string msg, bool immediately, bool callback, bool depended, string msg_id) {
        @params.SendToFlashProcessStart(msg_id);
        string user_id = funcs.Part(msg, 1, "1");
        string reaction = funcs.Part(msg, 2, "2");
        string hp = funcs.Part(msg, 3, "0");
        string dmgtype = funcs.Part(msg, 4, "0");
        string absorb = funcs.Part(msg, 5, "0");
        string block = funcs.Part(msg, 6, "0");
        object character_script = funcs.GetUserOrEnemyCharacterScript(user_id);
        bool dead = false;
        if (RuntimeServices.ToBool(character_script)) {
            dead = RuntimeServices.UnboxBoolean(RuntimeServices.GetProperty(character_script, "dead"));
            // In the queued "react_death" and "react_block" messages, target is "0", so
            // US_CHAR_SCENARIO skips its missing-fighter branch. In the block message the reaction
            // field is "0" and there is no field 9, so the reaction is not rewritten. hp lands in
            // field 5, the user-hp field. msg_id goes with the message, so the finish is reported
            // by the scenario or by ShowHP.
            if (!dead && (int.Parse(reaction) & @params.REACT_DEATH) != 0) UnityRuntimeServices.Invoke(flash.messages, "InternalMSGWithMsgId", new object[] { msg_id, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(@params.US_CHAR_SCENARIO, ":"), user_id), ":0:react_death:"), reaction), ":"), hp), ":"), dmgtype) }, typeof(MonoBehaviour)); else if (RuntimeServices.ToBool(character_script) && !dead && block != "0") UnityRuntimeServices.Invoke(flash.messages, "InternalMSGWithMsgId", new object[] { msg_id, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(@params.US_CHAR_SCENARIO, ":"), user_id), ":0:react_block:0:"), hp), ":"), dmgtype) }, typeof(MonoBehaviour)); else if (RuntimeServices.ToBool(character_script)) UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(character_script, "scenarios"), "ShowHP", new object[] { msg_id, maneken_impl.s_showhp_char_hp, character_script, reaction, hp, 0, dmgtype, absorb }, typeof(MonoBehaviour)); else @params.SendToFlashProcessFinish(msg_id);
        } else @params.SendToFlashProcessFinish(msg_id);
    }
    public void US_UPDATE_HP(string msg, bool immediately, bool callback, bool depended) {
        GameObject battle = GameObject.Find("battle");
        // The amount in field 1 defaults to 1. Without a "battle" object the message is read but
        // has no effect.
        float amount = funcs.StrToFloat(funcs.Part(msg, 1, "1"));
        if ((bool) battle) UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(battle.GetComponent("battle"), "fx"), "BloodScreen", new object[] { amount }, typeof(MonoBehaviour));
    }
    public void US_UPDATE_OPPONENT_HP(string msg, bool immediately, bool callback, bool depended) {
        float hp = funcs.StrToFloat(funcs.Part(msg, 1, "1"));
        // Only stores the value. US_LOAD_BATTLE_impl resets it to -1 when a battle loads.
        @params.opponent_updated_hp_set("US_UPDATE_OPPONENT_HP", hp);
    }
    /// <summary>
    /// Sets the berserk state of the character with the id in field 1, polling every frame with no
    /// limit until such a character exists, its model_id is not "0" and its user_id matches.
    /// </summary>
    public IEnumerator US_BERSERK(string msg, bool immediately, bool callback, bool depended) {
        string user_id = funcs.Part(msg, 1, "0");
        string berserk = funcs.Part(msg, 2, "0");
        object character_script = funcs.GetUserOrEnemyCharacterScript(user_id);
        // When the first lookup already succeeds, this loop is skipped, so the model "0" test
        // applies only to characters found in later frames.
        while (!RuntimeServices.ToBool(character_script)) {
            character_script = funcs.GetUserOrEnemyCharacterScript(user_id);
            if (RuntimeServices.ToBool(character_script)) {
                if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(character_script, "model_id"), "0")) character_script = null;
                if (RuntimeServices.ToBool(character_script) && !RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(character_script, "user_id"), user_id)) character_script = null;
            }
            yield return null;
        }
        if (RuntimeServices.ToBool(character_script) && RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(character_script, "user_id"), user_id)) {
            object effect;
            effect = RuntimeServices.GetProperty(character_script, "effects");
            RuntimeServices.SetProperty(effect, "berserk", berserk);
            // Writes the changed effects back into the character. When effects is a value type,
            // the late-bound GetProperty returns a copy, and without this write-back the berserk
            // value would be lost.
            UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[] { new UnityRuntimeServices.MemberValueTypeChange(character_script, "effects", effect) });
        }
        yield break;
    }
    public void US_BAF(string msg, bool immediately, bool callback, bool depended) {
        // FindObjComponentAuto is called on each message until it returns a bafs component, which
        // is then kept.
        if (this.bafs == null) this.bafs = (bafs) RuntimeServices.Coerce(funcs.FindObjComponentAuto("bafs", "bafs"), typeof(bafs));
        // The coroutine runs on the bafs component, not on this one, so it stops when that object
        // is disabled or destroyed.
        if ((bool) this.bafs) this.bafs.StartCoroutine_Auto(this.bafs.US_BAF(msg, immediately, callback, depended));
    }
    public void US_DISPLAY_FPS(string msg, bool immediately, bool callback, bool depended) {
        // Only "1" turns the display on. The default, an empty string, turns it off.
        if (funcs.Part(msg, 1, string.Empty) == "1") @params.DISPLAY_FPS = true; else @params.DISPLAY_FPS = false;
    }
    public void US_SHOW_MESSAGE(string msg, bool immediately, bool callback, bool depended) {
        RuntimeServices.SetProperty(gui.dialogs, "message", funcs.Part(msg, 1, string.Empty));
        // Only ever sets message_critical to true. A later non-critical message does not clear it.
        if (funcs.Part(msg, 2, "0") == "1") RuntimeServices.SetProperty(gui.dialogs, "message_critical", true);
    }
    public void US_SHOW_DIALOG(string msg, bool immediately, bool callback, bool depended) {
        RuntimeServices.SetProperty(gui.dialogs, "dialog_title", funcs.Part(msg, 1, string.Empty));
        RuntimeServices.SetProperty(gui.dialogs, "dialog", funcs.Part(msg, 2, string.Empty));
        RuntimeServices.SetProperty(gui.dialogs, "dialog_key", funcs.Part(msg, 3, string.Empty));
        // Fields 1 to 4 fill title, text, key and command. Missing fields are written as empty
        // strings.
        RuntimeServices.SetProperty(gui.dialogs, "dialog_command", funcs.Part(msg, 4, string.Empty));
    }
    /// <summary>
    /// Marks the battle as waiting for an opponent. Its process finish is left to the next
    /// US_LOAD_CHAR, which reads battle_wait_opponent_msg.
    /// </summary>
    public IEnumerator US_WAIT_OPPONENT(string msg, bool immediately, bool callback, bool depended, string msg_id) {
        @params.SendToFlashProcessStart(msg_id);
        // Kept so that the enemy is destroyed only when it is still the same one after the wait
        // below. An enemy loaded in between is left in place.
        GameObject old_enemy = assets.enemy;
        if ((bool) assets.player && (bool) assets.enemy) {
            // Waits for running scenarios only when both fighters exist.
            while (funcs.IsScenariosPlaying()) {
                yield return null;
            }
        }
        funcs.PrintTemp("US_WAIT_OPPONENT gui.dialogs.battle_wait_opponent = true");
        RuntimeServices.SetProperty(gui.dialogs, "battle_wait_opponent", true);
        RuntimeServices.SetProperty(gui.dialogs, "battle_wait_opponent_msg", msg_id);
        if ((bool) assets.enemy && assets.enemy == old_enemy) {
            // Yielded, so backstab is enabled only after DestroyCharacter has finished.
            yield return UnityRuntimeServices.Invoke(assets.enemy.GetComponent("character"), "DestroyCharacter", new object[] { "waitopponent" }, typeof(MonoBehaviour));
        }
        UnityRuntimeServices.Invoke(gui.dialogs, "EnableBackstab", new object[0], typeof(MonoBehaviour));
        yield break;
    }
    public IEnumerator US_WAIT_BATTLE(string msg, bool immediately, bool callback, bool depended) {
        // Waits with no time limit until no scenario is playing, then sets the flag.
        while (funcs.IsScenariosPlaying()) {
            yield return null;
        }
        RuntimeServices.SetProperty(gui.dialogs, "battle_wait_battle", true);
        yield break;
    }
    /// <summary>
    /// Field 1 "1" turns the battle action on, once scenarios end, unless
    /// action_ignore_next_message is set, in which case only the buttons are reset. Any other value
    /// turns the action off. Start and finish for msg_id are both reported here.
    /// </summary>
    public IEnumerator US_ACTION(string msg_id, string msg, bool immediately, bool callback, bool depended) {
        funcs.Print(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("US_ACTION ", msg_id), " "), msg));
        @params.SendToFlashProcessStart(msg_id);
        if (funcs.Part(msg, 1, "0") == "1") {
            // An ignored message still resets the action buttons and still has its process
            // finished.
            if (RuntimeServices.ToBool(RuntimeServices.GetProperty(gui.dialogs, "action_ignore_next_message"))) {
                funcs.Print("\t601(US_ACTION) is ignored");
                UnityRuntimeServices.Invoke(gui.dialogs, "ResetActionButtons", new object[0], typeof(MonoBehaviour));
            } else {
                while (funcs.IsScenariosPlaying()) {
                    yield return null;
                }
                funcs.Print("BATTLE_ACTION = true in US_ACTION");
                UnityRuntimeServices.Invoke(gui.dialogs, "SetBattleActionOn", new object[0], typeof(MonoBehaviour));
                UnityRuntimeServices.Invoke(gui.dialogs, "DisableBackstab", new object[0], typeof(MonoBehaviour));
                UnityRuntimeServices.Invoke(gui.dialogs, "ResetActionButtons", new object[0], typeof(MonoBehaviour));
            }
        } else {
            funcs.Print("BATTLE_ACTION = false in US_ACTION");
            RuntimeServices.SetProperty(gui.dialogs, "battle_action", false);
        }
        @params.SendToFlashProcessFinish(msg_id);
        yield break;
    }
    /// <summary>
    /// Removes every queued message whose first element contains US_ACTION followed by ":", and
    /// logs each removal with the given reason.
    /// </summary>
    public void DeleteActions(object reason) {
        if (RuntimeServices.ToBool(RuntimeServices.GetProperty(RuntimeServices.GetProperty(flash.messages, "messages"), "length"))) {
            int a = 0;
            // The length is read again on each pass, because RemoveAt shortens the list.
            while (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", a, RuntimeServices.GetProperty(RuntimeServices.GetProperty(flash.messages, "messages"), "length")))) {
                if (RuntimeServices.ToBool(RuntimeServices.Invoke(RuntimeServices.GetSlice(RuntimeServices.GetSlice(flash.messages, "messages", new object[] { a }), string.Empty, new object[] { 0 }), "Contains", new object[] { RuntimeServices.op_Addition(@params.US_ACTION, ":") }))) {
                    funcs.Print((string) RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "REMOVE US_ACTION ", reason), " "), RuntimeServices.GetSlice(RuntimeServices.GetSlice(flash.messages, "messages", new object[] { a }), string.Empty, new object[] { 0 })), typeof(string)));
                    UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(flash.messages, "messages"), "RemoveAt", new object[] { a }, typeof(MonoBehaviour));
                    // The index stays the same after a removal, because the next entry has moved
                    // into that slot. For [A, X, A], where A matches: the first A goes, giving [X,
                    // A]; X is kept and the index moves to 1; the second A goes, leaving [X].
                    continue;
                }

                a++;
            }
        }
    }
    /// <summary>
    /// Returns true as soon as one queued message contains US_ACTION followed by ":0", which is the
    /// text of an action-off message. It returns false for an empty queue.
    /// </summary>
    public bool IsThereActionOff() {
        if (RuntimeServices.ToBool(RuntimeServices.GetProperty(RuntimeServices.GetProperty(flash.messages, "messages"), "length"))) {
            int i = 0;
            while (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", i, RuntimeServices.GetProperty(RuntimeServices.GetProperty(flash.messages, "messages"), "length")))) {
                if (RuntimeServices.ToBool(RuntimeServices.Invoke(RuntimeServices.GetSlice(RuntimeServices.GetSlice(flash.messages, "messages", new object[] { i }), string.Empty, new object[] { 0 }), "Contains", new object[] { RuntimeServices.op_Addition(@params.US_ACTION, ":0") }))) {
                    return true;
                }

                i++;
            }
        }
        return false;
    }
    public bool IsThereLoadChar() {
        if (RuntimeServices.ToBool(RuntimeServices.GetProperty(RuntimeServices.GetProperty(flash.messages, "messages"), "length"))) {
            int i = 0;
            while (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", i, RuntimeServices.GetProperty(RuntimeServices.GetProperty(flash.messages, "messages"), "length")))) {
                // Field 1 of the first element of each queued entry must equal US_LOAD_CHAR
                // exactly. A match anywhere else in the text does not count.
                if (funcs.Part((string) RuntimeServices.Coerce(RuntimeServices.GetSlice(RuntimeServices.GetSlice(flash.messages, "messages", new object[] { i }), string.Empty, new object[] { 0 }), typeof(string)), 1, string.Empty) == @params.US_LOAD_CHAR) {
                    return true;
                }

                i++;
            }
        }
        return false;
    }
    public void US_ACTION_NEXT(string msg, bool immediately, bool callback, bool depended) {
        // Ignored during a sputnik battle, so action_next keeps its value there.
        if (!@params.is_sputnik_battle) RuntimeServices.SetProperty(gui.dialogs, "action_next", funcs.Part(msg, 1, "0"));
    }
    /// <summary>
    /// Finishes the battle after scenarios end. Field 1 is the result. The UCB_FINISH_BATTLE reply
    /// is sent whatever the result is.
    /// </summary>
    public IEnumerator US_FINISH_BATTLE(string msg, bool immediately, bool callback, bool depended) {
        funcs.PrintTemp("US_FINISH_BATTLE");
        while (funcs.IsScenariosPlaying()) {
            yield return null;
        }
        funcs.PrintTemp("US_FINISH_BATTLE ex");
        int result = int.Parse(funcs.Part(msg, 1, "0"));
        RuntimeServices.SetProperty(gui.dialogs, "battle_finish", result);
        // Switches the battle camera to its game-over mode only when the result is 1 and the
        // player exists and is not dead. This line finds the "battle" object by name.
        if (result == 1 && (bool) assets.player && !RuntimeServices.ToBool(RuntimeServices.GetProperty(assets.player.GetComponent("character"), "dead"))) UnityRuntimeServices.Invoke(GameObject.Find("battle").GetComponent("battle_camera"), "GameOverMode", new object[0], typeof(MonoBehaviour));
        flash.Send(@params.UCB_FINISH_BATTLE);
        yield break;
    }
    public void US_BACK_STAB(string msg, bool immediately, bool callback, bool depended) {
        RuntimeServices.SetProperty(gui.dialogs, "timeout", 0);
        RuntimeServices.SetProperty(gui.dialogs, "opponent_timeout", 0);
        // int.Parse throws on a non-numeric field. The same value is copied into backstab_current
        // in the next step, so both start out equal.
        RuntimeServices.SetProperty(gui.dialogs, "backstab", int.Parse(funcs.Part(msg, 1, "0")));
        RuntimeServices.SetProperty(gui.dialogs, "backstab_current", RuntimeServices.GetProperty(gui.dialogs, "backstab"));
        funcs.Print((string) RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "*** gui.dialogs.timeout = 0 in BACK_STAB ", RuntimeServices.GetProperty(gui.dialogs, "backstab")), " "), RuntimeServices.GetProperty(gui.dialogs, "backstab_current")), typeof(string)));
    }
    public IEnumerator US_DAMAGE(string msg, bool immediately, bool callback, bool depended) {
        funcs.Print(RuntimeServices.op_Addition("US_DAMAGE ", msg));
        // int.Parse throws on a non-numeric field.
        RuntimeServices.SetProperty(gui.dialogs, "damage", int.Parse(funcs.Part(msg, 1, "0")));
        // SyncDamage runs one frame after damage is set.
        yield return null;
        UnityRuntimeServices.Invoke(gui.dialogs, "SyncDamage", new object[0], typeof(MonoBehaviour));
        yield break;
    }
    /// <summary>
    /// StrToFloat parses field 1, with "0" used when the field is absent.
    /// </summary>
    public void US_FURY(string msg, bool immediately, bool callback, bool depended) => RuntimeServices.SetProperty(gui.dialogs, "fury", funcs.StrToFloat(funcs.Part(msg, 1, "0")));
    /// <summary>
    /// receiveTime is the real-time clock value when the message arrived. The time spent in the
    /// queue is taken off the new countdown. For example, field 30 received at 100.0 and handled at
    /// 102.5 gives 27.5. Results below 0 are set to 0.
    /// </summary>
    public void US_TIMEOUT(string msg, bool immediately, bool callback, bool depended, float receiveTime) {
        object old_timeout = RuntimeServices.GetProperty(gui.dialogs, "timeout");
        RuntimeServices.SetProperty(gui.dialogs, "timeout", int.Parse(funcs.Part(msg, 1, "0")));
        RuntimeServices.SetProperty(gui.dialogs, "timeout", RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetProperty(gui.dialogs, "timeout"), Time.realtimeSinceStartup - receiveTime));
        if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", RuntimeServices.GetProperty(gui.dialogs, "timeout"), 0))) RuntimeServices.SetProperty(gui.dialogs, "timeout", 0);
        // While a battle action is on, any block selection set by US_BLOCK_ACTION is cleared.
        if (RuntimeServices.ToBool(RuntimeServices.GetProperty(gui.dialogs, "battle_action"))) RuntimeServices.SetProperty(gui.dialogs, "block_active_index", -1);
        funcs.Print((string) RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", "*** US_TIMEOUT ", RuntimeServices.GetProperty(gui.dialogs, "timeout")), " "), old_timeout), " "), RuntimeServices.GetProperty(gui.dialogs, "battle_action")), typeof(string)));
    }
    public IEnumerator US_OPPONENT_TIMEOUT(string msg, bool immediately, bool callback, bool depended, float receiveTime) {
        // Waits 0.5 × game_speed seconds of scaled time before applying the value. With game_speed
        // equal to the time scale, this is 0.5 real seconds.
        yield return new WaitForSeconds(0.5f * @params.game_speed);
        RuntimeServices.SetProperty(gui.dialogs, "opponent_timeout", int.Parse(funcs.Part(msg, 1, "0")));
        // These steps shorten the player's countdown, timeout, not opponent_timeout. They take off
        // the real time since receiveTime, which already includes the wait, and then 0.5 more. A
        // message handled right on arrival therefore takes about 1 second off. Results below 0 are
        // set to 0.
        RuntimeServices.SetProperty(gui.dialogs, "timeout", RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetProperty(gui.dialogs, "timeout"), Time.realtimeSinceStartup - receiveTime));
        RuntimeServices.SetProperty(gui.dialogs, "timeout", RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetProperty(gui.dialogs, "timeout"), 0.5f));
        if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", RuntimeServices.GetProperty(gui.dialogs, "timeout"), 0))) RuntimeServices.SetProperty(gui.dialogs, "timeout", 0);
        // Cleared here, so the next US_ACTION with "1" is no longer ignored.
        RuntimeServices.SetProperty(gui.dialogs, "action_ignore_next_message", false);
        funcs.Print((string) RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", "US_OPPONENT_TIMEOUT ", RuntimeServices.GetProperty(gui.dialogs, "opponent_timeout")), typeof(string)));
        yield break;
    }
    public void US_DEFENSE_TIMEOUT(string msg, bool immediately, bool callback, bool depended) {
        int timeout = int.Parse(funcs.Part(msg, 1, "0"));
        // Backstab stays enabled only when the timeout is 0 or less and the battle is waiting for
        // an opponent, the state US_WAIT_OPPONENT leaves behind. In every other case it is
        // disabled.
        if (!(timeout > 0) && RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(gui.dialogs, "battle_wait_opponent"), true)) funcs.Print("US_DEFENSE_TIMEOUT skip DisableBackstab"); else UnityRuntimeServices.Invoke(gui.dialogs, "DisableBackstab", new object[0], typeof(MonoBehaviour));
        RuntimeServices.SetProperty(gui.dialogs, "defense_timeout", timeout);
        funcs.Print((string) RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", "US_DEFENSE_TIMEOUT ", RuntimeServices.GetProperty(gui.dialogs, "defense_timeout")), typeof(string)));
    }
    /// <summary>
    /// Fields 1 and 2 are passed to IconLoad in that order.
    /// </summary>
    public void US_START_DRAG(string msg, bool immediately, bool callback, bool depended) => UnityRuntimeServices.Invoke(flash.icons, "IconLoad", new object[] { funcs.Part(msg, 1, string.Empty), funcs.Part(msg, 2, string.Empty) }, typeof(MonoBehaviour));
    /// <summary>
    /// The arguments are fields 2 to 7, with field 4 as a float defaulting to -1, then field 1,
    /// then field 8. Field 1 therefore goes in seventh place.
    /// </summary>
    public void US_ADD_EFF_ICON(string msg, bool immediately, bool callback, bool depended) => UnityRuntimeServices.Invoke(gui.icons, "AddIcon", new object[] { funcs.Part(msg, 2, string.Empty), funcs.Part(msg, 3, string.Empty), funcs.StrToFloat(funcs.Part(msg, 4, "-1")), funcs.Part(msg, 5, string.Empty), funcs.Part(msg, 6, string.Empty), funcs.Part(msg, 7, string.Empty), funcs.Part(msg, 1, string.Empty), funcs.Part(msg, 8, string.Empty) }, typeof(MonoBehaviour));
    /// <summary>
    /// A message without field 1 removes the icon "0".
    /// </summary>
    public void US_REMOVE_EFF_ICON(string msg, bool immediately, bool callback, bool depended) => UnityRuntimeServices.Invoke(gui.icons, "RemoveIcon", new object[] { funcs.Part(msg, 1, "0") }, typeof(MonoBehaviour));
    public void US_SHOW_TEXT(string msg, bool immediately, bool callback, bool depended) {
        RuntimeServices.SetProperty(gui.dialogs, "infotext", funcs.Part(msg, 1, string.Empty));
        // The timer is parsed as a float, and a missing field gives 0.
        RuntimeServices.SetProperty(gui.dialogs, "infotext_timer", funcs.StrToFloat(funcs.Part(msg, 2, "0")));
    }
    /// <summary>
    /// Plays a "global_" buff animation on a fighter. Field 1 is the user id, field 2 the animation
    /// name and field 3 a buff flag. With "7:heal:1" the name becomes "global_heal_buff". A name
    /// that already contains "_buff" gets no second one. An empty name, or an id that is neither
    /// fighter's, ends the handler with only the finish report.
    /// </summary>
    public IEnumerator US_ANIMDATA(string msg, bool immediately, bool callback, bool depended, string msg_id) {
        @params.SendToFlashProcessStart(msg_id);
        string a = funcs.Part(msg, 1, "1");
        string b = funcs.Part(msg, 2, string.Empty);
        string c = funcs.Part(msg, 3, "0");
        if (b == string.Empty) {
            @params.SendToFlashProcessFinish(msg_id);
            yield break;
        }
        b = RuntimeServices.op_Addition("global_", b);
        if (c == "1" && !b.Contains("_buff")) b = RuntimeServices.op_Addition(b, "_buff");
        string d = string.Empty;
        string e = string.Empty;
        if ((bool) assets.player) d = (string) RuntimeServices.Coerce(RuntimeServices.GetProperty(assets.player.GetComponent("character"), "user_id"), typeof(string));
        if ((bool) assets.enemy) e = (string) RuntimeServices.Coerce(RuntimeServices.GetProperty(assets.enemy.GetComponent("character"), "user_id"), typeof(string));
        if (a != d && a != e) {
            @params.SendToFlashProcessFinish(msg_id);
            yield break;
        }
        // The enemy is chosen when a equals its id, otherwise the player. When both fighters share
        // the id, the enemy wins.
        GameObject f = !(a == e) ? assets.player : assets.enemy;
        // Waits 1 × game_speed seconds of scaled time before playing.
        yield return new WaitForSeconds(1f * @params.game_speed);
        // Played with immediately set to true and "0" for reaction, both hp values, damage type
        // and absorb.
        yield return UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(f.GetComponent("character"), "scenarios"), "Play", new object[] { true, b, "0", "0", "0", msg_id, "0", "0", false, false, false, true }, typeof(MonoBehaviour));
        @params.SendToFlashProcessFinish(msg_id);
        yield break;
    }
    /// <summary>
    /// Does the same as US_ANIMDATA for the chosen fighter's pet, and also stops with only the
    /// finish report when that fighter has no pet.
    /// </summary>
    public IEnumerator US_ANIMDATA_PET(string msg, bool immediately, bool callback, bool depended, string msg_id) {
        @params.SendToFlashProcessStart(msg_id);
        string a = funcs.Part(msg, 1, "1");
        string b = funcs.Part(msg, 2, string.Empty);
        funcs.PrintTemp(RuntimeServices.op_Addition("US_ANIMDATA_PET ", b));
        string c = funcs.Part(msg, 3, "0");
        if (b == string.Empty) {
            @params.SendToFlashProcessFinish(msg_id);
            funcs.PrintTemp("US_ANIMDATA_PET exit 1");
            yield break;
        }
        b = RuntimeServices.op_Addition("global_", b);
        if (c == "1" && !b.Contains("_buff")) b = RuntimeServices.op_Addition(b, "_buff");
        string d = string.Empty;
        string e = string.Empty;
        if ((bool) assets.player) d = (string) RuntimeServices.Coerce(RuntimeServices.GetProperty(assets.player.GetComponent("character"), "user_id"), typeof(string));
        if ((bool) assets.enemy) e = (string) RuntimeServices.Coerce(RuntimeServices.GetProperty(assets.enemy.GetComponent("character"), "user_id"), typeof(string));
        if (a != d && a != e) {
            @params.SendToFlashProcessFinish(msg_id);
            funcs.PrintTemp("US_ANIMDATA_PET exit 2");
            yield break;
        }
        // Reads the pet from the character whose id matched: the enemy's when a equals e, the
        // player's otherwise.
        object f = !(a == e) ? RuntimeServices.GetProperty(assets.player.GetComponent("character"), "pet") : RuntimeServices.GetProperty(assets.enemy.GetComponent("character"), "pet");
        if (!RuntimeServices.ToBool(f)) {
            @params.SendToFlashProcessFinish(msg_id);
            funcs.PrintTemp("US_ANIMDATA_PET exit 3");
            yield break;
        }
        funcs.PrintTemp("US_ANIMDATA_PET 4");
        yield return new WaitForSeconds(1f * @params.game_speed);
        funcs.PrintTemp("US_ANIMDATA_PET 5");
        // The pet's "character_pet" component is looked up by name at run time before Play.
        yield return UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(RuntimeServices.Invoke(f, "GetComponent", new object[] { "character_pet" }), "scenarios"), "Play", new object[] { true, b, "0", "0", "0", msg_id, "0", "0", false, false, false, true }, typeof(MonoBehaviour));
        funcs.PrintTemp("US_ANIMDATA_PET 6");
        @params.SendToFlashProcessFinish(msg_id);
        yield break;
    }
    /// <summary>
    /// Field 1 is the volume, field 2 the sound switch. Only "true" or "1" turn sound on, so
    /// "0.5:0" disables sound and sets the volume to 0.5.
    /// </summary>
    public void US_SOUND_VOLUME(string msg, bool immediately, bool callback, bool depended) {
        float a = funcs.StrToFloat(funcs.Part(msg, 1, "1"));
        string b = funcs.Part(msg, 2, "true");
        bool c = b == "true";
        if (!c) {
            c = b == "1";
        }
        @params.SOUND_ENABLED = c;
        funcs.PrintTemp(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("SOUND_ENABLED = ", @params.SOUND_ENABLED), " "), a));
        // The volume is applied only when the sounds holder exists and the value differs from the
        // current one. SetVolume runs only in that case.
        if (assets.sounds != null && !(assets.sounds.sound_volume == a)) {
            funcs.PrintTemp(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("SOUND VOLUME APPLY ", assets.sounds.sound_volume), " "), a));
            assets.sounds.sound_volume = a;
            assets.sounds.SetVolume();
        }
    }
    public void US_BLOCK_ACTION(string msg, bool immediately, bool callback, bool depended) {
        funcs.PrintForce(msg);

        string critVal = funcs.Part(msg, 1, string.Empty);
        // Field 1 maps in reverse: "3" gives index 1, "2" gives 2, "1" gives 3. Any other value,
        // including a missing field, gives -1, the same value US_TIMEOUT sets to clear the
        // selection.
        if(critVal == "3") {
            RuntimeServices.SetProperty(gui.dialogs, "block_active_index", 1);
        } else if (critVal == "2") {
            RuntimeServices.SetProperty(gui.dialogs, "block_active_index", 2);
        } else if (critVal == "1") {
            RuntimeServices.SetProperty(gui.dialogs, "block_active_index", 3);
        } else {
            RuntimeServices.SetProperty(gui.dialogs, "block_active_index", -1);
        }
    }
    public void Main() {
    }
}
