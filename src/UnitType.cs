public enum UnitType {
	NONE,
	HUMAN,
	UNDEAD,
	PLANT,
	BUG,
	AIR
}
