/*
 * Keeps a fixed table of equipment slots for a character or pet and loads downloaded armor assets
 * into them by attaching, skinning or material-swapping them on the body. Each slot is an
 * object[4] holding the slot's ArmorTypes value, the loaded filename, the spawned GameObject and a
 * "still wanted" flag. Exists and SetNewArmor set the flag, Reset clears it, and Clean destroys
 * every unflagged slot. Calling Reset, then Load for each wanted file, then Clean therefore leaves
 * only the requested pieces installed. Load is a coroutine that waits on the downloader, so Clean
 * should run only after those loads finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class character_armor : MonoBehaviour
{
	/// <summary>
	/// Holds eleven slots created in Start, in fixed order; SetNewArmor only fills an existing
	/// slot, so a type with no slot here is never recorded.
	/// </summary>
	public UnityScript.Lang.Array armors;
	/// <summary>
	/// Dynamic so that either a "character" or a "character_pet" component can be used; its
	/// parameters and body members are resolved at runtime.
	/// </summary>
	private dynamic character;

	public void Start(){
		armors = new UnityScript.Lang.Array();
		// Entry layout: [0] slot type, [1] filename ("" when empty), [2] installed GameObject, [3]
		// wanted flag.
		armors.Add(new object[]{ArmorTypes.npcbody, string.Empty, null, false});
		armors.Add(new object[]{ArmorTypes.weapon, string.Empty, null, false});
		armors.Add(new object[]{ArmorTypes.helm, string.Empty, null, false});
		armors.Add(new object[]{ArmorTypes.hand_l, string.Empty, null, false});
		armors.Add(new object[]{ArmorTypes.hand_r, string.Empty, null, false});
		armors.Add(new object[]{ArmorTypes.torso, string.Empty, null, false});
		armors.Add(new object[]{ArmorTypes.shoulderstrap, string.Empty, null, false});
		armors.Add(new object[]{ArmorTypes.belt, string.Empty, null, false});
		armors.Add(new object[]{ArmorTypes.pelvis, string.Empty, null, false});
		armors.Add(new object[]{ArmorTypes.boots, string.Empty, null, false});
		armors.Add(new object[]{ArmorTypes.eyes, string.Empty, null, false});
		character = GetComponent("character");
		// Falls back to the pet component when no "character" component is found.
		if(!(Component)character) character = GetComponent("character_pet");
	}
		
		/// <summary>
		/// Coroutine that installs one armor file unless a slot already holds that filename. Exists
		/// also marks that slot as wanted, so a repeated request survives Clean without reloading.
		/// </summary>
		public System.Collections.IEnumerator  Load ( string filename  ){
		// Loading runs only when LOAD_ARMOR is set, the path contains "weapons", or an object
		// named "inventory" exists in the scene.
		if(@params.LOAD_ARMOR || (filename.Contains("weapons") || GameObject.Find("inventory"))){			if(!Exists(filename)){
				GameObject received = null;
				yield return ((dynamic)assets.downloader).AssetDownloadWhileExists(gameObject,filename,false);
				dynamic asset = ((dynamic)assets.downloader).AssetCreate(filename);
				if(asset != null){					dynamic par = asset.GetComponent("armor_parameters");
					if(par != null){						dynamic good_model = null;
						// Parameters with no Armor object but a ModelFile name refer to a separate
						// model file, which is loaded next and merged with these parameters.
						if((par.Armor == null && par.ModelFile != null && par.ModelFile != string.Empty)){							string loadedFileName = System.IO.Path.GetFileName(filename);
							string newArmor = par.ModelFile;
							// Builds the model path in the same folder as the parameter file:
							// "armors/helm1.unity3d" with ModelFile "helm1_m.unity3d" becomes
							// "armors/helm1_m.unity3d".
							newArmor = filename.Remove(filename.Length - loadedFileName.Length) + newArmor;
							yield return ((dynamic)assets.downloader).AssetDownloadWhileExists(gameObject,newArmor,false);
							dynamic _asset = ((dynamic)assets.downloader).AssetCreate(newArmor);
							if(_asset == null) yield break;
							// good_model keeps the outer file's parameters; it is the source of
							// ReplaceBodyMaterial, ReplaceEffect and BodyPositions from here on.
							good_model = par;
							par = _asset.GetComponent("armor_parameters");
							if(par != null){
								dynamic mesh = _asset.GetComponentInChildren(typeof(MeshRenderer));
								if(mesh == null) mesh = _asset.GetComponentInChildren(typeof(SkinnedMeshRenderer));
								// Paints the model's renderer with the outer file's body material.
								if(mesh != null && good_model.ReplaceBodyMaterial != null) mesh.material = good_model.ReplaceBodyMaterial;
								Destroy((asset as UnityEngine.Object));
								asset = _asset;
							}else par = good_model;
							Destroy((_asset as UnityEngine.Object));
						}
						Material bodyMaterial = par.ReplaceBodyMaterial;
						Material bodyMaterial2 = par.ReplaceBodyMaterial2;
						// Two replacement materials become a two-entry materials array on the
						// matching body part; with only the first one set, it replaces the single
						// material.
						if((bodyMaterial && bodyMaterial2)){
						GameObject _body = (character.parameters.GetBodyByArmorType(par.ArmorType) as GameObject);
						if((_body)){
								Material[] materials = new Material[]{bodyMaterial,bodyMaterial2};
								_body.renderer.materials = materials;
							}
							}else if((bodyMaterial)){
						GameObject _body = character.parameters.GetBodyByArmorType(par.ArmorType);
						if((_body)) _body.renderer.material = bodyMaterial;
						}
						
						// Material-only armor: with no Armor object, the asset itself is recorded
						// as the Armor and as the installed object.
						if((bodyMaterial && (UnityEngine.Object)par.Armor == null)){
							par.Armor = asset;
							received = asset;
						}						if((UnityEngine.Object)par.Armor != null){							Transform bpos;
							UnityScript.Lang.Array Effects = new UnityScript.Lang.Array();
							// bpos is the character transform matching BodyPosition; it can be
							// null.
							bpos = (character.parameters.GetPosByType(par.BodyPosition) as Transform);
							if((par.Armor.GetComponent(typeof(SkinnedMeshRenderer)) != null))
							{
								// A skinned armor is rebuilt on this character's own bones, not
								// parented to one bone.
								received = AddSkinnedMesh((par.Armor as GameObject));
								GameObject ObjectOnTop = (par.AddChildrenToBodyPosition as GameObject);
								if(bpos && ObjectOnTop){
									ObjectOnTop.transform.parent = bpos;
									ObjectOnTop.transform.localPosition = Vector3.zero;
									ObjectOnTop.transform.localEulerAngles = Vector3.zero;
								}								if(good_model != null && good_model.ReplaceEffect != null){
									Effects = new UnityScript.Lang.Array();
									Effects.Add(new object[]{character.parameters.GetPosByType(good_model.BodyPosition),good_model.ReplaceEffect});
								}
								// Each BodyPositions item either attaches its object to its body
								// position or, when it has no object, queues its effect there.
								if(((good_model != null && good_model.BodyPositions != null) && (good_model.BodyPositions.length > 0))){
									int i = 0;
									while((i < good_model.BodyPositions.length)){
										var positionItem = good_model.BodyPositions[i];
										Transform position = (character.parameters.GetPosByType(positionItem.BodyPosition) as Transform);
										if((position != null && positionItem.AddChildrenToBodyPosition != null)){
											positionItem.AddChildrenToBodyPosition.transform.parent = position;
											positionItem.AddChildrenToBodyPosition.transform.localPosition = Vector3.zero;
											positionItem.AddChildrenToBodyPosition.transform.localEulerAngles = Vector3.zero;
										}
										else if((position != null && positionItem.ReplaceEffect != null)) Effects.Add(new object[]{position,positionItem.ReplaceEffect});
										i++;
									}
								}
							}
							else if(((int)par.BodyPosition != 0 && bpos))
							{
								received = (par.Armor as GameObject);
								received.transform.parent = bpos;
								received.transform.localPosition = Vector3.zero;
								received.transform.localEulerAngles = Vector3.zero;
								if(good_model != null && good_model.ReplaceEffect != null) Effects.Add(new object[]{received.transform,good_model.ReplaceEffect});
							}
							Animation _anim = (par.Armor.GetComponent(typeof(Animation))) as Animation;
							if((_anim && funcs.IsGoodQuality())){								// добавляем анимации
								received.AddComponent (typeof(Animation));
								received.animation.AddClip(_anim.clip,_anim.clip.name);
								received.animation.clip = _anim.clip;
								received.animation.Play(_anim.clip.name);
							}
							// Covered body parts are hidden unless DontHideBody is set; body is
							// then the visible or hidden part, or null.
							GameObject body = (!character.parameters.DontHideBody ? HideBodyByType((ArmorTypes)par.ArmorType) : character.parameters.GetBodyByArmorType(par.ArmorType));
							// AddSkinMaterial puts the body part's material second on the armor
							// renderer, so the armor draws with both.
							if(((bool)par.AddSkinMaterial && body)){
								Material[] materials = new Material[]{received.renderer.material,body.renderer.material};
								received.renderer.sharedMaterials = materials;
							}
						AnimationTypes weaponType;
						weaponType = (AnimationTypes)par.WeaponAnimationType;
							// AnimationTypes.none leaves the current animation set unchanged;
							// RecoverBodyByType sets it back to none when a weapon slot is
							// cleared.
							if((weaponType != AnimationTypes.none)){
							character.body.animations.type = weaponType;
							}							
							// When model_id is the string "2", ArmorTranslateWoman is used in
							// place of ArmorTranslate; a zero vector means no offset.
							if((character.model_id == "2")){
								if((par.ArmorTranslateWoman != Vector3.zero))
									received.transform.Translate((Vector3)par.ArmorTranslateWoman);
								}
							else if((par.ArmorTranslate != Vector3.zero))received.transform.Translate((Vector3)par.ArmorTranslate);
							// Helm flags drive the hairs_off and face_off state; UnloadHead is
							// called when either flag is set.
							if(((ArmorTypes)par.ArmorType == ArmorTypes.helm)){
								if((par.HelmHairsOff)){
									character.body.hairs_off = true;
									character.body.UnloadHead();								}else{
									character.body.hairs_off = false;
								}
								if((par.HelmFaceOff)){
									character.body.face_off = true;
									character.body.UnloadHead();
								}else{
									character.body.face_off = false;
								}
							}							if(received){dynamic receivedPar = received.AddComponent("armor_parameters");
								receivedPar.Armor = par.Armor;
								receivedPar.ArmorType = par.ArmorType;
								receivedPar.BodyPosition = par.BodyPosition;
								receivedPar.AddChildrenToBodyPosition = par.AddChildrenToBodyPosition;
								receivedPar.ArmorTranslate = par.ArmorTranslate;
								receivedPar.ArmorTranslateWoman = par.ArmorTranslateWoman;
								receivedPar.AddSkinMaterial = par.AddSkinMaterial;
								receivedPar.ReplaceBodyMaterial = par.ReplaceBodyMaterial;
								receivedPar.WeaponAnimationType = par.WeaponAnimationType;
								receivedPar.HelmHairsOff = par.HelmHairsOff;
								receivedPar.HelmFaceOff = par.HelmFaceOff;
									// Records the object in its type's slot, destroying whatever
									// that slot held before.
									SetNewArmor((object)par.ArmorType,filename,received);
									((dynamic)GetComponent("character_body")).lastLoadedArmor = received;
							}
							// Old fx children are cleared on every target before any new effect is
							// spawned. If two entries share a transform, clearing in the same loop
							// as spawning would delete the first entry's new effect.
							if((Effects.length > 0)){								// destroy old fx
								DestroyAllChildFx(received.transform,"   LLLLLL2");
								foreach (object[] Effect in Effects)
								{
									if((Effect[1] as UnityEngine.Object)){
										DestroyAllChildFx((Effect[0] as Transform),"   LLLLLL2");
									}
								}
								foreach (object[] Effect2 in Effects)
								{
									if(!(Effect2[1] as UnityEngine.Object)) continue;
									dynamic fx = Instantiate(Effect2[1] as UnityEngine.Object);
									fx.transform.parent = Effect2[0];
									fx.transform.localPosition = new Vector3(0f, 0f, 0f);
								}
							}							Destroy((asset as UnityEngine.Object));
							yield return null;
						}
					}
				}			}		}	
	}

	/// <summary>
	/// Destroys descendants gathered by PushAllChildInArray whose names start with "fx" or "sfx"
	/// and are longer than three characters, so "fx1a" is removed but "sfx" is kept. The text
	/// argument is not used.
	/// </summary>
	public void DestroyAllChildFx ( Transform root, object text ){
		if(!root) return;
		UnityScript.Lang.Array children = new UnityScript.Lang.Array();
		funcs.PushAllChildInArray(root, children);
		foreach (dynamic child in children)
		{
			string childName = child.name;
			if(childName.Length > 3){
				if(childName.Substring(0, 2) == "fx" || childName.Substring(0, 3) == "sfx"){
					Destroy((child as UnityEngine.Object));
				}
			}
		}
	}
		
		// returns true when exists
		public bool  Exists ( string filename  ){
		// The first slot whose filename matches is marked as wanted, so Clean will keep it.
		bool result = false;
				foreach (object[] _armor in armors)
				{
					if(((_armor[1] as string) == filename)){
						_armor[3] = true;
						result = true;
						break;
					}
				}
		return result;
	}
		
		/// <summary>
		/// Clears every wanted flag; slots not flagged again before Clean are removed.
		/// </summary>
		public void  Reset (){
			foreach (object[] _armor in armors)
			{
				_armor[3] = false;
			}
	}
		
		// check all installed armors
		public void  Clean (){
		int i = 0;
			
			while ((i < armors.length)){
		// Every unflagged slot, including an already empty one, is destroyed and its body part
		// restored.
		if(!(bool)((object[])armors[i])[3]){
		DestroyArmor(i);
		RecoverBodyByType((ArmorTypes)((object[])armors[i])[0]);
		}
			i++;
		}
	}
		
		/// <summary>
		/// Empties slot id but keeps its type in [0]. The installed object and any
		/// AddChildrenToBodyPosition object recorded on it are destroyed.
		/// </summary>
		public void  DestroyArmor ( int id  ){
		dynamic _par, _obj;
		((object[])armors[id])[1] = "";
		_obj = ((object[])armors[id])[2];
		if((_obj != null)){_par = _obj.GetComponent("armor_parameters");
		if((_par != null)) Destroy((_par.AddChildrenToBodyPosition as UnityEngine.Object));
		Destroy((_obj as UnityEngine.Object));}
		((object[])armors[id])[3] = false;
	}
		
		/// <summary>
		/// Undoes what Load changed for this type: helm flags, weapon animation type, and the
		/// hidden body part's renderer. An npcbody also gets its material restored from
		/// GetMatByType; the part is returned, or null if none exists.
		/// </summary>
		public GameObject  RecoverBodyByType ( ArmorTypes ArmorType  ){
		GameObject _item;
		Material _mat;
		if((ArmorType == ArmorTypes.helm)){
			character.body.hairs_off = false;
			character.body.face_off = false;
		}
		
		if((ArmorType == ArmorTypes.weapon))
		{
			character.body.animations.type = AnimationTypes.none;
		}
		
		_item = (character.parameters.GetBodyByArmorType(ArmorType) as GameObject);
		if((_item)){_item.renderer.enabled = true;
		if((ArmorType == ArmorTypes.npcbody)){_mat = (character.parameters.GetMatByType(ArmorType) as Material);
		if((_mat)){
				character.parameters.NPCBody.renderer.material = _mat;
			}
		}
		return _item;}return null;
	}
		
		public GameObject  HideBodyByType ( ArmorTypes ArmorType  ){
		GameObject _item;
		// The npcbody part is never hidden; returning null also makes Load skip AddSkinMaterial
		// for it.
		if((ArmorType == ArmorTypes.npcbody)){return null;}
		_item = (character.parameters.GetBodyByArmorType(ArmorType) as GameObject);
		if((_item))
		{
				_item.renderer.enabled = false;
			return _item;
		}
		return null;
	}
		
		// Setting a new Object the Armor Body
		public void  SetNewArmor ( object armortype, string filename, GameObject armor  ){
		// Slot types are boxed enums, so object.Equals compares their values; only the first
		// matching slot is replaced.
		int i = 0;
			while ((i < armors.length)){
			if((object.Equals(((object[])armors[i])[0], armortype))){
				DestroyArmor(i);
				((object[])armors[i])[0] = armortype;
				((object[])armors[i])[1] = filename;
				((object[])armors[i])[2] = armor;
				((object[])armors[i])[3] = true;
				break;
			}			i++;
		}
	}
		
		// create choped skinned model for weapons and helm particular
		public GameObject  AddSkinnedMesh ( GameObject element  ){
		// Builds a new object under this character with a copy of the source SkinnedMeshRenderer.
		// Each bone is remapped by name to this character's hierarchy, and mesh and materials come
		// from the source. It returns null when the element has no SkinnedMeshRenderer.
		SkinnedMeshRenderer smr = (element.GetComponent(typeof(SkinnedMeshRenderer))) as SkinnedMeshRenderer;
		if((smr)){GameObject skinnedObject;
		skinnedObject = new GameObject(element.name);
			skinnedObject.transform.parent = transform;
			skinnedObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			SkinnedMeshRenderer skin = skinnedObject.AddComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
			Transform[] bones;
			int i = 0;
			// The bone array keeps the source's length and order, since the mesh's bone weights
			// refer to bones by index.
			bones = new Transform[(smr.bones.Length)];
			while ((i < smr.bones.Length)){
				bones[i] = funcs.FindChildByName(transform, smr.bones[i].name);
				i++;
			}
			skin.bones = bones;
			skin.sharedMesh = smr.sharedMesh;
			skin.materials = smr.materials;
			skin.receiveShadows = false;  // speed up
			skin.updateWhenOffscreen = true; // don't stop animation if invisible
			return skinnedObject;
		}
		return null;
	}
		
	public void  Main (){
	}
}
