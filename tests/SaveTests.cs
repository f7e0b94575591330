using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Job 18: pausing or quitting saves the run, starting again resumes it, a death clears it.
public class SaveTests
{
    // The floor tile by tile with what stands on it, then the hero's side. Monsters by spot only: the
    // scripts bring a saved monster back as a new one chosen for the floor (AddEnemy takes no id).
    static List<string> Snapshot()
    {
        var gc = Game.GC;
        var lines = new List<string> { "floor " + gc.scoreController.Levels };
        foreach (Node n in gc.grid.Tiles) {
            string s = "";
            Unit u = n.unitObject;
            if (u != null && u.gameObject.activeSelf && !u.Dead && !(u is Pet))
                s += u is Npc npc ? " npc " + npc.name + " door " + npc.StoreEntrance + " spot " + npc.StoreSpot : " monster";
            if (n.tileObject != null && n.tileObject.gameObject.activeSelf) {
                s += " " + n.tileObject.GetType().Name;
                if (n.tileObject is Item it) s += " " + it.ActualItem.categoryId + "/" + it.ActualItem.itemId + " lv" + it.ActualItem.level
                    + " ch" + it.ActualItem.charges + " cursed " + it.ActualItem.cursed + " pay " + it.ActualItem.needPay;
            }
            if (n.trap != null && n.trap.gameObject.activeSelf) s += " trap " + n.trap.type;
            if (n.exit != null && n.exit.gameObject.activeSelf) s += " exit";
            lines.Add(n.gridX + "," + n.gridY + " " + n.tileType + " " + n.walkable + (n.player ? " hero" : "") + s);
        }
        var h = Game.Hero;
        lines.Add("hero " + h.currentX + "," + h.currentY + " " + h.name + " hp " + h.Stats.HP + "/" + h.Stats.MaxHP + " lv " + h.Stats.Level + " exp " + h.Stats.Exp + " food " + h.Stats.FoodFullness);
        lines.AddRange(Side());
        return lines;
    }

    // Tiles already seen (fog); the hero's first look on a start may see a few more.
    static HashSet<string> Seen() =>
        new HashSet<string>(Game.GC.grid.Tiles.Cast<Node>().Where(n => n.visited).Select(n => n.gridX + "," + n.gridY));

    // Bag, purse, gear, storage, gems, quests, name: what a run keeps in the hero's hands.
    static List<string> Side()
    {
        var gc = Game.GC;
        var lines = new List<string>();
        for (int i = 0; i < 20; i++) {
            var a = gc.inventory.GetItem(i).actualItem;
            var b = gc.storage.GetItem(i).actualItem;
            lines.Add("bag " + i + " " + a.categoryId + "/" + a.itemId + " lv" + a.level + " eq " + a.equipped + " u" + a.uniqueId + " | store " + b.categoryId + "/" + b.itemId);
        }
        lines.Add("money " + gc.inventory.Money + " gems " + gc.iapContent.Gems + " weapon " + gc.inventory.Weapon?.itemId + " armor " + gc.inventory.Armor?.itemId
            + " quest7 " + gc.quest.IsQuestComplete(7) + " name " + Game.Hero.name
            + " hud " + Host.SceneObjects.First(o => o.name == "CoinText").GetComponent<TMPro.TMP_Text>().text);
        return lines;
    }

    static EggHatcher Hatcher => (EggHatcher)Game.NodeAt(10, 22).tileObject;

    // A run with everything a save keeps: bag, worn gear, purse, storage, gems spent, a quest, a name,
    // a pet in the bag and an egg hatching in the town hatchery (through the hatcher's own Hatch).
    static string SetUpRun(int seed)
    {
        string save = Game.Load(seed);
        var gc = Game.GC;
        var inv = gc.inventory;
        inv.AddItem(new InventoryItem(gc.weaponList.items[2]) { level = 2 });
        Assert.True(inv.EquipItem(inv.GetItem(0).actualItem, 0));
        inv.AddItem(new InventoryItem(gc.itemList.items[1]));
        inv.AddItem(new InventoryItem(gc.eggList.items[0]) { uniqueId = 4242, value = 1 });
        inv.AddItem(new InventoryItem(gc.eggList.items[1]));
        inv.AddMoney(123);
        gc.storage.AddItem(new InventoryItem(gc.armorList.items[3]));
        gc.iapContent.RemoveGems(4);
        gc.quest.CompleteQuest(7);
        gc.hud.ShowNameChange(true);
        Host.Run(1f);
        Host.SceneObjects.First(o => o.name == "NameInput").GetComponent<InputField>().text = "Brin";
        Game.Tap("NameDone");
        inv.SelectedItem(3);
        typeof(EggHatcher).GetMethod("Hatch", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Hatcher, null);
        Assert.True(Hatcher.Hatching);
        for (int i = 0; i < 2; i++) { gc.NextLevel(); Host.Run(5f); }
        Game.Swipe(1, 0); Game.Swipe(0, 1);
        return save;
    }

