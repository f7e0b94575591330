/*
 * These xUnit tests drive the game through the Game and Host helpers: each one calls Game.Load,
 * moves the hero by teleports and swipes, taps named buttons, then checks inventory, storage,
 * money, quest state or the conversation text. Bump, Accept, Slot and Drop build on each other, so
 * a test reads as a sequence of player actions. Tile coordinates in the tests must match the town
 * and outpost layouts, and LoadOutpost asserts the hero's start to catch a changed layout early.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 10 (shops), 11 (townsfolk) and 12 (storage). Town NPC spots are those of BoardCreator.GenerateTown.
public class TownTests
{
    static GameController GC => Game.GC;
    /// <summary>
    /// Reads the line on show from the second child of the Conversation panel's first child, so it
    /// depends on that child order.
    /// </summary>
    static string Said => GC.hud.Conversation.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text;
    /// <summary>
    /// Returns the first active NPC whose GameObject has this name. First throws when none matches,
    /// so a missing or hidden NPC fails the test there.
    /// </summary>
    static Npc Folk(string name) => Host.SceneObjects.Select(g => g.GetComponent<Npc>())
        .First(n => n != null && n.gameObject.activeInHierarchy && n.name == name);
    /// <summary>
    /// The id is an index into the category's item list, not an item id, and each call makes a new
    /// InventoryItem.
    /// </summary>
    static InventoryItem New(ItemCategory cat, int id) => new InventoryItem(InventoryItem.GetList(cat)[id]);
    static InventoryItem BagSlot(int i) => GC.inventory.GetItem(i).actualItem;

 // Places the hero beside an NPC (as a teleport does) and swipes into it.
    static void Bump(int x, int y, int dx, int dy)
    {
        Game.Hero.TeleportTo(x, y, false);
        Game.Swipe(dx, dy, 1.5f);
    }

    /// <summary>
    /// Bumps the NPC, taps past its opening line and answers Yes. The wait goes to the Yes tap so
    /// offers that play a video or move the hero have time to finish.
    /// </summary>
    static void Accept(int x, int y, int dx, int dy, float seconds = 1f)
    {
        Bump(x, y, dx, dy);
        Game.Tap("ConversationTap");
        Game.Tap("ConversationYes", seconds);
    }

    static void Slot(GameObject view, int i)
    {
        // Passing true includes inactive slots, so the index counts every slot item in hierarchy
        // order. Invoking onClick directly skips pointer hit testing.
        view.GetComponentsInChildren<InventorySlotItem>(true)[i].GetComponent<Button>().onClick.Invoke();
        Host.Run(1f);
    }

    static void Drop(int slot)
    {
        // The item is dropped on the hero's current tile, which is what makes a drop inside a shop
        // count as a sale or a return.
        Game.Tap("InventoryButton");
        Slot(GC.hud.Inventory, slot);
        Game.Tap("ItemDrop");
        Game.Tap("CloseInventory");
    }

 // Floor 5, an outpost: hero at 10,13, shop x 16..19 y 15..19, door 15,17, keeper's stand 14,18.
    static void LoadOutpost()
    {
        Game.Load();
        // Setting Levels to 4 before NextLevel puts the hero on floor 5.
        GC.scoreController.Levels = 4;
        GC.NextLevel();
        Host.Run(4f);
        Assert.Equal(new Vector3(10, 13, 0), Game.Hero.transform.position);
    }

 // From the outpost's start onto the ware at 18,18.
    static void ToWare()
    {
        // Traced from 10,13: four diagonals reach 14,17, two steps right cross the door at 15,17
        // to 16,17, one diagonal reaches 17,18 and the last step lands on 18,18.
        foreach (var (dx, dy) in new[] { (1, 1), (1, 1), (1, 1), (1, 1), (1, 0), (1, 0), (1, 1), (1, 0) }) Game.Swipe(dx, dy);
    }

 // ------------------------------------------------------------ job 10: shops

    [Fact]
    public void Job10_TakenWareBillsKeeperBlocksDoorAndPaymentSettles()
    {
        LoadOutpost();
        GC.inventory.AddMoney(1000);
        // The price is read before pickup so the bill can be compared against it.
        Item ware = (Item)Game.NodeAt(18, 18).tileObject;
        int price = ware.ActualItem.Price;
        ToWare();
        Assert.True(Game.Open("ItemInfo"));
        Assert.Equal(0, GC.inventory.NeedToPay);
        Game.Tap("ItemPickUp");
        Assert.Equal(price, GC.inventory.NeedToPay);
        Assert.True(BagSlot(0).needPay);
        Npc keeper = Folk("Shopkeeper Brannoc");
        Assert.Equal(new Vector3(15, 17, 0), keeper.transform.position);
        // From 18,18: left to 17,18, left to 16,18, then diagonally into the keeper, who now
        // stands in the doorway at 15,17.
        Game.Swipe(-1, 0); Game.Swipe(-1, 0); Game.Swipe(-1, -1);
        Game.Tap("ConversationTap");
        Assert.Equal("The total for your shopping today is.. " + price + " coins. Is that okay?", Said);
        Game.Tap("ConversationYes");
        Assert.Equal(1000 - price, GC.inventory.Money);
        Assert.Equal(0, GC.inventory.NeedToPay);
        Assert.False(BagSlot(0).needPay);
        // Once the bill is settled the keeper leaves the door for his stand.
        Assert.Equal(new Vector3(14, 18, 0), keeper.transform.position);
    }

    [Fact]
    public void Job10_ShortPurseRefusedWareLeftCancelsAndOwnItemLeftIsBought()
    {
        // No money is added, so the purse is 0 when the bill comes.
        LoadOutpost();
        ToWare();
        Game.Tap("ItemPickUp");
        Game.Swipe(-1, 0); Game.Swipe(-1, 0); Game.Swipe(-1, -1);
        Game.Tap("ConversationTap");
        Game.Tap("ConversationYes");
        Assert.Equal("You don't have enough coins...", Said);
        Assert.Equal(0, GC.inventory.Money);
        Game.Tap("ConversationNo");

        Drop(0); // the unpaid ware goes back on the shop floor
        Assert.Equal(0, GC.inventory.NeedToPay);
        // The hero's own weapon, dropped while still standing on 16,18 inside the shop, counts as
        // a sale. NeedToPay goes negative by its price, meaning the keeper owes the hero.
        GC.inventory.AddItem(New(ItemCategory.weapon, 2));
        int sell = BagSlot(0).Price;
        Drop(0);
        Assert.Equal(-sell, GC.inventory.NeedToPay);
        // The hero stayed on 16,18 after the last bump, so one diagonal reaches the keeper at
        // 15,17 again.
        Game.Swipe(-1, -1);
        Game.Tap("ConversationTap");
        Assert.Equal("I'll buy the items you left here for.. " + sell + " coins. Is that okay?", Said);
        Game.Tap("ConversationYes");
        Assert.Equal(sell, GC.inventory.Money);
    }

    [Fact]
    public void Job10_DungeonShopRoomHasKeeperInsideItsDoorAndPricedWares()
    {
        // Floor 2 is tried for seeds 1 to 29. A seed without an active NPC with ID 3 is skipped,
        // and the test fails only if no seed yields one.
        for (int seed = 1; seed < 30; seed++)
        {
            Game.Load(seed);
            GC.scoreController.Levels = 1;
            GC.NextLevel();
            Host.Run(4f);
            Npc keeper = Host.SceneObjects.Select(g => g.GetComponent<Npc>()).FirstOrDefault(n => n != null && n.gameObject.activeInHierarchy && n.ID == 3);
            if (keeper == null) continue;
            Node door = GC.grid.NodeFromCoordinates((int)keeper.StoreEntrance.x, (int)keeper.StoreEntrance.y);
            Assert.Equal(TileType.Door, door.tileType);
            Assert.Equal(keeper.StoreSpot, keeper.transform.position);
            // A magnitude of exactly 1 means the keeper is one orthogonal step from the door. A
            // diagonal neighbour would give about 1.41.
            Assert.Equal(1f, (keeper.transform.position - keeper.StoreEntrance).magnitude);
            var wares = GC.grid.Tiles.Cast<Node>().Where(n => n.shopTile && n.tileObject is Item).Select(n => ((Item)n.tileObject).ActualItem).ToList();
            Assert.NotEmpty(wares);
            Assert.All(wares, w => Assert.True(w.needPay && w.Price > 0));
            // The first seed that has a shop room is enough.
            return;
        }
        Assert.Fail("no shop room on floor 2 for seeds 1..29");
    }

 // ------------------------------------------------------------ job 11: townsfolk

    [Fact]
    public void Job11_BumpingOldMartaTalksPagesThenGivesHerItemOnce()
    {
        Game.Load();
        Game.Swipe(-1, 1); Game.Swipe(-1, 1); Game.Swipe(-1, 0, 1.5f); // 15,10 -> 13,12, into Marta at 12,12
        Assert.True(Game.Open("Conversation"));
        Assert.False(Game.Open("ConversationYes") || Game.Open("ConversationNo"));   // no offer on the first talk
        Assert.Equal("Going down into the valley?", Said);
        Game.Tap("ConversationTap");
        Assert.Equal("Take this, you will need it more than me.", Said);
        Game.Tap("ConversationTap");
        Assert.False(Game.Open("Conversation"));
        // Her gift is the misc item at index 4.
        Assert.Equal(GC.miscItemList.items[4].title, BagSlot(0).title);
        // A second bump from the same tile, 13,12.
        Game.Swipe(-1, 0, 1.5f);
        Assert.Equal("Good luck down there.", Said);
        Game.Tap("ConversationTap");
        // Slot 1 stays empty, so the gift came only once.
        Assert.Equal(Definitions.kNoInventoryItem, GC.inventory.GetItem(1).item);
    }

    [Fact]
    public void Job11_SmithUpgradesOnlyWeaponsForCoinsOrFree()
    {
        Game.Load();
        GC.inventory.AddItem(New(ItemCategory.misc, 4));
        GC.inventory.AddItem(New(ItemCategory.weapon, 0));
        int level = BagSlot(1).level;
        Bump(11, 14, 0, 1); // Smith Hilda at 11,15
        Game.Tap("ConversationTap");
        // With no coins the offer is refused and the bag does not open.
        Assert.Equal("I can sharpen a weapon for 300 coins.", Said);
        Game.Tap("ConversationYes");
        Assert.Equal("You don't have enough coins...", Said);
        Assert.False(Game.Open("Inventory"));
        GC.inventory.AddMoney(300);
        // The offer is still open after adding coins, so Yes can be tapped again.
        Game.Tap("ConversationYes");
        Slot(GC.hud.Inventory, 0);
        Game.Tap("ItemCallback");
        // The misc item in slot 0 is rejected and no coins are taken.
        Assert.Equal("That is not a weapon..", Said);
        Slot(GC.hud.Inventory, 1);
        Game.Tap("ItemCallback");
        Assert.Equal("Shiny and Sharp..!", Said);
        Assert.Equal(level + 1, BagSlot(1).level);
        // The 300 coins were spent exactly.
        Assert.Equal(0, GC.inventory.Money);
        Assert.False(Game.Open("Inventory"));
        Game.Tap("ConversationTap");

        Npc smith = Folk("Smith Hilda"); // as met in the dungeon
        // The hero is still at 11,14, so the next swipe up bumps her again.
        smith.Init(5, 11, 15);
        smith.Free = true;
        Game.Swipe(0, 1);
        Game.Tap("ConversationTap");
        Assert.Equal("You look like you need help. I'll sharpen one for free.", Said);
        Game.Tap("ConversationYes");
        Slot(GC.hud.Inventory, 1);
        Game.Tap("ItemCallback");
        Assert.Equal(level + 2, BagSlot(1).level);
        // The purse stays at 0 because this sharpening is free.
        Assert.Equal(0, GC.inventory.Money);
    }

    [Fact]
    public void Job11_CurseRemoverLiftsCurseOfChosenItemOnly()
    {
        Game.Load();
        GC.inventory.AddItem(New(ItemCategory.weapon, 1));
        InventoryItem cursed = New(ItemCategory.armor, 1);
        cursed.cursed = true;
        GC.inventory.AddItem(cursed);
        GC.inventory.AddMoney(250);
        Accept(21, 18, 0, 1); // Sister Elin at 21,19
        Slot(GC.hud.Inventory, 0);
        Game.Tap("ItemCallback");
        // Slot 0 holds an uncursed weapon, so no coins are taken.
        Assert.Equal("You want me to curse that..?", Said);
        Assert.Equal(250, GC.inventory.Money);
        Slot(GC.hud.Inventory, 1);
        Game.Tap("ItemCallback");
        Assert.Equal("BA BAM..!", Said);
        Assert.False(BagSlot(1).cursed);
        // 250 minus 50 means the lift costs 200 coins.
        Assert.Equal(50, GC.inventory.Money);
    }

    [Fact]
    public void Job11_WaystoneKeeperSendsHeroHome()
    {
        LoadOutpost();
        // Four swipes walk from 10,13 to 14,13, and the fifth bumps the keeper.
        foreach (int i in Enumerable.Range(0, 5)) Game.Swipe(1, 0); // into the Waystone Keeper at 15,13
        Game.Tap("ConversationTap");
        Assert.Equal("The stone can carry you back to town. Go?", Said);
        // The long wait covers the move back to town. Levels drops to 0 and the hero is placed at
        // the town start, 15,10.
        Game.Tap("ConversationYes", 4f);
        Assert.Equal(0, GC.scoreController.Levels);
        Assert.Equal(new Vector3(15, 10, 0), Game.Hero.transform.position);
    }

    [Fact]
    public void Job11_OffersOpenTheirViewsRewardGambleRescueNameRate()
    {
        Game.Load();
        Accept(16, 18, 1, 1, 2f); // Traveling Bard at 17,19: a video, watched
        Assert.Equal(GC.itemList.items[0].title, BagSlot(0).title);
        Assert.True(Folk("Traveling Bard").ActionPerformed);

        Accept(15, 21, 0, 1); // Lucky Tomas at 15,22
        Assert.True(Game.Open("Gamble"));
        // A paid spin without coins only logs a complaint.
        Game.Tap("GamblePaidSpin");
        Assert.Contains("I must hunt for more coins.", Game.Log());
        // Clears earlier reports so the next check sees only this spin's ad report.
        Host.TakeReports();
        Game.Tap("GambleSpin", 4f);   // a spin for a video
        Assert.Contains("ad: video", Host.TakeReports());
        Game.Tap("GambleTake");
        Assert.NotEqual(Definitions.kNoInventoryItem, GC.inventory.GetItem(1).item);
        // Exactly one spin's cost, so a successful paid spin leaves 0.
        GC.inventory.AddMoney(Definitions.kGambleCost);
        Game.Tap("GamblePaidSpin", 4f);
        Assert.Equal(0, GC.inventory.Money);
        Game.Tap("GambleDone");

        Accept(19, 11, 0, 1); // Herald Pim at 19,12
        Assert.True(Game.Open("QuestList"));
        Game.Tap("CloseQuests");

        Accept(10, 18, 0, 1); // Town Scribe at 10,19
        Assert.True(Game.Open("NameChange"));
        Game.Tap("NameDone");

        int gems = GC.iapContent.Gems;
        Accept(23, 18, 1, 1); // Busy Critic at 24,19
        // Rating gives 3 gems and completes quest 2.
        Assert.Equal(gems + 3, GC.iapContent.Gems);
        Assert.True(GC.quest.IsQuestComplete(2));
    }

    [Fact]
    public void Job11_GuardGivenTheBreadHeWantsCompletesHisQuest()
    {
        Game.Load();
        // The misc item at index 1 is the bread the guard asks for.
        GC.inventory.AddItem(New(ItemCategory.misc, 1));
        Game.Hero.TeleportTo(11, 18, false);
        Game.Tap("InventoryButton");
        Slot(GC.hud.Inventory, 0);
        // The bread is thrown from 11,18 toward the guard.
        Game.Tap("ItemThrow");
        Game.Swipe(0, 1); // at the Hungry Guard, 11,20
        Assert.True(GC.quest.IsQuestComplete(1));
        Assert.True(Folk("Hungry Guard").ActionPerformed);
        Game.Swipe(0, 1);
        // The longer wait on the second swipe lets his thank-you line appear.
        Game.Swipe(0, 1, 1.5f);
        Assert.Equal("Thank you! I'll step aside once I've eaten.", Said);
        Game.Tap("ConversationTap");
        GC.ReturnToTown(); // the town is built again: he has gone
        Host.Run(4f);
        // No unit is on his tile after the rebuild.
        Assert.Null(Game.NodeAt(11, 20).unitObject);
    }

 // ------------------------------------------------------------ job 12: storage

    [Fact]
    public void Job12_KeeperOpensBagToStoreThenSwitchAndWithdraw()
    {
        Game.Load();
        GC.inventory.AddItem(New(ItemCategory.misc, 4));
        Bump(21, 12, 0, 1); // Keeper Osric at 21,13
        Game.Tap("ConversationTap");
        // Two taps go through the keeper's lines and open the bag with a switch to storage.
        Game.Tap("ConversationTap");
        Assert.True(Game.Open("Inventory"));
        Assert.True(Game.Open("SwitchToStorage"));
        Slot(GC.hud.Inventory, 0);
        Game.Tap("ItemStore");
        Assert.Equal(Definitions.kNoInventoryItem, GC.inventory.GetItem(0).item);
        Assert.Equal(4, GC.storage.GetItem(0).actualItem.itemId);
        // Switching shows storage in place of the bag, and switching back restores the bag.
        Game.Tap("SwitchToStorage");
        Assert.True(Game.Open("Storage"));
        Assert.False(Game.Open("Inventory"));
        Slot(GC.hud.Storage, 0);
        Game.Tap("ItemWithdraw");
        Assert.Equal(Definitions.kNoInventoryItem, GC.storage.GetItem(0).item);
        Assert.Equal(4, BagSlot(0).itemId);
        Game.Tap("SwitchToInventory");
        Assert.True(Game.Open("Inventory"));
        Assert.False(Game.Open("Storage"));
    }

    [Fact]
    public void Job12_WornCursedItemStaysAndFullChestSaysSo()
    {
        Game.Load();
        InventoryItem cursed = New(ItemCategory.weapon, 1);
        cursed.cursed = true;
        GC.inventory.AddItem(cursed);
        GC.inventory.AddItem(New(ItemCategory.misc, 4));
        // Equips the cursed weapon from slot 0.
        GC.inventory.EquipItem(BagSlot(0), 0);
        Bump(21, 12, 0, 1);
        Game.Tap("ConversationTap");
        Game.Tap("ConversationTap");
        Slot(GC.hud.Inventory, 0);
        Game.Tap("ItemStore");
        Assert.Contains("You must unequip it first!", Game.Log());
        Assert.True(BagSlot(0).equipped);
        // The refused item never reaches the chest.
        Assert.Equal(Definitions.kNoInventoryItem, GC.storage.GetItem(0).item);

        // Fills storage with as many breads as the bag has slots, which here is enough to make the
        // chest report full.
        for (int i = 0; i < Definitions.kMaxInventorySlots; i++) GC.storage.AddItem(New(ItemCategory.misc, 1));
        // Closes the item info left open by the refused store.
        Game.Tap("CloseItemInfo");
        Slot(GC.hud.Inventory, 1);
        Game.Tap("ItemStore");
        Assert.Contains("Your storage is full!", Game.Log());
        // The misc item stays in slot 1 when the chest is full.
        Assert.Equal(4, BagSlot(1).itemId);
    }
}
