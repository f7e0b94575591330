/*
 * Keeps a fixed-length list of item slots for the bag or for storage, plus the coins, the unpaid
 * amount and the equipped weapon, armor, accessory and arrow. Each model slot is mirrored by the
 * view at the same index in actualSlots, which is built from a prefab in Awake. Awake runs Init
 * and then Load; Start later sets loaded, and until then equip changes skip HUD refreshes and log
 * lines. Equipping is tracked by item references plus slot indices, and a cursed item blocks
 * normal removal. Equipped items can be packed into a text code and rebuilt from one.
 */
using System.Collections.Generic;
using UnityEngine;
using ES2Types;

public class Inventory : Savable {

	/// <summary>
	/// misc holds exactly two ints: index 0 is the coin total (Money) and index 1 the unpaid amount
	/// (NeedToPay); Init, Load and Save all touch both.
	/// </summary>
	private const int MISC_SIZE = 2;

	[SerializeField] protected GameObject inventoryContainerPrefab;
	protected int unlockedSlots;
	/// <summary>
	/// One entry per Definitions.kMaxInventorySlots; RefreshSlot(i) pairs entry i with
	/// actualSlots[i] by index.
	/// </summary>
	protected List<InventorySlot> inventory;
	/// <summary>
	/// -1 means no selection; GetSelectedItem, DiscardItem, EquipItem() and CurseItem(selectedSlot:
	/// true) index with it directly, so SelectedItem must be called first.
	/// </summary>
	protected int selectedItemSlot = -1;

	protected InventorySlotItem[] actualSlots;

	// misc inventory items
	private string miscSavePath;
	private int[] misc = new int[MISC_SIZE];
	protected InventoryType type;

	// equipped inventory items
	InventoryItem weapon;
	InventoryItem armor;
	InventoryItem accessory;

	/// <summary>
	/// -1 means nothing of that kind is equipped; the bool overloads of the Unequip methods test
	/// these indices, not the item references.
	/// </summary>
	int equippedWeaponSlot = -1;
	int equippedArmorSlot = -1;
	int equippedAccessorySlot = -1;

	/// <summary>
	/// While false, equip and unequip change state only, with no slot refresh, log line or player
	/// model update, so Load can re-equip saved items quietly.
	/// </summary>
	bool loaded = false;
	InventoryItem arrow;
	int equippedArrowSlot = -1;

	public bool isStoringItem;

	int oweShop = 0;

	/// <summary>
	/// Filled by GenerateCode and consumed, then cleared, by SubmitRescueRequest.
	/// </summary>
	string restoreCode = "";
	int restoreLevel = 0;
	string restoreName;
	int restoreFloor = 0;

	/// <summary>
	/// The slot views must exist and the save paths be set before Init builds the slots and Load
	/// overwrites them.
	/// </summary>
	protected virtual void Awake() {
		GameObject go = Instantiate(inventoryContainerPrefab);
		go.transform.SetParent (GameController.instance.hud.Inventory.transform.GetChild(0), false);
		go.transform.SetAsFirstSibling ();
		actualSlots = go.GetComponentsInChildren<InventorySlotItem>();

		type = InventoryType.INVENTORY;
		loaded = false;
		tag = "inventory";

		// The query string asks ES2 to encrypt the entry; the tag in the key keeps the slot list
		// apart from the misc array stored under its own tag.
		mySavePath = "save.es?encrypt=true&password=savable&tag=" + tag;
		miscSavePath = "save.es?encrypt=true&password=savable&tag=" + "inventory_misc";
		inventory = new List<InventorySlot> ();

		Init ();
		Load ();
	}

	void Start() {
		// Storage runs this Start too; its misc is never loaded, so only the bag shows the purse.
		if (type == InventoryType.INVENTORY)
			GameController.instance.hud.SetCoinText (misc [0].ToString ());
		loaded = true;
	}

	protected virtual void Init() {
		unlockedSlots = Definitions.kUnlockedSlots;
		inventory.Clear ();

		// Every slot starts empty; with, say, 6 unlocked of 20, slots 0–5 are open and 6–19 are
		// locked.
		for(int i = 0; i < Definitions.kMaxInventorySlots; i++) {
			bool locked = i >= unlockedSlots;
			inventory.Add (new InventorySlot (Definitions.kNoInventoryItem, locked, new InventoryItem()));
		}
		// Coins and debt are zeroed too, so Reset and a game-over Save also wipe money.
		misc [0] = 0;
		misc [1] = 0;
	}

