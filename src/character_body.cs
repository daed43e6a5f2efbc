/*
 * Dresses a character at runtime from a compact parameter string. Start caches the base scale,
 * finds the owning character or pet component, attaches armor and animation components, and sets
 * shadow flags on skinned meshes. The Load coroutine walks the string part by part and routes each
 * function name to armor sets, skin tint and tattoos, hair and face, a force-field ghost look, or
 * scaling, while counting color tokens. Afterwards it loads local sounds, plays a scenario per
 * counted ring color and per leftover armor token, removes head pieces not confirmed this pass,
 * and loads animations. HeadInit and UnloadHead bracket head loading through the shared loaded
 * flags.
 */
using System;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class character_body : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Passed as the only argument to the animations component's Load at the end of Load.
	/// </summary>
	private int maxdata;

	/// <summary>
	/// Either the "character" component or, when that is missing, "character_pet"; read dynamically
	/// for model_id, pet, parameters and scenarios.
	/// </summary>
	private object character;

	/// <summary>
	/// Armor component added in Start; receives Reset, Load, Clean and AddSkinnedMesh calls from
	/// the loaders.
	/// </summary>
	private object armor;

	public object animations;

	/// <summary>
	/// Uniform factor last given to DoScale, one until then; size_init is the localScale captured
	/// in Start and is the base DoScale multiplies, so scaling never compounds.
	/// </summary>
	private UnityEngine.Vector3 size;

	private UnityEngine.Vector3 size_init;

	private UnityScript.Lang.Array powers;

	/// <summary>
	/// Cleared before each armor set is loaded from a "#" token.
	/// </summary>
	public UnityEngine.GameObject lastLoadedArmor;

	/// <summary>
	/// When true, LoadHead does not load hairs, though an id of "-2" still removes existing ones.
	/// </summary>
	public bool hairs_off;

	/// <summary>
	/// Set when LoadHead keeps or loads hairs in the current pass; HeadInit clears it and
	/// UnloadHead destroys hairs still unconfirmed.
	/// </summary>
	private bool hairs_loaded;

	/// <summary>
	/// Asset path of the hairs now shown, compared so the same path is not downloaded twice;
	/// emptied whenever the hairs are removed.
	/// </summary>
	private string hairs_filename;

	private UnityEngine.GameObject hairs;

	public bool face_off;

	/// <summary>
	/// Same roles as the hairs fields above, for the face object.
	/// </summary>
	private bool face_loaded;

	private string face_filename;

	private UnityEngine.GameObject face;

	public character_body()
	{
		this.maxdata = 5;
		this.powers = new int[5]
		{
			0,
			0,
			0,
			0,
			0
		};
		this.hairs_off = false;
		this.hairs_loaded = false;
		this.face_off = false;
		this.face_loaded = false;
	}

	/// <summary>
	/// X of the scale captured in Start, before any DoScale.
	/// </summary>
	public float SizeInitX() => this.size_init.x;

	public float SizeX() => this.size.x;

	public void Start()
	{
		this.size = UnityEngine.Vector3.one;
		// Captured before any DoScale so later scaling is relative to the prefab's own scale.
		this.size_init = base.transform.localScale;
		this.character = this.GetComponent("character");
		if (!RuntimeServices.ToBool(this.character))
		{
			// Pet objects carry character_pet instead, so it becomes the source of model_id and
			// scenarios.
			this.character = this.GetComponent("character_pet");
		}
		// A fresh armor and animations component is added every time Start runs on this object.
		this.armor = base.gameObject.AddComponent("character_armor");
		this.animations = base.gameObject.AddComponent("character_animations");
		// Objects with no skinned meshes skip the shadow setup.
		object renderers = base.gameObject.GetComponentsInChildren(typeof(UnityEngine.SkinnedMeshRenderer));
		if (!RuntimeServices.ToBool(renderers))
		{
			return;
		}
		System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(renderers);
		try
		{
			while (enumerator.MoveNext())
			{
				object current = enumerator.Current;
				RuntimeServices.SetProperty(current, "receiveShadows", false);
				UnityRuntimeServices.Update(enumerator, current);
				// Shadows are turned off and updateWhenOffscreen turned on for every skinned mesh
				// under this object.
				RuntimeServices.SetProperty(current, "updateWhenOffscreen", true);
				UnityRuntimeServices.Update(enumerator, current);
			}
		}
		finally
		{
			if (enumerator is IDisposable)
			{
				(enumerator as IDisposable).Dispose();
			}
		}
	}

	public System.Collections.IEnumerator Load(string parameters)
	{
		// Waits one frame before reading anything; a null string then ends the coroutine without
		// touching the body.
		yield return null;
		if (parameters == null)
		{
			yield break;
		}
		// Lower-casing and stripping spaces lets tokens match the lowercase literals below, so
		// "White" counts as "white".
		parameters = parameters.ToLower();
		parameters = parameters.Replace(" ", string.Empty);
		// Clears the head loaded flags so only hair and face confirmed by a head part in this call
		// survive UnloadHead at the end.
		this.HeadInit();
		// Collects armor tokens that are neither set references nor color words; LoadPower plays
		// each one as a scenario name.
		UnityScript.Lang.Array list = new UnityScript.Lang.Array();
		int white = 0;
		int green = 0;
		int blue = 0;
		int purple = 0;
		int red = 0;
		int point_white = 0;
		int point_pink = 0;
		int point_blue = 0;
		int point_red = 0;
		// At most 100 parts are read, stopping at the first null part.
		for (int i = 0; i < 100; i++)
		{
			string part = funcs.SubPart(parameters, i);
			if (part == null)
			{
				break;
			}
			string func = funcs.SubPartFunc(part);
			if (func == "armor")
			{
				// Each armor part resets the armor component and every counter, so only the last
				// armor part's colors reach LoadPower.
				UnityRuntimeServices.Invoke(this.armor, "Reset", new object[0], typeof(UnityEngine.MonoBehaviour));
				white = 0;
				green = 0;
				blue = 0;
				purple = 0;
				red = 0;
				point_white = 0;
				point_pink = 0;
				point_blue = 0;
				point_red = 0;
				// Up to 50 parameters per armor part, stopping at the first empty one.
				for (int j = 0; j < 50; j++)
				{
					string item = funcs.SubPartParam(part, j, string.Empty);
					if (item == string.Empty)
					{
						break;
					}
					// A token with "#" is a "name#mask" set reference, loaded through LoadSet and
					// waited on before the next token.
					if (item.Contains("#"))
					{
						this.lastLoadedArmor = null;
						yield return this.StartCoroutine_Auto(this.LoadSet(item));
					}
					else if (item == "white")
					{
						white++;
					}
					else if (item == "green")
					{
						green++;
					}
					else if (item == "blue")
					{
						blue++;
					}
					else if (item == "purple")
					{
						purple++;
					}
					else if (item == "red")
					{
						red++;
					}
					else if (item == "point_white")
					{
						point_white++;
					}
					else if (item == "point_blue")
					{
						point_blue++;
					}
					else if (item == "point_pink")
					{
						point_pink++;
					}
					else if (item == "point_red")
					{
						point_red++;
					}
					else
					{
						list.Add(item);
					}
				}
				// Clean runs once all tokens of this armor part are handled.
				UnityRuntimeServices.Invoke(this.armor, "Clean", new object[0], typeof(UnityEngine.MonoBehaviour));
				// The ghost look is applied only when armor loading is off, no object named
				// "inventory" exists, and the character's model_id is shorter than two characters;
				// for example model_id "7" gets color (0.5, 0.5, 1).
				if (!@params.LOAD_ARMOR && !UnityEngine.GameObject.Find("inventory") && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", RuntimeServices.GetProperty(RuntimeServices.GetProperty(this.character, "model_id"), "length"), 2)))
				{
					this.GhostMode(0.5f, 0.5f, 1f);
				}
			}
			else if (func == "skin")
			{
				// Waits one extra frame, then LoadSkin gets eight parameters, each defaulting to
				// "0".
				yield return null;
				yield return this.StartCoroutine_Auto(this.LoadSkin(funcs.SubPartParam(part, 0, "0"), funcs.SubPartParam(part, 1, "0"), funcs.SubPartParam(part, 2, "0"), funcs.SubPartParam(part, 3, "0"), funcs.SubPartParam(part, 4, "0"), funcs.SubPartParam(part, 5, "0"), funcs.SubPartParam(part, 6, "0"), funcs.SubPartParam(part, 7, "0")));
			}
			else if (func == "head")
			{
				// Head parts are loaded only with armor loading on or an "inventory" object
				// present; otherwise the flags stay false and UnloadHead removes any existing hair
				// and face.
				if (@params.LOAD_ARMOR || (bool)UnityEngine.GameObject.Find("inventory"))
				{
					yield return this.StartCoroutine_Auto(this.LoadHead(funcs.SubPartParam(part, 0, "0"), funcs.SubPartParam(part, 1, "0"), funcs.SubPartParam(part, 2, "0"), funcs.SubPartParam(part, 3, "0")));
				}
			}
			else if (func == "ghost")
			{
				// Three color channels; all zeros falls back to the default color inside
				// GhostMode.
				this.GhostMode(funcs.StrToFloat(funcs.SubPartParam(part, 0, "0")), funcs.StrToFloat(funcs.SubPartParam(part, 1, "0")), funcs.StrToFloat(funcs.SubPartParam(part, 2, "0")));
			}
			else if (func == "size")
			{
				this.DoScale(funcs.StrToFloat(funcs.SubPartParam(part, 0, "0")));
			}
			else if (func == "pet_size")
			{
				this.DoPetScale(funcs.StrToFloat(funcs.SubPartParam(part, 0, "0")));
			}
		}
		// Runs after every part, whatever the string held.
		object effects = this.GetComponent("character_effects");
		yield return UnityRuntimeServices.Invoke(effects, "LoadLocalSounds", new object[0], typeof(UnityEngine.MonoBehaviour));
		// Only the five plain color counts are passed on, together with the leftover token list.
		this.LoadPower(white, green, blue, purple, red, list);
		// Must follow the part loop so every head part has had its chance to mark hair and face as
		// loaded.
		this.UnloadHead();
		yield return UnityRuntimeServices.Invoke(this.animations, "Load", new object[1] { this.maxdata }, typeof(UnityEngine.MonoBehaviour));
	}

	public void DoScale(object s)
	{
		// Multiplies the Start scale, not the current one: with an initial (2, 2, 2), s = 1.5
		// gives (3, 3, 3) however often it is called.
		base.transform.localScale = (UnityEngine.Vector3)RuntimeServices.InvokeBinaryOperator("op_Multiply", this.size_init, s);
		this.size = new UnityEngine.Vector3(RuntimeServices.UnboxSingle(s), RuntimeServices.UnboxSingle(s), RuntimeServices.UnboxSingle(s));
	}

	public void DoPetScale(object s)
	{
		// Logs the factor before scaling.
		funcs.Print((string)RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", "DoPetScale ", s), typeof(string)));
		// Does nothing when the character has no pet.
		if (RuntimeServices.ToBool(RuntimeServices.GetProperty(this.character, "pet")))
		{
			// Multiplies the pet's current localScale, so unlike DoScale repeated calls compound:
			// 2 then 2 gives four times the size.
			object scale = RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.GetProperty(RuntimeServices.GetProperty(RuntimeServices.GetProperty(this.character, "pet"), "transform"), "localScale"), s);
			object pet = RuntimeServices.GetProperty(this.character, "pet");
			object pet_transform = RuntimeServices.GetProperty(pet, "transform");
			RuntimeServices.SetProperty(pet_transform, "localScale", scale);
			// Writes the modified transform back through the pet and character references after
			// the dynamic property set.
			UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[2]
			{
				new UnityRuntimeServices.MemberValueTypeChange(pet, "transform", pet_transform),
				new UnityRuntimeServices.MemberValueTypeChange(this.character, "pet", pet)
			});
		}
	}

	public System.Collections.IEnumerator LoadSet(string parameters)
	{
		// Set parts load from the "characters" root.
		yield return this.StartCoroutine_Auto(this.LoadSetInPath("characters", parameters));
	}

	public System.Collections.IEnumerator LoadSetInPath(string path, string parameters)
	{
		// Expects "name#mask"; the mask is parsed before the name is checked, so it must be an
		// integer even for set "0".
		string set_name = funcs.StrSeparate(parameters, 0, "#");
		int set_mask = int.Parse(funcs.StrSeparate(parameters, 1, "#"));
		// The mask becomes a binary string padded with leading zeros or cut to its rightmost
		// ARMOR_MAXSET digits; with a limit of 4, mask 5 gives "101" and then "0101".
		string set_list = funcs.deciToBin(set_mask);
		if (set_list.Length < @params.ARMOR_MAXSET)
		{
			set_list = funcs.NewStringOfChar("0", @params.ARMOR_MAXSET - set_list.Length) + set_list;
			funcs.Print("set_list_changed=" + set_list);
		}
		else
		{
			set_list = set_list.Substring(set_list.Length - @params.ARMOR_MAXSET, @params.ARMOR_MAXSET);
		}
		// Set "0" loads nothing.
		if (set_name == "0")
		{
			yield break;
		}
		object model_id;
		// A pet's model_id takes precedence over the character's.
		if (RuntimeServices.ToBool(this.GetComponent("character_pet")))
		{
			model_id = RuntimeServices.GetProperty(this.GetComponent("character_pet"), "model_id");
		}
		else
		{
			model_id = RuntimeServices.GetProperty(this.GetComponent("character"), "model_id").ToString();
		}
		// Walks from the rightmost digit, so the lowest bit maps to slot 0: for "0101", i = 3
		// gives slot 0 and i = 1 gives slot 2.
		for (int i = set_list.Length - 1; i >= 0; i--)
		{
			if (set_list.Substring(i, 1) != "1")
			{
				continue;
			}
			int slot = set_list.Length - i - 1;
			string filename;
			// Slot 0 is a weapon under "weapons/"; other slots are armor pieces under the model's
			// folder with the slot number as suffix, such as "name_2".
			if (slot == 0)
			{
				filename = "weapons/" + set_name;
			}
			else
			{
				filename = path + "/" + model_id + "/armors/" + set_name + "_" + slot.ToString();
			}
			// Pieces load one at a time, with an extra frame after each.
			yield return UnityRuntimeServices.Invoke(this.armor, "Load", new object[1] { filename }, typeof(UnityEngine.MonoBehaviour));
			yield return null;
		}
	}

	/// <summary>
	/// Puts one tattoo texture on one body material; slots 1 to 6 are head, left hand, right hand,
	/// torso, pelvis and boots.
	/// </summary>
	public System.Collections.IEnumerator LoadTattooInSlot(int slot_id, object character, string tattoo_color_id, string tattoo_head_id, string tattoo_hand_l_id, string tattoo_hand_r_id, string tattoo_torso_id, string tattoo_pelvis_id, string tattoo_boots_id)
	{
		UnityEngine.Material material = null;
		string tattoo_id = "0";
		object body_parameters = null;
		if (slot_id >= 1 && slot_id <= 6)
		{
			body_parameters = RuntimeServices.GetProperty(character, "parameters");
		}
		if (slot_id == 1)
		{
			tattoo_id = tattoo_head_id;
			material = (UnityEngine.Material)RuntimeServices.Coerce(UnityRuntimeServices.Invoke(body_parameters, "GetMatByType2", new object[1] { BodyTypes.head }, typeof(UnityEngine.MonoBehaviour)), typeof(UnityEngine.Material));
		}
		else if (slot_id == 2)
		{
			tattoo_id = tattoo_hand_l_id;
			material = (UnityEngine.Material)RuntimeServices.Coerce(UnityRuntimeServices.Invoke(body_parameters, "GetMatByType2", new object[1] { BodyTypes.hand_l }, typeof(UnityEngine.MonoBehaviour)), typeof(UnityEngine.Material));
		}
		else if (slot_id == 3)
		{
			tattoo_id = tattoo_hand_r_id;
			material = (UnityEngine.Material)RuntimeServices.Coerce(UnityRuntimeServices.Invoke(body_parameters, "GetMatByType2", new object[1] { BodyTypes.hand_r }, typeof(UnityEngine.MonoBehaviour)), typeof(UnityEngine.Material));
		}
		else if (slot_id == 4)
		{
			tattoo_id = tattoo_torso_id;
			material = (UnityEngine.Material)RuntimeServices.Coerce(UnityRuntimeServices.Invoke(body_parameters, "GetMatByType2", new object[1] { BodyTypes.torso }, typeof(UnityEngine.MonoBehaviour)), typeof(UnityEngine.Material));
		}
		else if (slot_id == 5)
		{
			tattoo_id = tattoo_pelvis_id;
			material = (UnityEngine.Material)RuntimeServices.Coerce(UnityRuntimeServices.Invoke(body_parameters, "GetMatByType2", new object[1] { BodyTypes.pelvis }, typeof(UnityEngine.MonoBehaviour)), typeof(UnityEngine.Material));
		}
		else if (slot_id == 6)
		{
			tattoo_id = tattoo_boots_id;
			material = (UnityEngine.Material)RuntimeServices.Coerce(UnityRuntimeServices.Invoke(body_parameters, "GetMatByType2", new object[1] { BodyTypes.boots }, typeof(UnityEngine.MonoBehaviour)), typeof(UnityEngine.Material));
		}
		// Slots outside 1 to 6, a missing material, or tattoo id "0" leave the material untouched.
		if (!material || tattoo_id == "0")
		{
			yield break;
		}
		// Tries the file with suffix 0, then suffix 1, and stops at the first usable texture.
		int variant = 0;
		while (variant <= 1)
		{
			string filename = string.Format("characters/{0}/skins/{1}_{2}_{3}", new object[4]
			{
				RuntimeServices.GetProperty(this.GetComponent("character"), "model_id"),
				tattoo_id,
				slot_id,
				variant
			});
			// Full address is url_assets plus e.g.
			// "characters/<model_id>/skins/<tattoo>_<slot>_<variant>.png".
			UnityEngine.WWW www = new UnityEngine.WWW(@params.url_assets + filename + ".png");
			yield return www;
			UnityEngine.Texture texture = null;
			// Accepted only when the request finished, reported no error, the body lacks a "404
			// Not Found" text, and the texture is wider than 8 pixels.
			if (www.isDone && www.error == null && !www.data.Contains("404 Not Found") && www.texture.width > 8)
			{
				texture = www.texture;
			}
			if ((bool)texture)
			{
				material.SetTexture("_MainTex2", texture);
				// Suffix 0 is tinted with color id 0; only suffix 1 uses the requested tattoo
				// color.
				int color_id = variant != 1 ? 0 : int.Parse(tattoo_color_id);
				material.SetColor("_Color3", assets.ColorById(color_id));
				break;
			}
			if (variant == 0)
			{
				variant = 1;
			}
			else
			{
				// When both files fail the slot gets the transparent texture, replacing a tattoo
				// set by an earlier load.
				material.SetTexture("_MainTex2", assets.transparent);
				break;
			}
		}
	}

	/// <summary>
	/// Tints the skin and starts the six tattoo loads; the color ids must parse as integers.
	/// </summary>
	public System.Collections.IEnumerator LoadSkin(string skin_color_id, string tattoo_color_id, string tattoo_head_id, string tattoo_hand_l_id, string tattoo_hand_r_id, string tattoo_torso_id, string tattoo_pelvis_id, string tattoo_boots_id)
	{
		object character_component = this.GetComponent("character");
		for (int slot = 1; slot <= 6; slot++)
		{
			// Tattoo coroutines are started without waiting, so LoadSkin and then Load carry on
			// while downloads are still pending.
			this.StartCoroutine_Auto(this.LoadTattooInSlot(slot, character_component, tattoo_color_id, tattoo_head_id, tattoo_hand_l_id, tattoo_hand_r_id, tattoo_torso_id, tattoo_pelvis_id, tattoo_boots_id));
		}
		object renderers = base.transform.GetComponentsInChildren(typeof(UnityEngine.SkinnedMeshRenderer));
		UnityEngine.Color skin_color = assets.ColorById(int.Parse(skin_color_id));
		UnityEngine.GameObject npc_body = (UnityEngine.GameObject)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character_component, "parameters"), "NPCBody"), typeof(UnityEngine.GameObject));
		// A character with an NPCBody tints that single body and the reflect color of its skinned
		// meshes; otherwise each of six separate body part objects is tinted.
		if ((bool)npc_body)
		{
			// _Color2 is only set when the NPC body material has it.
			if (npc_body.renderer.material.HasProperty("_Color2"))
			{
				npc_body.renderer.material.SetColor("_Color2", skin_color);
			}
			System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(renderers);
			while (enumerator.MoveNext())
			{
				object current = enumerator.Current;
				if (RuntimeServices.ToBool(RuntimeServices.Invoke(RuntimeServices.GetProperty(RuntimeServices.GetProperty(current, "renderer"), "material"), "HasProperty", new object[1] { "_ReflectColor" })))
				{
					UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(RuntimeServices.GetProperty(current, "renderer"), "material"), "SetColor", new object[2] { "_ReflectColor", skin_color }, typeof(UnityEngine.MonoBehaviour));
					UnityRuntimeServices.Update(enumerator, current);
				}
			}
		}
		else
		{
			// Missing part objects are skipped.
			string[] body_parts = new string[6] { "BodyHead", "BodyTorso", "BodyHandL", "BodyHandR", "BodyPelvis", "BodyBoots" };
			foreach (string body_part in body_parts)
			{
				UnityEngine.GameObject part = (UnityEngine.GameObject)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character_component, "parameters"), body_part), typeof(UnityEngine.GameObject));
				if ((bool)part)
				{
					part.renderer.material.SetColor("_Color2", skin_color);
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Loads, keeps or removes hair and face by id: "-2" removes, "0" leaves the piece unconfirmed,
	/// any other id loads that asset; a color id of "-1" reuses the last color.
	/// </summary>
	public System.Collections.IEnumerator LoadHead(string hairs_id, string hairs_color_id, string face_id, string face_color_id)
	{
		funcs.PrintTemp("LoadHead " + hairs_id + " " + hairs_color_id + " " + face_id + " " + face_color_id + " " + this.face_off + " " + this.hairs_off);
		if (@params.last_hair_color != null)
		{
			funcs.PrintTemp("params.last_hair_color=" + @params.last_hair_color[0]);
		}
		if (@params.last_face_color != null)
		{
			funcs.PrintTemp("params.last_face_color=" + @params.last_face_color[0]);
		}
		// Removal also clears the path so a later request reloads it.
		if (hairs_id == "-2")
		{
			if ((bool)this.hairs)
			{
				UnityEngine.Object.Destroy(this.hairs);
			}
			this.hairs_filename = string.Empty;
		}
		else if (hairs_id != "0" && !this.hairs_off)
		{
			string filename = "characters/" + RuntimeServices.GetProperty(this.GetComponent("character"), "model_id") + "/hairs/" + hairs_id;
			// Same path as now shown: marked loaded with no download.
			if (this.hairs_filename == filename)
			{
				this.hairs_loaded = true;
			}
			else
			{
				// Waits for the download, then creates the asset and replaces the old hairs with
				// its "hairs" child handed to the armor component.
				yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownloadWhileExists", new object[3] { base.gameObject, filename, false }, typeof(UnityEngine.MonoBehaviour));
				object asset = UnityRuntimeServices.Invoke(assets.downloader, "AssetCreate", new object[1] { filename }, typeof(UnityEngine.MonoBehaviour));
				if ((bool)this.hairs)
				{
					UnityEngine.Object.Destroy(this.hairs);
				}
				if (RuntimeServices.ToBool(asset))
				{
					UnityEngine.Transform hairs_transform = (UnityEngine.Transform)RuntimeServices.Coerce(UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(asset, "transform"), "Find", new object[1] { "hairs" }, typeof(UnityEngine.MonoBehaviour)), typeof(UnityEngine.Transform));
					if ((bool)hairs_transform)
					{
						this.hairs = (UnityEngine.GameObject)RuntimeServices.Coerce(UnityRuntimeServices.Invoke(this.armor, "AddSkinnedMesh", new object[1] { hairs_transform.gameObject }, typeof(UnityEngine.MonoBehaviour)), typeof(UnityEngine.GameObject));
					}
				}
				else
				{
					// A failed create leaves no hairs and no remembered path.
					this.hairs_filename = string.Empty;
				}
				if ((bool)this.hairs)
				{
					this.hairs_loaded = true;
					this.hairs_filename = filename;
				}
				// The created asset is destroyed once the hairs have been taken from it.
				UnityEngine.Object.Destroy((UnityEngine.Object)RuntimeServices.Coerce(asset, typeof(UnityEngine.Object)));
			}
		}
		// last_hair_color is reached through the params type, so the last color is shared by every
		// body and reused while "-1" is given.
		if (hairs_color_id != "-1")
		{
			// Stored in a one-element array so null can mean no color chosen yet.
			@params.last_hair_color = new UnityEngine.Color[1] { assets.ColorById(int.Parse(hairs_color_id)) };
		}
		if ((bool)this.hairs && @params.last_hair_color != null)
		{
			this.hairs.renderer.material.color = @params.last_hair_color[0];
		}
		if (face_id == "-2")
		{
			if ((bool)this.face)
			{
				UnityEngine.Object.Destroy(this.face);
			}
			this.face_filename = string.Empty;
		}
		else if (face_id != "0" && !this.face_off)
		{
			// Face assets come from the model's "faces" folder.
			string filename = "characters/" + RuntimeServices.GetProperty(this.GetComponent("character"), "model_id") + "/faces/" + face_id;
			if (this.face_filename == filename)
			{
				this.face_loaded = true;
			}
			else
			{
				yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownloadWhileExists", new object[3] { base.gameObject, filename, false }, typeof(UnityEngine.MonoBehaviour));
				object asset = UnityRuntimeServices.Invoke(assets.downloader, "AssetCreate", new object[1] { filename }, typeof(UnityEngine.MonoBehaviour));
				if ((bool)this.face)
				{
					UnityEngine.Object.Destroy(this.face);
				}
				if (RuntimeServices.ToBool(asset))
				{
					// Unlike hairs, the face child is not passed to the armor component but
					// reparented to the head anchor.
					object face_transform = UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(asset, "transform"), "Find", new object[1] { "face" }, typeof(UnityEngine.MonoBehaviour));
					if (RuntimeServices.ToBool(face_transform))
					{
						this.face = (UnityEngine.GameObject)RuntimeServices.Coerce(RuntimeServices.GetProperty(face_transform, "gameObject"), typeof(UnityEngine.GameObject));
						// Reparenting before the asset is destroyed below keeps the face alive
						// with it; local position and rotation are then zeroed so it sits exactly
						// on PosHead.
						this.face.transform.parent = (UnityEngine.Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(this.GetComponent("character"), "parameters"), "PosHead"), typeof(UnityEngine.Transform));
						this.face.transform.localPosition = UnityEngine.Vector3.zero;
						this.face.transform.localEulerAngles = UnityEngine.Vector3.zero;
					}
				}
				else
				{
					this.face_filename = string.Empty;
				}
				if ((bool)this.face)
				{
					this.face_loaded = true;
					this.face_filename = filename;
				}
				UnityEngine.Object.Destroy((UnityEngine.Object)RuntimeServices.Coerce(asset, typeof(UnityEngine.Object)));
			}
		}
		// Same shared-color rule as for hairs.
		if (face_color_id != "-1")
		{
			@params.last_face_color = new UnityEngine.Color[1] { assets.ColorById(int.Parse(face_color_id)) };
		}
		if ((bool)this.face && @params.last_face_color != null)
		{
			this.face.renderer.material.color = @params.last_face_color[0];
		}
		yield return null;
	}

	/// <summary>
	/// Must run before head parts are loaded so UnloadHead can tell which pieces this pass
	/// confirmed.
	/// </summary>
	public void HeadInit()
	{
		this.hairs_loaded = false;
		this.face_loaded = false;
	}

	/// <summary>
	/// Destroys hair or face that no head part confirmed since HeadInit and forgets its path.
	/// </summary>
	public void UnloadHead()
	{
		if (!this.hairs_loaded && (bool)hairs)
		{
			UnityEngine.Object.Destroy(hairs);
			this.hairs_filename = string.Empty;
		}
		if (!this.face_loaded && (bool)face)
		{
			UnityEngine.Object.Destroy(face);
			this.face_filename = string.Empty;
		}
	}

	/// <summary>
	/// Replaces every material on this object's renderers with a force-field material tinted with
	/// the given color.
	/// </summary>
	public void GhostMode(float r, float g, float b)
	{
		UnityEngine.Color color = new UnityEngine.Color(r, g, b);
		// Black is treated as no color and becomes (0, 0.5, 1).
		if (color == new UnityEngine.Color(0f, 0f, 0f))
		{
			color = new UnityEngine.Color(0f, 0.5f, 1f);
		}
		UnityEngine.Material material = (UnityEngine.Material)UnityEngine.Resources.Load("shaders/Materials/ForceField/ForceFieldMat");
		object renderers = this.GetComponentsInChildren(typeof(UnityEngine.Renderer));
		System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(renderers);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			// Renderers on objects with a particle emitter keep their materials.
			if (RuntimeServices.ToBool(RuntimeServices.Invoke(RuntimeServices.GetProperty(current, "gameObject"), "GetComponent", new object[1] { typeof(UnityEngine.ParticleEmitter) })))
			{
				continue;
			}
			// Builds a new array the length of the renderer's shared materials and fills every
			// slot with the one loaded material.
			object materials = UnityRuntimeServices.Invoke(typeof(Boo.Lang.Builtins), "array", new object[2]
			{
				typeof(UnityEngine.Material),
				RuntimeServices.GetProperty(RuntimeServices.GetProperty(current, "sharedMaterials"), "length")
			}, typeof(UnityEngine.MonoBehaviour));
			UnityRuntimeServices.Update(enumerator, current);
			for (int i = 0; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", i, RuntimeServices.GetProperty(RuntimeServices.GetProperty(current, "sharedMaterials"), "length"))); i++)
			{
				RuntimeServices.SetSlice(materials, string.Empty, new object[2] { i, material });
				// All slots and renderers share one material, so the color set last applies to all
				// of them.
				RuntimeServices.SetProperty(RuntimeServices.GetSlice(materials, string.Empty, new object[1] { i }), "color", color);
			}
			RuntimeServices.SetProperty(current, "sharedMaterials", materials);
			UnityRuntimeServices.Update(enumerator, current);
			// Adds a ShieldUvAnimation component to each changed renderer's object.
			UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(current, "gameObject"), "AddComponent", new object[1] { "ShieldUvAnimation" }, typeof(UnityEngine.MonoBehaviour));
			UnityRuntimeServices.Update(enumerator, current);
		}
	}

	/// <summary>
	/// Plays one scenario per color with a positive count, named by color and count, then one per
	/// list entry.
	/// </summary>
	public void LoadPower(int white, int green, int blue, int purple, int red, object list)
	{
		if (white > 0)
		{
			// A count of 2 for white plays "global_magic_power_ring_white_2".
			UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(character, "scenarios"), "Play", new object[12]
			{
				false,
				RuntimeServices.op_Addition("global_magic_power_ring_white_", white),
				"0",
				"0",
				"0",
				"-1",
				"0",
				"0",
				false,
				false,
				false,
				true
			}, typeof(UnityEngine.MonoBehaviour));
		}
		if (green > 0)
		{
			UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(character, "scenarios"), "Play", new object[12]
			{
				false,
				RuntimeServices.op_Addition("global_magic_power_ring_green_", green),
				"0",
				"0",
				"0",
				"-1",
				"0",
				"0",
				false,
				false,
				false,
				true
			}, typeof(UnityEngine.MonoBehaviour));
		}
		if (blue > 0)
		{
			UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(character, "scenarios"), "Play", new object[12]
			{
				false,
				RuntimeServices.op_Addition("global_magic_power_ring_blue_", blue),
				"0",
				"0",
				"0",
				"-1",
				"0",
				"0",
				false,
				false,
				false,
				true
			}, typeof(UnityEngine.MonoBehaviour));
		}
		if (purple > 0)
		{
			UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(character, "scenarios"), "Play", new object[12]
			{
				false,
				RuntimeServices.op_Addition("global_magic_power_ring_purple_", purple),
				"0",
				"0",
				"0",
				"-1",
				"0",
				"0",
				false,
				false,
				false,
				true
			}, typeof(UnityEngine.MonoBehaviour));
		}
		if (red > 0)
		{
			UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(character, "scenarios"), "Play", new object[12]
			{
				false,
				RuntimeServices.op_Addition("global_magic_power_ring_red_", red),
				"0",
				"0",
				"0",
				"-1",
				"0",
				"0",
				false,
				false,
				false,
				true
			}, typeof(UnityEngine.MonoBehaviour));
		}
		// A null or empty list ends after the color scenarios.
		if (!RuntimeServices.ToBool(list))
		{
			return;
		}
		for (int i = 0; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", i, RuntimeServices.GetProperty(list, "length"))); i++)
		{
			// Each list entry is the scenario name, with the same remaining arguments as the color
			// rings.
			UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(character, "scenarios"), "Play", new object[12]
			{
				false,
				RuntimeServices.GetSlice(list, string.Empty, new object[1] { i }),
				"0",
				"0",
				"0",
				"-1",
				"0",
				"0",
				false,
				false,
				false,
				true
			}, typeof(UnityEngine.MonoBehaviour));
		}
	}

	public void Main()
	{
	}
}