    [Fact]
    public void Job18_PauseOnFloorTwoThenStartAgainResumesTheRun()
    {
        string save = SetUpRun(3);
        var before = Snapshot();
        var seen = Seen();
        Assert.Equal("floor 2", before[0]);
        Assert.Contains(before, l => l.Contains(" trap "));
        Assert.Contains("money 123 gems 6 weapon 2 armor  quest7 True name Brin hud 123 <color=yellow>G</color>", before);
        Host.Pause();
        Game.Load(9, save);
        Assert.Equal(before, Snapshot());
        Assert.Subset(Seen(), seen);
        // The egg goes on hatching in town, timer running.
        Game.GC.ReturnToTown();
        Host.Run(5f);
        Assert.True(Hatcher.Hatching);
        Assert.EndsWith("min", Hatcher.transform.GetChild(2).GetComponent<TMPro.TextMeshPro>().text);
        // Quit in town: the hatchers come back from the saved floor with their egg.
        Host.Quit();
        Game.Load(10, save);
        Host.Run(2f);
        Assert.True(Hatcher.Hatching);
        Assert.EndsWith("min", Hatcher.transform.GetChild(2).GetComponent<TMPro.TextMeshPro>().text);
    }

    // Quitting in town after a townsperson's quest is done: the town comes back whole, without him.
    [Fact]
    public void Job18_TownQuitAfterAQuestIsDoneResumesWithStairsAndHatchers()
    {
        string save = Game.Load(18);
        Game.GC.quest.CompleteQuest(1);   // the Hungry Guard still stands at 11,20
        Host.Quit();
        Game.Load(18, save);
        Assert.Null(Game.NodeAt(11, 20).unitObject);
        Assert.IsType<EggHatcher>(Game.NodeAt(10, 22).tileObject);
        Assert.IsType<EggHatcher>(Game.NodeAt(11, 22).tileObject);
        Assert.NotNull(Game.NodeAt(19, 21).exit);
    }

    // A floor written and read back: a picked-up item and a killed monster stay gone; an item keeps its
    // level, charges and curse; the exit, the NPCs (the shopkeeper with his door and spot) and the shop's unpaid wares stay put.
    [Fact]
    public void FloorReadBackHoldsOnlyWhatIsStillThere()
    {
        string save = Game.Load(7);   // floor 1 of this seed has a shop
        var gc = Game.GC;
        gc.NextLevel(); Host.Run(5f);
        var items = gc.grid.Tiles.Cast<Node>().Where(n => n.tileObject is Item && !n.shopTile).Select(n => (Item)n.tileObject).ToList();
        items[0].LootItem(false);
        var kept = items[1].ActualItem;
        kept.level = 3; kept.charges = 7; kept.cursed = true;
        Unit monster = gc.grid.Tiles.Cast<Node>().Select(n => n.unitObject).First(u => u is Enemy);
        int mx = monster.currentX, my = monster.currentY;
        monster.TakeDamage(9999, Game.Hero, false, true);
        Host.Run(2f);
        Assert.True(monster.Dead);
        var before = Snapshot();
        Host.Quit();
        Game.Load(6, save);
        Assert.Equal(before, Snapshot());
        Assert.Null(Game.NodeAt(mx, my).unitObject);
        Assert.Contains(before, l => l.Contains(" lv3 ch7 cursed True"));
        Assert.Contains(before, l => l.Contains(" npc ") && l.Contains(" door (") && !l.Contains("door (0.0, 0.0, 0.0)"));
        Assert.Contains(before, l => l.EndsWith(" pay True"));
        Assert.Contains(before, l => l.EndsWith(" exit"));
    }

    // Dying then quitting: the next start is a new run in town; storage and gems are kept.
    [Fact]
    public void GameOverClearsTheRunButKeepsStorageAndGems()
    {
        string save = SetUpRun(4);
        Game.Hero.TakeDamage(9999, Game.Hero, false, true);
        Host.Run(2f);
        Assert.True(Game.GC.IsGameOver());
        Host.Quit();
        Game.Load(7, save);
        var gc = Game.GC;
        Assert.Equal(0, gc.scoreController.Levels);
        Assert.Equal(new Vector3(15, 10, 0), Game.Hero.transform.position);
        Assert.Equal(1, Game.Hero.Stats.Level);
        var side = Side();
        Assert.Equal("bag 0 none/-1 lv0 eq False u0 | store armor/3", side[0]);
        Assert.All(side.Take(20), l => Assert.Contains(" none/-1 lv0 eq False", l));
        Assert.Contains("money 0 gems 6 weapon  armor  quest7 True name Brin hud 0 <color=yellow>G</color>", side);
    }
}