	void OnDisable() {
		isStoringItem = false;
	}

	/// <summary>
	/// The code must be generated before Init, because Init empties the slots it reads.
	/// </summary>
	public void Reset(bool generateCode = false, int level = 0) {
		if (generateCode) {
			GenerateCode (level);
		}
		Init ();
		RefreshSlots ();
		GameController.instance.hud.SetCoinText (misc [0].ToString ());
		weapon = null;
		armor = null;
		accessory = null;
		arrow = null;

		equippedArmorSlot = -1;
		equippedAccessorySlot = -1;
		equippedWeaponSlot = -1;
		equippedArrowSlot = -1;
	}

	void GenerateCode(int level) {
		restoreCode = "";
		bool atLeastOneEquipped = false;

		// Each equipped item becomes "cat:id:level:charges:cursed:uniqueId:discovered:props|". For
		// example, a weapon of category 2, id 5, level 3, 0 charges, not cursed, uniqueId 77,
		// discovered, with one property of value 4, gives "2:5:3:0:0:77:1:4,|". Items that are not
		// weapons or armor, or that have no properties, end in ":-1".
		foreach (InventorySlot slot in inventory) {
			// Transform category, itemID, level, charges, cursed, uniqueID, discovered, 
			// ItemProp (if not null)
			if (slot.actualItem.categoryId != ItemCategory.none
				&& slot.actualItem.equipped) {
				atLeastOneEquipped = true;
				restoreCode += (int)slot.actualItem.categoryId;
				restoreCode += ":" + slot.actualItem.itemId;
				restoreCode += ":" + slot.actualItem.level;
				restoreCode += ":" + slot.actualItem.charges;
				restoreCode += ":" + (slot.actualItem.cursed ? "1" : "0");
				restoreCode += ":" + slot.actualItem.uniqueId;
				restoreCode += ":" + (slot.actualItem.discovered ? "1" : "0");
				if (slot.actualItem.IsWeapon() || slot.actualItem.IsArmor()) {
					if (slot.actualItem.itemProperties.Count > 0) {
						restoreCode += ":";
						foreach (ItemProperty ip in slot.actualItem.itemProperties) {
							restoreCode += (int)ip + ",";
						}
					} else {
						restoreCode += ":-1";
					}
				} else {
					restoreCode += ":-1";
				}

				restoreCode += "|";
			}
		}

		if (atLeastOneEquipped) {
			// Floors 0, 5 and 13 are moved up by one (0→1, 5→6, 13→14); every other floor is kept
			// as given.
			restoreFloor = (level == 0 || level == 5 || level == 13) ? level + 1 : level;
			restoreName = GameController.instance.player.name;
			restoreLevel = GameController.instance.player.Stats.Level;
			Debug.Log (restoreCode);
		}
	}

	public void SubmitRescueRequest() {
		// An empty code means nothing was captured since the last submit; clearing it afterwards
		// keeps the same request from being sent twice.
		if (restoreCode != "") {
			GameController.instance.quest.SubmitQuest (restoreCode, restoreFloor, restoreName, restoreLevel);
			restoreCode = "";
		}
	}

	/// <summary>
	/// Reverses GenerateCode. The trailing "|" yields an empty piece that the length check skips. A
	/// piece with fewer than 8 fields, an unparsable number, an unknown category or an out-of-range
	/// id is skipped silently.
	/// </summary>
	public void GenerateFromCode(string code) {
		string[] items = code.Split ('|');
		foreach (string item in items) {
			if (item.Length > 0) {
				string[] attributes = item.Split (':');
				// Transform category, itemID, level, charges, cursed, uniqueID, discovered, 
				// ItemProp (if not null)
				if (attributes.Length < 8) {
					continue;
				}
				int catValue, id, level, charges, uniqueId;
				if (!int.TryParse (attributes [0], out catValue)
				    || !int.TryParse (attributes [1], out id)
				    || !int.TryParse (attributes [2], out level)
				    || !int.TryParse (attributes [3], out charges)
				    || !int.TryParse (attributes [5], out uniqueId)) {
					continue;
				}
				if (!System.Enum.IsDefined (typeof(ItemCategory), catValue)) {
					continue;
				}
				ItemCategory cat = (ItemCategory)catValue;
				List<InventoryItem> itemList = InventoryItem.GetList (cat);
				if (itemList == null || id < 0 || id >= itemList.Count) {
					continue;
				}
				bool cursed = attributes[4] == "1";
				bool discovered = attributes[6] == "1";
				// A fresh item is built from the category template, and then the saved fields are
				// written over it.
				InventoryItem actual = new InventoryItem (itemList [id]);

				actual.level = level;
				actual.charges = charges;
				actual.cursed = cursed;
				actual.uniqueId = uniqueId;
				actual.discovered = discovered;

				// if not discovered, generate random title
				if (!discovered && actual.IsAccessory()) {
					actual.GenerateRandomTitle ();
				}

				// if there are properties, parse them
				if (attributes [7] != "-1") {
					// The trailing comma written by GenerateCode leaves an empty last string,
					// which the length test drops; unknown property values are also skipped.
					string[] props = attributes [7].Split (',');
					foreach (string prop in props) {
						int propValue;
						if (prop != null && prop.Length > 0
						    && int.TryParse (prop, out propValue)
						    && System.Enum.IsDefined (typeof(ItemProperty), propValue))
							actual.AddProperty ((ItemProperty)propValue);
					}
				}
				AddItem (actual);
			}
		}
	}

