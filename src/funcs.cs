/*
 * Static helpers used throughout the game, built around a few shared pieces of state. Message text
 * is split by StrSeparate at three levels: Part uses ':', SubPart uses ';', and SubPartParam uses
 * ',' inside the last parentheses, with typed wrappers on top. Player and enemy lookups read
 * assets.player, assets.enemy and their cached character components. Logging adds text to the
 * static @params.log, and MergeLog then caps its size; Print honours pause_logging, while
 * PrintForce, Error and FatalError do not. The rest are transform-tree walks, UnityScript Array
 * helpers and Vector3 helpers.
 */
using System;
using System.Text;

[Serializable]
public class funcs : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Checked by Print and ignored by PrintForce, so a pause silences routine lines but not forced
    /// ones.
    /// </summary>
    public static bool pause_logging = false;
    public static int log_list_max_index = 299;
    public static int log_list_count = 0;
    public static int log_list_next = 0;
    public static int log_sb_max = 200 * 370;
    public static bool use_log_s = false;

    /// <summary>
    /// True for the three highest Unity quality levels (Good, Beautiful, Fantastic) and false for
    /// Fastest, Fast and Simple.
    /// </summary>
    public static bool IsGoodQuality() {
        if (UnityEngine.QualitySettings.currentLevel == UnityEngine.QualityLevel.Good) return true;
        if (UnityEngine.QualitySettings.currentLevel == UnityEngine.QualityLevel.Beautiful) return true;
        if (UnityEngine.QualitySettings.currentLevel == UnityEngine.QualityLevel.Fantastic) return true;
        return false;
    }

    public static bool MouseAboveUnity() {
        var result = false;
        // The comparisons are strict, so a pointer exactly on the left or bottom edge (x or y
        // equal to 0) counts as outside.
        if (UnityEngine.Input.mousePosition.x > 0)
            if (UnityEngine.Input.mousePosition.x < UnityEngine.Screen.width)
                if (UnityEngine.Input.mousePosition.y > 0)
                    if (UnityEngine.Input.mousePosition.y < UnityEngine.Screen.height)
                        result = true;
        return result;
    }

    /// <summary>
    /// Builds the binary text by dividing by 2 and putting each remainder in front, then pads with
    /// leading zeros to a multiple of 4 digits. For 5: remainders 1 then 0 give "01", the final 1
    /// gives "101", and padding gives "0101"; 0 gives "0000".
    /// </summary>
    public static string deciToBin(dynamic arg) {
        string retval = string.Empty;
        var x = arg;
        while (x > 1) {
            var xDivide = UnityScript.Lang.UnityBuiltins.parseInt(x / 2);
            var zModulus = x % 2;
            x = xDivide;
            if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(retval, 999)) retval = UnityScript.Lang.UnityRuntimeServices.Invoke((object) zModulus, "toString", new object[0], typeof(UnityEngine.MonoBehaviour)) as string;
            else retval = zModulus + retval;
        }

        if (x == 1 && retval != "999") retval = x + retval;
        else if (x == 0 && retval == string.Empty) retval = "0";
        else if (retval == "999") retval = "1";
        while (retval.Length % 4 != 0) retval = "0" + retval;
        return retval;
    }

    /// <summary>
    /// n is zero-based, and -1 is returned when there are fewer than n+1 matches. The search
    /// restarts one past each hit, so overlapping matches count: "aaa" with find "aa" and n=1
    /// returns 1.
    /// </summary>
    public static int StringNIndexOf(string text, string find, int n) {
        var match = -1;
        var currIndex = 0;
        while (true) {
            var found_at = text.IndexOf(find, currIndex);
            if (found_at != -1) {
                match++;
                if (match == n) return found_at;
                currIndex = found_at + 1;
            }
            else {
                break;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the zero-based field id of text, comparing one character at a time, so only a
    /// one-character separator can match. For "a:b:c", ids 0, 1 and 2 give "a", "b" and "c", and id
    /// 3 gives null. An empty middle field such as in "a::c" gives "0". Field 0 is never found when
    /// text starts with the separator.
    /// </summary>
    public static string StrSeparate(string text, int id, string separator) {
        var num_separators = 0;
        string str = null;
        for (var cpos = 0; cpos < text.Length; cpos++) {
            if (text.Substring(cpos, 1) == separator) num_separators++;
            if (num_separators == id) {
                if (id != 0) {
                    // Steps past the separator that was just counted; this also moves the loop
                    // variable itself.
                    cpos++;
                    if (text.Length > cpos + 1 && text.Substring(cpos, 1) == separator) {
                        str = "0";
                        break;
                    }
                }

                var end_data_cpos = cpos + 1;
                while (end_data_cpos < text.Length) {
                    if (text.Substring(end_data_cpos, 1) == separator) {
                        break;
                    }

                    end_data_cpos++;
                }

                // The check reduces to end_data_cpos - 1 < text.Length. It fails for a trailing
                // empty field such as id 1 of "a:", so the scan goes on and null comes back.
                if (cpos + (end_data_cpos - cpos) - 1 < text.Length) {
                    var field = text.Substring(cpos, end_data_cpos - cpos);
                    // Reached when the field is empty and sits just before the last character, for
                    // example id 1 of "a::", where the one-character slice is the separator
                    // itself.
                    if (field == separator) field = "0";
                    str = field;
                    break;
                }
            }
        }

        return str;
    }

    /// <summary>
    /// Rewrites both '.' and ',' to the current culture's decimal separator before float.Parse, so
    /// "1.5" and "1,5" both give 1.5 under either culture. Null gives 0, and text that is not a
    /// number makes float.Parse throw.
    /// </summary>
    public static float StrToFloat(string str) {
        if (str != null) {
            var str_decimal_separator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (str_decimal_separator == ",") {
                str = str.Replace(".", ",");
            }
            else {
                str = str.Replace(",", ".");
            }

            return float.Parse(str);
        }

        return 0;
    }

    /// <summary>
    /// Lower-cases (culture-sensitive) and removes every space, newline, carriage return and tab,
    /// including those inside the text.
    /// </summary>
    public static string StrClean(string str) {
        str = str.ToLower();
        str = str.Replace(" ", string.Empty);
        str = str.Replace("\n", string.Empty);
        str = str.Replace("\r", string.Empty);
        str = str.Replace("\t", string.Empty);
        return str;
    }

    public static string NewStringOfChar(string symbol, int length) {
        // The capacity is sized up front; a negative length makes the StringBuilder constructor
        // throw.
        var sb = new System.Text.StringBuilder(length * symbol.Length);
        for (var i = 0; i < length; i++) sb.Append(symbol);
        return sb.ToString();
    }

    /// <summary>
    /// For "cmd:a;b", id 0 gives "cmd" and id 1 gives "a;b"; defaultvalue is used only when
    /// StrSeparate returns null.
    /// </summary>
    public static string Part(string msg, int id, string defaultvalue) {
        var retval = StrSeparate(msg, id, ":");
        if (retval != null) return retval;
        return defaultvalue;
    }

    public static string SubPart(string part, int id) {
        return StrSeparate(part, id, ";");
    }

    /// <summary>
    /// Text before the first '(', for example "move(1,2)" gives "move"; without '(' the whole
    /// string comes back.
    /// </summary>
    public static string SubPartFunc(string msg) {
        int li = msg.IndexOf("(");
        if (li >= 0)
            return msg.Substring(0, li);
        return msg;
    }

    /// <summary>
    /// Takes everything between the last '(' and the final character, so it expects the text to end
    /// with ')': "move(1,2)" gives "1,2". Without '(' it returns null.
    /// </summary>
    public static string SubPartParams(string part) {
        int li = part.LastIndexOf("(");
        string str = null;
        if (li >= 0)
            str = part.Substring(li + 1, part.Length - li - 2);
        return str;
    }

    /// <summary>
    /// Field id of the comma list inside the parentheses: "move(1,,3)" gives "1", "0" and "3" for
    /// ids 0 to 2. The empty middle field becomes "0" through StrSeparate, and defaultvalue is used
    /// when there are no parentheses or no such field.
    /// </summary>
    public static string SubPartParam(string part, int id, string defaultvalue) {
        var param_list = SubPartParams(part);
        string s = null;
        if (param_list != null) {
            s = StrSeparate(param_list, id, ",");
            if (s != null && s != string.Empty) {
                return s;
            }
        }

        if (param_list == null || s == null) return defaultvalue;
        return null;
    }

    public static float SubPartParamFloat(string part, int id, string defaultvalue) {
        return StrToFloat(SubPartParam(part, id, defaultvalue));
    }

    public static int SubPartParamInt(string part, int id, string defaultvalue) {
        // int.Parse throws on a null or non-integer field, including fractional text such as
        // "1.5".
        return int.Parse(SubPartParam(part, id, defaultvalue));
    }

    public static UnityEngine.Vector3 SubPartParamVector3(string part, int id) {
        // Reads three consecutive parameters from id onward, each defaulting to "0": "pos(1,2,3)"
        // with id 0 gives (1,2,3).
        return new UnityEngine.Vector3(SubPartParamFloat(part, id, "0"), SubPartParamFloat(part, id + 1, "0"), SubPartParamFloat(part, id + 2, "0"));
    }

    public static UnityEngine.GameObject GetUserCharacter(string userid) {
        // Falls back to the enemy whenever the player's user_id differs, even if the enemy does
        // not match either. assets.player must exist.
        if (((dynamic) assets.player.GetComponent("character")).user_id == userid) return assets.player;
        return assets.enemy;
    }

    [Boo.Lang.DuckTyped]
    public static dynamic GetUserOrEnemyCharacterScript(string userid) {
        dynamic result = null;
        if (assets.player) {
            dynamic comp = assets.player.GetComponent("character");
            if (comp != null && comp.user_id == userid) {
                result = assets.player.GetComponent("character");
            }
            else if (assets.enemy) result = assets.enemy.GetComponent("character");
        }
        else if (assets.enemy) result = assets.enemy.GetComponent("character");

        return result;
    }

    [Boo.Lang.DuckTyped]
    public static dynamic GetPlayerUserId() {
        // The result's type varies: the component's user_id when the player exists, otherwise the
        // integer 0.
        if (assets.player) return ((dynamic) assets.player.GetComponent("character")).user_id;
        return 0;
    }

    [Boo.Lang.DuckTyped]
    public static dynamic GetEnemyUserId() {
        if (assets.enemy) return ((dynamic) assets.enemy.GetComponent("character")).user_id;
        return 0;
    }

    [Boo.Lang.DuckTyped]
    public static dynamic GetPetCharacterScript(string userid) {
        // Goes through the same player-then-enemy fallback, then returns the "character_pet"
        // component of that character's pet, or null when there is no character or pet.
        dynamic script = GetUserOrEnemyCharacterScript(userid);
        dynamic result = null;
        if (script != null && script.pet != null) result = script.pet.GetComponent("character_pet");
        return result;
    }

    /// <summary>
    /// Returns true when either character is missing.
    /// </summary>
    public static bool CharactersAreMissing() {
        if (!assets.player) return true;
        if (!assets.enemy) return true;
        return false;
    }

    public static UnityEngine.Transform FindChildByName(UnityEngine.Transform target, string childname) {
        UnityEngine.Transform result = null;
        if (target) {
            // Depth-first, checking the node itself before its children, so the first match in
            // that order wins. A null target gives null.
            if (target.name == childname) return target.transform;
            foreach (UnityEngine.Transform child in target) {
                result = FindChildByName(child, childname);
                if (result) return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Visits descendants only (not target), each before its own children; action is called
    /// dynamically with the child Transform.
    /// </summary>
    public static void IterateChild(UnityEngine.Transform target, dynamic action) {
        if (target) {
            foreach (UnityEngine.Transform child in target) {
                action(child);
                IterateChild(child.transform, action);
            }
        }
    }

    /// <summary>
    /// Same order as IterateChild; arr is used only through a dynamic push call.
    /// </summary>
    public static void PushAllChildInArray(UnityEngine.Transform target, dynamic arr) {
        if (target) {
            foreach (UnityEngine.Transform child in target) {
                arr.push(child);
                PushAllChildInArray(child.transform, arr);
            }
        }
    }

    /// <summary>
    /// True when a living player or enemy is playing a scenario or has a current animation that is
    /// neither of its two idle names. The enemy is checked only if the player did not already set
    /// the result.
    /// </summary>
    public static bool IsScenariosPlaying() {
        var result = false;

        character char_pl = null;
        // The cache is read only when assets.player exists; the Unity bool conversion on the next
        // line also treats a destroyed component as missing.
        if (assets.player) char_pl = (character) assets.player_character_cache;
        if (char_pl && !char_pl.dead) {
            if (((dynamic) char_pl.scenarios).playing) result = true;
            string char_pl_anim = ((dynamic) char_pl.actions).currentanimation;
            if (char_pl_anim != char_pl.idle_name && char_pl_anim != char_pl.idle2_name) result = true;
        }

        if (result == false) {
            character char_en = null;
            if (assets.enemy) char_en = (character) assets.enemy_character_cache;
            if (char_en && !char_en.dead) {
                if (((dynamic) char_en.scenarios).playing) result = true;
                string char_en_anim = ((dynamic) char_en.actions).currentanimation;
                if (char_en_anim != char_en.idle_name && char_en_anim != char_en.idle2_name) result = true;
            }
        }


        return result;
    }

    public static string ScenariosPlayingName(dynamic caller) {
        var result_name = String.Empty;
        dynamic char_pl = null, char_en = null;
        // The !caller test uses Unity's bool conversion, so a destroyed object is rejected as well
        // as null.
        if (caller == null || !caller) return result_name;

        if (assets.player) char_pl = assets.player_character_cache;
        // A character matches only when it is alive, is playing, and has the same name as caller.
        if (char_pl != null && !char_pl.dead && char_pl.scenarios.playing && char_pl.name == caller.name)
            result_name = char_pl.scenarios.playing_name;

        // The enemy is looked at only when the player plays no scenario for this caller.
        if (result_name == String.Empty) {
            if (assets.enemy) char_en = assets.enemy_character_cache;
            if (char_en != null && !char_en.dead && char_en.scenarios.playing && char_en.name == caller.name)
                result_name = char_en.scenarios.playing_name;
        }

        return result_name;
    }

    public static float RealDeltaTime() {
        // Undoes time scaling: deltaTime 0.01 at timeScale 0.5 gives 0.02. At timeScale 0 the
        // float division yields NaN or Infinity rather than throwing.
        return UnityEngine.Time.deltaTime / UnityEngine.Time.timeScale;
    }

    public static void PrintNeedLog(bool v) {
    }

    /// <summary>
    /// Adds a line to the end of the console's log, even while logging is paused.
    /// </summary>
    public static string PrintForce(string msg) {
        // New lines go at the end; MergeLog then cuts the oldest text from the front when the cap
        // is passed.
        @params.log = @params.log + msg + "\n";
        MergeLog();
        return string.Empty;
    }

    /// <summary>
    /// Adds a line to the console's log unless the console's "Stop log" paused it.
    /// </summary>
    public static string Print(string msg) {
        if (!pause_logging) PrintForce(msg);
        return string.Empty;
    }

    public static void PrintDetailed(string msg) {
        // Needs both @params.DETAILED_LOG and an unpaused log, because it goes through Print.
        if (@params.DETAILED_LOG) Print(msg);
    }

    public static void PrintTemp(string msg) {
        Print(msg);
    }

    public static void Error(string msg) {
        // SendFlashLog also calls Print, so unless logging is paused the message is also appended
        // with the UR_LOG prefix.
        SendFlashLog(msg);
        // Errors are put at the front, but MergeLog keeps the tail, so under the cap they are the
        // first text to be trimmed away.
        @params.log = "--ERROR: " + msg + "\n" + @params.log;
        MergeLog();
    }

    public static void FatalError(string msg) {
        SendFlashLog(msg);
        @params.log = "--FATAL ERROR: " + msg + "\n" + @params.log;
        MergeLog();
    }

    public static void MergeLog() {
        var sb_max = log_sb_max;
        // Keeps the newest log_sb_max characters: a 74010-character log loses its first 10.
        if (@params.log.Length > sb_max) @params.log = @params.log.Substring(@params.log.Length - sb_max, sb_max);
    }

    public static bool IsLocal() {
        var _is_local = false;
        // An exact, case-sensitive match against one fixed URL.
        if (@params.url_assets == "file:///j:/release/") _is_local = true;
        return _is_local;
    }

    public static void ArrayForEach(UnityScript.Lang.Array array, dynamic action) {
        if (array != null) {
            // The length is read once, so entries that action adds are not visited.
            var numEntries = array.length;
            for (var i = 0; i < numEntries; i++) action(array[i]);
        }
    }

    public static bool ArrayContains(UnityScript.Lang.Array array, dynamic el) {
        if (array != null) {
            var numEntries = array.length;
            // Dynamic == binds to the runtime types, so two integers of equal value match even
            // when held as objects.
            for (var i = 0; i < numEntries; i++) if (array[i] == el) return true;
        }

        return false;
    }

    /// <summary>
    /// Produces "[a;b;c]", with each element through ValueToString; a null array gives "[]".
    /// </summary>
    public static string ArrayToString(UnityScript.Lang.Array array) {
        var retval = new StringBuilder("[");
        if (array != null) {
            var numEntries = array.length;
            for (var i = 0; i < numEntries; i++) {
                retval.Append(ValueToString(array[i]));
                if (i != numEntries - 1) retval.Append(";");
            }
        }

        retval.Append("]");
        return retval.ToString();
    }

    public static string ValueToString(dynamic value) {
        // Null becomes "NULL", strings come back unchanged and arrays go through ArrayToString.
        if (value == null) return "NULL";
        var valueType = value.GetType();
        if (valueType == typeof(string)) return value;
        if (valueType.IsArray) return ArrayToString(value);
        return value.ToString();
    }

    public static UnityEngine.Transform FirstChildrenTransform(UnityEngine.Transform t) {
        // Returns the first child in Transform enumeration order, or null when there are none.
        foreach (UnityEngine.Transform child in t) return child;
        return null;
    }

    /// <summary>
    /// Walks up to the root, inserting at the front, so the text reads root first and each segment,
    /// the last included, ends with " / ": "Body(id) / Hand(id) / ".
    /// </summary>
    public static string TransformPath(UnityEngine.Transform t) {
        var sb = new StringBuilder(100);
        while (true) {
            sb.Insert(0, t.name + "(" + t.GetInstanceID() + ") / ");
            t = t.parent;
            if (t == null) break;
        }

        return sb.ToString();
    }

    [Boo.Lang.DuckTyped]
    public static dynamic FindObjComponent(string type, string component) {
        // Expects an object with that name to exist; the parameter named type is passed to
        // GameObject.Find as a name.
        return UnityEngine.GameObject.Find(type).GetComponent(component);
    }

    [Boo.Lang.DuckTyped]
    public static dynamic FindObjComponentAuto(string name, string component) {
        if (component == null) {
            Print("FindObjComponentAuto failed: component is null. name=" + name);
            return null;
        }

        // GameObject.Find sees only active objects, so an inactive one with this name is not
        // reused and a new object is created instead.
        var gm = UnityEngine.GameObject.Find(name);
        if (gm == null) {
            gm = new UnityEngine.GameObject();
            gm.name = name;
        }

        dynamic result = null;
        result = gm.GetComponent(component);
        if (result == null) result = gm.AddComponent(component);
        if (result == null) {
            Print("FindObjComponentAuto failed");
            return null;
        }

        return result;
    }

    /// <summary>
    /// Climbs to the root and returns the highest renderer bounds top across the whole hierarchy,
    /// or -1000000 when no active renderer is found.
    /// </summary>
    public static float MaxY(UnityEngine.GameObject go) {
        var t = go.transform;
        if (t.root != null) go = t.root.gameObject;
        var result = -1000000f;
        foreach (UnityEngine.Renderer renderer in go.GetComponentsInChildren(typeof(UnityEngine.Renderer))) {
            var top = renderer.bounds.max.y;
            if (top > result) result = top;
        }

        return result;
    }

    /// <summary>
    /// True only when root is a strict ancestor: the walk starts at t.parent, so t equal to root
    /// gives false.
    /// </summary>
    public static bool IsTransformChildrenOf(UnityEngine.Transform t, UnityEngine.Transform root) {
        var ptr = t.parent;
        while (ptr) {
            if (ptr == root) return true;
            ptr = ptr.parent;
        }

        return false;
    }

    /// <summary>
    /// Vector3 is a struct, so these helpers return a changed copy and leave the caller's vector as
    /// it is.
    /// </summary>
    public static UnityEngine.Vector3 AddX(UnityEngine.Vector3 t, float x) {
        return new UnityEngine.Vector3(t.x + x, t.y, t.z);
    }

    public static UnityEngine.Vector3 AddY(UnityEngine.Vector3 t, float y) {
        return new UnityEngine.Vector3(t.x, t.y + y, t.z);
    }

    public static UnityEngine.Vector3 AddZ(UnityEngine.Vector3 t, float z) {
        return new UnityEngine.Vector3(t.x, t.y, t.z + z);
    }

    public static UnityEngine.Vector3 SetX(UnityEngine.Vector3 t, float x) {
        return new UnityEngine.Vector3(x, t.y, t.z);
    }

    public static UnityEngine.Vector3 SetY(UnityEngine.Vector3 t, float y) {
        return new UnityEngine.Vector3(t.x, y, t.z);
    }

    public static UnityEngine.Vector3 SetZ(UnityEngine.Vector3 t, float z) {
        return new UnityEngine.Vector3(t.x, t.y, z);
    }

    /// <summary>
    /// Matches the exact text of seven fixed codes only; "04" or " 4" give false.
    /// </summary>
    public static bool IsDamageTypeMagic(string dmgType) {
        var m = false;
        if (!m) m = dmgType == "4";
        if (!m) m = dmgType == "8";
        if (!m) m = dmgType == "16";
        if (!m) m = dmgType == "32";
        if (!m) m = dmgType == "64";
        if (!m) m = dmgType == "128";
        if (!m) m = dmgType == "256";
        return m;
    }

    public static void DoQuitGame() {
        SendFlashLog("DoQuitGame");
        var gm = new UnityEngine.GameObject("core");
        // The flag is set right after AddComponent, so the component's Awake has already run but
        // its Start has not.
        gm.AddComponent("flash_quit");
        dynamic quit = gm.GetComponent("flash_quit");
        quit.dont_call_finish_battle = true;
        SendFlashLog("DoQuitGame ok");
    }

    public static void SendFlashLog_(dynamic text) {
    }

    public static void SendFlashLog(dynamic text) {
        // The dynamic argument is converted to string. Newlines become "<br>" before sending, and
        // the same prefixed text is also passed to Print.
        string send_text = text;
        send_text = send_text.Replace("\n", "<br>");
        flash.Send(@params.UR_LOG + ":" + send_text);
        Print(@params.UR_LOG + ":" + send_text);
    }

    /// <summary>
    /// "1" and "2" must match exactly, while the other two groups match by prefix, for example
    /// "3_a".
    /// </summary>
    public static bool IsPlayerModel(string model_id) {
        var result = false;
        if (model_id == "1") result = true;
        if (model_id == "2") result = true;
        if (model_id.StartsWith("3_")) result = true;
        if (model_id.StartsWith("4_")) result = true;
        return result;
    }

    public static string PetName(bool player) {
        return player ? "pet_player" : "pet_enemy";
    }

    /// <summary>
    /// Moves the first pet_size(...) value out of armor_data into pet_parameters as size(...), and
    /// only does so when pet_id is not empty. The token and one comma after it are removed either
    /// way. For armor "a,pet_size(2),b", empty parameters and pet_id "7", the result is {"a,b",
    /// "size(2)"}.
    /// </summary>
    public static string[] HackPetSize(string armor_data, string pet_id, string pet_parameters) {
        int i;
        string pet_size;
        if (armor_data.Contains("pet_size(")) {
            i = armor_data.IndexOf("pet_size(");
            // 9 is the length of "pet_size(", so i + 9 is where the value starts.
            var i2 = armor_data.IndexOf(")", i + 9);
            pet_size = armor_data.Substring(i + 9, i2 - i - 9);
            if (pet_id != string.Empty)
                if (pet_parameters == string.Empty)
                    pet_parameters = "size(" + pet_size + ")";
                else
                    pet_parameters = pet_parameters + ";size(" + pet_size + ")";
            // Covers "pet_size(", the value and the closing ')'.
            var removed_length = 9 + pet_size.Length + 1;
            armor_data = armor_data.Remove(i, removed_length);
            // Removes the comma that followed the token, so "a,pet_size(2),b" does not leave
            // "a,,b".
            if (armor_data.Length > i && armor_data.Substring(i, 1) == ",") armor_data = armor_data.Remove(i, 1);
            return new string[] { armor_data, pet_parameters };
        }

        return new string[] { armor_data, pet_parameters };
    }
}
