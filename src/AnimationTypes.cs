/// <summary>
/// Weapon kinds, each with its own animation packs.
/// </summary>
public enum AnimationTypes {
	none,
	Hands,
	OneHanded,
	TwoHanded,
	Hammer,
	Glaive
}
