using System;
using UnityEngine;

/// <summary>
/// One extra attachment of an armour item: an object put on a body position, or an effect
/// spawned there.
/// </summary>
[Serializable]
public class BodyPositionItem {
	public BodyPositionTypes BodyPosition = BodyPositionTypes.none;
	public GameObject AddChildrenToBodyPosition;
	public GameObject ReplaceEffect;
}
