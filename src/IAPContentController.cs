/*
 * Keeps the player's gem balance, stored with ES2 and shown in the HUD, and fills a shop panel
 * from a fixed list of items priced in gems. Start sets the save path, loads the balance and then
 * builds the slots. AddGems and RemoveGems update the HUD text and write the new balance right
 * away. When nothing has been saved yet, the balance starts at Definitions.kFreeNewGameGems.
 */
using System.Collections.Generic;
using UnityEngine;

public class IAPContentController : Savable
{
    [System.Serializable]
    public class ItemIAP
    {
        public ItemCategory cat;
        public int id;
        public int cost;

        public ItemIAP(ItemCategory cat, int id, int cost)
        {
            this.cat = cat;
            this.id = id;
            this.cost = cost;
        }
    }

    private int gemCount;
    
    [SerializeField] private GameObject iapItemContainer;
    [SerializeField] private GameObject iapItemSlotPrefab;

    private List<ItemIAP> items = new List<ItemIAP>();
    
    void Start()
    {
        // gemCount is zeroed and mySavePath is set before Load, which reads from that path.
        gemCount = 0;
        mySavePath = "save.es?encrypt=true&password=YOUR_SAVE_PASSWORD&tag=iapcontent";
        Load();
        InitGemItems();
    }

    public int Gems
    {
        get { return gemCount; }
    }

    public void AddGems(int g)
    {
        gemCount += g;
        GameController.instance.hud.SetGemText(gemCount.ToString());
        Save();
    }

    public void RemoveGems(int g)
    {
        gemCount -= g;
        GameController.instance.hud.SetGemText(gemCount.ToString());
        Save();
    }
    

    /// <summary>
    /// Base data is written first, then the gem count is written to the same path.
    /// </summary>
    public override void Save()
    {
        base.Save();
        
        ES2.Save(gemCount, mySavePath);
    }

    protected override void Load()
    {
        base.Load();
        if (ES2.Exists(mySavePath))
        {
            gemCount = ES2.Load<int>(mySavePath);
        }
        else
        {
            // With no save yet, AddGems adds the starting gems to the zero set in Start and calls
            // Save, so the next Load finds the file.
            AddGems(Definitions.kFreeNewGameGems);
        }
        GameController.instance.hud.SetGemText(gemCount.ToString());
    }

    /// <summary>
    /// Builds sixteen entries, two misc, eleven scrolls and three eggs, and each one becomes a slot
    /// under iapItemContainer in list order.
    /// </summary>
    private void InitGemItems()
    {
        items.Add(new ItemIAP(ItemCategory.misc,0,1));
        items.Add(new ItemIAP(ItemCategory.misc,4,1));

        items.Add(new ItemIAP(ItemCategory.scroll,1,1));
        items.Add(new ItemIAP(ItemCategory.scroll,2,1));
        items.Add(new ItemIAP(ItemCategory.scroll,3,1));
        items.Add(new ItemIAP(ItemCategory.scroll,4,2));
        items.Add(new ItemIAP(ItemCategory.scroll,8,4));
        items.Add(new ItemIAP(ItemCategory.scroll,0,5));
        items.Add(new ItemIAP(ItemCategory.scroll,11,12));
        items.Add(new ItemIAP(ItemCategory.scroll,12,12));
        items.Add(new ItemIAP(ItemCategory.scroll,13,12));
        items.Add(new ItemIAP(ItemCategory.scroll,14,12));
        items.Add(new ItemIAP(ItemCategory.scroll,15,12));
        
        items.Add(new ItemIAP(ItemCategory.eggs,1,25));
        items.Add(new ItemIAP(ItemCategory.eggs,2,25));
        items.Add(new ItemIAP(ItemCategory.eggs,3,250));
        
        
        foreach (var iap in items)
        {
            var child = Instantiate(iapItemSlotPrefab);
            child.transform.SetParent(iapItemContainer.transform,false);
            child.GetComponent<IAPItemSlot>().Setup(iap.cat,iap.id,iap.cost);
        }
    }
}
