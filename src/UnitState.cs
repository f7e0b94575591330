/// <summary>
/// Saved as an int with an NPC (Node npcAdditionals), so the order must stay fixed.
/// </summary>
public enum UnitState {
	NONE,
	IDLE,
	SLEEP,
	WANDER,
	HUNT,
	FLEE,
	FOLLOW
}
