/*
 * Builds the player's storage as an inventory whose slot UI is created from a prefab under the
 * HUD's storage panel. The slots are flagged as storage, the save tag is set, and the slot list is
 * rebuilt empty before saved contents are loaded.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;

public class Storage : Inventory {

	protected override void Awake () {
		GameObject invGO = Instantiate (inventoryContainerPrefab);

		invGO.transform.SetParent (GameController.instance.hud.Storage.transform.GetChild (0), false);
		invGO.transform.SetAsFirstSibling ();
		actualSlots = invGO.GetComponentsInChildren<InventorySlotItem> ();
		foreach(InventorySlotItem s in actualSlots) {
			s.IsStorage = true;
		}
		tag = "storage";
		mySavePath = "save.es?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER&tag=" + tag;
		type = InventoryType.STORAGE;
		inventory = new List<InventorySlot> ();
		// Init runs before Load, so the loaded data lands in a list that already has its full
		// size.
		Init ();
		Load ();		
	}

	protected override void Init () {
		unlockedSlots = Definitions.kUnlockedSlots;
		inventory.Clear ();
		for (int i = 0; i < Definitions.kMaxInventorySlots; i++) {			
			// Slots at index unlockedSlots and above start locked.
			bool locked = i >= unlockedSlots;			
			inventory.Add (new InventorySlot (Definitions.kNoInventoryItem, locked, new InventoryItem ()));
		}	
	}

}
