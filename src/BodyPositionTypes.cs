/// <summary>
/// Attachment points of a character, named as character_effects.BodyPart names them; none = 0.
/// </summary>
public enum BodyPositionTypes {
	none = 0,
	pos_head,
	pos_eyes,
	pos_hand_l,
	pos_hand_r,
	pos_weapon,
	pos_spinecenter,
	pos_toe_l,
	pos_toe_r,
	pos_middle,
	pos_hip_r,
	pos_hip_l,
	pos_shoulder_l,
	pos_shoulder_r
}
