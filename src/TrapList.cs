/*
 * Lists the trap definitions, each with its type, icon and effect. Trap reads an entry by casting
 * its TrapType to an index.
 */
using UnityEngine;

public class TrapList : MonoBehaviour {

	/// <summary>
	/// Entries must follow the TrapType order, because Trap indexes this array by type.
	/// </summary>
	public TheTrap[] traps;	
	
	[System.Serializable]
	public class TheTrap {
		public TrapType type;
		public Sprite icon;
		public EffectsManager.Effect effectType;
	}
}
