/// <summary>
/// Holds one slot: an item number compared against kNoInventoryItem for emptiness, a locked flag,
/// and the item itself.
/// </summary>
public class InventorySlot
{
    public int item;
    public bool locked;
    public InventoryItem actualItem;

    public InventorySlot(int _item, bool _locked, InventoryItem _actualItem)
    {
        item = _item;
        locked = _locked;
        actualItem = _actualItem;
    }
}
