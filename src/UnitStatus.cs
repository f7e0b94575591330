/// <summary>
/// The six durations index UnitStats' six-slot array (0..5); MAX is their count.
/// </summary>
public enum UnitStatus {
	BLIND,
	HASTE,
	SLOW,
	BIND,
	CONFUSE,
	POISON,
	MAX
}
