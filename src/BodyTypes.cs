/// <summary>
/// Body parts that carry a skin material (tattoo slots 1..6).
/// </summary>
public enum BodyTypes {
	head,
	hand_l,
	hand_r,
	torso,
	pelvis,
	boots
}
