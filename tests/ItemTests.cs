/*
 * Tests the bag, gear, item use, throwing, dropping, staff and arrow rules on the town floor that
 * Game.Load opens with its Play tap. Each test loads a new scene, puts items in the bag with Give,
 * which reports the slot they landed in, and then drives the inventory view with Slot, Act and
 * UseOn the way taps would. Afterwards it checks stats, HUD bars, log lines and bag slots. Spawn
 * places monsters through the game's pool and registers them with the turn controller so they act
 * on monster turns. Every helper reads GameController.instance, so Game.Load must run before any
 * of them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 7 (bag and gear), 8 (using items) and 9 (throwing, dropping, shooting), in town on floor 0.
public class ItemTests
{
    static GameController GC => Game.GC;

    // Puts a copy of a content item in the bag through Inventory.AddItem; returns its slot.
    static int Give(ItemCategory cat, int id, bool discovered = true, bool cursed = false, int charges = 1, int level = 0)
    {
        // The entry at index id of the category's content list is wrapped in a new InventoryItem,
        // and the flags are set on that object before AddItem takes it.
        InventoryItem it = new InventoryItem(InventoryItem.GetList(cat)[id]);
        it.discovered = discovered; it.cursed = cursed; it.charges = charges; it.level = level;
        Assert.True(GC.inventory.AddItem(it));
        // The search runs from slot 19 down to 0, so the highest slot holding that category and id
        // wins. With matching daggers in slots 2 and 5 it returns 5. It falls through to -1 only
        // if no slot matches.
        for (int i = 19; i >= 0; i--)
            if (GC.inventory.GetItem(i).actualItem.itemId == id && GC.inventory.GetItem(i).actualItem.categoryId == cat) return i;
        return -1;
    }

    static InventoryItem At(int slot) => GC.inventory.GetItem(slot).actualItem;

    // Taps bag slot N as a finger would.
    static void Slot(int n)
    {
        // Slots are collected with inactive children included, so index n is bag slot n even when
        // parts of the view are hidden. The slot's Button onClick is invoked directly because
        // slots have no unique names for Host.TapButton; the half second lets the item info box
        // open.
        GC.hud.Inventory.GetComponentsInChildren<InventorySlotItem>(true)[n].GetComponent<Button>().onClick.Invoke();
        Host.Run(0.5f);
    }

    /// <summary>
    /// Game.Tap asserts that the named button is on screen, so the test fails at once if the item
    /// info box offers no such action.
    /// </summary>
    static void Act(int slot, string button) { Slot(slot); Game.Tap(button); }

    /// <summary>
    /// After ItemUse on a scroll, the second slot tap picks the bag item that the scroll acts on,
    /// and the extra second lets the effect and its log line appear.
    /// </summary>
    static void UseOn(int scroll, int target) { Act(scroll, "ItemUse"); Slot(target); Host.Run(1f); }

    // A monster of the given content entry, placed with the game's own pool and Init.
    static Enemy Spawn(int x, int y, int monster, bool still = false)
    {
        // The enemy comes from the game's own pool and is set up with Init at the tile and
        // Stats.Init from the chosen monsterList entry, in that order.
        Enemy e = FastPoolManager.GetPool(Definitions.kEnemyPoolId).FastInstantiate().GetComponent<Enemy>();
        e.Init(x, y);
        e.Stats.Init(0, GC.monsterList.monsters[monster]);
        e.Stats.Defenseless();
        // DelayTurnsBy(100) pushes the monster's turns back far enough that it stays where it was
        // placed for the rest of the test.
        if (still) e.Stats.DelayTurnsBy(100);
        // Without AddEnemy the turn controller would not know the monster, and it would never take
        // a turn.
        GC.turnController.AddEnemy(e);
        return e;
    }

    static bool Logged(string text) => Game.Log().Any(l => l.Contains(text));

    [Fact]
    public void Job7_BagSlotShowsBaseTitleThenEquipAndUnequip()
    {
        Game.Load();
        Assert.Equal(20, GC.hud.Inventory.GetComponentsInChildren<InventorySlotItem>(true).Length);
        // The sword is level 1 and undiscovered, so the info box should show only the base title
        // "Sword", not the full name.
        int s = Give(ItemCategory.weapon, 3, discovered: false, level: 1);
        Game.Tap("InventoryButton");
        Slot(s);
        Assert.True(Game.Open("ItemInfo"));
        // Every TextMeshPro text in the item info box is gathered, so both the title and the
        // action button's caption can be checked.
        var texts = GC.hud.ItemInfoBox.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text).ToList();
        Assert.Contains("Sword", texts);
        Assert.Contains("Equip", texts);
        Game.Tap("ItemUse");
        // Equipping both marks the item as worn and discovers it. From then on the log names it in
        // full, as "Short Sword".
        Assert.True(At(s).equipped && At(s).discovered);
        Assert.Same(At(s), GC.inventory.Weapon);
        Assert.True(Logged("Short Sword"));
        // A second ItemUse on the worn item unequips it and clears the weapon slot.
        Act(s, "ItemUse");
        Assert.Null(GC.inventory.Weapon);
        Assert.False(At(s).equipped);
    }

    [Fact]
    public void CursedGearStaysOnUntilCleansed()
    {
        Game.Load();
        int cursed = Give(ItemCategory.weapon, 0, cursed: true);
        int other = Give(ItemCategory.weapon, 2);
        int cleanse = Give(ItemCategory.scroll, 2);
        Game.Tap("InventoryButton");
        Act(cursed, "ItemUse");
        Act(cursed, "ItemUse");                    // unequip refused
        Assert.True(At(cursed).equipped);
        Assert.True(Logged("is cursed!"));
        Act(other, "ItemUse");                     // swapping refused
        Assert.Same(At(cursed), GC.inventory.Weapon);
        Assert.False(At(other).equipped);
        Act(cursed, "ItemDrop");                   // dropping refused
        // itemId 0 means the dagger is still in its slot. A successful drop would leave -1 there,
        // as spent items do in the other tests.
        Assert.Equal(0, At(cursed).itemId);
        // Scroll 2, used on the cursed dagger, clears its cursed flag, so the same ItemUse that
        // was refused before now unequips it.
        UseOn(cleanse, cursed);
        Assert.False(At(cursed).cursed);
        Act(cursed, "ItemUse");
        Assert.Null(GC.inventory.Weapon);
    }

    [Fact]
    public void WornGearChangesDamageDefenceAccuracyEvasionHungerLuckAndExp()
    {
        Game.Load();
        UnitStats st = Game.Hero.Stats;
        // The hero's base values before any gear are attack 11, defence 6, armour up to 2 and
        // damage 1 to 2.
        Assert.Equal(11, st.AttackSkill);
        Assert.Equal(6, st.DefenseSkill);
        Assert.Equal(2, st.MaxArmor);
        Assert.InRange(st.Damage(Game.Hero), 1, 2);

        GC.inventory.EquipItem(At(Give(ItemCategory.weapon, 5, level: 2)), 0);    // Long Sword 4 +2, accuracy
        GC.inventory.EquipItem(At(Give(ItemCategory.armor, 4, level: 1)), 1);     // Coat 2 +1, slower hunger
        GC.inventory.EquipItem(At(Give(ItemCategory.accessory, 6)), 2);           // evasion
        // Long Sword +2 with accuracy, Coat +1 and the evasion accessory raise attack from 11 to
        // 16, defence from 6 to 9 and armour from a maximum of 2 to a range of 2..4. Twenty damage
        // rolls must all land in 5..8.
        Assert.Equal(16, st.AttackSkill);
        Assert.Equal(9, st.DefenseSkill);
        Assert.Equal(2, st.MinArmor);
        Assert.Equal(4, st.MaxArmor);
        for (int i = 0; i < 20; i++) Assert.InRange(st.Damage(Game.Hero), 5, 8);
        // HungerMeter is called until it returns true, and the count it then restarts from is 20
        // with the slower-hunger coat on.
        while (!st.HungerMeter()) { }
        Assert.Equal(20, st.TurnsUntilNextHungryDrop);

        // Lucky charm: better weapons roll on floor 3; without it class A never does.
        int[] classA = { 1, 6, 7, 8 };
        // Seed 5 makes both batches of 300 rolls repeatable. The second batch continues the same
        // random stream, so the only change between the batches is the equipped charm.
        Random.InitState(5);
        // RollItem for weapons on floor 3 yields an item id, and none of the 300 rolls may be one
        // of the class A ids 1, 6, 7 or 8.
        Assert.DoesNotContain(Enumerable.Range(0, 300).Select(_ => ItemRoller.RollItem(ItemCategory.weapon, 3, false)), classA.Contains);
        GC.inventory.EquipItem(At(Give(ItemCategory.accessory, 1)), 3);
        Assert.Contains(Enumerable.Range(0, 300).Select(_ => ItemRoller.RollItem(ItemCategory.weapon, 3, false)), classA.Contains);

        GC.inventory.EquipItem(At(Give(ItemCategory.accessory, 3)), 4);           // exp every step
        int exp = st.Exp;
        // One step with accessory 3 worn must add exactly 1 exp.
        Game.Swipe(-1, 0);
        Assert.Equal(exp + 1, st.Exp);
    }

    [Fact]
    public void Job8_PotionAndFoodOnTheHeroFillHpAndHungerBars()
    {
        Game.Load();
        // With HP at 5 and fullness at 30, the potion brings HP to 15 (+10) and the bread brings
        // fullness to 80 (+50). The HUD bars must show the same values.
        Game.Hero.Stats.HP = 5;
        Game.Hero.Stats.FoodFullness = 30;
        int potion = Give(ItemCategory.misc, 4);
        int bread = Give(ItemCategory.misc, 1);
        Game.Tap("InventoryButton");
        Act(potion, "ItemUse");
        Assert.Equal(15, Game.Hero.Stats.HP);
        Assert.Equal(15, (int)GC.hud.HpBar.valueCurrent);
        Act(bread, "ItemUse");
        Assert.Equal(80, Game.Hero.Stats.FoodFullness);
        Assert.Equal(80, (int)GC.hud.HungerBar.valueCurrent);
        // Both items had a single use, so their slots now read -1.
        Assert.Equal(-1, At(potion).itemId);
        Assert.Equal(-1, At(bread).itemId);
    }

    [Fact]
    public void ScrollsOnTheHeroCureAndReveal()
    {
        Game.Load();
        Enemy far = Spawn(14, 21, 0);
        // Child 2's SpriteRenderer is off for a monster far from the hero. Scroll 7 turns it on,
        // which is how the reveal is checked.
        Assert.False(far.transform.GetChild(2).GetComponent<SpriteRenderer>().enabled);
        // Both statuses are set for 5 turns, and the one remedy scroll must clear both of them.
        Game.Hero.Stats.AddStatus(UnitStatus.POISON, 5);
        Game.Hero.Stats.AddStatus(UnitStatus.BLIND, 5);
        int remedy = Give(ItemCategory.scroll, 8);
        int hunter = Give(ItemCategory.scroll, 7);
        Game.Tap("InventoryButton");
        Act(remedy, "ItemUse");
        Assert.False(Game.Hero.Stats.IsPoisoned() || Game.Hero.Stats.IsBlind());
        Act(hunter, "ItemUse");
        Assert.True(far.transform.GetChild(2).GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(-1, At(remedy).itemId);
        Assert.Equal(-1, At(hunter).itemId);
    }

    [Fact]
    public void ScrollsOnItemsIdentifyUpgradeOilAndEnchant()
    {
        Game.Load();
        // The armour starts undiscovered, so the identify scroll has something to show. The dagger
        // starts at level 4, one below the cap.
        int armour = Give(ItemCategory.armor, 2, discovered: false);
        int dagger = Give(ItemCategory.weapon, 0, level: 4);               // max level 5
        int id = Give(ItemCategory.scroll, 1), whet = Give(ItemCategory.scroll, 3), whet2 = Give(ItemCategory.scroll, 3);
        Game.Tap("InventoryButton");
        UseOn(id, armour);
        Assert.True(At(armour).discovered);
        // A whetstone on armour is refused, and the scroll stays in its slot (itemId 3). Targeting
        // is still active, so it is cancelled before the next use.
        UseOn(whet, armour);                                               // wrong kind of item
        Assert.True(Logged("That doesn't work."));
        Assert.Equal(3, At(whet).itemId);
        Game.Tap("TargetingCancel");
        UseOn(whet, dagger);
        UseOn(whet2, dagger);
        // Two whetstones from level 4 would make 6, but the level stops at 5. The second scroll is
        // spent all the same.
        Assert.Equal(5, At(dagger).level);                                 // capped at max
        Assert.Equal(-1, At(whet2).itemId);
        int bad = Give(ItemCategory.scroll, 3, cursed: true);
        // The cursed whetstone takes the dagger down from 5, and the test allows it to end at
        // either 3 or 4.
        UseOn(bad, dagger);
        Assert.InRange(At(dagger).level, 3, 4);
        // Scroll 9 on the armour and scroll 10 on the dagger each add one property to the item's
        // itemProperties list.
        UseOn(Give(ItemCategory.scroll, 9), armour);
        Assert.Contains(ItemProperty.antiRust, At(armour).itemProperties);
        UseOn(Give(ItemCategory.scroll, 10), dagger);
        Assert.Contains(ItemProperty.lifeleech, At(dagger).itemProperties);
    }

    [Fact]
    public void TargetedScrollsOnATappedMonster()
    {
        Game.Load();
        Enemy undead = Spawn(18, 10, 4), slime = Spawn(12, 10, 1), rat = Spawn(17, 11, 0);
        int gales = Give(ItemCategory.scroll, 16);
        Game.Tap("InventoryButton");
        Act(gales, "ItemUse");
        // When the tapped monster is immune, nothing happens: the undead stays, and the game stays
        // in targeting mode until it is cancelled.
        Host.TapTile(18, 10);                                              // anti-air does nothing to the undead
        Assert.True(undead.gameObject.activeSelf);
        Assert.True(GC.IsItemInUse());
        Game.Tap("TargetingCancel");

        int sanctity = Give(ItemCategory.scroll, 15);
        Game.Tap("InventoryButton");
        Act(sanctity, "ItemUse");
        // The sanctity scroll on the same undead removes it, spends the scroll and ends targeting.
        Host.TapTile(18, 10);
        Host.Run(1f);
        Assert.False(undead.gameObject.activeSelf);
        Assert.Equal(-1, At(sanctity).itemId);                             // the scroll is spent
        Assert.False(GC.IsItemInUse());

        int frost = Give(ItemCategory.scroll, 19), slumber = Give(ItemCategory.scroll, 13), embers = Give(ItemCategory.scroll, 11);
        // Casting the first slime to Unit gives the tuple array the element type (int, Unit), so
        // the slime and the rat share one loop.
        foreach (var (slot, unit) in new[] { (frost, (Unit)slime), (slumber, slime), (embers, rat) })
        {
            Game.Tap("InventoryButton");
            Act(slot, "ItemUse");
            // TapTile returns true only if the tap landed on a tile, so a monster that has moved
            // away fails here rather than later.
            Assert.True(Host.TapTile(unit.currentX, unit.currentY));
            Host.Run(1f);
        }
        Assert.True(slime.Stats.UnitStatus[(int)UnitStatus.SLOW] > 0);
        Assert.True(slime.Stats.TurnsUntilMove > 5);
        Assert.False(rat.gameObject.activeSelf);                           // 12 fire damage on 4 HP
    }

    [Fact]
    public void Job9_ThrowAlongASwipeHitsTheFirstMonsterAndEndsTheTurn()
    {
        Game.Load();
        // The rat is kept still, so the throw along row 10 meets it at 18,10.
        Enemy rat = Spawn(18, 10, 0, still: true);
        int hp = rat.Stats.HP;
        int steps = GC.scoreController.Steps;
        int plating = Give(ItemCategory.scroll, 4);
        Game.Tap("InventoryButton");
        Act(plating, "ItemThrow");
        // After ItemThrow, the swipe gives the throw direction, here to the right, and two seconds
        // cover the flight and the monster turn.
        Game.Swipe(1, 0, 2f);
        Assert.Equal(hp - 1, rat.Stats.HP);                                // no effect: 1 damage
        Assert.Equal(-1, At(plating).itemId);
        // The step counter rises, which shows the throw used up a turn.
        Assert.True(GC.scoreController.Steps > steps);

        // At 1 HP, a thrown healing potion must lift the rat to full HP, so the check cannot pass
        // by accident from the rat's own state.
        rat.Stats.HP = 1;
        int potion = Give(ItemCategory.misc, 4);
        Game.Tap("InventoryButton");
        Act(potion, "ItemThrow");
        Game.Swipe(1, 0, 2f);
        Assert.Equal(rat.Stats.MaxHP, rat.Stats.HP);                       // the item acts on the unit hit
    }

    [Fact]
    public void DropStaffChargesAndArrows()
    {
        Game.Load();
        int bread = Give(ItemCategory.misc, 1);
        Game.Tap("InventoryButton");
        Act(bread, "ItemDrop");
        Host.Run(1f);
        Assert.Equal(-1, At(bread).itemId);
        // The dropped bread becomes an Item object lying on the hero's own tile.
        Assert.IsType<Item>(Game.NodeAt(Game.Hero.currentX, Game.Hero.currentY).tileObject);

        Enemy rat = Spawn(18, 10, 0, still: true);
        // Setting the rat to 40 HP means one staff bolt cannot kill it, so the 30..39 range
        // measures a hit of 1 to 10.
        rat.Stats.HP = 40;
        int staff = Give(ItemCategory.magicball, 0, charges: 1);
        int steps = GC.scoreController.Steps;
        Game.Tap("InventoryButton");
        Act(staff, "ItemUse");
        Game.Swipe(1, 0, 2f);
        // The staff's only charge is gone, but the staff stays in its slot with 0 charges.
        Assert.Equal(0, At(staff).charges);                                // spent, kept in the bag
        Assert.InRange(rat.Stats.HP, 30, 39);
        Assert.True(GC.scoreController.Steps > steps);
        Game.Tap("InventoryButton");
        // Using an empty staff only logs the message. It starts no targeting, which the
        // IsItemInUse check confirms.
        Act(staff, "ItemUse");
        Assert.True(Logged("out of charges"));
        Assert.False(GC.IsItemInUse());
        Game.Tap("CloseInventory");

        // With no arrows equipped, UseArrow only logs a prompt.
        Game.Tap("UseArrow");
        Assert.True(Logged("Equip some arrows!"));
        int arrows = Give(ItemCategory.misc, 3, charges: 1);
        Game.Tap("InventoryButton");
        // ItemUse on arrows equips them, and then UseArrow followed by a swipe shoots along that
        // direction.
        Act(arrows, "ItemUse");
        Game.Tap("CloseInventory");
        int hp = rat.Stats.HP;
        Game.Tap("UseArrow");
        Game.Swipe(1, 0, 2f);
        // The single arrow either hurts the rat or kills it, and either outcome passes.
        Assert.True(rat.Stats.HP < hp || !rat.gameObject.activeSelf);
        Assert.Equal(-1, At(arrows).itemId);                               // last arrow gone and unequipped
    }
}
