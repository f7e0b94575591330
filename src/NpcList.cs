/*
 * Lists the NPC service kinds and the designer-filled table of NPC definitions that Npc.Init reads
 * by id. Each TheNpc holds visuals, combat stats, dialogue lines, the yes/no prompt texts and
 * cost, an optional item to give, and an optional wanted item whose delivery completes questId.
 */
using UnityEngine;

public enum NpcType{
	NONE,
	MERCHANT,
	BLACKSMITH,
	ITEMGIVER,
	STORAGE,
	TELEPORT,
	REMOVECURSE,
	ITEMREWARD,
	GAMBLE,
	RESCUE,
	NAME,
	RATE
}

public class NpcList : MonoBehaviour {

	[System.Serializable]
	public class TheNpc{
		//2d stuff
		[Header("2D")]
		public AnimatorOverrideController anim;
		//3d stuff
		[Header("3D")]
		public GameObject prefab;
		public string name;
		public NpcType type;
		public int damage;
		public int hp;
		public int exp;
		public int movesPerTurn;
		public int turnsToMove;
		public int armor;
		public int attackSkill;
		public int defenseSkill;
		public bool canBeAttacked;

		public bool randomSpeech;
		public string[] speech;
		public ItemCategory giveItemCategory;
		/// <summary>
		/// -1 as the default item id marks no item configured. Npc.Init only reads this when
		/// giveItemCategory is not none.
		/// </summary>
		public int giveItemId = -1;
		public string doneSpeech;
		public string callbackText;
		public string callbackYes;
		public string callbackNo;
		public int callbackCost;
		public string callbackFreeText;
		/// <summary>
		/// Npc.Init gates on this only when it is above 0.
		/// </summary>
		public int questId;
		public int wantItemId = -1;
		public ItemCategory wantCat;
	}

	public TheNpc[] npcs;

}
