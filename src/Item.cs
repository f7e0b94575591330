/*
 * Represents an item lying on the board as a tile object, wrapping an InventoryItem built from a
 * master list. The Init overloads place it and call RollItem. RollItem picks a category and an
 * index, either at random or from saved values, clones the template, rolls the random stats and,
 * for rolled or placed items, claims the grid node. LootItem moves the item into the inventory and
 * tracks shop debt. ThrowItemTo slides it across the grid until it meets a wall, the board edge or
 * a unit, then lands it through StopThrow or hits the unit through ThrowItemAt; both callbacks end
 * by processing the turn.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class Item : TileObject 
{
    public int itemId;
    public ItemCategory itemCategory;

    private TextMesh moneyValue;
    private InventoryItem theItem;
    private SpriteRenderer shadow;
    
    protected override void Awake()
    {
        base.Awake();
        // Children 2 and 3 must be the money text and the shadow renderer.
        moneyValue = transform.GetChild(2).GetComponent<TextMesh>();
        moneyValue.gameObject.SetActive(false);
        shadow = transform.GetChild(3).GetComponent<SpriteRenderer>();
    }

    public override void Init(Vector3 pos, int x, int y)
    {
        base.Init(pos, x, y);
        _hp = hp; //set maxHp
        _canBeAttacked = false;
        canOccupy = false;
        RollItem();
    }

    public void Init(Vector3 pos, int x, int y, ItemCategory category)
    {
        base.Init(pos, x, y);
        _hp = hp; //set maxHp
        _canBeAttacked = false;
        canOccupy = false;
        RollItem(category);
    }

    //alternate init, mostly cloned from Init above with an itemId param that tells the item which item to make. Used for savegame loading
    public void Init(Vector3 pos, int x, int y, ItemCategory category, int itemId, bool discovered = true, bool needPay = false, bool newItem = false)
    {
        visited = false;
        transform.position = pos;
        actualPosition = pos;
        sprite.sortingOrder = 10;
        currentX = x;
        currentY = y;
        Discovered(discovered);
        _hp = hp; //set maxHp
        _canBeAttacked = false;
        canOccupy = false;
        // With a given index, the node is claimed only when discovered is false. needPay is then
        // forced onto the clone.
        RollItem(category, itemId, !discovered, needPay, newItem);
        theItem.needPay = needPay;
    }

    public override void Discovered(bool discovered = true)
    {
        base.Discovered(discovered);

        if (discovered)
        {
            shadow.enabled = true;
        }
        else
        {
            shadow.enabled = false;
        }
    }

    public string ItemName
    {
        get
        {
            return theItem.Title;
        }
    }

    public override string CName
    {
        get
        {
            return Definitions.ItemColor(theItem.Title);
        }
    }

    public InventoryItem ActualItem
    {
        get
        {
            return theItem;
        }
        set
        {
            theItem = value;
        }
    }

    public void ItemNeedsToBePaid()
    {
        theItem.needPay = true;
    }

    private void RollItem(ItemCategory category = ItemCategory.none, int id = -1, bool placeItem = false, bool shop = false, bool newItem = false)
    {
        GetBaseItem(category, id, shop);
        sprite.sprite = theItem.itemIcon;
        // A randomly rolled index always counts as a new item, so its level, curse and charges get
        // randomized.
        if (id == -1)
            newItem = true;

        theItem.RollItem(newItem);

        // Only randomly rolled or explicitly placed items claim their grid node here.
        if (id == -1 || placeItem)
            GameController.instance.gridHelper.OccupyNodeAtWorldSpace(transform.position, this, null, canOccupy, canBeAttacked);
    }

    private void GetBaseItem(ItemCategory categoryId, int itemId, bool shop)
    {
        if (categoryId == ItemCategory.none)
        {
            // Integer Range excludes the count, so this picks weapon through eggs and never none.
            categoryId = (ItemCategory)UnityEngine.Random.Range(1, System.Enum.GetValues(typeof(ItemCategory)).Length);
            if (shop && categoryId == ItemCategory.eggs) //cannot spawn eggs in a shop
            {
                categoryId = ItemCategory.misc;
            }
        }
            
        List<InventoryItem> categoryItems = InventoryItem.GetList(categoryId);
        this.itemCategory = categoryId;
        // ItemRoller returns -1 when nothing can be rolled, for example accessories on floors 0 to
        // 2 outside shops. That case falls back to misc item 0.
        this.itemId = itemId >= 0 ? itemId : ItemRoller.RollItem(categoryId, GameController.instance.scoreController.Levels, shop);
        if (this.itemId < 0)
        {
            this.itemId = 0;
            this.itemCategory = ItemCategory.misc;
            categoryItems = GameController.instance.miscItemList.items;
        }
        // The template is cloned so rolling and upgrading never alter the master list.
        theItem = new InventoryItem(categoryItems[this.itemId]);
    }

    /// <summary>
    /// Deactivates the object instead of destroying it; freeNode controls whether the grid node is
    /// released.
    /// </summary>
    protected override void Remove(bool freeNode = true)
    {
        gameObject.SetActive(false);
        if (freeNode)
            GameController.instance.gridHelper.FreeNodeAtWorldSpace(transform.position, false);
    }

    public void Buy()
    {
        Remove();
    }

    public bool LootItem(bool showInfo = true)
    {
        bool isInShop = GameController.instance.gridHelper.NodeAtCoordinates(currentX, currentY).shopTile; //we need to find this before we send item to inventory
        // An unpaid shop item with showInfo set opens the pickup prompt instead of being taken.
        if (showInfo && theItem.needPay)
        {
            GameController.instance.hud.ItemInfoBox.ShowPickupInfoBox(this, true);
            return false;
        }

        if (GameController.instance.inventory.AddItem(theItem))
        {
            // Picking up a shop item whose needPay is still false adds its Price to the debt. With
            // needPay false, that Price is the kSellValue-scaled one.
            if (isInShop && !theItem.needPay)
            {
                //if this shop item has not yet been accounted for, add it to the toPay tally
                GameController.instance.inventory.NeedToPay += theItem.Price;
            }

            GameController.instance.soundController.PlaySfx(SFX.lootItem);
            Remove();
            return true;
        }
        else
            return false;
    }

    public void ThrowItemTo(int x, int y, bool isThrow = true)
    {
        // The turn stays marked as processing until a landing callback calls ProcessTurn.
        GameController.instance.turnController.processing = true;
        System.Action callback = null;
        Vector3 pos = Vector3.zero;

        // A zero direction drops the item on its own cell.
        if (x == 0 && y == 0)
        {
            pos = new Vector3(currentX, currentY);
            callback = StopThrow;
        }
        else
        {
            int count = 0;
            // Walks one step at a time in direction x,y. currentX and currentY follow the item and
            // end up as the landing cell the callbacks read.
            while (true)
            {
                int nextX = currentX + x;
                int nextY = currentY + y;

                if (GameController.instance.grid.PosInBound(nextX, nextY))
                {
                    Node toCheck = GameController.instance.grid.NodeFromCoordinates(nextX, nextY);
                    // A wall stops the item on the cell before it.
                    if (!toCheck.walkable)
                    {
                        pos = new Vector3(currentX, currentY);
                        callback = StopThrow;
                        break;
                    }
                    else if (toCheck.unitObject != null)
                    {
                        // A unit stops the item on the unit's own cell, so ThrowItemAt can find it
                        // there.
                        currentX = nextX;
                        currentY = nextY;
                        pos = new Vector3(nextX, nextY);
                        callback = ThrowItemAt;
                        break;
                    }
                    else
                    {
                        currentX = nextX;
                        currentY = nextY;
                    }
                }
                else
                {
                    pos = new Vector3(currentX, currentY);
                    callback = StopThrow;
                    break;
                }
                count++;
                // The step cap ends an endless path. In that case the method returns before
                // logging or animating.
                if (count > 1000)
                    break;
            }

            if (count >= 1000)
                return;
        }

        if (isThrow)
        {
            GameController.instance.hud.AddToLog(theItem.CTitle + " was thrown.");
        }
        else
        {
            GameController.instance.hud.AddToLog(theItem.CTitle + " was dropped.");
        }
        // actualPosition is set to the target before the tween, so later moves start from it.
        actualPosition = pos;

        MyTween.Tweener.MoveTo(gameObject, transform.position, pos, Definitions.kRangeAttackAnimationSpeed, 0f, MyTween.Tweener.TweenerEaseType.EaseInOutSine, callback);
    }

    private void StopThrow()
    {
        // Eggs with a uniqueId of zero or more vanish instead of landing.
        if (theItem.IsEgg() && theItem.uniqueId >= 0)
        {
            GameController.instance.hud.AddToLog(theItem.CTitle + " vanished.");
            Remove(false);
            GameController.instance.turnController.ProcessTurn();
            return;
        }
        Node n = GameController.instance.gridHelper.NodeAtCoordinates(currentX, currentY);
        // Landing claims the cell's tileObject. On a shop tile it also subtracts the item's Price
        // from the debt.
        if (n.tileObject == null)
        {
            n.tileObject = this;
            if (n.shopTile)
            {
                GameController.instance.inventory.NeedToPay -= theItem.Price;
            }
        }
        else //if we are not landing at an empty square, find a neighbour node and drop it there
        {
            Node neighbourNode = GameController.instance.grid.FindNeighbourNodeWithoutTileObject(n);
            // With no free neighbour, the turn proceeds without registering the item on any node
            // or adding it to the board list.
            if (neighbourNode == null)
            {
                GameController.instance.turnController.ProcessTurn();
                return;
            }
            neighbourNode.tileObject = this;
            MyTween.Tweener.MoveTo(gameObject, actualPosition, neighbourNode.worldPosition, 0.05f, 0f, MyTween.Tweener.TweenerEaseType.EaseInOutSine, null);
            if (neighbourNode.shopTile)
            {
                GameController.instance.inventory.NeedToPay -= theItem.Price;
            }
        }
        GameController.instance.hud.AddToLog(theItem.CTitle + " dropped to the ground.");
        GameController.instance.board.AddItemToList(gameObject);
        // Sorting order grows with the row index, kSortingGap per row.
        sprite.sortingOrder = currentY * Definitions.kSortingGap;
        GameController.instance.turnController.ProcessTurn();
    }

    private void ThrowItemAt()
    {
        Unit u = GameController.instance.gridHelper.NodeAtCoordinates(currentX, currentY).unitObject;
        // Hands the item to the unit as thrown by the player, then removes it without freeing the
        // node, where the unit still stands.
        u.ItemThrownFrom(GameController.instance.player, this, null);
        Remove(false);
        GameController.instance.turnController.ProcessTurn();
    }
}
