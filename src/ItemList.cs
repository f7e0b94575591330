/*
 * Holds one category's template items, which GetList returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemList : MonoBehaviour 
{
    public List<InventoryItem> items;
}
