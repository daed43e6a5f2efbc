using System;
using UnityEngine;

/// <summary>
/// Settings of a character model: which assets it borrows, its body parts and its attachment
/// points.
/// </summary>
[Serializable]
public class character_parameters : MonoBehaviour {
	/// <summary>
	/// A model id whose assets this model uses; 0 means its own.
	/// </summary>
	public int UseAssetsOfOtherModel = 0;
	public string UseAssetsOfOtherModelText = string.Empty;
	public bool UseAssetsOfOtherModel_ScenariosLocal = false;
	public int MaxAnimationsPack = 1;
	public Vector3 TranslateAtScene;
	public bool LoadLocalEffects = false;
	public bool LoadLocalSounds = false;
	public bool DontHideBody = false;
	public GameObject NPCBody;
	public GameObject BodyHead;
	public GameObject BodyTorso;
	public GameObject BodyHandL;
	public GameObject BodyHandR;
	public GameObject BodyPelvis;
	public GameObject BodyBoots;
	public Transform PosHead;
	public Transform PosEyes;
	public Transform PosHandL;
	public Transform PosHandR;
	public Transform PosWeapon;
	public Transform PosSpineCenter;
	public Transform PosToeL;
	public Transform PosToeR;
	public Transform PosMiddle;
	public Transform PosHipL;
	public Transform PosHipR;
	public Transform PosShoulderL;
	public Transform PosShoulderR;
	private Material[] original_materials;

	/// <summary>
	/// Keeps each body part's material before any armour replaces it.
	/// </summary>
	public void Start() {
		original_materials = new Material[11];
		for (int i = 0; i < original_materials.Length; i++) {
			GameObject body = GetBodyByArmorType((ArmorTypes)i);
			if (body && body.renderer)
				original_materials[i] = body.renderer.material;
		}
	}

	/// <summary>
	/// The body part an armour covers; slots without one give null.
	/// </summary>
	public GameObject GetBodyByArmorType(ArmorTypes type) {
		switch (type) {
		case ArmorTypes.npcbody: return NPCBody;
		case ArmorTypes.helm: return BodyHead;
		case ArmorTypes.torso: return BodyTorso;
		case ArmorTypes.hand_l: return BodyHandL;
		case ArmorTypes.hand_r: return BodyHandR;
		case ArmorTypes.pelvis: return BodyPelvis;
		case ArmorTypes.boots: return BodyBoots;
		}
		return null;
	}

	/// <summary>
	/// The attachment point of that position; none gives this object's own transform.
	/// </summary>
	public Transform GetPosByType(BodyPositionTypes type) {
		switch (type) {
		case BodyPositionTypes.pos_head: return PosHead;
		case BodyPositionTypes.pos_eyes: return PosEyes;
		case BodyPositionTypes.pos_hand_l: return PosHandL;
		case BodyPositionTypes.pos_hand_r: return PosHandR;
		case BodyPositionTypes.pos_weapon: return PosWeapon;
		case BodyPositionTypes.pos_spinecenter: return PosSpineCenter;
		case BodyPositionTypes.pos_toe_l: return PosToeL;
		case BodyPositionTypes.pos_toe_r: return PosToeR;
		case BodyPositionTypes.pos_middle: return PosMiddle;
		case BodyPositionTypes.pos_hip_r: return PosHipR;
		case BodyPositionTypes.pos_hip_l: return PosHipL;
		case BodyPositionTypes.pos_shoulder_l: return PosShoulderL;
		case BodyPositionTypes.pos_shoulder_r: return PosShoulderR;
		}
		return transform;
	}

	/// <summary>
	/// The material the body part of that armour slot had at start, or null.
	/// </summary>
	public Material GetMatByType(ArmorTypes type) {
		return original_materials == null ? null : original_materials[(int)type];
	}

	/// <summary>
	/// The current material of that body part, where tattoos are drawn, or null.
	/// </summary>
	public Material GetMatByType2(BodyTypes type) {
		GameObject body = null;
		switch (type) {
		case BodyTypes.head: body = BodyHead; break;
		case BodyTypes.hand_l: body = BodyHandL; break;
		case BodyTypes.hand_r: body = BodyHandR; break;
		case BodyTypes.torso: body = BodyTorso; break;
		case BodyTypes.pelvis: body = BodyPelvis; break;
		case BodyTypes.boots: body = BodyBoots; break;
		}
		return body && body.renderer ? body.renderer.material : null;
	}
}
