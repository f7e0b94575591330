/*
 * Checks rules of the project's own classes by driving them directly or through the Game and Host
 * helpers, with Host.Run advancing simulated time. Floor generation is reseeded with
 * Random.InitState so each seed gives a fixed floor, and its result is checked by a flood fill
 * over the grid. The drop table and the path heap are built by hand and checked by counting their
 * outputs. The tweener is stepped in fixed time slices to check its position mid-way, its end
 * position and its callback.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using rds;
using UnityEngine;
using Xunit;

// Rules of the project's own classes that jobs rest on: floor generation, drop tables, the path heap, the tweener.
public class BuildRulesTests
{
    // RandomPiece.Build through BoardCreator's own reset: from one room's centre every other room's
    // centre, the hero and the exit are reached over walkable tiles.
    [Fact]
    public void GeneratedFloorJoinsEveryRoom()
    {
        Game.Load(1);
        // Floors 3, 4, 4, 3 and 3 in turn, since Levels is set to 1 + seed % 4 (for example seed 7
        // gives 1 + 3); the reseed comes before Reset so each floor can be rebuilt.
        foreach (int seed in new[] { 2, 7, 19, 42, 1234 })
        {
            Random.InitState(seed);
            Game.GC.scoreController.Levels = 1 + seed % 4;
            Game.GC.board.Reset(false);
            // The room list is private, so it is read by reflection from the live board.
            var rooms = (List<Room>)typeof(BoardCreator).GetField("rooms", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.GC.board);
            Assert.True(rooms.Count >= 2, "seed " + seed + ": " + rooms.Count + " rooms");

            Node[,] tiles = Game.GC.grid.Tiles;
            var seen = new bool[tiles.GetLength(0), tiles.GetLength(1)];
            // Flood fill over four neighbours, no diagonals, from the first room's centre; every
            // walkable tile it reaches is marked in seen.
            var open = new Stack<(int x, int y)>();
            Vector2 start = rooms[0].V2Center;
            open.Push(((int)start.x, (int)start.y));
            while (open.Count > 0)
            {
                var p = open.Pop();
                // The bounds test runs before indexing, so neighbours pushed off the grid edge are
                // simply dropped.
                if (p.x < 0 || p.y < 0 || p.x >= seen.GetLength(0) || p.y >= seen.GetLength(1) || seen[p.x, p.y] || !tiles[p.x, p.y].walkable) continue;
                seen[p.x, p.y] = true;
                open.Push((p.x + 1, p.y)); open.Push((p.x - 1, p.y));
                open.Push((p.x, p.y + 1)); open.Push((p.x, p.y - 1));
            }
            foreach (Room room in rooms)
                Assert.True(seen[(int)room.V2Center.x, (int)room.V2Center.y], "seed " + seed + ": room at " + room.xPos + "," + room.yPos + " cut off");
            Assert.True(seen[Game.Hero.currentX, Game.Hero.currentY], "seed " + seed + ": hero cut off");
            // Single also asserts that the floor has exactly one exit tile.
            Node exit = tiles.Cast<Node>().Single(n => n.exit != null);
            Assert.True(seen[exit.gridX, exit.gridY], "seed " + seed + ": exit cut off");
        }
    }

    /// <summary>
    /// Counts its own OnRDSHit calls, so the test can check that the hit callback fires once for
    /// each time the entry is drawn.
    /// </summary>
    class Counted : RDSValue<string>
    {
        public int hits;
        public Counted(string v, double p) : base(v, p, false, false, true) { }
        public override void OnRDSHit(System.EventArgs e) { hits++; }
    }

    [Fact]
    public void RdsTableDrawsByWeightAndThroughNestedTables()
    {
        Random.InitState(5);
        var heavy = new Counted("heavy", 0);
        var light = new Counted("light", 0);
        var never = new Counted("never", 0);
        var table = new RDSTable();
        // Weights 3, 1 and 0 over 4000 draws should give a heavy-to-light ratio near 3 (about 3000
        // to 1000), checked within 2.6 to 3.4; weight 0 must never be drawn.
        table.AddEntry(heavy, 3);
        table.AddEntry(light, 1);
        table.AddEntry(never, 0);
        table.rdsCount = 4000;
        List<IRDSObject> result = table.rdsResult.ToList();
        Assert.Equal(4000, result.Count);
        int h = result.Count(o => o == heavy), l = result.Count(o => o == light);
        Assert.Equal(0, result.Count(o => o == never));
        Assert.InRange(h / (double)l, 2.6, 3.4);
        Assert.Equal(h, heavy.hits);

        // A drawn nested table puts its own draws in the result, never itself.
        var inner = new RDSTable { rdsCount = 2 };
        var a = new Counted("a", 0);
        inner.AddEntry(a, 1);
        var outer = new RDSTable { rdsCount = 3 };
        outer.AddEntry(inner, 1);
        List<IRDSObject> nested = outer.rdsResult.ToList();
        Assert.Equal(6, nested.Count);
        Assert.All(nested, o => Assert.Same(a, o));
        Assert.Equal(6, a.hits);
    }

    // PathFinding's open set: RemoveFirst gives the lowest fCost, ties to the lowest hCost, also after
    // UpdateItem lowers a cost.
    [Fact]
    public void HeapHandsOutLowestCostFirst()
    {
        var heap = new Heap<Node>(16);
        int[][] costs = { new[] { 30, 5 }, new[] { 10, 10 }, new[] { 12, 8 }, new[] { 50, 0 }, new[] { 14, 14 }, new[] { 5, 40 } };
        // The third constructor argument becomes gridX and is set to the list index, so the
        // RemoveFirst order can be compared with indexes.
        var nodes = costs.Select((c, i) => new Node(true, Vector3.zero, i, 0) { gCost = c[0], hCost = c[1] }).ToList();
        foreach (Node n in nodes) heap.Add(n);
        Assert.True(heap.Contains(nodes[4]));
        nodes[4].gCost = 1; // 15: now first
        // The cost is lowered after the node is already in the heap, so UpdateItem is what this
        // step checks: 1 + 14 = 15 puts node 4 first. The tie at 20 goes to node 2 (h 8) ahead of
        // node 1 (h 10).
        heap.UpdateItem(nodes[4]);
        var order = new List<int>();
        while (heap.Count > 0) order.Add(heap.RemoveFirst().gridX);
        // fCosts: 35, 20 (h10), 20 (h8), 50, 15, 45
        Assert.Equal(new[] { 4, 2, 1, 0, 5, 3 }, order);
        // A removed node is no longer reported by Contains.
        Assert.False(heap.Contains(nodes[0]));
    }

    [Fact]
    public void TweenerMovesOverItsDurationThenCallsBack()
    {
        Game.Load(1, play: false);
        var obj = new GameObject("mover");
        int called = 0;
        // Linear move from 0 to 4 on x over 0.5 s; at 0.25 s it should be near x = 2, checked
        // loosely (1 to 3) since time advances in frames.
        MyTween.Tweener.MoveTo(obj, Vector3.zero, new Vector3(4, 0, 0), 0.5f, 0f, MyTween.Tweener.TweenerEaseType.Linear, () => called++);
        Host.Run(0.25f);
        Assert.InRange(obj.transform.position.x, 1f, 3f);
        Assert.Equal(0, called);
        // 0.75 s in all is past the end, so the position must be exactly the target, within
        // Vector3's tolerance, and the callback must have run once.
        Host.Run(0.5f);
        Assert.Equal(new Vector3(4, 0, 0), obj.transform.position);
        Assert.Equal(1, called);

        // Stop halts it where it is and drops the callback.
        MyTween.Tweener.MoveTo(obj, obj.transform.position, new Vector3(4, 8, 0), 0.5f, 0f, MyTween.Tweener.TweenerEaseType.EaseInOutSine, () => called++);
        Host.Run(0.2f);
        MyTween.Tweener.Stop(obj);
        float y = obj.transform.position.y;
        Host.Run(1f);
        // After 0.2 of a 0.5 s eased move the y lies strictly between start and target; a further
        // second must not change it or call back again.
        Assert.InRange(y, 0.1f, 7.9f);
        Assert.Equal(y, obj.transform.position.y);
        Assert.Equal(1, called);
    }
}
