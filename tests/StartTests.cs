/*
 * Checks the start of play and basic hero control. The tests drive the game through host swipes,
 * taps, key presses and orientation changes, then read the grid, stats, log and HUD. The helpers
 * cover shared steps: At reads the hero's tile, and Dungeon loads a seed and reaches floor 1
 * through NextLevel. Turn ends one turn and waits for the turn controller to finish, and
 * MonsterBeside moves a floor monster next to the hero. The tests assume the hero starts at 15,10
 * in town.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void Job1_SceneLoadsTownWithMenuThenPlayBegins()
    {
        Game.Load(play: false);
        Assert.True(Game.Open("Menu"));
        Assert.Equal(new Vector3(15, 10, 0), Game.Hero.transform.position);
        Assert.Equal(Game.Hero.Stats.MaxHP, (int)Game.GC.hud.HpBar.valueMax);
        Assert.False(Game.GC.IsPlaying());
        Game.Tap("Play");
        Assert.False(Game.Open("Menu"));
        Assert.True(Game.GC.IsPlaying());
    }

    static (int, int) At() => (Game.Hero.currentX, Game.Hero.currentY);

    // Floor 1 through the game's own flow (NextLevel: loading, floor name, play resumes).
    static void Dungeon(int seed = 1)
    {
        Game.Load(seed);
        Game.GC.NextLevel();
        // Four seconds cover loading and the floor name, so the checks see play resumed on floor
        // 1.
        Host.Run(4f);
        Assert.True(Game.GC.IsPlaying());
        Assert.Equal(1, Game.GC.scoreController.Levels);
    }

    // Passes one turn as the game does when the hero uses an item.
    static void Turn()
    {
        Game.GC.turnController.EndTurn();
        // Waits until processing is false or three seconds pass, so the next EndTurn does not
        // start while the current turn is still being processed.
        Host.RunUntil(() => !Game.GC.turnController.processing, 3f);
    }

    // A monster of the floor, moved beside the hero with the game's own teleport; returns it and the direction.
    static (Enemy, int, int) MonsterBeside()
    {
        // Takes the first active Enemy; First throws if the floor has none.
        Enemy e = Host.SceneObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Enemy>()).First(m => m != null);
        // Scans the eight neighbours with dx outer and dy inner, both from -1 to 1, and takes the
        // first free one; southwest (-1,-1) is tried first. The returned dx,dy is the swipe
        // direction from the hero to the monster.
        for (int dx = -1; dx <= 1; dx++)
            for (int dy = -1; dy <= 1; dy++)
            {
                Node n = Game.NodeAt(Game.Hero.currentX + dx, Game.Hero.currentY + dy);
                // A tile counts as free only if it is walkable, not occupied and holds no unit.
                if ((dx != 0 || dy != 0) && n.walkable && !n.occupied && n.unitObject == null)
                {
                    e.TeleportTo(n.gridX, n.gridY, false);
                    // One second lets the teleport finish before the caller acts.
                    Host.Run(1f);
                    return (e, dx, dy);
                }
            }
        // Reached only when all eight neighbours are blocked.
        throw new System.Exception("no free tile beside the hero");
    }

    [Fact]
    public void Job2_SwipesWalkEightWaysWallsBlockAndSightFogsWhatIsLeft()
    {
        Game.Load();
        // The eight offsets sum to zero on each axis, so the walk ends back at 15,10.
        var steps = new[] { (0, 1), (1, 1), (1, 0), (1, -1), (0, -1), (-1, 0), (-1, 1), (-1, -1) };
        (int x, int y) = At();
        foreach (var (dx, dy) in steps)
        {
            Game.Swipe(dx, dy);
            x += dx; y += dy;
            Assert.Equal((x, y), At());
        }
        Assert.Equal((15, 10), At());
        Game.Swipe(0, -1); // the town's south wall
        Assert.Equal((15, 10), At());

        Tile start = Game.NodeAt(15, 9).tile;
        // The tile's second child is its fog sprite: alpha 0 while in sight, 0.85 once seen but
        // out of sight.
        SpriteRenderer fog = start.transform.GetChild(1).GetComponent<SpriteRenderer>();
        Assert.True(Game.GC.grid.visibility[15, 9]);
        Assert.Equal(0f, fog.color.a, 2);
        // Counts the visited tiles before walking north, for the growth check after the walk.
        int seen = Game.GC.grid.Tiles.Cast<Node>().Count(n => n.visited);
        Unit guard = Game.NodeAt(11, 20).unitObject;  // townsfolk out of sight are hidden
        SpriteRenderer shadow = guard.transform.GetChild(1).GetComponent<SpriteRenderer>();
        Assert.False(shadow.enabled);
        for (int i = 0; i < 9; i++) Game.Swipe(0, 1);
        Assert.Equal((15, 19), At());
        // Nine steps north reveal more than 20 new tiles; 15,9 leaves sight but stays marked as
        // visited.
        Assert.True(Game.GC.grid.Tiles.Cast<Node>().Count(n => n.visited) > seen + 20);
        Assert.False(Game.GC.grid.visibility[15, 9]);
        Assert.True(Game.NodeAt(15, 9).visited);
        Assert.True(shadow.enabled);
        Assert.Equal(0.85f, fog.color.a, 2);

        Host.Swipe(new Vector2(0f, -100f), 60); // a finger that keeps moving for a second: still one step
        Host.Run(2f);
        // The drag ends one step south of 15,19.
        Assert.Equal((15, 18), At());
    }

    [Fact]
    public void Job3_SwipeIntoMonsterAttacksAndKillGivesExperienceAndLevel()
    {
        Dungeon(5);
        var (monster, dx, dy) = MonsterBeside();
        var at = At();
        int hp = Game.Hero.Stats.MaxHP;
        // One experience short of a level, so the kill levels the hero.
        Game.Hero.GainExp(Game.Hero.Stats.MaxExp - 1);
        // A 100-pixel swipe toward the monster attacks it, so the hero stays put.
        Host.Swipe(new Vector2(dx * 100f, dy * 100f));
        Host.Run(0.2f);
        Assert.Equal(at, At());
        var texts = Host.SceneObjects.Where(o => o.activeInHierarchy && o.GetComponent<TextMeshFloatGone>() != null)
            .Select(o => o.GetComponent<TextMeshPro>().text).ToList();
        Assert.Contains(texts, t => t == "Missed" || int.TryParse(t, out _));
        Host.Run(1f);
        Assert.Contains(Game.Log(), l => l.Contains("HERO") && (l.Contains("damage to") || l.Contains("missed")));

        var log = new List<string>();
        // Up to 20 swipes, each aimed again at the monster's current tile in case it moved.
        for (int i = 0; i < 20 && monster.gameObject.activeSelf; i++)
        {
            Game.Swipe(monster.currentX - Game.Hero.currentX, monster.currentY - Game.Hero.currentY);
            // Rich-text tags are stripped so that lines start with the monster's plain name.
            log.AddRange(Game.Log().Select(l => System.Text.RegularExpressions.Regex.Replace(l, "<[^>]*>", "")));
        }
        Assert.False(monster.gameObject.activeSelf);
        Assert.Contains(log, l => l.StartsWith(monster.name) && l.Contains("HERO."));          // it struck back
        Assert.Contains(Game.Log(), l => l.Contains("HERO") && l.Contains("defeated") && l.Contains(monster.name));
        Assert.Equal(1, Game.GC.scoreController.Kills);
        Assert.Equal(2, Game.Hero.Stats.Level);
        // Experience carries over: for example, with MaxExp 10 and KilledEXP 5, 9 + 5 = 14, and 14
        // minus 10 leaves 4, which is KilledEXP - 1.
        Assert.Equal(monster.Stats.KilledEXP - 1, Game.Hero.Stats.Exp);
        // A level adds at least 3 max HP, refills HP and updates the HUD bar.
        Assert.True(Game.Hero.Stats.MaxHP >= hp + 3);
        Assert.Equal(Game.Hero.Stats.MaxHP, Game.Hero.Stats.HP);
        Assert.Equal(Game.Hero.Stats.MaxHP, (int)Game.GC.hud.HpBar.valueMax);
        Assert.Contains(Game.Log(), l => l.Contains("You are now level") && l.Contains("2"));
        Assert.Contains(">2<", Host.SceneObjects.First(o => o.name == "LevelText").GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void Job23_BackOpensOptionsWithBarsClosesTopmostWindowAndWindowsBlockSwipes()
    {
        Game.Load();
        // With no window open, Escape opens Options and shows the experience and hunger bars.
        Host.PressKey(KeyCode.Escape);
        Host.Run(1f);
        Assert.True(Game.Open("Options"));
        Assert.True(Game.GC.hud.ExpBar.gameObject.activeInHierarchy && Game.GC.hud.HungerBar.gameObject.activeInHierarchy);
        // An open window blocks swipes, so the hero stays at 15,10.
        Game.Swipe(0, 1);
        Assert.Equal((15, 10), At());
        Host.PressKey(KeyCode.Escape);
        Host.Run(1f);
        Assert.False(Game.Open("Options"));
        Game.Swipe(0, 1);
        Assert.Equal((15, 11), At());

        Game.Tap("InventoryButton");
        Game.Swipe(0, 1);
        Assert.Equal((15, 11), At());
        Game.Tap("OptionsButton");
        // Escape closes only the topmost window, here Options over Inventory.
        Host.PressKey(KeyCode.Escape);
        Host.Run(1f);
        Assert.False(Game.Open("Options"));
        Assert.True(Game.Open("Inventory"));
        Host.PressKey(KeyCode.Escape);
        Host.Run(1f);
        Assert.False(Game.Open("Inventory"));
        Game.Swipe(0, 1);
        Assert.Equal((15, 12), At());

        Game.Hero.GainExp(1);    // the bars show and would hide themselves after 2 s
        Game.Hero.Hungry(-10);
        Game.Tap("OptionsButton");
        Host.Run(2f);
        // With Options open, both bars stay shown after the two seconds.
        Assert.True(Game.GC.hud.ExpBar.gameObject.activeInHierarchy && Game.GC.hud.HungerBar.gameObject.activeInHierarchy);
    }

    [Fact]
    public void Job27_TurningThePhoneSwitchesTheCanvasMatch()
    {
        Game.Load();
        CanvasScaler scaler = GameObject.FindGameObjectWithTag("Canvas").GetComponent<CanvasScaler>();
        Host.SetOrientation(DeviceOrientation.LandscapeLeft);
        Host.Run(0.5f);
        // Landscape matches width (0) and portrait matches height (1).
        Assert.Equal(0f, scaler.matchWidthOrHeight);
        Host.SetOrientation(DeviceOrientation.Portrait);
        Host.Run(0.5f);
        Assert.Equal(1f, scaler.matchWidthOrHeight);
    }

    [Fact]
    public void HungerDropsEveryFewTurnsInTheDungeonOnly()
    {
        Game.Load();
        // Twelve turns in town leave the hero's food at 100.
        for (int i = 0; i < 12; i++) Turn();
        Assert.Equal(100, Game.Hero.Stats.FoodFullness);

        Dungeon();
        int food = Game.Hero.Stats.FoodFullness, wait = Game.Hero.Stats.TurnsUntilNextHungryDrop;
        Assert.True(wait > 1);
        // After wait - 1 turns nothing drops; the next turn drops food by one, and the HUD hunger
        // bar follows.
        for (int i = 1; i < wait; i++) Turn();
        Assert.Equal(food, Game.Hero.Stats.FoodFullness);
        Turn();
        Assert.Equal(food - 1, Game.Hero.Stats.FoodFullness);
        Assert.Equal(food - 1, (int)Game.GC.hud.HungerBar.valueCurrent);
    }

    [Fact]
    public void HpRegeneratesWhenFedAndStarvingHurts()
    {
        Game.Load();
        Turn(); // a new hero's first turn ticks; then one every 10 turns at level 1
        Game.Hero.Stats.HP = 5;
        for (int i = 0; i < 10; i++) Turn();
        // Ten turns at level 1 restore one HP, from 5 to 6.
        Assert.Equal(6, Game.Hero.Stats.HP);
        Assert.Equal(6, (int)Game.GC.hud.HpBar.valueCurrent);
        Game.Hero.Stats.FoodFullness = 0;
        for (int i = 0; i < 10; i++) Turn();
        // With food at 0, ten turns cost one HP instead.
        Assert.Equal(5, Game.Hero.Stats.HP);
        Assert.Equal(5, (int)Game.GC.hud.HpBar.valueCurrent);
    }

    [Fact]
    public void ConfusionScramblesTheSwipe()
    {
        Game.Load();
        // Steps to 15,11 first so that confused steps have room.
        Game.Swipe(0, 1);
        Game.Hero.Stats.AddStatus(UnitStatus.CONFUSE, 20);
        var moves = new HashSet<(int, int)>();
        for (int i = 0; i < 8; i++)
        {
            var (x, y) = At();
            Game.Swipe(0, 1);
            moves.Add((Game.Hero.currentX - x, Game.Hero.currentY - y));
            // Steps back down whenever the hero ends north of row 11, which keeps the trials in
            // the same area.
            if (Game.Hero.currentY > 11) Game.Swipe(0, -1);
        }
        // At least one step went somewhere other than north or stayed put, and every step stayed
        // within one tile.
        Assert.Contains(moves, m => m != (0, 1) && m != (0, 0));
        Assert.All(moves, m => Assert.True(System.Math.Abs(m.Item1) <= 1 && System.Math.Abs(m.Item2) <= 1));
    }
}