	public InventorySlot GetItem(int index) {
		return inventory [index];
	}

	public int NeedToPay {
		get {
			return misc [1];
		}
		set {
			misc [1] = value;
		}
	}

	public void AddMoney(int value) {
		misc [0] += value;
		GameController.instance.hud.SetCoinText (misc [0].ToString());

	}

	/// <summary>
	/// True when any non-empty slot holds an item with this uniqueId.
	/// </summary>
	public bool FindPet(int uniqueId) {
		foreach (InventorySlot slot in inventory) {
			if (slot.actualItem.categoryId != ItemCategory.none 
				&& slot.actualItem.uniqueId == uniqueId) {
				return true;
			}
		}
		return false;
	}

	public int Money {
		get {
			return misc [0];
		}
	}

	public void IdentifyAllItems() {
		foreach (InventorySlot slot in inventory) {
			if (slot.actualItem.categoryId != ItemCategory.none) {
				slot.actualItem.discovered = true;
			}
		}
		RefreshSlots ();
	}

	public void AllItemsPaidFor() {
		NeedToPay = 0;
		foreach (InventorySlot slot in inventory) {
			if (slot.actualItem.categoryId != ItemCategory.none) {
				slot.actualItem.needPay = false;
			}
		}
		RefreshSlots ();
	}

	/// <summary>
	/// Money never takes a slot: it is added to misc[0], and the method returns true. Arrows first
	/// merge into a matching slot. Anything else, or an arrow with no match, goes into the first
	/// empty unlocked slot, which bumps the loot score and adds the price to the debt when the item
	/// needs paying. The log line and the result report success or a full bag or storage.
	/// </summary>
	public bool AddItem(InventoryItem theItem) {
		bool successful = false;

		if (theItem.IsMoney ()) {
			AddMoney (theItem.value);
			GameController.instance.hud.AddToLog (Definitions.CoinText(theItem.value.ToString()) + " added to inventory.");
			return true;
		}

		if (theItem.IsArrow ()) {
			for (int i = 0; i < inventory.Count; i++) {
				InventorySlot slot = inventory [i];
				// A match is any misc-category slot with the same item id. The charges are summed
				// and capped; with a limit of 99, 90 + 20 becomes 99.
				if (slot.actualItem.categoryId == ItemCategory.misc
				   && slot.item == theItem.itemId) {
					// Same arrow. Just increase amount.
					slot.actualItem.charges += theItem.charges;
					if (slot.actualItem.charges > Definitions.kArrowLimit) {
						slot.actualItem.charges = Definitions.kArrowLimit;
					}
					successful = true;
                    RefreshSlot(i);
                    break;
				}
			}
		}

		if (!successful) {
			// none left, add item to new slot
			for (int i = 0; i < inventory.Count; i++) {
				InventorySlot slot = inventory [i];
				// Locked slots form a tail after the open ones: Init locks from unlockedSlots
				// upward and UnlockNewSlot unlocks in list order. The first locked slot therefore
				// means no free slot is left.
				if (slot.locked) {
					break;
				}
				if (slot.item == Definitions.kNoInventoryItem) {
					GameController.instance.scoreController.Loot += 1;
					slot.item = theItem.itemId;
					// The slot holds a new InventoryItem built from theItem, not theItem itself.
					slot.actualItem = new InventoryItem (theItem);
					successful = true;
					if (theItem.needPay) {
						NeedToPay += theItem.Price;
					}
					RefreshSlot (i);
					break;
				}
			}
		}

		if (successful) {
			string msg = theItem.CTitle + " added to inventory.";
			if (type == InventoryType.STORAGE) {
				msg = theItem.CTitle + " added to storage.";
			}
			GameController.instance.hud.AddToLog (msg);
		} else {
			string msg = "Your inventory is full!";
			if (type == InventoryType.STORAGE) {
				msg = "Your storage is full!";
			}
			GameController.instance.hud.AddToLog (msg);
		}

		return successful;
	}

