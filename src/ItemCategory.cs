/// <summary>
/// none marks "no item" / "roll a random category"; Item draws 1..count-1 at random and the
/// starting-bonus spin draws 1..5 (weapon to magicball).
/// </summary>
public enum ItemCategory {
	none,
	weapon,
	armor,
	accessory,
	scroll,
	magicball,
	misc,
	eggs
}
