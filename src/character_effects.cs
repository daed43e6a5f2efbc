/*
 * Spawns particle effects and plays sounds at named attachment points on a character, and tracks
 * the spawned effects so later script commands can move, rotate or fade them out. Effect and sound
 * assets come from a per-model local bundle when the name contains "local_", and from the shared
 * bundles otherwise. Each spawned effect is added to effects_list, and commands find effects there
 * by name prefix (GetEffectsByName) or by an "_id" suffix (GetEffectsByID). Awake must run before
 * BodyPart, fx or the loaders, because they read the character component it stores. Berserk adds a
 * blood material to weapon and skinned renderers in stages, and boolean flags make each stage
 * apply once.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using System;
using System.Collections;
using System.Collections.Generic;
using Array = UnityScript.Lang.Array;

[Serializable]
public class character_effects : MonoBehaviour
{
	/// <summary>
	/// Holds either the "character" or the "character_pet" component, reached only through dynamic
	/// property access. Its "parameters" object supplies the body-part transforms and the
	/// local-load flags.
	/// </summary>
	public object character;

	/// <summary>
	/// Stays null until LoadLocalEffectsInPath or the lazy lookup in GetEffectsAsset finds a
	/// bundle.
	/// </summary>
	public asset_proxy localeffects;

	/// <summary>
	/// Set by LoadLocalSoundsInPath and possibly null, in which case Sound returns early for
	/// "local_" names.
	/// </summary>
	public AssetBundle localsounds;

	/// <summary>
	/// Holds every instance spawned by fx, in spawn order. Nothing here removes entries, so the
	/// lookups skip entries that test false.
	/// </summary>
	public Array effects_list;

	/// <summary>
	/// Berserk stage as a string, "1" to "3", read by BerserkScenario.
	/// </summary>
	private string berserk;

	/// <summary>
	/// Set once the weapon renderer has received the blood material.
	/// </summary>
	private bool berserk1;

	/// <summary>
	/// Set once the skinned renderers have received the blood material.
	/// </summary>
	private bool berserk2;

	/// <summary>
	/// Set once stage 3 has run, which also applies the scale change.
	/// </summary>
	private bool berserk3;

	public character_effects()
	{
		// Starts empty rather than null, so fx can Add without a null check.
		effects_list = new object[0];
	}

	public virtual void Awake()
	{
		// Falls back to character_pet so that pets can use the same effect commands.
		character = GetComponent("character");
		if (!RuntimeServices.ToBool(character))
		{
			character = GetComponent("character_pet");
		}
	}

	/// <summary>
	/// Maps a script position name to a transform taken from the character's parameters. "middle"
	/// instead finds a scene-wide object. An unknown name, or a parameter that is unset, falls back
	/// to this object's own transform, so callers always get a transform. For example, "pos_foo"
	/// returns this transform.
	/// </summary>
	public virtual Transform BodyPart(string posname)
	{
		Transform result = null;
		if (posname == "pos_head")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosHead"), typeof(Transform));
		}
		else if (posname == "pos_eyes")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosEyes"), typeof(Transform));
		}
		else if (posname == "pos_hand_l")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosHandL"), typeof(Transform));
		}
		else if (posname == "pos_hand_r")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosHandR"), typeof(Transform));
		}
		else if (posname == "pos_weapon")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosWeapon"), typeof(Transform));
		}
		else if (posname == "pos_spinecenter")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosSpineCenter"), typeof(Transform));
		}
		else if (posname == "pos_toe_l")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosToeL"), typeof(Transform));
		}
		else if (posname == "pos_toe_r")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosToeR"), typeof(Transform));
		}
		else if (posname == "pos_middle")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosMiddle"), typeof(Transform));
		}
		else if (posname == "pos_hip_r")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosHipR"), typeof(Transform));
		}
		else if (posname == "pos_hip_l")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosHipL"), typeof(Transform));
		}
		else if (posname == "pos_shoulder_l")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosShoulderL"), typeof(Transform));
		}
		else if (posname == "pos_shoulder_r")
		{
			result = (Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "PosShoulderR"), typeof(Transform));
		}
		else if (posname == "middle")
		{
			// The search covers the whole scene by name rather than this character's hierarchy, so
			// every character resolves "middle" to the same object.
			GameObject gameObject = GameObject.Find("camera_target_look");
			if ((bool)gameObject)
			{
				result = gameObject.transform;
			}
		}
		// Unity's implicit bool is false for a null or destroyed transform, and either case falls
		// back to this object's transform.
		if (!result)
		{
			result = transform;
		}
		return result;
	}

	/// <summary>
	/// Every argument arrives as a string from script data. The coroutine waits for the optional
	/// delay, picks the bundle, loads the clip and plays it once at the offset body-part point.
	/// When isparent is "1" the body part is passed as the parent.
	/// </summary>
	public virtual IEnumerator Sound(string soundName, string posName, string isparent, string offsetX, string offsetY, string offsetZ, string delayTimeString)
	{
		if (!@params.SOUND_ENABLED)
		{
			yield break;
		}
		float delayTime = funcs.StrToFloat(delayTimeString);
		if (delayTime > 0)
		{
			yield return new WaitForSeconds(delayTime);
		}
		// The bundle is chosen after the delay, so a local sound bundle that finished loading
		// during the wait is still used.
		AssetBundle soundsAsset = GetSoundsAsset(soundName);
		if (!soundsAsset)
		{
			yield break;
		}
		Transform bodyPart = BodyPart(posName);
		AudioClip clip = (AudioClip)soundsAsset.Load(soundName);
		if (!clip)
		{
			yield break;
		}
		// TransformPoint treats the offsets as local to the body part, so they rotate and scale
		// with it. For example, offset (0,1,0) on the head is one unit along the head's up axis,
		// scaled by the head's scale.
		Vector3 position = bodyPart.TransformPoint(funcs.StrToFloat(offsetX), funcs.StrToFloat(offsetY), funcs.StrToFloat(offsetZ));
		Transform parent = null;
		if (isparent == "1" && (bool)bodyPart)
		{
			parent = bodyPart;
		}
		assets.sounds.PlayAudioClipOnce(clip, position, parent);
	}

	/// <summary>
	/// Spawns an effect prefab at a body part and records it. destroytime "0" destroys the effect
	/// after the global FX_TIMEOUT, "-1" keeps it until fxdestroy removes it, and any other value
	/// is parsed as seconds.
	/// </summary>
	public virtual IEnumerator fx(object id, string fxname, string posname, string isparent, string destroytime)
	{
		Transform bodyPart = BodyPart(posname);
		if (!bodyPart)
		{
			yield break;
		}
		asset_proxy effectsAsset = GetEffectsAsset(fxname);
		object effect = null;
		if (effectsAsset != null)
		{
			// Tries the language-specific variant first. For fxname "spark" it loads "spark_"
			// followed by the LANGUAGE value, then falls back to plain "spark".
			effect = effectsAsset.Load(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fxname, "_"), @params.LANGUAGE));
			if (!RuntimeServices.ToBool(effect))
			{
				effect = effectsAsset.Load(fxname);
			}
		}
		if (!RuntimeServices.ToBool(effect))
		{
			funcs.PrintDetailed(RuntimeServices.op_Addition("\tEffect not found ", fxname));
			yield break;
		}
		// The effect is placed with this object's rotation. When it is parented, its local
		// rotation is reset below so it aligns with the body part instead.
		effect = UnityEngine.Object.Instantiate((UnityEngine.Object)RuntimeServices.Coerce(effect, typeof(UnityEngine.Object)), bodyPart.position, transform.rotation);
		if ((bool)bodyPart && isparent == "1")
		{
			// The parent is set first, so the identity localRotation set afterwards is relative to
			// the body part.
			object effectTransform = RuntimeServices.GetProperty(effect, "transform");
			RuntimeServices.SetProperty(effectTransform, "parent", bodyPart);
			UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[1]
			{
				new UnityRuntimeServices.MemberValueTypeChange(effect, "transform", effectTransform)
			});
			object rotatedTransform = RuntimeServices.GetProperty(effect, "transform");
			RuntimeServices.SetProperty(rotatedTransform, "localRotation", Quaternion.identity);
			UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[1]
			{
				new UnityRuntimeServices.MemberValueTypeChange(effect, "transform", rotatedTransform)
			});
		}
		// Ids other than "0" are appended as "_id". Instantiate already added "(Clone)", so
		// "spark" with id 7 becomes "spark(Clone)_7". GetEffectsByID matches the "_7" part and
		// GetEffectsByName matches the "spark(Clone)" prefix.
		if (!RuntimeServices.EqualityOperator(id, "0"))
		{
			RuntimeServices.SetProperty(effect, "name", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetProperty(effect, "name"), RuntimeServices.InvokeBinaryOperator("op_Addition", "_", id)));
		}
		// The effect is recorded before any wait, so fxpos, fxrot and fxdestroy can reach it while
		// it lives.
		effects_list.Add(effect);
		if (destroytime == "0")
		{
			yield return new WaitForSeconds(@params.FX_TIMEOUT);
			// Checked again after the wait, because fxdestroy may already have removed the effect.
			if (RuntimeServices.ToBool(effect))
			{
				UnityEngine.Object.Destroy((UnityEngine.Object)RuntimeServices.Coerce(RuntimeServices.GetProperty(effect, "gameObject"), typeof(UnityEngine.Object)));
			}
		}
		else if (destroytime != "-1")
		{
			yield return new WaitForSeconds(funcs.StrToFloat(destroytime));
			if (RuntimeServices.ToBool(effect))
			{
				UnityEngine.Object.Destroy((UnityEngine.Object)RuntimeServices.Coerce(RuntimeServices.GetProperty(effect, "gameObject"), typeof(UnityEngine.Object)));
			}
		}
	}

	/// <summary>
	/// Fades out every effect found by GetEffectsByName, after an optional delay. The group is
	/// collected before the delay, so effects spawned during the wait are not included. Each effect
	/// fades in its own coroutine, so they all fade in parallel.
	/// </summary>
	public virtual IEnumerator fxdestroy(string groupname, string delaytime)
	{
		Debug.Log(RuntimeServices.op_Addition("fxdestroy ", groupname));
		Array effects = GetEffectsByName(groupname);
		// GetEffectsByName returns an empty array rather than null, and an empty group simply
		// loops zero times.
		if (effects == null)
		{
			yield break;
		}
		if (delaytime != "0")
		{
			yield return new WaitForSeconds(funcs.StrToFloat(delaytime));
		}
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(effects);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			StartCoroutine_Auto(fxdestroy_single(current));
			UnityRuntimeServices.Update(enumerator, current);
		}
	}

	/// <summary>
	/// Turns off emission on the first ParticleEmitter in the effect's hierarchy and waits frame by
	/// frame until its particle count reaches zero. Only then does it destroy the object, so live
	/// particles finish instead of vanishing. Without an emitter the object is destroyed at once.
	/// </summary>
	public virtual IEnumerator fxdestroy_single(object effect)
	{
		object emitter = UnityRuntimeServices.Invoke(effect, "GetComponentInChildren", new object[1] { typeof(ParticleEmitter) }, typeof(MonoBehaviour));
		if (RuntimeServices.ToBool(emitter))
		{
			RuntimeServices.SetProperty(emitter, "emit", false);
			while (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetProperty(emitter, "particleCount"), 0)))
			{
				yield return null;
			}
		}
		UnityEngine.Object.Destroy((UnityEngine.Object)RuntimeServices.Coerce(RuntimeServices.GetProperty(effect, "gameObject"), typeof(UnityEngine.Object)));
	}

	/// <summary>
	/// Matches entries whose name starts with name + "(Clone)". It keeps those that are unparented,
	/// parented directly to this transform, or under this transform according to
	/// funcs.IsTransformChildrenOf. Only this component's own list is searched.
	/// </summary>
	public virtual Array GetEffectsByName(string name)
	{
		Array found = new object[0];
		if (effects_list == null)
		{
			return found;
		}
		// Instantiate appends "(Clone)", so "spark" matches "spark(Clone)" and "spark(Clone)_7"
		// but not "sparkle(Clone)".
		string prefix = RuntimeServices.op_Addition(name, "(Clone)");
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(effects_list);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!RuntimeServices.ToBool(current) || !RuntimeServices.ToBool(RuntimeServices.Invoke(RuntimeServices.GetProperty(current, "name"), "StartsWith", new object[1] { prefix })))
			{
				continue;
			}
			if (!RuntimeServices.ToBool(RuntimeServices.GetProperty(RuntimeServices.GetProperty(current, "transform"), "parent")))
			{
				found.Add(current);
				UnityRuntimeServices.Update(enumerator, current);
			}
			else if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(RuntimeServices.GetProperty(current, "transform"), "parent"), transform))
			{
				found.Add(current);
				UnityRuntimeServices.Update(enumerator, current);
			}
			else if (funcs.IsTransformChildrenOf((Transform)RuntimeServices.Coerce(RuntimeServices.GetProperty(current, "transform"), typeof(Transform)), transform))
			{
				found.Add(current);
				UnityRuntimeServices.Update(enumerator, current);
			}
		}
		return found;
	}

	/// <summary>
	/// Builds a readable list of effect names. The for-loop's increment step appends each name
	/// followed by ", ", so two effects give "[spark(Clone), hit(Clone)_3, ]" and an empty list
	/// gives "[]".
	/// </summary>
	public virtual string GetEffectsNames()
	{
		string text = "[";
		if (effects_list != null)
		{
			object current;
			for (IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(effects_list); enumerator.MoveNext(); text = (string)RuntimeServices.Coerce(RuntimeServices.InvokeBinaryOperator("op_Addition", text, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetProperty(current, "name"), ", ")), typeof(string)), UnityRuntimeServices.Update(enumerator, current))
			{
				current = enumerator.Current;
			}
		}
		text = RuntimeServices.op_Addition(text, "]");
		return text;
	}

	/// <summary>
	/// Translates every effect whose name contains "_" + groupname. absolute "1" moves it along
	/// world axes. "2" also moves it along world axes, then adds a bind_pos component that holds
	/// the body part and the current offset from it. Any other value moves it along the effect's
	/// own local axes, which is Translate's default.
	/// </summary>
	public virtual void fxpos(string groupname, string x, string y, string z, string absolute, string posname)
	{
		Array effectsByID = GetEffectsByID(groupname);
		if (effectsByID == null)
		{
			return;
		}
		Vector3 vector = new Vector3(funcs.StrToFloat(x), funcs.StrToFloat(y), funcs.StrToFloat(z));
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(effectsByID);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (absolute == "1")
			{
				UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(current, "transform"), "Translate", new object[2] { vector, Space.World }, typeof(MonoBehaviour));
				UnityRuntimeServices.Update(enumerator, current);
				continue;
			}
			if (absolute == "2")
			{
				UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(current, "transform"), "Translate", new object[2] { vector, Space.World }, typeof(MonoBehaviour));
				UnityRuntimeServices.Update(enumerator, current);
				Transform bodyPart = BodyPart(posname);
				if ((bool)bodyPart)
				{
					object binding = UnityRuntimeServices.Invoke(current, "AddComponent", new object[1] { typeof(bind_pos) }, typeof(MonoBehaviour));
					UnityRuntimeServices.Update(enumerator, current);
					RuntimeServices.SetProperty(binding, "parent", bodyPart);
					// The offset is taken after the move, so it records the new position. For
					// example, an effect at (1,2,0) and a part at (1,1,0) give an offset of
					// (0,1,0).
					RuntimeServices.SetProperty(binding, "offset", RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetProperty(RuntimeServices.GetProperty(current, "transform"), "position"), bodyPart.transform.position));
					UnityRuntimeServices.Update(enumerator, current);
				}
				continue;
			}
			UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(current, "transform"), "Translate", new object[1] { vector }, typeof(MonoBehaviour));
			UnityRuntimeServices.Update(enumerator, current);
		}
	}

	/// <summary>
	/// Rotates matching effects by Euler angles in degrees. absolute "1" uses world axes, and any
	/// other value uses the effect's local axes.
	/// </summary>
	public virtual void fxrot(string groupname, string x, string y, string z, string absolute)
	{
		Array effectsByID = GetEffectsByID(groupname);
		if (effectsByID == null)
		{
			return;
		}
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(effectsByID);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (absolute == "1")
			{
				UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(current, "transform"), "Rotate", new object[2]
				{
					new Vector3(funcs.StrToFloat(x), funcs.StrToFloat(y), funcs.StrToFloat(z)),
					Space.World
				}, typeof(MonoBehaviour));
				UnityRuntimeServices.Update(enumerator, current);
			}
			else
			{
				UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(current, "transform"), "Rotate", new object[1]
				{
					new Vector3(funcs.StrToFloat(x), funcs.StrToFloat(y), funcs.StrToFloat(z))
				}, typeof(MonoBehaviour));
				UnityRuntimeServices.Update(enumerator, current);
			}
		}
	}

	/// <summary>
	/// Loads an effect with the same language fallback as fx, spawns it at an anchor on this
	/// character, parents it there and returns it, or null on failure. The anchor search tries a
	/// "bone_damage" descendant, then a child named "bones", then "_POINTS", and the last only when
	/// a maneken_impl exists in the children. The instance is not added to effects_list, so the fx*
	/// commands cannot reach it.
	/// </summary>
	[DuckTyped]
	public virtual object sfx(string fxname)
	{
		asset_proxy effectsAsset = GetEffectsAsset(fxname);
		object effect = null;
		if (effectsAsset != null)
		{
			effect = effectsAsset.Load(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fxname, "_"), @params.LANGUAGE));
			if (!RuntimeServices.ToBool(effect))
			{
				effect = effectsAsset.Load(fxname);
			}
		}
		object result = null;
		if (RuntimeServices.ToBool(effect))
		{
			Transform anchor = funcs.FindChildByName(base.transform, "bone_damage");
			if (anchor == null)
			{
				anchor = base.transform.Find("bones");
			}
			if (anchor == null && RuntimeServices.ToBool(base.gameObject.GetComponentInChildren(typeof(maneken_impl))))
			{
				anchor = base.transform.Find("_POINTS");
			}
			if ((bool)anchor)
			{
				// Spawned with identity world rotation. Unlike fx, its local rotation is not reset
				// after parenting.
				effect = UnityEngine.Object.Instantiate((UnityEngine.Object)RuntimeServices.Coerce(effect, typeof(UnityEngine.Object)), anchor.transform.position, Quaternion.identity);
				object effectTransform = RuntimeServices.GetProperty(effect, "transform");
				RuntimeServices.SetProperty(effectTransform, "parent", anchor);
				UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[1]
				{
					new UnityRuntimeServices.MemberValueTypeChange(effect, "transform", effectTransform)
				});
				result = effect;
			}
			else
			{
				funcs.Print("sfx failed no 'bones' or '_POINTS'");
			}
		}
		return result;
	}

	/// <summary>
	/// Runs the same two-step lookup as sfx without spawning anything. It returns true when either
	/// the language variant or the plain name loads.
	/// </summary>
	public virtual bool has_sfx(string fxname)
	{
		asset_proxy effectsAsset = GetEffectsAsset(fxname);
		if (effectsAsset != null)
		{
			object effect = effectsAsset.Load(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fxname, "_"), @params.LANGUAGE));
			if (!RuntimeServices.ToBool(effect))
			{
				effect = effectsAsset.Load(fxname);
			}
			return !RuntimeServices.EqualityOperator(effect, null);
		}
		return false;
	}

	/// <summary>
	/// Matches names containing "_" + id and keeps only effects that are unparented or parented
	/// directly to this transform. An effect that fx attached to a body part below this transform
	/// is excluded, unlike in GetEffectsByName.
	/// </summary>
	public virtual Array GetEffectsByID(string id)
	{
		Array found = new object[0];
		if (effects_list == null)
		{
			return found;
		}
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(effects_list);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!RuntimeServices.ToBool(current) || !RuntimeServices.ToBool(RuntimeServices.Invoke(RuntimeServices.GetProperty(current, "name"), "Contains", new object[1] { RuntimeServices.op_Addition("_", id) })))
			{
				continue;
			}
			if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(RuntimeServices.GetProperty(current, "transform"), "parent"), transform))
			{
				found.Add(current);
				UnityRuntimeServices.Update(enumerator, current);
			}
			else if (!RuntimeServices.ToBool(RuntimeServices.GetProperty(RuntimeServices.GetProperty(current, "transform"), "parent")))
			{
				found.Add(current);
				UnityRuntimeServices.Update(enumerator, current);
			}
		}
		return found;
	}

	public virtual IEnumerator LoadLocalEffects()
	{
		// Uses the cached character's model_id under the "characters" root.
		yield return StartCoroutine_Auto(LoadLocalEffectsInPath(RuntimeServices.GetProperty(character, "model_id").ToString(), "characters"));
	}

	public virtual IEnumerator LoadLocalEffectsInPath(string model_id, string path)
	{
		// When the parameters flag is off, localeffects stays null, and GetEffectsAsset later
		// tries its own lazy lookup.
		if (!RuntimeServices.ToBool(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "LoadLocalEffects")))
		{
			yield break;
		}
		// For example, model_id "12" under path "characters" gives "characters/12/effects".
		string bundlePath = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(path, "/"), model_id), "/"), "effects");
		// The download call's result is yielded, so the bundle is read only after the coroutine
		// resumes.
		yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownloadWhileExists", new object[3] { gameObject, bundlePath, false }, typeof(MonoBehaviour));
		AssetBundle bundle = (AssetBundle)RuntimeServices.Coerce(UnityRuntimeServices.Invoke(assets.downloader, "AssetGetBundle", new object[1] { bundlePath }, typeof(MonoBehaviour)), typeof(AssetBundle));
		if (!bundle)
		{
			funcs.PrintDetailed(RuntimeServices.op_Addition("\tLocal effects not found for model ", model_id));
		}
		else
		{
			localeffects = asset_proxy.New(bundle);
		}
	}

	/// <summary>
	/// A name containing "local_" anywhere selects this model's bundle, and any other name selects
	/// the shared assets.effects. If the local proxy is not yet set, it tries the bundle at
	/// "characters/&lt;id&gt;/&lt;id&gt;", which is a different path from the "effects" bundle. The
	/// result may be null, and callers treat null as not found.
	/// </summary>
	public virtual asset_proxy GetEffectsAsset(string fxname)
	{
		if (fxname.Contains("local_"))
		{
			if (RuntimeServices.EqualityOperator(localeffects, null))
			{
				// Reads the "character" component directly rather than the cached field.
				string text_id = (string)RuntimeServices.Coerce(RuntimeServices.GetProperty(GetComponent("character"), "model_id"), typeof(string));
				object bundle = UnityRuntimeServices.Invoke(assets.downloader, "AssetGetBundle", new object[1] { RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("characters/", text_id), "/"), text_id) }, typeof(MonoBehaviour));
				if (RuntimeServices.ToBool(bundle))
				{
					localeffects = asset_proxy.New((AssetBundle)RuntimeServices.Coerce(bundle, typeof(AssetBundle)));
				}
			}
			return localeffects;
		}
		return assets.effects;
	}

	/// <summary>
	/// Loads local sounds only while a "battle" object exists, sound is enabled and a "character"
	/// component is present, so pets are skipped.
	/// </summary>
	public virtual IEnumerator LoadLocalSounds()
	{
		if (!GameObject.Find("battle"))
		{
			yield break;
		}
		if (!@params.SOUND_ENABLED)
		{
			yield break;
		}
		object characterComponent = GetComponent("character");
		if (!RuntimeServices.ToBool(characterComponent))
		{
			yield break;
		}
		yield return StartCoroutine_Auto(LoadLocalSoundsInPath(RuntimeServices.GetProperty(characterComponent, "model_id").ToString(), "characters"));
	}

	public virtual IEnumerator LoadLocalSoundsInPath(string model_id, string path)
	{
		funcs.Print(RuntimeServices.op_Addition("LOAD LOCAL SOUNDS ", model_id));
		// The flag must compare equal to true.
		if (!RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "LoadLocalSounds"), true))
		{
			yield break;
		}
		// Model id "0" has no local sounds.
		if (model_id == "0")
		{
			yield break;
		}
		// The last weapon armor found wins. With no weapon the type stays none.
		AnimationTypes weaponType = AnimationTypes.none;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(GetComponentsInChildren(typeof(armor_parameters)));
		while (enumerator.MoveNext())
		{
			armor_parameters armor = (armor_parameters)RuntimeServices.Coerce(enumerator.Current, typeof(armor_parameters));
			if (armor.ArmorType == ArmorTypes.weapon)
			{
				weaponType = armor.WeaponAnimationType;
				UnityRuntimeServices.Update(enumerator, armor);
			}
		}
		funcs.Print(RuntimeServices.op_Addition("WEAPONTYPE ", weaponType));
		string suffix = string.Empty;
		// Only models "1" and "2" pick a bundle by weapon: TwoHanded gives "2", Hammer "3", Glaive
		// "4" and anything else "1". Model "1" with a hammer loads "characters/1/sounds3", while
		// model "5" loads "characters/5/sounds".
		if (model_id == "1" || model_id == "2")
		{
			if (weaponType == AnimationTypes.TwoHanded)
			{
				suffix = "2";
			}
			else if (weaponType == AnimationTypes.Hammer)
			{
				suffix = "3";
			}
			else if (weaponType == AnimationTypes.Glaive)
			{
				suffix = "4";
			}
			else
			{
				suffix = "1";
			}
		}
		string bundlePath = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(path, "/"), model_id), "/"), "sounds"), suffix);
		funcs.Print(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("LOAD SOUND ", model_id), " -> "), bundlePath));
		yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownloadWhileExists", new object[3] { gameObject, bundlePath, false }, typeof(MonoBehaviour));
		// This can be null if no bundle was obtained. Sound then finds no bundle for "local_"
		// names and returns.
		localsounds = (AssetBundle)RuntimeServices.Coerce(UnityRuntimeServices.Invoke(assets.downloader, "AssetGetBundle", new object[1] { bundlePath }, typeof(MonoBehaviour)), typeof(AssetBundle));
	}

	/// <summary>
	/// Uses the same "local_" rule as GetEffectsAsset, but returns the raw bundle without a proxy.
	/// </summary>
	public virtual AssetBundle GetSoundsAsset(string soundName)
	{
		if (soundName.Contains("local_"))
		{
			return localsounds;
		}
		return assets.sounds.sounds_assets;
	}

	/// <summary>
	/// Applies the stage held in berserk. Stages 1 and 2 rely on Berserk to set berserk1 and
	/// berserk2. Stage 3 sets its own flag first, then also calls activity_scale.Add on the
	/// character.
	/// </summary>
	public virtual void BerserkScenario()
	{
		object property = RuntimeServices.GetProperty(gameObject.GetComponent("character"), "user_id");
		if (berserk == "1" && !berserk1)
		{
			Berserk(berserk);
		}
		if (berserk == "2" && !berserk2)
		{
			Berserk(berserk);
		}
		if (berserk == "3" && !berserk3)
		{
			berserk3 = true;
			Berserk(berserk);
			activity_scale.Add(gameObject.GetComponent("character"), "1.2", "1");
		}
	}

	/// <summary>
	/// Stages are cumulative. Any level from "1" to "3" first adds blood to the first weapon
	/// MeshRenderer, once, guarded by berserk1. Levels "2" and "3" then add blood to every
	/// SkinnedMeshRenderer. Level "3" does this only while berserk2 is unset, while level "2" does
	/// it on each call, so for level "2" the once-only behaviour rests on BerserkScenario's
	/// berserk2 check.
	/// </summary>
	public virtual void Berserk(string level)
	{
		if (level == "1" || level == "2" || level == "3")
		{
			if (!berserk1)
			{
				berserk1 = true;
				object renderers = gameObject.GetComponentsInChildren(typeof(MeshRenderer));
				if (RuntimeServices.ToBool(renderers))
				{
					IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(renderers);
					while (enumerator.MoveNext())
					{
						object current = enumerator.Current;
						// The armor_parameters component must sit on the same object as the
						// MeshRenderer for that renderer to count as the weapon.
						object armor = UnityRuntimeServices.Invoke(current, "GetComponent", new object[1] { "armor_parameters" }, typeof(MonoBehaviour));
						UnityRuntimeServices.Update(enumerator, current);
						if (!RuntimeServices.ToBool(armor) || (ArmorTypes)RuntimeServices.GetProperty(armor, "ArmorType") != ArmorTypes.weapon)
						{
							continue;
						}
						// The weapon ends with exactly [first original material, blood], and any
						// materials past index 0 are dropped. Assigning sharedMaterials replaces
						// this renderer's array without making per-renderer material copies.
						Material[] materials = new Material[2];
						materials[0] = (Material)RuntimeServices.Coerce(RuntimeServices.GetSlice(current, "sharedMaterials", new object[1] { 0 }), typeof(Material));
						UnityRuntimeServices.Update(enumerator, current);
						materials[1] = assets.berserk_blood;
						RuntimeServices.SetProperty(current, "sharedMaterials", materials);
						UnityRuntimeServices.Update(enumerator, current);
						// Only the first matching weapon renderer is changed.
						break;
					}
				}
			}
			// Level "1" stops here. Level "3" also stops here once berserk2 is set.
			if (level != "2" && (level != "3" || berserk2))
			{
				return;
			}
			berserk2 = true;
			object skinnedRenderers = gameObject.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
			if (!RuntimeServices.ToBool(skinnedRenderers))
			{
				return;
			}
			IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(skinnedRenderers);
			while (enumerator2.MoveNext())
			{
				object current2 = enumerator2.Current;
				// `kept` counts how many original materials are kept, at most two. The new array
				// has one extra slot for the blood material.
				int kept = 1;
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetProperty(RuntimeServices.GetProperty(current2, "sharedMaterials"), "length"), 1)))
				{
					kept = 2;
				}
				Material[] bodyMaterials = new Material[1 + kept];
				bodyMaterials[0] = (Material)RuntimeServices.Coerce(RuntimeServices.GetSlice(current2, "sharedMaterials", new object[1] { 0 }), typeof(Material));
				UnityRuntimeServices.Update(enumerator2, current2);
				if (kept > 1)
				{
					bodyMaterials[1] = (Material)RuntimeServices.Coerce(RuntimeServices.GetSlice(current2, "sharedMaterials", new object[1] { 1 }), typeof(Material));
					UnityRuntimeServices.Update(enumerator2, current2);
				}
				// Blood goes in the slot right after the kept materials. With one original
				// material `kept` is 1, so the array is [mat0, blood]. With two or more it is 2, so
				// the array is [mat0, mat1, blood]. Materials past index 1 are dropped.
				bodyMaterials[RuntimeServices.NormalizeArrayIndex(bodyMaterials, kept)] = assets.berserk_blood;
				RuntimeServices.SetProperty(current2, "sharedMaterials", bodyMaterials);
				UnityRuntimeServices.Update(enumerator2, current2);
			}
		}
	}

	public virtual void Main()
	{
	}
}