	public bool RangeItemInUse {
		get {
			return GetSelectedItem.SwipeAttack();
		}
	}

	/// <summary>
	/// Selecting the arrow slot lets the later GetSelectedItem and DiscardItem calls act on the
	/// arrows while the HUD waits for a swipe.
	/// </summary>
	public void UseArrow() {
		if (equippedArrowSlot > -1) {
			SelectedItem (equippedArrowSlot);
			GameController.instance.ItemInUse ();
			string text = "Swipe direction to use.";
			GameController.instance.hud.ShowTargeting (true);
			GameController.instance.hud.SetTargetingText (text);

		} else {
			GameController.instance.hud.AddToLog ("Equip some arrows!");
		}
	}

	public InventoryItem GetSelectedItem {
		get {
			return inventory [selectedItemSlot].actualItem;
		}
	}

	/// <summary>
	/// An itemId of -1 marks an empty item, so these getters return null both for no reference and
	/// for an empty one.
	/// </summary>
	public InventoryItem Weapon {
		get {
			if (weapon != null && weapon.itemId > -1)
				return weapon;
			return null;
		}
	}

	public InventoryItem Armor {
		get {
			if (armor != null && armor.itemId > -1)
				return armor;
			return null;
		}
	}

	public InventoryItem Accessory {
		get {
			if (accessory != null && accessory.itemId > -1)
				return accessory;
			return null;
		}
	}

	public void SelectedItem(int inventorySlot) {
		selectedItemSlot = inventorySlot;
	}

