/*
 * Draws one inventory or storage slot in the UI and handles clicks on it. On Start it takes its
 * index from its position among siblings and reads the matching slot from storage or the
 * inventory, so IsStorage must be set before Start runs. Refresh redraws the background tint,
 * equipped marker, price tag and level or charge text from the slot's item. A click shows the
 * item's info box, or, while another item is in use, applies that item to this one and ends the
 * turn.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventorySlotItem : MonoBehaviour
{
    [SerializeField]
    private Image slotItem;
    [SerializeField]
    private Image slotImage;
    [SerializeField]
    private Image equipped;

    [SerializeField]
    private TextMeshProUGUI itemLevel;
    [SerializeField]
    private TextMeshProUGUI cost;

    int x, y;
    int inventorySlotIndex;

    InventorySlot slot;
    bool isStorage = false;

    private void Awake()
    {
    }

    // Use this for initialization
    private void Start()
    {
        CalculateMyIndex();
        LoadItem();
    }

    public bool IsStorage
    {
        set
        {
            isStorage = value;
        }
    }

    /// <summary>
    /// Sibling order decides which slot this cell shows, so reordering the children changes the
    /// mapping. The object is renamed to match its index.
    /// </summary>
    private void CalculateMyIndex()
    {
        inventorySlotIndex = transform.GetSiblingIndex();
        name = "InventorySlot_" + inventorySlotIndex;
    }

    /// <summary>
    /// With no slot given, it reads the slot at this cell's index from the active container. A
    /// given slot is shown as it is.
    /// </summary>
    public void LoadItem(InventorySlot _slot = null)
    {
        Inventory inventory = isStorage ? GameController.instance.storage : GameController.instance.inventory;
        
        if (_slot == null)
        {
            slot = inventory.GetItem(inventorySlotIndex);
        }
        else
        {
            slot = _slot;
        }

        LoadItemImage();
        Refresh();
    }

    public void SelectItem() //triggered by onClick function on this gameObject, uses inventorySlotIndex to identify the correct slot.
    {
        Inventory inventory = isStorage ? GameController.instance.storage : GameController.instance.inventory;

        //ignore if we are clicking an empty box
        if (slot.item <= Definitions.kNoInventoryItem)
            return;

        if (isStorage)
        {
            // Storage clicks only open the info box, passing true for the storage case.
            GameController.instance.hud.ItemInfoBox.ShowInfoBox(inventorySlotIndex, slot.actualItem, true);
        }
        else
        { 
            //using an item on current item
            if (GameController.instance.IsItemInUse())
            {
                InventoryItem itemToUse = inventory.GetSelectedItem;
                // On success the cell is redrawn, the used item is discarded and the turn ends. On
                // failure the item is only logged and stays in the inventory.
                if(itemToUse.UseItemOnCurrentItem(slot.actualItem))
                {
                    Refresh();
                    GameController.instance.soundController.PlaySfx(SFX.rollDone);
                    inventory.DiscardItem(false);
                    GameController.instance.turnController.EndTurn();
                }
                else
                {
                    GameController.instance.hud.AddToLog("That doesn't work.");
                }
            }
            else if (!GameController.instance.IsGameOver()) //show item info box
            {
                GameController.instance.hud.ItemInfoBox.ShowInfoBox(inventorySlotIndex, slot.actualItem, false);
            }
        }
    }

    private void LoadItemImage()
    {
        if (slot.item <= Definitions.kNoInventoryItem)
        {
            slotItem.enabled = false;
        }
        else
        {
            slotItem.sprite = slot.actualItem.itemIcon;
            slotItem.enabled = true;
        }
    }

    public void Refresh()
    {
        UpdateSlotBG();
        ItemLevel();
    }

    private void ItemLevel()
    {
        // Discovered weapons and armor show their level text, and discovered magic balls and
        // arrows show their charges. Anything else hides the label.
        if (slot.actualItem.discovered && (slot.actualItem.IsWeapon() || slot.actualItem.IsArmor()))
        {
            itemLevel.text = slot.actualItem.Level;
            itemLevel.enabled = true;
        }
        else if(slot.actualItem.discovered && (slot.actualItem.IsMagicBall() || slot.actualItem.IsArrow()))
        {
            itemLevel.text = slot.actualItem.charges.ToString();
            itemLevel.enabled = true;
        }
        else
        {
            itemLevel.text = slot.actualItem.Level;
            itemLevel.enabled = false;
        }
    }

    private void UpdateSlotBG()
    {
        // Cost and tint are reset first, so a cell that showed a price or tint before starts plain
        // on every redraw.
        cost.enabled = false;
        slotImage.color = Definitions.SlotCol;
        if (slot.item == Definitions.kNoInventoryItem || slot.actualItem == null)
        {
            equipped.enabled = false;
            return;
        }
        equipped.enabled = (slot.actualItem.equipped);

        // Tint priority runs from the price tag, to the locked color, to the cursed color
        // (discovered items only), to the undiscovered tint.
        if (slot.actualItem.needPay)
        {
            cost.text = Definitions.CoinText(slot.actualItem.Price.ToString());
            cost.enabled = true;

        }
        else if (slot.locked)
        {
            slotImage.color = Definitions.LockedCol;
        }
        else if (slot.actualItem.discovered && slot.actualItem.cursed)
        {
            slotImage.color = Definitions.CursedCol;
        }
        else if (!slot.actualItem.discovered)
        {
            slotImage.color = Definitions.DiscoverCol;
        }
    }
}
