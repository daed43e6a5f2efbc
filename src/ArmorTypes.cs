/// <summary>
/// Armour slots, in the order of character_armor's slot list.
/// </summary>
public enum ArmorTypes {
	npcbody,
	weapon,
	helm,
	hand_l,
	hand_r,
	torso,
	shoulderstrap,
	belt,
	pelvis,
	boots,
	eyes
}
