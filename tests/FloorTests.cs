/*
 * Plays whole game flows through the Game helper: swipes move the hero one tile each, taps press
 * named buttons, and Host.Run advances simulated time so delayed screens and turns finish. The
 * checks cover going down floors, the per-floor layout, picking up loot and shop items, starving
 * to death and restarting, and holding rest. ToFloor sets the floor counter one below the target
 * and calls NextLevel, as the stairs do, then waits out the loading. Board state is read back
 * through the grid's tiles and the private room list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

// Jobs 5 (floors), 6 (loot), 16 (death and restart), 24 (rest).
public class FloorTests
{
    /// <summary>
    /// Flattens the 2D tile grid so LINQ queries can run over every tile.
    /// </summary>
    static List<Node> Nodes => Game.GC.grid.Tiles.Cast<Node>().ToList();
    static List<int> NpcIds => Nodes.Where(n => n.unitObject is Npc).Select(n => ((Npc)n.unitObject).ID).ToList();
    /// <summary>
    /// First throws if no scene object has that name, so a missing label fails the test loudly.
    /// </summary>
    static string Text(string name) => Host.SceneObjects.First(g => g.name == name).GetComponent<TextMeshProUGUI>().text;
    static (int, int) HeroAt => (Game.Hero.currentX, Game.Hero.currentY);

    // What the stairs' Yes button calls, from the floor before.
    static void ToFloor(int floor)
    {
        Game.GC.scoreController.Levels = floor - 1;
        Game.GC.NextLevel();
        // 4 s covers the loading screen and the floor-name overlay, which take about 0.5 + 1 + 2 s
        // in the first test.
        Host.Run(4f);
    }

    static void Swipes(params (int, int)[] steps)
    {
        foreach (var s in steps) Game.Swipe(s.Item1, s.Item2);
    }

    /// <summary>
    /// Matches only tiles strictly inside a room's walls: a room at xPos 10 with width 6 accepts x
    /// 11 to 14. Single fails if no room, or more than one, holds the point.
    /// </summary>
    static Room RoomOf(List<Room> rooms, int x, int y) => rooms.Single(r =>
        x > r.xPos && x < r.xPos + r.roomWidth - 1 && y > r.yPos && y < r.yPos + r.roomHeight - 1);

    [Fact]
    public void Job5_TownExitAsksThenYesLoadsFloorOneWithItsName()
    {
        Game.Load(1);
        // From the town start at (15, 10): nine steps up give y 19, then four steps right with one
        // down and one up give x 19, then two more up give y 21.
        Swipes((0, 1), (0, 1), (0, 1), (0, 1), (0, 1), (0, 1), (0, 1), (0, 1), (0, 1), (1, 0), (1, -1), (1, 0), (1, 1), (0, 1), (0, 1));
        Assert.Equal((19, 21), HeroAt);
        Assert.True(Game.Open("NextLevelPrompt"));
        // No closes the prompt without going down; stepping off the stairs and back on must open
        // it again.
        Game.Tap("NextLevelNo");
        Assert.False(Game.Open("NextLevelPrompt"));
        Assert.Equal(0, Game.GC.scoreController.Levels);
        Swipes((0, -1), (0, 1));
        Assert.True(Game.Open("NextLevelPrompt"));

        // The 0.5 s after the tap shows the loading screen with play paused; one more second
        // brings the floor-name overlay, and two more clear it.
        Game.Tap("NextLevelYes", 0.5f);
        Assert.True(Game.Open("Loading"));
        Assert.False(Game.GC.IsPlaying());
        Host.Run(1f);
        Assert.True(Game.Open("LevelOverlay"));
        Assert.Equal("Valley 1", Text("LevelOverlayText"));
        Host.Run(2f);
        Assert.False(Game.Open("LevelOverlay"));
        Assert.True(Game.GC.IsPlaying());
        Assert.Equal(1, Game.GC.scoreController.Levels);
        Assert.Equal("f1", Text("FloorText"));
        Assert.Contains(Nodes, n => n.unitObject is Enemy);
        Assert.Contains(Nodes, n => n.tileObject is Item);
        Assert.Contains(12, NpcIds);
        // The hero starts the new floor somewhere other than the town stairs.
        Assert.NotEqual((19, 21), HeroAt);
    }

    // Per floor: hero and exit in different rooms, on most floors the exit's farther than most rooms are;
    // monsters, loot, traps from floor 2, NPCs by floor; 5 and 13 are outposts with a shop; some dungeon floor gets a shop room with its keeper inside the door.
    [Fact]
    public void Job5_EachFloorFollowsItsNumber()
    {
        Game.Load(3);
        FieldInfo roomsField = typeof(BoardCreator).GetField("rooms", BindingFlags.NonPublic | BindingFlags.Instance);
        int shopRooms = 0, farExits = 0;
        // Floors 1 to 14 in one run; 5 and 13 are fixed outposts checked by exact positions, and
        // the other 12 are generated and checked by rules.
        for (int f = 1; f <= 14; f++)
        {
            ToFloor(f);
            Node exit = Nodes.Single(n => n.exit != null);
            List<Node> items = Nodes.Where(n => n.tileObject is Item).ToList();
            List<int> npcs = NpcIds;
            if (f == 5 || f == 13)
            {
                Assert.Equal((10, 13), HeroAt);
                Assert.Equal((19, 11), (exit.gridX, exit.gridY));
                Assert.DoesNotContain(Nodes, n => n.unitObject is Enemy);
                Assert.Equal(new[] { 3, 5, 6, 7 }, npcs.OrderBy(i => i));
                // The outpost shop holds exactly ten tiles with items still to be paid for.
                Assert.Equal(10, items.Count(n => n.shopTile && ((Item)n.tileObject).ActualItem.needPay));
                continue;
            }
            var rooms = (List<Room>)roomsField.GetValue(Game.GC.board);
            Room heroRoom = RoomOf(rooms, HeroAt.Item1, HeroAt.Item2), exitRoom = RoomOf(rooms, exit.gridX, exit.gridY);
            Assert.NotSame(heroRoom, exitRoom);
            Assert.Equal(RoomType.ENTRANCE, heroRoom.type);
            Assert.Equal(RoomType.EXIT, exitRoom.type);
            var others = rooms.Where(r => r != heroRoom && r != exitRoom && r.type != RoomType.SHOP).ToList();
            float far = (exitRoom.V2Center - heroRoom.V2Center).sqrMagnitude;
            // A floor counts as far when more than half the other rooms are nearer the hero's room
            // than the exit is. Squared distances keep the same order, so no square root is
            // needed.
            if (others.Count(r => (r.V2Center - heroRoom.V2Center).sqrMagnitude < far) * 2 > others.Count) farExits++;
            Assert.InRange(Nodes.Count(n => n.unitObject is Enemy), 4, 20);
            // Free items only, so shop stock is not counted as loot.
            Assert.True(items.Count(n => !((Item)n.tileObject).ActualItem.needPay) >= 4);   // 5 or more drawn; two may fall on one tile
            Assert.Equal(f > 1, Nodes.Any(n => n.trap != null));
            Assert.Equal(f == 1, npcs.Contains(12));
            Assert.Equal(f == 6 || f == 12, npcs.Contains(4));
            // Each shop room must have NPC 3 on its keeper spot, facing a door tile that matches
            // the keeper's StoreEntrance, and stock with a price.
            foreach (Room shop in rooms.Where(r => r.type == RoomType.SHOP))
            {
                shopRooms++;
                Npc keeper = Game.NodeAt(shop.keeperSpot.x, shop.keeperSpot.y).unitObject as Npc;
                Assert.Equal(3, keeper.ID);
                Assert.Equal(shop.shopDoor, keeper.StoreEntrance);
                Assert.Equal(TileType.Door, Game.NodeAt((int)shop.shopDoor.x, (int)shop.shopDoor.y).tileType);
                Assert.Contains(items, n => n.shopTile && ((Item)n.tileObject).ActualItem.needPay);
            }
        }
        Assert.True(shopRooms > 0);
        // 12 generated floors pass through the loop, so at most two may have a near exit.
        Assert.True(farExits >= 10, farExits + " of 12 floors have the exit farther than most rooms");
    }

    // Turn 40 asks for new monsters; the outpost on floor 13 has none to place and no rooms of its own.
    [Fact]
    public void Job5_OutpostThirteenPassesTheRespawnTurn()
    {
        Game.Load(3);
        ToFloor(12);
        ToFloor(13);
        // 41 ended turns, each given 0.3 s, run past turn 40. The turn loop must then be idle with
        // no monsters placed, and the hero must still move one tile up from the outpost start (10,
        // 13).
        for (int i = 0; i < 41; i++)
        {
            Game.GC.turnController.EndTurn();
            Host.Run(0.3f);
        }
        Assert.False(Game.GC.turnController.processing);
        Assert.DoesNotContain(Nodes, n => n.unitObject is Enemy);
        Game.Swipe(0, 1);
        Assert.Equal((10, 14), HeroAt);
    }

    [Fact]
    public void Job6_WalkingOntoCoinsAndItemsPicksThemUp()
    {
        Game.Load(1);
        // Coins worth 250 go one tile east of the start (15, 10) and a weapon one tile west; the
        // second of run lets the drops settle.
        Game.GC.board.DropItem(16, 10, new InventoryItem(Game.GC.miscItemList.items[0]) { value = 250 });
        Game.GC.board.DropItem(14, 10, new InventoryItem(Game.GC.weaponList.items[1]));
        Host.Run(1f);
        int loot = Game.GC.scoreController.Loot;
        Game.Swipe(1, 0);
        Assert.Equal(250, Game.GC.inventory.Money);
        Assert.Contains(Game.Log(), l => l.StartsWith("250 ") && l.EndsWith("added to inventory."));
        Assert.Null(Game.NodeAt(16, 10).tileObject);
        // Coins go to Money, not to a bag slot, so slot 0 stays empty until the weapon is taken.
        Assert.Equal(Definitions.kNoInventoryItem, Game.GC.inventory.GetItem(0).item);
        Swipes((-1, 0), (-1, 0));
        Assert.Equal(Game.GC.weaponList.items[1].itemId, Game.GC.inventory.GetItem(0).item);
        // Only the weapon raises Loot, by one; the coins do not.
        Assert.Equal(loot + 1, Game.GC.scoreController.Loot);
        Assert.Null(Game.NodeAt(14, 10).tileObject);
        Assert.False(Game.Open("PickUpInfo"));
    }

    [Fact]
    public void Job6_FullBagSaysSoAndLeavesTheItem()
    {
        Game.Load(1);
        // Twenty items fill the bag, so the weapon cannot be taken by walking onto it nor by the
        // pick-up button.
        for (int i = 0; i < 20; i++) Game.GC.inventory.AddItem(new InventoryItem(Game.GC.miscItemList.items[1]));
        Game.GC.board.DropItem(16, 10, new InventoryItem(Game.GC.weaponList.items[1]));
        Host.Run(1f);
        Game.Swipe(1, 0);
        Assert.Contains("Your inventory is full!", Game.Log());
        Assert.True(Game.Open("PickUpInfo"));
        Assert.NotNull(Game.NodeAt(16, 10).tileObject);
        Game.Tap("FloorItem");
        Game.Tap("ItemPickUp");
        Assert.NotNull(Game.NodeAt(16, 10).tileObject);
        Assert.All(Enumerable.Range(0, 20), i => Assert.Equal(Game.GC.miscItemList.items[1].itemId, Game.GC.inventory.GetItem(i).item));
    }

    [Fact]
    public void Job6_ShopItemShowsPriceAndGetPutsItOnTheBill()
    {
        Game.Load(3);
        ToFloor(5);
        // From the outpost start (10, 13) eight steps right and four up reach (18, 17), a shop
        // tile.
        Swipes((1, 1), (1, 1), (1, 1), (1, 0), (1, 1), (1, 0), (1, 0), (1, 0));
        Assert.Equal((18, 17), HeroAt);
        Item item = (Item)Game.NodeAt(18, 17).tileObject;
        int price = item.ActualItem.Price;
        Assert.True(Game.Open("ItemInfo"));
        // The label reads "GET - " followed by the coin text of the price.
        Assert.Equal(Definitions.CoinText(price.ToString()), Text("ItemPickUpLabel").Replace("GET - ", ""));
        Assert.Equal(Definitions.kNoInventoryItem, Game.GC.inventory.GetItem(0).item);
        Game.Tap("ItemPickUp");
        Assert.Equal(item.itemId, Game.GC.inventory.GetItem(0).item);
        Assert.True(Game.GC.inventory.GetItem(0).actualItem.needPay);
        // Taking a shop item puts its price on the bill and takes no money.
        Assert.Equal(price, Game.GC.inventory.NeedToPay);
        Assert.Equal(0, Game.GC.inventory.Money);
        Assert.Null(Game.NodeAt(18, 17).tileObject);
    }

    // Starving hurts each regen turn: with 1 HP and no food a few steps kill the hero.
    static void Starve()
    {
        Game.Hero.Stats.FoodFullness = 0;
        // AddHP gets the difference to 1, which sets HP to 1 whatever it was.
        Game.Hero.Stats.AddHP(1 - Game.Hero.Stats.HP);
        // Alternate up and down steps so the hero stays put while turns pass; at most 20 steps,
        // stopping as soon as the game-over screen opens.
        for (int i = 0; i < 20 && !Game.Open("GameOver"); i++) Game.Swipe(0, i % 2 == 0 ? 1 : -1);
        Assert.True(Game.Open("GameOver"));
        Host.Run(3f);
    }

    [Fact]
    public void Job16_DeathShowsTheRunThenRestartBeginsInTownAfresh()
    {
        Game.Load(3);
        ToFloor(5);
        Game.GC.inventory.AddItem(new InventoryItem(Game.GC.weaponList.items[2]));
        Game.GC.inventory.EquipItem(Game.GC.inventory.GetItem(0).actualItem, 0);
        Game.GC.inventory.AddItem(new InventoryItem(Game.GC.miscItemList.items[1]));
        Game.GC.inventory.AddMoney(40);
        Game.GC.scoreController.Kills = 3;
        string weapon = Game.GC.inventory.Weapon.CTitle;
        int price = Game.GC.inventory.Weapon.Price;
        Swipes((0, 1), (0, -1));
        Starve();
        Assert.True(Game.GC.IsGameOver());
        int steps = int.Parse(Text("StatStepsValue"));
        Assert.True(steps > 0);
        Assert.Equal(("3", "2", "5", "1", weapon, "None"), (Text("StatKillsValue"), Text("StatLootValue"),
            Text("StatFloorsValue"), Text("StatLevelValue"), Text("StatWeaponValue"), Text("StatArmorValue")));
        // Score as the screen shows it: steps × 5 + loot 2 × 10 + floor 5 × 1000 + kills 3 × 25 +
        // the weapon's price; on this first run it is also the high score.
        string score = (steps * 5 + 2 * 10 + 5 * 1000 + 3 * 25 + price).ToString();
        Assert.Equal(score, Text("StatScoreValue"));
        Assert.Equal(score, Text("StatHighScoreValue"));
        // A swipe after death leaves the game-over screen open.
        Game.Swipe(0, 1);
        Assert.True(Game.Open("GameOver"));

        // Restart returns to town (floor 0) at (15, 10) with level 1, full HP, food 100 and an
        // empty bag, no equipment, no money and no kills.
        Game.Tap("Restart", 4f);
        Assert.False(Game.Open("GameOver"));
        Assert.True(Game.GC.IsPlaying());
        Assert.Equal(0, Game.GC.scoreController.Levels);
        Assert.Equal((15, 10), HeroAt);
        Assert.Equal((1, Game.Hero.Stats.MaxHP, 100), (Game.Hero.Stats.Level, Game.Hero.Stats.HP, Game.Hero.Stats.FoodFullness));
        Assert.All(Enumerable.Range(0, 20), i => Assert.Equal(Definitions.kNoInventoryItem, Game.GC.inventory.GetItem(i).item));
        Assert.Null(Game.GC.inventory.Weapon);
        Assert.Equal(0, Game.GC.inventory.Money);
        Assert.Equal(0, Game.GC.scoreController.Kills);
    }

    [Fact]
    public void Job16_HighScoreOutlivesAPoorerRun()
    {
        Game.Load(3);
        ToFloor(5);
        Starve();
        string best = Text("StatScoreValue");
        Game.Tap("Restart", 4f);
        Starve();
        // The second run's score is lower, and the high score keeps the first run's value.
        Assert.True(int.Parse(Text("StatScoreValue")) < int.Parse(best));
        Assert.Equal(best, Text("StatHighScoreValue"));
    }

    [Fact]
    public void Job24_HoldingRestPassesTurnsUntilReleased()
    {
        Game.Load(1);
        int steps = Game.GC.scoreController.Steps;
        // Release alone passes no turns.
        Game.Tap("RestRelease");
        Assert.Equal(steps, Game.GC.scoreController.Steps);
        Game.Tap("RestHold", 2f);
        int rested = Game.GC.scoreController.Steps;
        // Holding for 2 s passes more than 20 turns, with the hero staying at (15, 10).
        Assert.True(rested > steps + 20);
        Game.Tap("RestRelease");
        int after = Game.GC.scoreController.Steps;
        // After release a further 2 s adds no steps and leaves the turn loop idle.
        Host.Run(2f);
        Assert.Equal(after, Game.GC.scoreController.Steps);
        Assert.False(Game.GC.turnController.processing);
        Assert.Equal((15, 10), HeroAt);
    }
}
