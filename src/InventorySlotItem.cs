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

    InventorySlot item;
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

    private void CalculateMyIndex()
    {
        inventorySlotIndex = transform.GetSiblingIndex();
        name = "InventorySlot_" + inventorySlotIndex;
    }

    public void LoadItem(InventorySlot _item = null)
    {
        Inventory inventory = isStorage ? GameController.instance.storage : GameController.instance.inventory;
        
        if (_item == null)
        {
            item = inventory.GetItem(inventorySlotIndex);
        }
        else
        {
            item = _item;
        }

        LoadItemImage();
        Refresh();
    }

    public void SelectItem() //triggered by onClick function on this gameObject, uses inventorySlotIndex to identify the correct slot.
    {
        Inventory inventory = isStorage ? GameController.instance.storage : GameController.instance.inventory;

        //ignore if we are clicking an empty box
        if (item.item <= Definitions.kNoInventoryItem)
            return;

        if (isStorage)
        {
            GameController.instance.hud.ItemInfoBox.ShowInfoBox(inventorySlotIndex, item.actualItem, true);
        }
        else
        { 
            //using an item on current item
            if (GameController.instance.IsItemInUse())
            {
                InventoryItem itemToUse = inventory.GetSelectedItem;
                if(itemToUse.UseItemOnCurrentItem(item.actualItem))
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
                GameController.instance.hud.ItemInfoBox.ShowInfoBox(inventorySlotIndex, item.actualItem, false);
            }
        }
    }

    private void LoadItemImage()
    {
        if (item.item <= Definitions.kNoInventoryItem)
        {
            slotItem.enabled = false;
        }
        else
        {
            slotItem.sprite = item.actualItem.itemIcon;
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
        if (item.actualItem.discovered && (item.actualItem.IsWeapon() || item.actualItem.IsArmor()))
        {
            itemLevel.text = item.actualItem.Level;
            itemLevel.enabled = true;
        }
        else if(item.actualItem.discovered && (item.actualItem.IsMagicBall() || item.actualItem.IsArrow()))
        {
            itemLevel.text = item.actualItem.charges.ToString();
            itemLevel.enabled = true;
        }
        else
        {
            itemLevel.text = item.actualItem.Level;
            itemLevel.enabled = false;
        }
    }

    private void UpdateSlotBG()
    {
        cost.enabled = false;
        slotImage.color = Definitions.SlotCol;
        if (item.item == Definitions.kNoInventoryItem || item.actualItem == null)
        {
            equipped.enabled = false;
            return;
        }
        equipped.enabled = (item.actualItem.equipped);

        if (item.actualItem.needPay)
        {
            cost.text = Definitions.CoinText(item.actualItem.Price.ToString());
            cost.enabled = true;

        }
        else if (item.locked)
        {
            slotImage.color = Definitions.LockedCol;
        }
        else if (item.actualItem.discovered && item.actualItem.cursed)
        {
            slotImage.color = Definitions.CursedCol;
        }
        else if (!item.actualItem.discovered)
        {
            slotImage.color = Definitions.DiscoverCol;
        }
    }
}
