/*
 * Runs the rescue board, shop, ads and promo against a server that each test starts in the
 * constructor. The constructor points http_proxy at the server's port so the game's requests reach
 * it, and Dispose unloads the scene, stops the server and restores the proxy value it found. The
 * constructor also clears Purchase's static store fields through reflection. Tests play through
 * the Game helpers and then check server.Board, HUD texts, Debug.Lines and what the host reports
 * (ads shown, URLs opened). Proxy(9) points the game at a port where nothing listens, to play the
 * server being down, and Proxy(server.Port) brings it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Jobs 17, 20, 21 and 26: the game against the stand-in server (rescue board, ad configuration, promo), started
// in process on a free loopback port and reached through http_proxy, as a run reaches it.
public class OnlineTests : IDisposable
{
    /// <summary>
    /// Static and non-public members are both included, so one flag set reaches Purchase's static
    /// fields and private members of Enemy, Product and BoardCreator.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    /// <summary>
    /// Port 0 leaves the choice of port to Start, so Port is read only after the server has
    /// started.
    /// </summary>
    readonly StandInServer server = new StandInServer(0);
    /// <summary>
    /// The proxy value is captured before the constructor changes it, so Dispose can restore it for
    /// the tests in other classes.
    /// </summary>
    readonly string oldProxy = Environment.GetEnvironmentVariable("http_proxy");
    readonly List<string> reports = new List<string>();

    public OnlineTests()
    {
        server.Start();
        Proxy(server.Port);
        // Purchase keeps its store in static fields, so a second scene in one process would skip InitializePurchasing:
        // start each test as a fresh app does.
        typeof(Purchase).GetField("m_StoreController", Any).SetValue(null, null);
        typeof(Purchase).GetField("m_StoreExtensionProvider", Any).SetValue(null, null);
    }

    public void Dispose()
    {
        Host.Unload();
        server.Stop();
        Environment.SetEnvironmentVariable("http_proxy", oldProxy);
    }

    static void Proxy(int port) => Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);

    // Everything the host was told (ads shown, URLs opened) since the scene loaded.
    List<string> Reports() { reports.AddRange(Host.TakeReports()); return reports; }

    /// <summary>
    /// First throws when no active object has that name, which fails the test.
    /// </summary>
    static string Caption(string button) =>
        Host.SceneObjects.First(o => o.name == button && o.activeInHierarchy).GetComponentInChildren<TextMeshProUGUI>().text;

    static bool Shown(string button) => Host.SceneObjects.Any(o => o.name == button && o.activeInHierarchy);

    /// <summary>
    /// The two seconds after QuestsButton let the board's request to the server finish.
    /// </summary>
    static void OpenBoard() { Game.Tap("OptionsButton"); Game.Tap("QuestsButton", 2f); }

    static void AddTrap(int x, int y, TrapType type) =>
        typeof(BoardCreator).GetMethod("AddTrap", Any).Invoke(Game.GC.board, new object[] { x, y, type });

    [Fact]
    public void Job17_PlayerAAsksForRescue_PlayerBRescues_AClaimsTheGearBack()
    {
        // Player A: equipped gear, dies, asks for rescue; the board shows A's own request as WAITING.
        string a = Game.Load(1);
        Inventory bag = Game.GC.inventory;
        // A weapon is equipped in slot 0, so the gear taken into the rescue request can be
        // followed through to the claim.
        bag.AddItem(new InventoryItem(Game.GC.weaponList.items[2]));
        bag.EquipItem(bag.GetItem(0).actualItem, 0);
        // A hit of 1000 magic damage from the hero himself is enough to end the run and open
        // GameOver.
        Game.Hero.TakeDamage(1000, Game.Hero, magic: true);
        Host.Run(1f);
        Assert.True(Game.Open("GameOver"));
        Game.Tap("RescueRequest", 2f);
        // Single requires that the board holds exactly one request.
        StandInServer.Rescue asked = Assert.Single(server.Board);
        Assert.Equal("1", asked.Floor); // died in town: the mission starts on floor 1
        Game.Tap("Restart", 3f);
        // After the restart, bag slot 0 is empty. The weapon comes back only through the claim
        // later on.
        Assert.Equal(ItemCategory.none, bag.GetItem(0).actualItem.categoryId);
        OpenBoard();
        Assert.Equal("WAITING", Caption("Quest_0"));
        Assert.Equal("Waiting to be rescued..", Game.GC.hud.myRescueText.text);
        Game.Tap("Quest_0"); // one's own request cannot be accepted
        Assert.False(Game.Open("RescuePrompt"));

        // Player B: the rescue NPC's board, accepts A's request, reaches the floor's exit.
        Game.Load(2);
        // The five swipes walk from the town start to the rescue NPC.
        foreach (var (dx, dy) in new[] { (1, 0), (1, 0), (1, 0), (1, 1), (0, 1) })
            Game.Swipe(dx, dy);
        Game.Tap("ConversationTap");
        Game.Tap("ConversationYes", 2f);
        Assert.True(Game.Open("QuestList"));
        Assert.Equal("RESCUE", Caption("Quest_0"));
        Game.Tap("Quest_0");
        Game.Tap("RescueYes", 4f);
        Assert.True(Game.GC.board.IsMission);
        Assert.Equal(1, Game.GC.scoreController.Levels);
        Node exit = Game.GC.grid.Tiles.Cast<Node>().First(n => n.exit != null);
        // The hero is moved to a free neighbour of the exit and then swipes back onto it. For
        // example, if the tile below is free, he stands at the exit's y-1 and swipes (0,1).
        var (sx, sy) = new[] { (0, -1), (0, 1), (-1, 0), (1, 0) }.First(d =>
        {
            Node n = Game.NodeAt(exit.gridX + d.Item1, exit.gridY + d.Item2);
            return n.walkable && !n.occupied && n.unitObject == null && n.trap == null;
        });
        Game.Hero.TeleportTo(exit.gridX + sx, exit.gridY + sy, false);
        Host.Run(1f);
        Game.Swipe(-sx, -sy, 2f);
        Assert.True(Game.Open("MissionComplete"));
        Game.Tap("MissionCompleteYes", 4f);
        // Completing the mission leaves player B with 11 gems, against the 10 a new save shows in
        // Job20, and returns him to town (level 0).
        Assert.Equal(11, Game.GC.iapContent.Gems);
        Assert.Equal(0, Game.GC.scoreController.Levels);
        Assert.True(server.Board[0].Rescued);

        // Player A again: rescued, claims the gear back into the bag.
        Game.Load(1, a);
        OpenBoard();
        Assert.Equal("Rescued! - Recover items!", Game.GC.hud.myRescueText.text);
        Assert.False(Shown("Quest_0")); // a rescued request leaves the board
        Game.Tap("ClaimRescue");
        InventoryItem back = Game.GC.inventory.GetItem(0).actualItem;
        Assert.Equal((ItemCategory.weapon, 2), (back.categoryId, back.itemId));
        // Claiming deletes the saved rescue items, so they cannot be claimed twice.
        Assert.False(ES2.Exists("my_rescue_items"));
        Assert.False(Game.Open("QuestList"));
    }

    [Fact]
    public void Rescue_OnAMissionTheBoardRefuses_ClaimWaitsForTheRescue_DeathEndsTheMission()
    {
        Game.Load(3);
        // A request is submitted directly, and the two-second run lets its upload finish.
        Game.GC.quest.SubmitQuest("2:1:1:0:0:7:1:-1|", 4, "Ann", 3);
        Host.Run(2f);
        OpenBoard();
        Assert.Equal("Waiting to be rescued..", Game.GC.hud.myRescueText.text);
        Game.Tap("ClaimRescue"); // not rescued yet: nothing comes back
        Assert.Equal(ItemCategory.none, Game.GC.inventory.GetItem(0).actualItem.categoryId);
        Game.Tap("CloseQuests");
        // With nothing listening, the board still shows the request it listed before.
        Proxy(9); // the server goes down: the board keeps what it listed
        OpenBoard();
        Assert.True(Shown("Quest_0"));
        Game.Tap("CloseQuests");
        Proxy(server.Port);

        // With a mission name and floor set, the board refuses to open and logs why.
        Game.GC.quest.currentMission = "x";
        Game.GC.quest.currentMissionFloor = 4;
        OpenBoard();
        Assert.Contains("You are already on a mission!", Game.Log());
        Game.Tap("CloseQuests");
        // Death clears both mission fields, to an empty name and floor -1.
        Game.Hero.TakeDamage(1000, Game.Hero, magic: true);
        Host.Run(1f);
        Assert.Equal(string.Empty, Game.GC.quest.currentMission);
        Assert.Equal(-1, Game.GC.quest.currentMissionFloor);
    }

    [Fact]
    public void Job20_GemPacksListed_PurchaseUnpaid_RestoreNotSupported()
    {
        Game.Load();
        Game.Tap("OptionsButton");
        Game.Tap("GemShopButton");
        Game.Tap("GemPacksTab");
        // The pack slots are every active object that has an IAPSlot, in scene order. That order
        // is what the title list is checked against.
        IAPSlot[] packs = Host.SceneObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<IAPSlot>()).Where(s => s != null).ToArray();
        Assert.Equal(new[] { "Pack of Gems", "Bundle of Gems", "Bucket of Gems", "Barrel of Gems", "Cart of Gems", "Mountain of Gems" },
            packs.Select(p => p.title.text));
        Assert.Equal(("1,400", "$99.99"), (packs[5].value.text, packs[5].price.text));
        // The purchase is declined, so the gem count stays at 10 and the failure shows in the
        // debug lines.
        Game.Tap("GemPack_1");
        Assert.Equal(10, Game.GC.iapContent.Gems);
        Assert.Contains(Debug.Lines, l => l.Contains("OnPurchaseFailed") && l.Contains("PaymentDeclined"));
        Game.Tap("RestorePurchases");
        Assert.Contains(Debug.Lines, l => l.StartsWith("RestorePurchases FAIL. Not supported on this platform"));
        // A purchase handed over with a receipt of any kind: the validator has no key and refuses it.
        Product pack = ((IStoreController)typeof(Purchase).GetField("m_StoreController", Any).GetValue(null)).products.WithID("coin_pack_3");
        typeof(Product).GetProperty("receipt").SetValue(pack, "{\"Store\":\"StandIn\",\"TransactionID\":\"1\",\"ProductID\":\"coin_pack_3\",\"PurchaseDate\":\"2026-12-18T00:00:00Z\"}");
        Game.GC.purchase.ProcessPurchase((PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), Any, null, new object[] { pack }, null));
        Assert.Equal(10, Game.GC.iapContent.Gems);
        Assert.Contains("Invalid receipt", Debug.Lines);
    }

    [Fact]
    public void Job21_BannerAdTrapAdvertMonsterAndRewardVideo()
    {
        Game.Load();
        Assert.Contains("ad: banner", Reports());
        AddTrap(16, 10, TrapType.Ad);
        // The single step right lands on the ad trap placed at 16,10.
        Game.Swipe(1, 0);
        Assert.Contains("ad: interstitial", Reports());

        // The reward NPC's video, watched to the end, grants its scroll.
        Game.Hero.TeleportTo(16, 19, false);
        Host.Run(1f);
        Game.Swipe(1, 0);
        Game.Tap("ConversationTap");
        Game.Tap("ConversationYes");
        Assert.Contains("ad: video", Reports());
        // The video's reward is the first entry of itemList, and it lands in bag slot 0.
        Assert.Equal(Game.GC.itemList.items[0].Title, Game.GC.inventory.GetItem(0).actualItem.Title);

        // The advert monster's special move shows an interstitial.
        reports.Clear();
        // Setting Levels to 0 before NextLevel makes the new floor floor 1.
        Game.GC.scoreController.Levels = 0;
        Game.GC.NextLevel();
        Host.Run(4f);
        Enemy peddler = Host.SceneObjects.Select(o => o.GetComponent<Enemy>()).First(e => e != null && e.gameObject.activeInHierarchy);
        // The first active enemy is turned into monster 17 by overwriting its private enemyBase,
        // and its private SpecialAttack is invoked on the hero.
        typeof(Enemy).GetField("enemyBase", Any).SetValue(peddler, Game.GC.monsterList.monsters[17]);
        typeof(Enemy).GetMethod("SpecialAttack", Any).Invoke(peddler, new object[] { Game.Hero });
        Assert.Contains(peddler.CName + " showed you an ad.", Game.Log());
        Assert.Contains("ad: interstitial", Reports());
    }

    [Fact]
    public void AdConfig_ServersEveryTenthEnd_DefaultsWhenDown()
    {
        Game.Load();
        for (int i = 1; i <= 10; i++)
        {
            // The host is drained before each call, so each check sees only that call's reports.
            // Of ten end-of-game calls, only the tenth may show an interstitial.
            Host.TakeReports();
            Game.GC.adcontroller.ShowEndAd();
            Assert.Equal(i == 10, Host.TakeReports().Contains("ad: interstitial"));
        }

        Proxy(9); // nothing listens: the configuration falls back to banner and interstitial, no end ads
        // The reload picks up the dead proxy and falls back to the default ad configuration.
        Game.Load();
        Assert.Contains("ad: banner", Reports());
        for (int i = 0; i < 10; i++)
            Game.GC.adcontroller.ShowEndAd();
        Assert.DoesNotContain("ad: interstitial", Reports());
        Game.GC.adcontroller.ShowAdInterstitial();
        Assert.Contains("ad: interstitial", Reports());
    }

    [Fact]
    public void Job26_PromoFromServer_RateMoreGamesQuit()
    {
        // With play set to false, the scene stays on the title screen, where the promo is shown.
        Game.Load(play: false);
        Sprite promo = UnityEngine.Object.FindObjectOfType<Promo>().GetComponent<UnityEngine.UI.Image>().sprite;
        // A width of 8 shows that the promo sprite came from the server's image.
        Assert.Equal(8, promo.texture.width); // the server's 8x4 image
        Game.Tap("Promo");
        Game.Tap("Play");
        Game.Tap("OptionsButton");
        Game.Tap("Rate");
        Game.Tap("MoreGames");
        // The opened URLs come in tap order: promo, then Rate, then MoreGames.
        Assert.Equal(new[] { "url: market://details?id=com.talvoria.puzzlecastle", "url: market://details?id=com.talvoria.roguelike",
            "url: market://search?q=pub:Talvoria" }, Reports().Where(r => r.StartsWith("url:")));
        Game.Tap("Quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void ServerDown_PromoKeepsItsLinkWithoutImage_BoardEmpty()
    {
        Proxy(9);
        Game.Load(play: false);
        // With the server down, no image loads, but tapping the promo still opens its link.
        Assert.Null(UnityEngine.Object.FindObjectOfType<Promo>().GetComponent<UnityEngine.UI.Image>().sprite);
        Game.Tap("Promo");
        Assert.Contains("url: market://details?id=com.talvoria.puzzlecastle", Reports());
        Game.Tap("Play");
        Game.GC.quest.SubmitQuest("2:1:1:0:0:7:1:-1|", 4, "Ann", 3); // fails: nothing is kept to check later
        Host.Run(2f);
        OpenBoard();
        Assert.True(Game.Open("QuestList"));
        Assert.False(Shown("Quest_0"));
        // The failed submit leaves nothing saved, so the board lists no request and the rescue
        // text reads "None".
        Assert.Equal("None", Game.GC.hud.myRescueText.text);
    }
}