	/// <summary>
	/// Only weapons can be upgraded; on success the slot is redrawn, the selection is cleared and
	/// the inventory panel closes.
	/// </summary>
	public bool UpgradeSelectedItem() {
		if (GetSelectedItem != null && GetSelectedItem.IsWeapon()) {
			if (GetSelectedItem.UpgradeItem()) {
				RefreshSlot (selectedItemSlot);
				UnselectItem ();
				GameController.instance.hud.ShowInventory (false);
				return true;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}

	public void UnselectItem() {
		selectedItemSlot = -1;
	}

	/// <summary>
	/// With trash false, magic balls and arrows spend one charge instead of being removed. Magic
	/// balls always stay, and arrows stay while charges remain: 3 becomes 2 and the slot stays,
	/// while 1 becomes 0 and the arrows are force-unequipped and the slot cleared. With trash true,
	/// the charges are not touched and the slot is always cleared, unless unequipping fails.
	/// </summary>
	public void DiscardItem(bool trash = false) {
		InventoryItem item = inventory [selectedItemSlot].actualItem;

		if (!trash) {
			if (item.IsMagicBall () || item.IsArrow ()) {
				if (item.charges > 0) {
					item.charges -= 1;
				}
				if (item.IsMagicBall () || (item.IsArrow () && item.charges > 0)) {
					RefreshSlot (selectedItemSlot);
					UnselectItem ();
					GameController.instance.HideItemOverlayAndResume ();
					return;
				} else {
					UnequipArrow (true);
				}
			}
		}

		// Fails for a cursed equipped item, which then stays in its slot.
		if (!UnequipItem (item)) {
			Debug.Log ("CANT REMOVE THIS SHIT");
			return;
		}

		inventory [selectedItemSlot].item = Definitions.kNoInventoryItem;
		inventory [selectedItemSlot].actualItem = new InventoryItem ();

		RefreshSlot (selectedItemSlot);
		UnselectItem ();
		GameController.instance.HideItemOverlayAndResume ();
	}

	public void SellItem() {
		DiscardItem (true);
	}

	/// <summary>
	/// Unlocks locked slots in list order until slots of them have been opened or the list ends;
	/// for example, 2 opens the first two locked slots.
	/// </summary>
	public void UnlockNewSlot(int slots) {
		int newlyUnlockedSlots = 0;
		// check if there are slots left to unlock
		if (unlockedSlots < Definitions.kMaxInventorySlots) {
			foreach (InventorySlot slot in inventory) {
				if (slot.locked) {
					slot.locked = false;
					newlyUnlockedSlots += 1;
				}
				if (newlyUnlockedSlots == slots) {
					break;
				}
			}
			RefreshSlots ();
		}
	}

	private void RefreshSlot(int slotNumber) {
		actualSlots [slotNumber].LoadItem (inventory [slotNumber]);
	}

	private void RefreshSlots() {
		foreach(InventorySlotItem slot in actualSlots) {
			slot.LoadItem (null);
		}
	}

	/// <summary>
	/// Picks a random food slot that is not already rotten, marks it with rottenFood and prefixes
	/// its title with "Rotten "; returns false when there is no such food.
	/// </summary>
	public bool RotItem() {
		InventorySlot food = GetFoodItem(true);
		if (food != null) {
			food.actualItem.AddProperty (ItemProperty.rottenFood);
			GameController.instance.hud.AddToLog (food.actualItem.CTitle + " was rotten!");
			food.actualItem.title = "Rotten " + food.actualItem.title;
			RefreshSlot (inventory.IndexOf (food));
			return true;
		}
		return false;
	}

	/// <summary>
	/// With selectedSlot false, a random non-empty slot is picked, equipped ones included; curse
	/// false lifts the curse instead.
	/// </summary>
	public bool CurseItem(bool curse = true, bool selectedSlot = false) {
		InventorySlot rando;
		if(!selectedSlot)
			rando = GetRandomUnequippedSlot (true);
		else
			rando = inventory [selectedItemSlot];
		
		if (rando != null) {
			rando.actualItem.cursed = curse;
			if (curse) {
				GameController.instance.hud.AddToLog (rando.actualItem.CTitle + " was cursed!");
			} else {
				GameController.instance.hud.AddToLog (rando.actualItem.CTitle + "'s curse has been removed!");
			}
			RefreshSlot (inventory.IndexOf (rando));
			return true;
		}
		return false;
	}

	/// <summary>
	/// The equipped weapon and then the armor each get one rust attempt; only a successful rust
	/// redraws that slot, and both outcomes are logged.
	/// </summary>
	public void RustIt() {
		if (weapon != null && weapon.itemId > -1) {
			if (weapon.Rust ()) {
				GameController.instance.hud.AddToLog (weapon.CTitle + " has been rusted!");
				actualSlots [equippedWeaponSlot].Refresh ();
			} else {
				GameController.instance.hud.AddToLog (weapon.CTitle + " did not rust!");
			}
		}
		if (armor != null && armor.itemId > -1) {
			if (armor.Rust ()) {
				GameController.instance.hud.AddToLog (armor.CTitle + " has been rusted!");
				actualSlots [equippedArmorSlot].Refresh ();
			} else {
				GameController.instance.hud.AddToLog (armor.CTitle + " did not rust!");
			}
		}
	}

	/// <summary>
	/// Steal prevention on the armor or the accessory blocks the theft. Otherwise a random
	/// unequipped item is copied, its slot is selected and cleared with DiscardItem(true), and the
	/// copy is returned.
	/// </summary>
	public InventoryItem StealItem() {
		if ((armor != null && armor.StealPrevention()) || (Accessory != null && accessory.StealPrevention())) {
			GameController.instance.hud.AddToLog ("Nothing was stolen!");
			return null;
		}
		InventorySlot rando = GetRandomUnequippedSlot ();
		if (rando != null) {
			InventoryItem item = new InventoryItem (rando.actualItem);
			selectedItemSlot = inventory.IndexOf (rando);
			DiscardItem (true);
			GameController.instance.hud.AddToLog (item.CTitle + " was stolen!");
			return item;
		}
		return null;
	}

	InventorySlot GetFoodItem(bool notRottenOnly = false) {
		// Filtering a copy of the list first means the retry loops below only draw valid
		// candidates and end on the first pick; null comes back when there are none.
		List<InventorySlot> ins = new List<InventorySlot> (inventory);
		foreach (InventorySlot slot in inventory) {
			if (slot.item == Definitions.kNoInventoryItem ||
				(!slot.actualItem.IsFood () 
				|| (notRottenOnly && slot.actualItem.IsRotten()) || slot.actualItem.itemId == -1)) {
				ins.Remove (slot);
			}
		}
		
		if (ins.Count <= 0) {
			return null;
		}
		InventorySlot rando = null;

		do {
			do {
				rando = ins [Random.Range (0, ins.Count)];
			} while (rando.item == Definitions.kNoInventoryItem
				|| !rando.actualItem.IsFood());

		} while (notRottenOnly && rando.actualItem.IsRotten());
		
		return rando;
	}

	/// <summary>
	/// allItems true lets equipped items be picked as well; empty slots and itemId -1 are always
	/// excluded.
	/// </summary>
	InventorySlot GetRandomUnequippedSlot(bool allItems = false) {
		List<InventorySlot> ins = new List<InventorySlot> (inventory);
		foreach (InventorySlot slot in inventory) {
			if (slot.item == Definitions.kNoInventoryItem ||
				((!allItems && slot.actualItem.equipped) || slot.actualItem.itemId == -1)) {
				ins.Remove (slot);
			}
		}
		if (ins.Count <= 0) {
			return null;
		}
		InventorySlot rando = null;

		do {
			do {
				rando = ins [Random.Range (0, ins.Count)];
			}  while (rando.item == Definitions.kNoInventoryItem);
		} while (!allItems && rando.actualItem.equipped);

		return rando;
	}


	/// <summary>
	/// When a save exists, its first kMaxInventorySlots entries replace the slots. Each saved item
	/// that is flagged as equipped goes through EquipItem again to rebuild the equipment references
	/// and slot indices; loaded is still false here, so the HUD is left alone. Coins and debt are
	/// read only for the bag.
	/// </summary>
	override protected void Load() {
		base.Load ();
		List<InventorySlot> _inventoryList;
		int[] _miscList;

		if (ES2.Exists (mySavePath)) {
			_inventoryList = ES2.LoadList<InventorySlot> (mySavePath);
			for (int i = 0; i < Definitions.kMaxInventorySlots; i++) {
				inventory [i].item = _inventoryList [i].item;
				inventory [i].locked = _inventoryList [i].locked;

				inventory [i].actualItem = new InventoryItem (_inventoryList [i].actualItem);

				if(inventory[i].actualItem.equipped) {
					EquipItem (inventory [i].actualItem, i);
				}
			}
		}

		if (type == InventoryType.INVENTORY && ES2.Exists (miscSavePath)) {
			_miscList = ES2.LoadArray<int> (miscSavePath);
			misc [0] = _miscList [0];
			misc [1] = _miscList [1];
		}
	}

	/// <summary>
	/// On game over, the bag is reset by Init before writing, so an empty bag with no money is
	/// saved; storage is saved as it is.
	/// </summary>
	public override void Save() {
		base.Save ();
		if (type == InventoryType.INVENTORY) {
			if (GameController.instance.IsGameOver ()) {
				Init ();
			}
		}

		ES2.Save<InventorySlot> (inventory, mySavePath);
		if (type == InventoryType.INVENTORY) {
			ES2.Save<int> (misc, miscSavePath);
		}
	}

	/// <summary>
	/// With no arguments, the selected slot is used. The item is sent to the handler for its kind,
	/// and anything that is not a weapon, armor, accessory or arrow returns false. The player model
	/// is updated only once loaded is set.
	/// </summary>
	public bool EquipItem(InventoryItem item = null, int slot = -1)
	{
		if (item == null) {
			item = inventory [selectedItemSlot].actualItem;
			slot = selectedItemSlot;
		}

		if (item == null || slot == -1 || item.itemId == -1) {
			Debug.Log ("FAIL TO EQUIP");
			return false;
		}

		bool successful = false;
		if (item.IsWeapon()) {
			successful = EquipWeapon (item, slot);
			if (loaded)
				GameController.instance.player.ShowWeapon ();
		} else if (item.IsArmor ()) {
			successful = EquipArmor (item, slot);
			if (loaded)
				GameController.instance.player.ShowShield ();
		} else if (item.IsAccessory ()) {
			successful = EquipAccessory (item, slot);
		} else if(item.IsArrow()) {
			successful = EquipArrow(item, slot);
		}

		return successful;
	}

	/// <summary>
	/// force true ignores curses, so every kind is cleared.
	/// </summary>
	public void ForceUnequipAll() {
		UnequipWeapon (true);
		UnequipArmor (true);
		UnequipAccessory (true);
		UnequipArrow (true);
		GameController.instance.player.ShowWeapon ();
		GameController.instance.player.ShowShield ();
	}

	/// <summary>
	/// Items that are none of the four equipment kinds return true at once, so DiscardItem can
	/// remove them freely.
	/// </summary>
	public bool UnequipItem(InventoryItem item)
	{
		bool successful = false;
		if (!item.IsArmor () && !item.IsWeapon () && !item.IsAccessory () && !item.IsArrow()) {
			return true;
		}
		if (item.IsEquipable ()) {
			if (item.IsWeapon ()) {
				successful = UnequipWeapon (item);
				if (loaded)
					GameController.instance.player.ShowWeapon ();
			} else if (item.IsArmor ()) {
				successful = UnequipArmor (item);
				if (loaded)
					GameController.instance.player.ShowShield ();
			} else if (item.IsAccessory ()) {
				successful = UnequipAccessory (item);
			} else if(item.IsArrow()) {
				successful = UnequipArrow(item);
			}
		}
		return successful;
	}

	/// <summary>
	/// Returns true when the item is not the equipped weapon, since there is nothing to do; returns
	/// false only when it is equipped and cursed.
	/// </summary>
	private bool UnequipWeapon(InventoryItem item)
	{
		if (weapon == item) {
			if (weapon.cursed) {
				GameController.instance.hud.AddToLog (item.CTitle + " is cursed!");
				return false;
			}
			weapon.equipped = false;
			if (loaded) {
				actualSlots [equippedWeaponSlot].Refresh ();
				GameController.instance.hud.AddToLog (item.CTitle + " unequipped.");
			}
			weapon = null;
			equippedWeaponSlot = -1;
			return true;
		}
		return true;
	}

	/// <summary>
	/// Acts on whatever is equipped: it returns false when nothing is equipped, or when the item is
	/// cursed and force is false.
	/// </summary>
	private bool UnequipWeapon(bool force = false)
	{
		if (equippedWeaponSlot >= 0) {
			if (weapon.cursed && !force) {
				GameController.instance.hud.AddToLog (weapon.CTitle + " is cursed!");
				return false;
			}
			weapon.equipped = false;
			if (loaded) {
				actualSlots [equippedWeaponSlot].Refresh ();
				GameController.instance.hud.AddToLog (weapon.CTitle + " unequipped.");
			}
			weapon = null;
			equippedWeaponSlot = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Choosing the equipped weapon again toggles it off. Choosing another weapon first unequips
	/// the current one and aborts if that one is cursed. Equipping also marks the item discovered.
	/// </summary>
	private bool EquipWeapon(InventoryItem item, int slot)
	{
		if (equippedWeaponSlot >= 0) {
			if (item == weapon) {
				return UnequipWeapon (item);
			} else {
				if (!UnequipWeapon (false)) {
					return false;
				}
			}
		}
		
		equippedWeaponSlot = slot;
		inventory [slot].actualItem.equipped = true;
		item.discovered = true;
		weapon = item;
		if (loaded) {
			actualSlots [slot].Refresh ();
			GameController.instance.hud.AddToLog (item.CTitle + " equipped.");
		}
		return true;
	}

	private bool UnequipArmor(InventoryItem item)
	{
		if (armor == item) {
			if (armor.cursed) {
				GameController.instance.hud.AddToLog (item.CTitle + " is cursed!");
				return false;
			}
			armor.equipped = false;
			if (loaded) {
				actualSlots[equippedArmorSlot].Refresh ();
				GameController.instance.hud.AddToLog (item.CTitle + " unequipped.");
			}
			armor = null;
			equippedArmorSlot = -1;
			return true;
		}
		return true;
	}

	private bool UnequipArmor(bool force = false)
	{
		if (equippedArmorSlot >= 0) {
			if (armor.cursed && !force) {
				GameController.instance.hud.AddToLog (armor.CTitle + " is cursed!");
				return false;
			}
			armor.equipped = false;
			if (loaded) {
				actualSlots[equippedArmorSlot].Refresh ();
				GameController.instance.hud.AddToLog (armor.CTitle + " unequipped.");
			}
			armor = null;
			equippedArmorSlot = -1;
			return true;
		}
		return false;
	}

	private bool EquipArmor(InventoryItem item, int slot)
	{
		if (equippedArmorSlot >= 0) {
			if (item == armor) {
				return UnequipArmor (item);
			} else {
				if (!UnequipArmor (false)) {
					return false;
				}
			}
		}
		
		equippedArmorSlot = slot;
		inventory [slot].actualItem.equipped = true;
		item.discovered = true;
		armor = item;
		if (loaded) {
			actualSlots [slot].Refresh ();
			GameController.instance.hud.AddToLog (item.CTitle + " equipped.");
		}
		return true;
	}

	private bool UnequipAccessory(InventoryItem item)
	{
		if (accessory == item) {
			if (accessory.cursed) {
				GameController.instance.hud.AddToLog (item.CTitle + " is cursed!");
				return false;
			}
			accessory.equipped = false;
			if (loaded) {
				actualSlots [equippedAccessorySlot].Refresh ();
				GameController.instance.hud.AddToLog (item.CTitle + " unequipped.");
			}
			accessory = null;
			equippedAccessorySlot = -1;
			return true;
		}
		return true;
	}

	private bool UnequipAccessory(bool force = false)
	{
		if (equippedAccessorySlot >= 0) {
			if (accessory.cursed && !force) {
				GameController.instance.hud.AddToLog (accessory.CTitle + " is cursed!");
				return false;
			}
			accessory.equipped = false;
			if (loaded) {
				actualSlots [equippedAccessorySlot].Refresh ();
				GameController.instance.hud.AddToLog (accessory.CTitle + " unequipped.");
			}
			accessory = null;
			equippedAccessorySlot = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same flow as the other kinds, except that equipping an accessory leaves discovered
	/// unchanged.
	/// </summary>
	private bool EquipAccessory(InventoryItem item, int slot)
	{
		if (equippedAccessorySlot >= 0) {
			if (item == accessory) {
				return UnequipAccessory (item);
			} else {
				if (!UnequipAccessory (false)) {
					return false;
				}
			}
		}
		
		equippedAccessorySlot = slot;
		inventory [slot].actualItem.equipped = true;
		accessory = item;
		if (loaded) {
			actualSlots [slot].Refresh ();
			GameController.instance.hud.AddToLog (item.CTitle + " equipped.");
		}
		return true;
	}

	private bool UnequipArrow(InventoryItem item)
	{
		if (arrow == item) {
			if (arrow.cursed) {
				GameController.instance.hud.AddToLog (item.CTitle + " is cursed!");
				return false;
			}
			arrow.equipped = false;
			if (loaded) {
				actualSlots [equippedArrowSlot].Refresh ();
				GameController.instance.hud.AddToLog (item.CTitle + " unequipped.");
			}
			arrow = null;
			equippedArrowSlot = -1;
			return true;
		}
		return true;
	}

	private bool UnequipArrow(bool force = false)
	{
		if (equippedArrowSlot >= 0) {
			if (arrow.cursed && !force) {
				GameController.instance.hud.AddToLog (arrow.CTitle + " is cursed!");
				return false;
			}
			arrow.equipped = false;
			if (loaded) {
				actualSlots [equippedArrowSlot].Refresh ();
				GameController.instance.hud.AddToLog (arrow.CTitle + " unequipped.");
			}
			arrow = null;
			equippedArrowSlot = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Choosing the equipped arrows again unequips them; other arrows replace them unless the
	/// current ones are cursed.
	/// </summary>
	private bool EquipArrow(InventoryItem item, int slot)
	{
		if (equippedArrowSlot >= 0) {
			if (item == arrow) {
				return UnequipArrow (item);
			} else {
				if (!UnequipArrow (false)) {
					return false;
				}
			}
		}

		equippedArrowSlot = slot;
		inventory [slot].actualItem.equipped = true;
		item.discovered = true;
		arrow = item;
		if (loaded) {
			actualSlots [slot].Refresh ();
			GameController.instance.hud.AddToLog (item.CTitle + " equipped.");
		}
		return true;
	}

	/// <summary>
	/// Shows this container's panel and hides the other one; isStoringItem ends up true only when
	/// the bag panel is shown.
	/// </summary>
	public void SwitchTo() {
		if (type == InventoryType.STORAGE) {
			GameController.instance.hud.ShowInventory (false, 1000f);
			GameController.instance.hud.ShowStorage (true, 1000f);
			isStoringItem = false;
		} else {
			GameController.instance.hud.ShowStorage (false, 1000f);
			GameController.instance.hud.ShowInventory (true, 1000f);
			isStoringItem = true;
		}
	}
}

/// <summary>
/// INVENTORY shows the coins on the HUD and saves misc; STORAGE skips both and changes the log
/// wording.
/// </summary>
public enum InventoryType {
	INVENTORY,
	STORAGE
}
