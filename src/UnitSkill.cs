public enum UnitSkill {
	NONE,
	THIEF
}
