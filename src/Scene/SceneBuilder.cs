using UnityEngine;
using UnityEngine.EventSystems;
using Com.LuisPedroFonseca.ProCamera2D;
using static SceneUtil;

/// <summary>
/// The game's scene, written as code: what the Unity scene and its prefabs would hold. The host
/// calls Host.LoadScene(SceneBuilder.Build). The main object comes first, so GameController's Awake
/// runs before any other script touches GameController.instance; its modules follow in an order
/// whose Awake and Start calls work (Inventory before Storage, GridHelper and HudController before
/// BoardCreator, which builds the town in its Start).
/// </summary>
public static class SceneBuilder
{
    public const int kBoardSize = 60;

    /// <summary>The main object's components, for the builders that wire to them.</summary>
    public class Main
    {
        public GameController game;
        public TurnController turn;
        public ScoreController score;
        public HudController hud;
        public SoundController sound;
        public Inventory inventory;
        public Storage storage;
        public EffectsManager effects;
        public AdController ads;
        public QuestController quest;
        public Purchase purchase;
        public IAPContentController iapContent;
        public BoardCreator board;
    }

    public static void Build()
    {
        NewScene();
        Main m = new Main();
        GameObject main = new GameObject("GameController");
        m.game = main.AddComponent<GameController>();
        main.AddComponent<Grid>();
        main.AddComponent<PathFinding>();
        main.AddComponent<PathFindingManager>();
        main.AddComponent<GridHelper>();
        m.turn = main.AddComponent<TurnController>();
        m.score = main.AddComponent<ScoreController>();
        m.hud = main.AddComponent<HudController>();
        m.sound = main.AddComponent<SoundController>();
        m.inventory = main.AddComponent<Inventory>();
        m.storage = main.AddComponent<Storage>();
        m.effects = main.AddComponent<EffectsManager>();
        m.ads = main.AddComponent<AdController>();
        m.quest = main.AddComponent<QuestController>();
        m.purchase = main.AddComponent<Purchase>();
        m.iapContent = main.AddComponent<IAPContentController>();
        m.board = main.AddComponent<BoardCreator>();

        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<ProCamera2D>();
        cameraObject.AddComponent<ProCamera2DShake>();

        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("DeviceChange").AddComponent<DeviceChange>();

        Prefabs.Build();
        Content.Build();
        Hud.Build(m);

        GameObject mapGen = new GameObject("MapGenerator");
        mapGen.tag = "PhyMapGen";
        mapGen.AddComponent<RandomPiece>();

        // Main object fields.
        Set(m.game, "guiAnim", Prefabs.guiAnim);
        m.game.HasAds = true;
        Set(m.inventory, "inventoryContainerPrefab", Prefabs.inventoryGrid);
        Set(m.storage, "inventoryContainerPrefab", Prefabs.storageGrid);
        Set(m.effects, "effectsPrefab", Prefabs.effects);
        Set(m.ads, "and_admobInterstitial", "admob-interstitial-android");
        Set(m.ads, "and_admobBanner", "admob-banner-android");
        Set(m.ads, "ios_admobInterstitial", "admob-interstitial-ios");
        Set(m.ads, "ios_admobBanner", "admob-banner-ios");
        Sounds(m.sound);

        BoardCreator board = m.board;
        board.is3d = true;
        board.columns = kBoardSize;
        board.rows = kBoardSize;
        board.floorTiles = new GameObject[] { Prefabs.tile };
        board.wallTiles = new GameObject[] { Prefabs.wall };
        board.outerWallTiles = new GameObject[] { Prefabs.wall };
        board.itemPrefab = Prefabs.item;
        board.player = Prefabs.player;
        board.enemyPrefab = Prefabs.enemy;
        board.exitPrefab = Prefabs.exit;
        board.trapPrefab = Prefabs.trap;
        board.npcPrefab = Prefabs.npc;
        board.petPrefab = Prefabs.pet;
        board.damagePrefab = Prefabs.damageText;
        board.eggHatcherPrefab = Prefabs.eggHatcher;
    }

    // One sound node per SFX, in enum order, under one folder; three music groups.
    static void Sounds(SoundController sound)
    {
        InAudioNode folder = new InAudioNode("Sfx");
        foreach (SFX sfx in System.Enum.GetValues(typeof(SFX)))
        {
            new InAudioNode(sfx.ToString(), folder);
        }
        Set(sound, "soundNode", folder);
        Set(sound, "music", new InMusicGroup("dungeon"));
        Set(sound, "gameoverMusic", new InMusicGroup("game over"));
        Set(sound, "townMusic", new InMusicGroup("town"));
    }
}
