public class ClassList {
	/// <summary>
	/// UnitStats.Init takes the class as its int unit id: a negative id builds the player,
	/// ENEMY (not negative) builds the monster handed over with it.
	/// </summary>
	public static class Class {
		public const int ENEMY = 0;
	}
}
