/*
 * Fills and shows one shared item panel for several contexts: inventory slots, storage, shops,
 * floor pickups, gem offers and pet details. Each Show method writes the icon and text, mostly
 * through SetInfo, then switches which groups of the actions buttons are visible, and finally asks
 * the HUD to open the panel. The button handlers (UseItem, DropItem, StoreItem, Pickup and the
 * rest) later read the item, slot and pickup recorded by the Show methods, so each handler acts on
 * whatever was shown last.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemInfoBoxController : MonoBehaviour {
    #region Fields
    [SerializeField]
    private Image icon;
    [SerializeField]
    private TextMeshProUGUI itemName;
    [SerializeField]
    private TextMeshProUGUI itemDesc;
    [SerializeField]
    private TextMeshProUGUI itemStat;
    [SerializeField]
    private TextMeshProUGUI useButtonText;
    /// <summary>
    /// Button objects by index: 0 to 2 form the normal set, 3 shows when storing from the
    /// inventory, 4 shows when viewing an item from storage, 5 and 6 form the buy set, 7 is the
    /// relabelled callback button, and 8 is the pickup button.
    /// </summary>
    [SerializeField]
    private GameObject[] actions;
    /// <summary>
    /// Parent whose children 0 to 16 are attribute badges that ShowAttributes toggles by index, so
    /// their order in the hierarchy must match that method.
    /// </summary>
    [SerializeField]
    private GameObject attributes;

    /// <summary>
    /// Set by ShowInfoBox. inventorySlot is an inventory index for most handlers, but WithdrawItem
    /// uses it as a storage index.
    /// </summary>
    private InventoryItem item;
    private int inventorySlot;
    /// <summary>
    /// Invoked by Callback. It is set through SetCallback and must be set before the callback
    /// button is pressed, since invoking a null delegate throws.
    /// </summary>
    private System.Action callback;
    private Item pickupItem;
    #endregion

    #region Methods
    public void ShowInfoBoxShop(Item item, InventoryItem invItem, System.Action callback) {
        SetInfo(invItem);
        ShowNormal(false);
        ShowStorage(false);
        ShowBuySell(true);
        ShowCallback(false);
        ShowShopPickup(false);

        // Clearing first stops handlers from earlier items firing too when the same button is
        // reused for this item.
        actions[5].GetComponent<Button>().onClick.RemoveAllListeners();
        actions[5].GetComponent<Button>().onClick.AddListener(() => { BuyItem(item, invItem); });
        actions[5].GetComponentInChildren<TextMeshProUGUI>(true).text = "Buy - " + invItem.Price;

        GameController.instance.hud.ShowItemInfoBox(true);
    }

    /// <summary>
    /// The cost appears only in the button label; the callback passed in decides what the purchase
    /// actually does.
    /// </summary>
    public void ShowGemItem(InventoryItem item, System.Action callback, int cost) {
        SetInfo(item);
        ShowNormal(false);
        ShowStorage(false);
        ShowBuySell(false);
        ShowCallback(true, "I want it! - " + cost + " Gems!");
        SetCallback(callback);
        ShowShopPickup(false);

        GameController.instance.hud.ShowItemInfoBox(true);
    }

    public void BuyItem(Item item, InventoryItem invItem) {
        // Money is taken only after AddItem succeeds, so a rejected add costs nothing. For
        // example, with 50 coins and a price of 30, the item is added and 20 coins remain. With 20
        // coins, only the log message appears.
        if (GameController.instance.inventory.Money >= invItem.Price) {
            if (GameController.instance.inventory.AddItem(invItem)) {
                GameController.instance.inventory.AddMoney(-invItem.Price);
                GameController.instance.hud.ShowItemInfoBox(false);
                item.Buy();
            }
        } else { GameController.instance.hud.AddToLog("Not enough coins!"); }
    }

    public void ShowFloorItem() {
        Player player = GameController.instance.player;
        // Reads the item on the player's own tile. Passing false to ShowPickupInfoBox leaves the
        // price off the button label.
        Item item = GameController.instance.gridHelper.NodeAtCoordinates(player.currentX, player.currentY).tileObject.GetComponent<Item>();
        ShowPickupInfoBox(item, false);

        GameController.instance.hud.ShowItemInfoBox(true);
    }

    /// <summary>
    /// Removes the buy handler, so a later press cannot buy the item that was on display.
    /// </summary>
    public void CancelPurchase() {
        actions[5].GetComponent<Button>().onClick.RemoveAllListeners();
        GameController.instance.hud.ShowItemInfoBox(false);
    }

    public void ShowPetInfo(Unit pet) {
        icon.gameObject.SetActive(false);
        itemName.text = pet.CName;
        itemDesc.text = "HP: " + pet.Stats.HP + "/" + pet.Stats.MaxHP + "\nEXP: " + pet.Stats.Exp + "/" + pet.Stats.MaxExp + "\n";
        itemStat.text = "LEVEL: " + pet.Stats.Level;
        // Passing null is valid only with forceHide set, because forceHide makes every read of the
        // item's discovered flag and properties short-circuit.
        ShowAttributes(null, true);

        ShowNormal(false);
        ShowStorage(false);
        ShowBuySell(false);
        ShowCallback(false);
        ShowShopPickup(false);

        GameController.instance.hud.ShowItemInfoBox(true);
    }

    private void SetInfo(InventoryItem item) {
        icon.gameObject.SetActive(true);
        icon.sprite = item.itemIcon;
        itemName.text = item.Title;
        itemDesc.text = item.Description;
        // Only one stat line is shown: armor, weapon, magic ball and arrow are checked in that
        // order, and any other kind clears the line. For armor and weapons, Level is joined as
        // text after value, not added to it.
        if (item.IsArmor()) { itemStat.text = "Defense: " + item.value + item.Level; } else if (item.IsWeapon()) { itemStat.text = "Attack: " + item.value + item.Level; } else if (item.IsMagicBall()) { itemStat.text = "Charges: " + item.charges; } else if (item.IsArrow()) { itemStat.text = "Arrows: " + item.charges; } else itemStat.text = string.Empty;

        ShowAttributes(item);
    }

    private void ShowAttributes(InventoryItem item, bool forceHide = false) {
        // Undiscovered items and accessories hide every property badge, so their properties are
        // not revealed.
        bool clearAttr = forceHide || !item.discovered || item.IsAccessory();

        attributes.transform.GetChild(0).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.undead));
        attributes.transform.GetChild(1).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.lifeleech));
        attributes.transform.GetChild(2).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.stun));
        attributes.transform.GetChild(3).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.halveHungerSpeed));

        attributes.transform.GetChild(4).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.doubleHungerSpeed));
        attributes.transform.GetChild(5).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.antiRust));
        attributes.transform.GetChild(6).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.thiefProtect));
        attributes.transform.GetChild(7).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.evasion));

        attributes.transform.GetChild(8).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.accuracy));
        attributes.transform.GetChild(9).gameObject.SetActive(clearAttr ? false : item.cursed);
        // This badge ignores clearAttr and shows exactly when the item has not been discovered
        // yet.
        attributes.transform.GetChild(10).gameObject.SetActive(!forceHide && !item.discovered);
        attributes.transform.GetChild(11).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.antiAir));

        attributes.transform.GetChild(12).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.plantKiller));
        attributes.transform.GetChild(13).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.bugKiller));
        attributes.transform.GetChild(14).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.mankiller));

        attributes.transform.GetChild(15).gameObject.SetActive(clearAttr ? false : item.discovered && item.IsAccessory());
        attributes.transform.GetChild(16).gameObject.SetActive(clearAttr ? false : item.ContainsProperty(ItemProperty.mirror));
    }

    public void ShowPickupInfoBox(Item item, bool shop = true) {
        SetInfo(item.ActualItem);
        ShowNormal(false);
        ShowStorage(false);
        ShowBuySell(false);
        ShowCallback(false);
        ShowShopPickup(true);

        // Remembered for Pickup, which acts on the last item shown here.
        pickupItem = item;
        string btnText = "GET";
        if (shop) {
            // The price is formatted by Definitions.CoinText and shown only in shop mode; floor
            // items read just GET.
            btnText = "GET - " + Definitions.CoinText(item.ActualItem.Price.ToString());
        }
        actions[8].GetComponentInChildren<TextMeshProUGUI>(true).text = btnText;

        GameController.instance.hud.ShowItemInfoBox(true);
    }

    public void Pickup() {
        // The panel closes and the turn ends only when LootItem reports success. On failure the
        // panel stays open and no turn passes.
        if (pickupItem.LootItem(false)) {
            pickupItem = null;
            GameController.instance.hud.ShowItemInfoBox(false);
            GameController.instance.turnController.EndTurn();
            GameController.instance.hud.ShowPickUpInfo(false);
        }
    }

    public void ShowInfoBox(int inventorySlot, InventoryItem item, bool fromStorage = false) {
        SetInfo(item);
        this.item = item;
        this.inventorySlot = inventorySlot;

        // The label reads the equipped flag from the slot's own entry in the inventory, not from
        // the item argument.
        if (item.IsEquipable()) {
            if (GameController.instance.inventory.GetItem(inventorySlot).actualItem.equipped) {
                useButtonText.text = "Unequip";
            } else {
                useButtonText.text = "Equip";
            }
        } else {
            useButtonText.text = "Use";
        }

        // Modes are checked in priority order: a storage view first, then storing from the
        // inventory, then blacksmithing, hatching and curse removal, and finally the normal button
        // set. The three middle modes share the callback button with different labels.
        if (fromStorage) {
            ShowNormal(false);
            ShowStorage(true);
            ShowBuySell(false);
            ShowCallback(false);
            ShowShopPickup(false);
        } else if (GameController.instance.inventory.isStoringItem) {
            ShowNormal(false);
            ShowStorage(true, true);
            ShowBuySell(false);
            ShowCallback(false);
            ShowShopPickup(false);
        } else if (GameController.instance.IsBlackSmithing()) {
            ShowNormal(false);
            ShowStorage(false);
            ShowBuySell(false);
            ShowCallback(true, "Upgrade");
            ShowShopPickup(false);
        } else if (GameController.instance.IsHatchingEgg()) {
            ShowNormal(false);
            ShowStorage(false);
            ShowBuySell(false);
            ShowCallback(true, "Hatch this!");
            ShowShopPickup(false);
        } else if (GameController.instance.IsRemoveCursing()) {
            ShowNormal(false);
            ShowStorage(false);
            ShowBuySell(false);
            ShowCallback(true, "Lift the curse!");
            ShowShopPickup(false);
        } else {
            ShowNormal(true);
            ShowStorage(false);
            ShowBuySell(false);
            ShowCallback(false);
            ShowShopPickup(false);
        }

        GameController.instance.hud.ShowItemInfoBox(true);
    }

    public void SetCallback(System.Action callback) { this.callback = callback; }

    public void Callback() {
        // Selecting the slot first lets the callback act on this item through the inventory's
        // selection.
        GameController.instance.inventory.SelectedItem(inventorySlot);
        GameController.instance.hud.ShowItemInfoBox(false);
        callback();
    }

    private void ShowNormal(bool show) {
        actions[0].SetActive(show);
        actions[1].SetActive(show);
        actions[2].SetActive(show);
    }

    private void ShowStorage(bool show, bool isInv = false) {
        if (show) {
            actions[3].SetActive(isInv);
            actions[4].SetActive(!isInv);
        } else {
            actions[3].SetActive(false);
            actions[4].SetActive(false);
        }
    }

    private void ShowBuySell(bool show) {
        actions[5].SetActive(show);
        actions[6].SetActive(show);
    }

    private void ShowCallback(bool show, string label = "") {
        actions[7].SetActive(show);
        // An empty label keeps the previous text, so hiding the button with ShowCallback(false)
        // does not wipe it.
        if (label != string.Empty) {
            actions[7].GetComponentInChildren<TextMeshProUGUI>(true).text = label;
        }
    }

    private void ShowShopPickup(bool show) {
        actions[8].SetActive(show);
    }

    public void DropItem() {
        if (item.Droppable()) {
            GameController.instance.hud.ShowItemInfoBox(false);
            GameController.instance.inventory.SelectedItem(inventorySlot);
            // The slot is selected first because ThrowItem receives only an offset and a flag, not
            // the item.
            GameController.instance.player.ThrowItem(0, 0, false);
        } else Debug.Log("CANT DROP ITEM");
    }

    public void ThrowItem() {
        if (item.Droppable()) {
            GameController.instance.hud.ShowItemInfoBox(false);
            GameController.instance.hud.ShowInventory(false);
            // The prompt asks for a swipe. InputManager sends swipes to Player.ThrowItem while
            // GameController reports IsThrowingItem.
            GameController.instance.ThrowingItem();
            GameController.instance.inventory.SelectedItem(inventorySlot);
            string targetingText = "Swipe direction to throw item.";
            GameController.instance.hud.ShowTargeting(true);
            GameController.instance.hud.SetTargetingText(targetingText);
        } else Debug.Log("CANT DROP ITEM");
    }

    public void UseItem() {
        GameController.instance.hud.ShowItemInfoBox(false);
        // An empty magic ball is refused before the slot is selected, so the selection and the
        // turn are left unchanged.
        if (item.IsMagicBall() && item.charges <= 0) {
            GameController.instance.hud.AddToLog(item.CTitle + " is out of charges!");
            return;
        }
        GameController.instance.inventory.SelectedItem(inventorySlot);

        if (item.IsEquipable()) {

            // Equipable items toggle on the slot just selected and end the turn only if EquipItem
            // succeeds. They never reach the targeting code below.
            bool equip = GameController.instance.inventory.EquipItem(null, -1);

            if (equip) { GameController.instance.turnController.EndTurn(); }
            return;
        } else {
            GameController.instance.hud.AddToLog("Using " + item.CTitle);
            GameController.instance.ItemInUse();
        }

        if (item.IsUseOnSelf()) {
            GameController.instance.player.UseItem();

        } else {
            string targetingText = "Select target to use.";

            // Items used on another item keep the inventory open so one can be chosen. All others
            // close it, and swipe-attack items ask for a direction instead of a target.
            if (item.UseOnItem()) { targetingText = "Select item to use on."; } else {
                GameController.instance.hud.ShowInventory(false);
                if (item.SwipeAttack()) { targetingText = "Swipe direction to use."; }
            }

            GameController.instance.hud.ShowTargeting(true);
            GameController.instance.hud.SetTargetingText(targetingText);
        }
    }

    public void StoreItem() {
        GameController.instance.inventory.SelectedItem(inventorySlot);
        // An equipped item must unequip successfully before it can be stored. It leaves the
        // inventory only after storage accepts it, so a refused add leaves it where it was.
        if (GameController.instance.inventory.UnequipItem(item)) {
            if (GameController.instance.storage.AddItem(item)) {
                GameController.instance.hud.ShowItemInfoBox(false);
                GameController.instance.inventory.DiscardItem(true);
            }
        } else GameController.instance.hud.AddToLog("You must unequip it first!");
    }

    public void WithdrawItem() {
        // Here inventorySlot is the index passed by ShowInfoBox from storage. The item leaves
        // storage only after the inventory accepts it.
        GameController.instance.storage.SelectedItem(inventorySlot);
        if (GameController.instance.inventory.AddItem(item)) {
            GameController.instance.hud.ShowItemInfoBox(false);
            GameController.instance.storage.DiscardItem(true);
        }
    }
    #endregion
}
