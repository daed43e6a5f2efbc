using System;
using UnityEngine;

/// <summary>
/// Settings of an armour or weapon item: its slot, where it is attached, how it changes the body,
/// and the weapon animations it brings.
/// </summary>
[Serializable]
public class armor_parameters : MonoBehaviour {
	public GameObject Armor;
	public ArmorTypes ArmorType;
	public BodyPositionTypes BodyPosition = BodyPositionTypes.none;
	/// <summary>
	/// Extra attachments, each a BodyPositionItem.
	/// </summary>
	public UnityScript.Lang.Array BodyPositions;
	public GameObject AddChildrenToBodyPosition;
	public Vector3 ArmorTranslate;
	public Vector3 ArmorTranslateWoman;
	public bool AddSkinMaterial = false;
	public Material ReplaceBodyMaterial;
	public Material ReplaceBodyMaterial2;
	public GameObject ReplaceEffect;
	public AnimationTypes WeaponAnimationType = AnimationTypes.none;
	public bool HelmHairsOff = false;
	public bool HelmFaceOff = false;
	/// <summary>
	/// A bundle in the same folder holding the model, when Armor is not set.
	/// </summary>
	public string ModelFile = string.Empty;
}
