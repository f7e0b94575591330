/*
 * Tests monster moves, traps and the status panel on a dungeon floor that Floor prepares. Floor
 * loads seed 3, sets the level counter to 11 so NextLevel builds floor 12, removes that floor's
 * monsters and one trap, and gives the hero 100 more max HP. Tests then add just the monsters and
 * traps they need by calling BoardCreator's private AddEnemy and AddTrap through reflection, so
 * placement follows the board's own rules. Turns pass by resting or swiping, and results are read
 * from positions, statuses, the HUD log, the status panel and host reports. Some tests raise the
 * static Definitions.kSpecialAttackChance and set it back afterwards, because later tests in the
 * process would see the raised value.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Jobs 4 (monsters), 13 (traps) and 15 (status panel), played on a dungeon floor.
public class MonsterTests
{
    static GameController GC => Game.GC;
    /// <summary>
    /// These flags reach the private instance methods AddEnemy and AddTrap on BoardCreator.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    // Floor 12 of seed 3 without monsters: the hero is put at 30,46 in a room (30..37, 42..48), its trap taken out.
    static void Floor()
    {
        Game.Load(3);
        // NextLevel goes one floor past Levels, so 11 becomes floor 12. The portal check in Job13
        // then expects 13.
        GC.scoreController.Levels = 11;
        GC.NextLevel();
        // Four seconds let the new floor finish building before the hero is moved.
        Host.Run(4f);
        Game.Hero.TeleportTo(30, 46, false);
        // The room's trap at 37,45 is both hidden and unlinked from its node, so it can neither be
        // seen nor sprung.
        Trap trap = Game.NodeAt(37, 45).trap;
        trap.gameObject.SetActive(false);
        Game.NodeAt(37, 45).trap = null;
        // The enemies are copied to a list before the loop, because the loop frees nodes while it
        // runs. Removing an enemy from the turn controller, freeing its node and deactivating it
        // is the same sequence the tests use to take any monster off the board.
        foreach (Unit e in GC.grid.Tiles.Cast<Node>().Select(n => n.unitObject).Where(u => u is Enemy).ToList())
        {
            GC.turnController.RemoveEnemy(e);
            GC.gridHelper.FreeNodeAtWorldSpace(e.actualPosition, true);
            e.gameObject.SetActive(false);
        }
        // The extra 100 max HP keeps the hero alive through the repeated monster hits in these
        // tests.
        Game.Hero.IncreaseMaxHP(100);
        // Reports made while loading are drained here, so later TakeReports calls see only what
        // the test caused.
        Host.TakeReports();
    }

    // A monster of the given list index, placed by the board's own AddEnemy.
    static Enemy Spawn(int id, int x, int y)
    {
        MonsterList list = GC.monsterList;
        var keep = list.monsters;
        // AddEnemy chooses from monsterList.monsters, so every entry is set to entry id for the
        // call. With id 7, any pick is entry 7. The real array is put back afterwards.
        list.monsters = Enumerable.Repeat(keep[id], keep.Length).ToArray();
        typeof(BoardCreator).GetMethod("AddEnemy", Private).Invoke(GC.board, new object[] { x, y });
        list.monsters = keep;
        // AddEnemy returns nothing usable, so the new monster is read back from the node it was
        // placed on.
        return (Enemy)Game.NodeAt(x, y).unitObject;
    }

    static Trap AddTrap(int x, int y, TrapType t)
    {
        typeof(BoardCreator).GetMethod("AddTrap", Private).Invoke(GC.board, new object[] { x, y, t });
        return Game.NodeAt(x, y).trap;
    }

    // Rest pressed briefly: the hero passes two turns.
    static void Rest(int times = 1)
    {
        // Holding for 0.3 seconds before the release is what makes the game count a short rest.
        for (int i = 0; i < times; i++) { Game.Tap("RestHold", 0.3f); Game.Tap("RestRelease"); }
    }

    static InventoryItem Give(ItemList list, int id, bool equip = false)
    {
        GC.inventory.AddItem(list.items[id]);
        // The item's own category is matched as well as its id, because ids repeat across lists.
        // Last picks the highest matching slot, and AddItem's result is not checked.
        int slot = Enumerable.Range(0, 20).Last(i => GC.inventory.GetItem(i).item == id && GC.inventory.GetItem(i).actualItem.categoryId == list.items[id].categoryId);
        if (equip) GC.inventory.EquipItem(GC.inventory.GetItem(slot).actualItem, slot);
        return GC.inventory.GetItem(slot).actualItem;
    }

    static bool InBag(string title) => Enumerable.Range(0, 20).Any(i => GC.inventory.GetItem(i).item > -1 && GC.inventory.GetItem(i).actualItem.title == title);

    // Bag, slot, Use, as a finger would.
    static void UseFromBag(string title)
    {
        // The bag button is tapped only while the inventory is closed, so repeated calls reuse the
        // open view.
        if (!Game.Open("Inventory")) Game.Tap("InventoryButton");
        int slot = Enumerable.Range(0, 20).First(i => GC.inventory.GetItem(i).item > -1 && GC.inventory.GetItem(i).actualItem.title == title);
        // The slot buttons come from the active Inventory object, with inactive children included,
        // so the slot index lines up with the bag index.
        GameObject view = Host.SceneObjects.First(g => g.name == "Inventory" && g.activeInHierarchy);
        view.GetComponentsInChildren<InventorySlotItem>(true)[slot].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Host.Run(1f);
        Game.Tap("ItemUse");
    }

    // The status panel as shown: "NAME turns" for each visible status.
    static string[] Panel()
    {
        // For each status entry, child 2's text and child 1's text are joined with a space. Hidden
        // entries are skipped, so a status at 0 turns drops out of the result.
        Transform panel = GameObject.FindGameObjectWithTag("StatusPanel").transform;
        return panel.Cast<Transform>().Where(s => s.gameObject.activeInHierarchy).Select(s =>
            s.GetChild(2).GetComponent<TMPro.TextMeshProUGUI>().text + " " + s.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().text).ToArray();
    }

    static int Status(UnitStatus s) => Game.Hero.Stats.UnitStatus[(int)s];
    /// <summary>
    /// This reports whether the trap's given child sprite is enabled. The tests read child 0 after
    /// the ring is worn and child 1 after the snares scroll is used.
    /// </summary>
    static bool Sprite(Trap t, int child) => t.transform.GetChild(child).GetComponent<SpriteRenderer>().enabled;

    [Fact]
    public void Job4_MonsterPathsToTheHeroAndStrikes()
    {
        Floor();
        Give(GC.weaponList, 0, true);
        // The mite starts six tiles to the right of the hero at 30,46. Hunt makes it chase, and
        // six rests give it time to close the gap.
        Enemy mite = Spawn(7, 36, 46);
        mite.Hunt();
        Rest(6);
        // A Manhattan distance of 1 means the mite ended beside the hero, on the hero's row or
        // column.
        Assert.Equal(1, System.Math.Abs(mite.currentX - 30) + System.Math.Abs(mite.currentY - 46));
        Assert.Contains(Game.Log(), l => l.Contains("Rust Mite") || l.Contains("rusted"));
    }

    [Fact]
    public void SpecialMovesActOnTheHeroAndHisBag()
    {
        Floor();
        float chance = Definitions.kSpecialAttackChance;
        // With the chance at 1, every monster hit uses its special move. The finally block
        // restores the static value even when an assertion fails.
        Definitions.kSpecialAttackChance = 1f;
        try
        {
            // PUSH knocks the hero away from the ogre, stopping before the next unit in the way.
            Enemy beetle = Spawn(6, 30, 48); beetle.Stats.DelayTurnsBy(20);
            Enemy ogre = Spawn(11, 30, 45);
            Rest();
            Assert.Equal(47, Game.Hero.currentY);
            Assert.Same(beetle, Game.NodeAt(30, 48).unitObject);
            // The beetle's tile must not be marked as the player's, so the push stopped short
            // instead of sharing the tile.
            Assert.False(Game.NodeAt(30, 48).player);
            beetle.KnockBack(2); // toward the hero, with no room: it stays, and its tile stays taken
            Host.Run(0.5f);
            Assert.Equal(48, beetle.currentY);
            Assert.True(Game.NodeAt(30, 48).occupied && Game.NodeAt(30, 48).unitObject == beetle);
            foreach (Enemy e in new[] { beetle, ogre }) { GC.turnController.RemoveEnemy(e); GC.gridHelper.FreeNodeAtWorldSpace(e.actualPosition, true); e.gameObject.SetActive(false); }
            // The hero steps from 30,47 back to 30,46, so every monster met at 31,46 stands right
            // next to him.
            Game.Swipe(0, -1);
            InventoryItem dagger = Give(GC.weaponList, 0, true);
            Give(GC.miscItemList, 1);
            // Meet places one monster beside the hero, lets one rest pass so it can use its
            // special move, then takes it off the board. Effects therefore build up one monster at
            // a time.
            void Meet(int id) { Enemy e = Spawn(id, 31, 46); Rest(); GC.turnController.RemoveEnemy(e); GC.gridHelper.FreeNodeAtWorldSpace(e.actualPosition, true); e.gameObject.SetActive(false); }
            Meet(0); Assert.True(InBag("Rotten Loaf of Bread"));
            Meet(8); Assert.Contains(Enumerable.Range(0, 20).Select(GC.inventory.GetItem), s => s.item > -1 && s.actualItem.cursed);
            Meet(7); Assert.True(dagger.level < 0);
            // Five monsters in a row each leave one status, so all five are checked together after
            // the last one. Which monster gave which status is not asserted.
            Meet(1); Meet(5); Meet(9); Meet(10); Meet(12);
            foreach (UnitStatus s in new[] { UnitStatus.SLOW, UnitStatus.BIND, UnitStatus.POISON, UnitStatus.BLIND, UnitStatus.CONFUSE })
                Assert.True(Status(s) > 0, s.ToString());
            Meet(17); Assert.Contains("ad: interstitial", Host.TakeReports());
            Meet(13); Assert.Null(GC.inventory.Weapon);
            // CRIT doubles the damage bounds; unarmed the hero's armour takes 1, so a plain hit does 1.
            Spawn(4, 31, 46);
            Rest(6);
            // The log line must name the monster and mention damage, but must not contain ">1<".
            // That rules out the plain 1 that an unarmed hit would show.
            Assert.Contains(Game.Log(), l => l.Contains("Bone Walker") && !l.Contains(">1<") && l.Contains("damage"));
        }
        finally { Definitions.kSpecialAttackChance = chance; }
    }

    [Fact]
    public void ShootersFireAlongAClearLineOthersWalk()
    {
        Floor();
        // The archer stands on the hero's row, four tiles away. The witch, at 33,43, is not in
        // line with the hero.
        Enemy archer = Spawn(5, 34, 46);
        Enemy witch = Spawn(8, 33, 43);
        Rest();
        // The archer shoots from where it stands, so its x stays 34 while its log line appears.
        // The witch must have moved from its start.
        Assert.Equal(34, archer.currentX);
        Assert.Contains(Game.Log(), l => l.Contains("Thorn Archer"));
        Assert.NotEqual(new Vector3(33, 43, 0), witch.actualPosition);
    }

    [Fact]
    public void ThiefStealsFleesAndDropsTheLootWhenKilled()
    {
        Floor();
        Give(GC.miscItemList, 1);
        // The thunder scroll is given so the test can kill the thief from a distance after it
        // flees.
        Give(GC.itemList, 12);
        Enemy goblin = Spawn(3, 31, 46);
        Rest();
        // After one turn next to the hero, the goblin has taken the bread and is fleeing.
        Assert.Equal(UnitState.FLEE, goblin.State);
        Assert.False(InBag("Loaf of Bread"));
        UseFromBag("Scroll of Thunder");
        Assert.True(Host.TapTile(goblin.currentX, goblin.currentY));
        Host.Run(2f);
        Assert.False(goblin.gameObject.activeSelf);
        Assert.Equal(1, GC.scoreController.Kills);
        // The kill counter reaches 1, and the stolen bread now lies as an Item on the tile where
        // the goblin died.
        Assert.Equal("Loaf of Bread", (Game.NodeAt(goblin.currentX, goblin.currentY).tileObject as Item).ActualItem.title);
    }

    [Fact]
    public void StunnedMonsterLosesTurns()
    {
        Floor();
        Give(GC.itemList, 20);
        Enemy mite = Spawn(7, 34, 46);
        UseFromBag("Scroll of Dazing");
        // Dazing, tapped on the mite at 34,46, makes it lose its next turn, so it keeps x 34 after
        // the first rest and moves left only after the second.
        Assert.True(Host.TapTile(34, 46));
        Host.Run(1f);
        Rest();
        Assert.Equal(34, mite.currentX);
        Rest();
        Assert.True(mite.currentX < 34);
    }

    // A see-trap ring lets monsters spring traps; an undead killed by one rises again at half HP.
    [Fact]
    public void SeeTrapRingShowsTrapsMonstersSpringThemUndeadRise()
    {
        Floor();
        // The near trap at 33,46 lies between the walker at 34,46 and the hero at 30,46. The far
        // trap is out of sight at 40,25.
        Trap near = AddTrap(33, 46, TrapType.Hunger);
        Trap far = AddTrap(40, 25, TrapType.Slow);
        Enemy walker = Spawn(4, 34, 46);
        Rest();
        // Without the ring, the trap stays hidden and the walker keeps all 10 HP, so it walked
        // past without springing it.
        Assert.False(Sprite(near, 0));
        Assert.Equal(10, walker.Stats.HP);
        GC.turnController.RemoveEnemy(walker); GC.gridHelper.FreeNodeAtWorldSpace(walker.actualPosition, true); walker.gameObject.SetActive(false);

        Give(GC.accessoryList, 0, true);
        walker = Spawn(4, 34, 46);
        Rest();
        Assert.True(Sprite(near, 0));
        // With the ring worn, the walker springs the trap and dies, and its tile is left empty.
        Assert.True(walker.Stats.HP <= 0);
        Assert.Null(Game.NodeAt(33, 46).unitObject);
        Rest(4);
        // Four rests later the undead has risen with 5 HP, half of its 10.
        Assert.Equal(5, walker.Stats.HP);

        Give(GC.itemList, 6);
        // The far trap's child 1 sprite is off until the snares scroll is used.
        Assert.False(Sprite(far, 1));
        UseFromBag("Scroll of Snares");
        Assert.True(Sprite(far, 1));
    }

    [Fact]
    public void NewMonsterArrivesEvery40Turns()
    {
        Floor();
        // Monsters are counted by scanning every node for an Enemy.
        int Monsters() => GC.grid.Tiles.Cast<Node>().Count(n => n.unitObject is Enemy);
        // The hero swipes right and left alternately, so he moves 39 times without going far. No
        // monster may appear before the fortieth turn.
        for (int i = 0; i < 39; i++) Game.Swipe(i % 2 == 0 ? 1 : -1, 0, 0.6f);
        Assert.Equal(0, Monsters());
        Game.Swipe(1, 0, 0.6f);
        Assert.Equal(1, Monsters());
    }

    [Fact]
    public void Job13_EachTrapActsWhenSteppedOn()
    {
        Floor();
        InventoryItem dagger = Give(GC.weaponList, 0, true);
        Give(GC.miscItemList, 1);
        Enemy far = Spawn(7, 45, 37);
        far.State = UnitState.IDLE;
        var st = Game.Hero.Stats;
        // Step tries right, up, left and down in that order, picks the first free tile without a
        // trap, places the trap there and moves onto it. Each trap is therefore sprung by the very
        // next move.
        void Step(TrapType t)
        {
            int x = Game.Hero.currentX, y = Game.Hero.currentY;
            var dir = new[] { (1, 0), (0, 1), (-1, 0), (0, -1) }.First(d => GC.gridHelper.PlayerCanMoveTo(x + d.Item1, y + d.Item2) && Game.NodeAt(x + d.Item1, y + d.Item2).trap == null);
            AddTrap(x + dir.Item1, y + dir.Item2, t);
            Game.Swipe(dir.Item1, dir.Item2, 2f);
        }
        Step(TrapType.Hunger); Assert.Equal(80, st.FoodFullness);
        Step(TrapType.Slow); Assert.True(Status(UnitStatus.SLOW) > 0);
        int steps = GC.scoreController.Steps;
        // The sleep trap makes the hero lose many turns, which shows as at least 10 steps passing
        // during one swipe.
        Step(TrapType.Sleep); Assert.True(GC.scoreController.Steps - steps >= 10);
        Step(TrapType.Hunt); Assert.Equal(UnitState.HUNT, far.State);
        // Bag slot 1 must now hold a cursed item.
        Step(TrapType.Curse); Assert.True(GC.inventory.GetItem(1).actualItem.cursed);
        int hp = st.HP;
        Step(TrapType.Poison); Assert.Equal(hp - 5, st.HP);
        // The rust trap takes the equipped dagger from level 0 to -1.
        Step(TrapType.Rust); Assert.Equal(-1, dagger.level);
        Step(TrapType.Disarm); Assert.Null(GC.inventory.Weapon);
        Step(TrapType.Ad); Assert.Contains("ad: interstitial", Host.TakeReports());
        Vector3 at = Game.Hero.actualPosition;
        // The hero must land more than 1.5 units from where he stood, which is further than one
        // ordinary step.
        Step(TrapType.Teleport); Assert.True(Vector3.Distance(at, Game.Hero.actualPosition) > 1.5f);
        // Hasted moves end no turn, so they spring no trap: haste goes last.
        Step(TrapType.Haste); Assert.True(Status(UnitStatus.HASTE) > 0);
        // ResetStatus clears the haste, so the portal step ends a turn and the portal can fire.
        st.ResetStatus();
        // The portal takes the hero from floor 12 to 13, and three seconds let the new floor load.
        Step(TrapType.Portal); Host.Run(3f);
        Assert.Equal(13, GC.scoreController.Levels);
    }

    // A sprung trap fires again now and then (15%), a sleep trap never.
    [Fact]
    public void SprungTrapMayFireAgainSleepTrapNever()
    {
        Floor();
        // The poison trap is to the hero's right and the sleep trap below him, so the two round
        // trips below touch only one trap each.
        AddTrap(31, 46, TrapType.Poison);
        AddTrap(30, 45, TrapType.Sleep);
        int fired = 0;
        for (int i = 0; i < 20; i++)
        {
            int hp = Game.Hero.Stats.HP;
            Game.Swipe(1, 0);
            // A fall of at least 4 HP in one step is counted as the poison trap firing.
            if (Game.Hero.Stats.HP <= hp - 4) fired++;
            Game.Swipe(-1, 0);
        }
        // The first step always springs the poison trap, and the test expects at least one later
        // refire in 19 more visits. Fewer than 2 firings, or all 20, fails.
        Assert.InRange(fired, 2, 19);
        // The first step onto the sleep trap springs it, and three seconds let the sleep pass.
        Game.Swipe(0, -1, 3f); Game.Swipe(0, 1);
        int steps = GC.scoreController.Steps;
        for (int i = 0; i < 5; i++) { Game.Swipe(0, -1); Game.Swipe(0, 1); }
        // Five more round trips must add exactly 10 steps. A second sleep would have added 10 or
        // more on top of that.
        Assert.Equal(steps + 10, GC.scoreController.Steps);
    }

    [Fact]
    public void Job15_StatusShowsTurnsLeftCountsDownAndGoes()
    {
        Floor();
        float chance = Definitions.kSpecialAttackChance;
        // The chance is raised only for the slime's single turn, so its special move is sure to
        // slow the hero, and then it is set back.
        Definitions.kSpecialAttackChance = 1f;
        Enemy slime = Spawn(1, 31, 46);
        Rest();
        Definitions.kSpecialAttackChance = chance;
        GC.turnController.RemoveEnemy(slime); GC.gridHelper.FreeNodeAtWorldSpace(slime.actualPosition, true); slime.gameObject.SetActive(false);
        // The panel must show exactly one entry, the word SLOW followed by the turns left.
        Assert.Equal(new[] { "SLOW " + Status(UnitStatus.SLOW) }, Panel());
        int left = Status(UnitStatus.SLOW);
        Rest();
        Assert.True(Status(UnitStatus.SLOW) < left);
        Assert.Equal(new[] { "SLOW " + Status(UnitStatus.SLOW) }, Panel());
        // Six more rests use up the rest of the slow, and the panel empties.
        Rest(6);
        Assert.Empty(Panel());
        // Haste counts down per move.
        Game.Hero.Stats.AddStatus(UnitStatus.HASTE, 3);
        // Haste set at 3 drops to 2 after one move, and two more moves clear it.
        Game.Swipe(1, 0);
        Assert.Equal(new[] { "HASTE 2" }, Panel());
        Game.Swipe(1, 0); Game.Swipe(1, 0);
        Assert.Empty(Panel());
    }

    [Fact]
    public void CuresClearTheirStatus()
    {
        Floor();
        Give(GC.itemList, 8); Give(GC.miscItemList, 6); Give(GC.miscItemList, 7);
        foreach (UnitStatus s in new[] { UnitStatus.SLOW, UnitStatus.BLIND, UnitStatus.BIND, UnitStatus.CONFUSE })
            Game.Hero.Stats.AddStatus(s, 20);
        // One rest lets the panel catch up with the four statuses added directly.
        Rest();
        Assert.Equal(4, Panel().Length);
        UseFromBag("Antidote"); // not poisoned: nothing to cure, and no poison either
        Assert.Equal(0, Status(UnitStatus.POISON));
        UseFromBag("Eye Salve");
        Assert.Equal(0, Status(UnitStatus.BLIND));
        Assert.DoesNotContain(Panel(), p => p.StartsWith("BLIND"));
        Game.Hero.Stats.AddStatus(UnitStatus.POISON, 20);
        UseFromBag("Scroll of Remedy");
        // The remedy scroll clears poison and the three statuses still left, so the panel is empty
        // and every status counter reads 0.
        Assert.Empty(Panel());
        Assert.All(Game.Hero.Stats.UnitStatus, d => Assert.Equal(0, d));
    }
}
