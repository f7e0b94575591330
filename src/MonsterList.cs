/*
 * Holds the designer-filled table of monster definitions and picks a random one for a dungeon
 * floor. Each Monster entry bundles presentation (animator override, prefab, ranged effect),
 * movement and targeting flags, combat stats, and one unit skill and special move.
 * GetMonsterByFloor first rolls a 5% chance for entry 17 and otherwise draws from an index band
 * tied to the floor, so the inspector order of the monsters array decides which floors each
 * monster appears on.
 */
using UnityEngine;

public class MonsterList : MonoBehaviour {

	public enum SpecialMove{
		NONE,
		CRIT,
		HEAVY,
		ROT,
		RUST,
		STEAL,
		UNEQUIP,
		CURSE,
		SLOW,
		BLIND,
		BIND,
		CONFUSE,
		PUSH,
		POISON,
		ADVERT
	}

	[System.Serializable]
	public class Monster{
		public int id;
		public string name = string.Empty;
		public AnimatorOverrideController anim;
		public int range = 15;
		public bool canBeStunned = true;
		public bool canBeAttacked = true;
		public bool canRandomIfBlockedPath = true;
		public GameObject prefab;
		public EffectsManager.Effect rangeEffectType;
		public UnitType unitType;
		public bool canFly;
		public bool rangeAttack;
		public bool canThrowItem;

		//Stats
		public int damage = 1;
		public int hp = 1;
		public int turnsToMove = 1;
		public int exp = 10;
		public int movesPerTurn = 1;
		public int sightRange = 5;
		public int armor = 1;
		public int attackSkill = 1;
		public int defenseSkill = 1;

		public UnitSkill unitSkill;
		public SpecialMove specialMove;
	}

	public Monster[] monsters;

	/// <summary>
	/// Random.Range with ints excludes its upper bound. So floors 0–3 draw indices 0–2, floor 4
	/// draws 0–5, and floors 19–24 draw 14–16. Any floor outside 0–24, including negatives, draws
	/// from the whole array. The array needs at least 18 entries, or the index-17 roll goes out of
	/// range.
	/// </summary>
	public Monster GetMonsterByFloor(int currentFloor){
		if (Random.value < 0.05f) {
			return monsters [17];
		}
		switch (currentFloor) {
		case 0:
		case 1:
		case 2:
		case 3:
			return monsters [Random.Range(0, 3)];
		case 4:
			return monsters [Random.Range(0, 6)];
		case 5:
		case 6:
		case 7:
			return monsters [Random.Range(3, 6)];
		case 8:
		case 9:
			return monsters [Random.Range(3, 8)];
		case 10:
		case 11:
		case 12:
			return monsters [Random.Range(6, 11)];
		case 13:
		case 14:
		case 15:
		case 16:
		case 17:
		case 18:
			return monsters [Random.Range(11, 14)];
		case 19:
		case 20:
		case 21:
		case 22:
		case 23:
		case 24:
			return monsters [Random.Range(14, 17)];
		default:
			return monsters [Random.Range(0, monsters.Length)];
		}
	}
}

public enum UnitSkill {
	NONE,
	THIEF
}
