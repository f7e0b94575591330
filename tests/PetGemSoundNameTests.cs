/*
 * Drives the game through swipes, taps and the host clock to check four areas: pet hatching and
 * following, the gem shop, sound and music reports, and renaming the hero. Each test loads a game,
 * sometimes over a save folder that SaveWith writes beforehand. It then moves the hero with Walk,
 * ToHatchery or ToScribe and reads the results through small helpers: Said for conversation text,
 * Bag for the inventory and Heard for sound reports. Helpers that read the screen first run the
 * host clock, so that dialogs and animations have settled.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PetGemSoundNameTests
{
    /// <summary>
    /// ES2 key prefix for one hatcher's saved data; the hatcher's grid spot, such as "10_22", is
    /// appended, so each hatcher has its own entry.
    /// </summary>
    const string Hatcher = "save.es?encrypt=true&password=savable&tag=eggHatcher_";

    // A save folder written before the start through the game's own keys and formats: the hungry guard's quest
    // done (he no longer blocks the hatchery door) and, when given, one hatcher's data (EggHatcher.hatchData).
    static string SaveWith(string hatcher = null, int[] data = null)
    {
        // A new random folder on each call keeps one test's saved keys out of another test's load.
        string dir = Path.Combine(Path.GetTempPath(), "roguetest-" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        // The path is set before anything is saved, so ES2 writes into this folder and Game.Load
        // later reads the same files.
        Application.persistentDataPath = dir;
        ES2.Save<int>(new List<int> { 1 }, "save.es?encrypt=true&password=savable&tag=quests");
        // The data array is only written when a hatcher spot is given.
        if (hatcher != null) ES2.Save<int>(data, Hatcher + hatcher);
        return dir;
    }

    /// <summary>
    /// The timestamp is in the same units as a hatcher's stored due time; the one-day check at
    /// 86390 to 86400 shows these are seconds.
    /// </summary>
    static int Now => (int)Helpers.GetTimeStamp();

    /// <summary>
    /// Runs the legs in order, and each leg repeats one swipe n times; for example, (0,1,9) then
    /// (-1,0,4) takes the hero from 15,10 to 11,19.
    /// </summary>
    static void Walk(params (int dx, int dy, int n)[] legs)
    {
        foreach (var (dx, dy, n) in legs)
            for (int i = 0; i < n; i++) Game.Swipe(dx, dy);
    }

    // From the start (15,10) to 11,21 in front of the hatchers, or to 11,19 beside the town scribe.
    static void ToHatchery() => Walk((0, 1, 9), (-1, 0, 4), (0, 1, 2));
    /// <summary>
    /// Stops one leg before ToHatchery, leaving off its last two steps north.
    /// </summary>
    static void ToScribe() => Walk((0, 1, 9), (-1, 0, 4));

    /// <summary>
    /// The half second lets the conversation text be set before it is read; the text is found by
    /// child order under the Conversation panel.
    /// </summary>
    static string Said() { Host.Run(0.5f); return Game.GC.hud.Conversation.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text; }

    static void Slot(int i)
    {
        GameObject bag = Host.SceneObjects.First(o => o.name == "Inventory");
        // Inactive slots are included, so index i follows slot order even when a slot is hidden;
        // invoking onClick acts as a tap, and the one-second run lets the result show.
        bag.GetComponentsInChildren<InventorySlotItem>(true)[i].GetComponent<Button>().onClick.Invoke();
        Host.Run(1f);
    }

    /// <summary>
    /// Scans all 20 slots, drops those holding kNoInventoryItem and keeps slot order; an empty bag
    /// gives an empty list.
    /// </summary>
    static List<InventoryItem> Bag() =>
        Enumerable.Range(0, 20).Select(i => Game.GC.inventory.GetItem(i)).Where(s => s.item != Definitions.kNoInventoryItem)
            .Select(s => s.actualItem).ToList();

    /// <summary>
    /// True when both axis gaps are at most one tile, so diagonal neighbours and the same tile both
    /// count.
    /// </summary>
    static bool Near(Unit a, Unit b) => System.Math.Abs(a.currentX - b.currentX) <= 1 && System.Math.Abs(a.currentY - b.currentY) <= 1;

    [Fact]
    public void Job14_HatchedEggIsHandedOverThePetFollowsSwapsAndShowsItsInfo()
    {
        // The third entry is the due time, here 61 seconds in the past, so the egg has hatched by
        // load; 4242 is the id checked on the item that is handed over.
        Game.Load(save: SaveWith("10_22", new[] { 1, 4242, Now - 61, 2 }));
        ToHatchery();
        Assert.Equal((11, 21), (Game.Hero.currentX, Game.Hero.currentY));
        Assert.IsType<Pet>(Game.NodeAt(10, 22).unitObject);                 // hatched: the pet waits in the hatcher
        // From 11,21 the diagonal swipe goes into the hatcher at 10,22, which starts a talk
        // instead of a step.
        Game.Swipe(-1, 1);
        Assert.Contains("take this pet", Said());
        Game.Tap("ConversationTap");
        Game.Tap("ConversationYes");
        InventoryItem companion = Assert.Single(Bag());
        // What is handed over is still an egg item carrying the saved id.
        Assert.Equal((4242, 1, true), (companion.uniqueId, companion.value, companion.IsEgg()));

        Game.Tap("InventoryButton");
        // Using the egg in slot 0 summons the pet and empties the bag.
        Slot(0);
        Game.Tap("ItemUse");
        Game.Tap("CloseInventory");
        Unit pet = Game.Hero.Pet();
        Assert.Equal("Pet Bat", pet.name);
        Assert.Empty(Bag());
        // Two steps south and three east; the pet must still be within one tile of the hero
        // afterwards.
        Walk((0, -1, 2), (1, 0, 3));
        Assert.True(Near(pet, Game.Hero));

        var (hx, hy, px, py) = (Game.Hero.currentX, Game.Hero.currentY, pet.currentX, pet.currentY);
        // Swiping into the pet swaps places: the hero takes the pet's tile and the pet takes the
        // hero's old node.
        Game.Swipe(px - hx, py - hy);
        Assert.Equal((px, py, hx, hy), (Game.Hero.currentX, Game.Hero.currentY, pet.currentX, pet.currentY));
        Assert.Same(pet, Game.NodeAt(hx, hy).unitObject);

        // Tapping the pet's tile opens ItemInfo; its texts are joined with "|" so one Contains
        // check covers every label.
        Assert.True(Host.TapTile(pet.currentX, pet.currentY));
        Host.Run(1f);
        Assert.True(Game.Open("ItemInfo"));
        string info = string.Join("|", Host.SceneObjects.First(o => o.name == "ItemInfo")
            .GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
        Assert.Contains("Pet Bat", info);
        Assert.Contains("LEVEL: 1", info);
    }

    [Fact]
    public void HatcherRefusesANonEggHatchesAnEggOverADayWithTimerKeptAcrossARestart()
    {
        // No hatcher data is saved, so both hatchers start empty; the folder path is kept for the
        // reload below.
        string save = Game.Load(save: SaveWith());
        Game.GC.inventory.AddItem(new InventoryItem(Game.GC.eggList.items[1]));
        Game.GC.inventory.AddItem(new InventoryItem(InventoryItem.GetList(ItemCategory.misc)[4]));
        ToHatchery();
        Game.Swipe(0, 1);
        Assert.Contains("no pet", Said());
        Game.Tap("ConversationTap");
        Game.Tap("ConversationYes");                                         // "Hatch Egg": the bag opens to choose
        Assert.True(Game.Open("Inventory"));
        // Choosing the non-egg in slot 1 is refused: the bag keeps both items and nothing is saved
        // for the hatcher.
        Slot(1);
        Game.Tap("ItemCallback");
        Assert.Contains("million years", Said());
        Assert.Equal(2, Bag().Count);
        Assert.False(ES2.Exists(Hatcher + "11_22"));

        Game.Tap("ConversationYes");
        // Choosing the egg in slot 0 starts hatching; the egg leaves the bag.
        Slot(0);
        Game.Tap("ItemCallback");
        Assert.Contains("must wait", Said());
        Assert.Equal("Healing Draught", Assert.Single(Bag()).title);
        int[] data = ES2.LoadArray<int>(Hatcher + "11_22");
        Assert.Equal(new[] { 0, 1 }, new[] { data[0], data[3] });
        // The due time is one day, 86400 seconds, ahead; the lower bound of 86390 allows for time
        // spent on the taps.
        Assert.InRange(data[2] - Now, 86390, 86400);
        EggHatcher hatcher = (EggHatcher)Game.NodeAt(11, 22).tileObject;
        TextMeshPro timer = hatcher.transform.GetChild(2).GetComponent<TextMeshPro>();
        Host.Run(2f);
        Assert.True(timer.gameObject.activeInHierarchy);
        // Starting from about a day, the countdown reads 23 or 24 hours.
        Assert.Matches("^2[34]h", timer.text);

        // The reload builds new scene objects, so the hatcher and its timer are fetched again.
        Game.Load(save: save);                                               // still hatching after a restart
        hatcher = (EggHatcher)Game.NodeAt(11, 22).tileObject;
        timer = hatcher.transform.GetChild(2).GetComponent<TextMeshPro>();
        Host.Run(1f);
        Assert.True(timer.gameObject.activeInHierarchy && hatcher.transform.GetChild(3).gameObject.activeInHierarchy);
        Assert.Matches("^2[34]h", timer.text);
        // While the egg is still hatching, no pet stands on the hatcher.
        Assert.Null(Game.NodeAt(11, 22).unitObject);
        ToHatchery();
        Game.Swipe(0, 1);
        Assert.Contains("hatch soon", Said());
    }

    [Fact]
    public void PetFightsGainsLevelsWithTheHeroAndKeepsThemWhenCalledAgain()
    {
        Game.Load();
        // Moves to floor 1; the four seconds cover the loading before play resumes.
        Game.GC.NextLevel();
        Host.Run(4f);
        Game.Hero.SummonPet(1, 77);
        Host.Run(1f);
        Unit pet = Game.Hero.Pet();
        Enemy foe = Host.SceneObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Enemy>()).First(m => m != null);
        foe.Stats.HP = 2;
        // With only 2 HP and placed on the tile just south of the pet, the foe gives the pet a
        // quick fight.
        foe.TeleportTo(pet.currentX, pet.currentY - 1, false);
        var log = new List<string>();
        // Runs at most 15 turns and stops once the foe is inactive; each turn waits until
        // processing ends or three seconds pass.
        for (int i = 0; i < 15 && foe.gameObject.activeSelf; i++)
        {
            Game.GC.turnController.EndTurn();
            Host.RunUntil(() => !Game.GC.turnController.processing, 3f);
            log.AddRange(Game.Log());
        }
        Assert.False(foe.gameObject.activeSelf);
        Assert.Contains(log, l => l.Contains("Pet Bat") && l.Contains("defeated") && l.Contains(foe.name));
        Assert.Equal(foe.Stats.KilledEXP, Game.Hero.Stats.Exp);              // the pet's kill counts for the hero
        Assert.Equal(foe.Stats.KilledEXP, pet.Stats.Exp);                    // and the hero shares it with the pet

        // Giving the hero the pet's MaxExp also passes enough to the pet for a level.
        Game.Hero.GainExp(pet.Stats.MaxExp);
        Assert.Equal(2, pet.Stats.Level);
        Assert.Contains(Game.Log(), l => l.Contains("Pet Bat") && l.Contains("is now level"));
        Game.Hero.UnsummonPet();
        Host.Run(1f);
        Assert.Null(Game.Hero.Pet());
        // Summoned again with the same arguments, the pet comes back still at level 2.
        Game.Hero.SummonPet(1, 77);
        Assert.Equal(2, Game.Hero.Pet().Stats.Level);
    }

    [Fact]
    public void Job19_NewGameHasTenGemsBuyingSpendsAndTooFewTurnsToThePacks()
    {
        // A new game with no save folder given; the folder returned by Load is kept for the
        // reload.
        string save = Game.Load();
        Assert.Equal(10, Game.GC.iapContent.Gems);
        Game.Tap("OptionsButton");
        Game.Tap("GemShopButton");
        Assert.Equal(16, Host.SceneObjects.Count(o => o.name.StartsWith("GemItem_") && o.activeInHierarchy));
        // This item costs one gem (10 becomes 9), and both the HUD gem text and the bag reflect
        // the purchase.
        Game.Tap("GemItem_1");
        Game.Tap("ItemCallback");
        Assert.Equal(9, Game.GC.iapContent.Gems);
        Assert.Equal("9", Host.SceneObjects.First(o => o.name == "GemText").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("Healing Draught", Assert.Single(Bag()).title);

        Game.Tap("GemItem_13");                                              // a Bug Egg costs 25
        Game.Tap("ItemCallback");
        Assert.Contains(Game.Log(), l => l.Contains("Need more gems!"));
        Assert.Equal(9, Game.GC.iapContent.Gems);
        Assert.Single(Bag());
        // When gems are too few, the shop switches from the items view to the packs view.
        Assert.True(Game.Open("GemPacksView") && !Game.Open("GemItemsView"));

        // The spent gem is still spent after a reload.
        Game.Load(save: save);
        Assert.Equal(9, Game.GC.iapContent.Gems);
    }

    [Fact]
    public void GemItemNotTakenByAFullBagCostsNothing()
    {
        Game.Load();
        // Fills all 20 slots, so the bought item has nowhere to go and the gem count stays at 10.
        for (int i = 0; i < 20; i++) Game.GC.inventory.AddItem(new InventoryItem(InventoryItem.GetList(ItemCategory.misc)[1]));
        Game.Tap("OptionsButton");
        Game.Tap("GemShopButton");
        Game.Tap("GemItem_2");
        Game.Tap("ItemCallback");
        Assert.Contains(Game.Log(), l => l.Contains("inventory is full"));
        Assert.Equal(10, Game.GC.iapContent.Gems);
    }

    /// <summary>
    /// Drains the host's reports, so each call sees only what happened since the last call; only
    /// sound and music lines are kept.
    /// </summary>
    static List<string> Heard() { Host.Run(0.5f); return Host.TakeReports().Where(r => r.StartsWith("sound") || r.StartsWith("music")).ToList(); }

    [Fact]
    public void Job22_ActionsPlayTheirSoundsAndTheToggleMutesAllAndIsRemembered()
    {
        // Town music already plays at load, while the menu is still up.
        string save = Game.Load(play: false);
        Assert.Contains("music: town", Heard());
        Game.Tap("Play");
        Assert.Contains("sound: levelUp", Heard());
        Game.Swipe(0, 1);
        Assert.Contains("sound: move", Heard());
        Game.Tap("OptionsButton");
        Game.Tap("SettingsButton");
        Assert.Contains("sound: click", Heard());
        Game.Tap("SoundToggle");
        // Turning sound off reports only the town music stopping, and the toggle turns gray.
        Assert.Equal(new[] { "music: stop town" }, Heard());
        Assert.Equal(Color.gray, Game.GC.hud.SoundToggle.color);
        Game.Tap("CloseSettings");
        Game.Tap("CloseOptions");
        Game.Swipe(0, 1);
        // While muted, a step makes no move sound.
        Assert.Empty(Heard());

        Game.Load(save: save);                                               // remembered across a restart
        // Still muted after the reload, so loading reports no town music.
        Assert.Empty(Heard());
        Assert.Equal(Color.gray, Game.GC.hud.SoundToggle.color);
        Game.Tap("OptionsButton");
        Game.Tap("SettingsButton");
        Game.Tap("SoundToggle");
        // Turning sound back on restarts the town music and turns the toggle yellow.
        Assert.Equal(new[] { "music: town" }, Heard());
        Assert.Equal(Color.yellow, Game.GC.hud.SoundToggle.color);
        Game.Tap("CloseSettings");
        Game.Tap("CloseOptions");
        Assert.Contains("sound: click", Heard());
    }

    [Fact]
    public void DungeonAndGameOverMusicFollowThePlaceAndRestartBringsTheTownBack()
    {
        Game.Load();
        // Discards the reports from loading so the next check sees only the floor change.
        Heard();
        Game.GC.NextLevel();
        Host.Run(4f);
        Assert.Equal(new[] { "music: stop town", "music: dungeon" }, Heard());
        Enemy foe = Host.SceneObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Enemy>()).First(m => m != null);
        Game.Hero.Stats.HP = 1;
        // With 1 HP, five damage kills the hero, which swaps dungeon music for game-over music.
        Game.Hero.TakeDamage(5, foe, false, true);
        List<string> heard = Heard();
        Assert.Contains("music: stop dungeon", heard);
        Assert.Contains("music: game over", heard);
        Assert.Contains("sound: die", heard);
        Game.Tap("Restart", 3f);
        // After Restart, the game-over music stops and the town music returns, in that order.
        Assert.Equal(new[] { "music: stop game over", "music: town" }, Heard());
    }

    [Fact]
    public void Job25_TheNamerNamesTheHeroAndAnEmptyNameKeepsTheOldOne()
    {
        string save = Game.Load();
        ToScribe();
        // From 11,19 the swipe west goes into the scribe and opens the talk.
        Game.Swipe(-1, 0);
        Game.Tap("ConversationTap");
        Game.Tap("ConversationYes");
        Assert.True(Game.Open("NameChange"));
        // The field text is set directly instead of being typed.
        Host.SceneObjects.First(o => o.name == "NameInput").GetComponent<InputField>().text = "Brienne";
        Game.Tap("NameDone");
        Assert.False(Game.Open("NameChange"));
        Assert.Equal("Brienne", Game.Hero.name);

        Game.Load(save: save);
        Assert.Equal("Brienne", Game.Hero.name);
        Game.GC.hud.ShowNameChange(true);
        Host.Run(1f);
        // Done on the reopened dialog without entering a name keeps "Brienne", on the hero and
        // under the heroname key.
        Game.Tap("NameDone");
        Assert.Equal("Brienne", Game.Hero.name);
        Assert.Equal("Brienne", ES2.Load<string>("heroname"));
    }
}
