/*
 * Builds, saves and restores the level board: a columns-by-rows Grid of Node cells, plus the
 * pooled GameObjects that draw and populate it. Start creates the object pools and loot tables. It
 * then either reloads a saved grid and room list and rebuilds every object from per-node load
 * fields, or generates a fresh level. Level 0 and levels 5 and 13 get fixed layouts; other levels
 * go to a RandomPiece builder, after which MapBuilt places the player, exit, enemies, items,
 * traps, NPCs and shop stock into the rooms list. Each spawned object is recorded in a per-kind
 * list, so Reset can return it to its pool before the next level is generated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 162

public class BoardCreator : Savable {
    public bool is3d;

    /// <summary>
    /// InitPools builds the tile and wall pools from element 0 of floorTiles and wallTiles, so each
    /// of these arrays needs at least one entry.
    /// </summary>
    public GameObject[] floorTiles;                                         
    public GameObject[] wallTiles;                                          
    public GameObject[] outerWallTiles;                                     
    public GameObject itemPrefab;                                           
    /// <summary>
    /// Prefab for the player pool; InitPools takes one instance from it, and that instance is
    /// reused for every level.
    /// </summary>
    public GameObject player;                                               
    public GameObject enemyPrefab;                                          
    public GameObject exitPrefab;                                          
    public GameObject trapPrefab;
    public GameObject npcPrefab;
    public GameObject petPrefab;
    public GameObject damagePrefab;
    public GameObject eggHatcherPrefab;


    /// <summary>
    /// Board size in cells. SetupTilesArray sizes the grid from these values, and LoadMap and
    /// InstantiateTiles walk every cell from 0 to columns-1 and 0 to rows-1, so a saved grid must
    /// have the same dimensions.
    /// </summary>
    public int columns = 100;                                               
    public int rows = 100;                                                  
                                                                            

    private GameObject boardHolder;                                         
    private Grid grid;
    /// <summary>
    /// Rooms of the current procedural map, set through RoomsList or Load. Random placement, shop
    /// decoration, shop updates and RevealMap all read it, so it must be filled before MapBuilt
    /// runs.
    /// </summary>
    private List<Room> rooms = new List<Room>();

    /// <summary>
    /// playerObject and exitObject are single instances kept across levels. Reset does not pool
    /// them, and AddPlayer and AddExit reinitialise them in place.
    /// </summary>
    private GameObject playerObject;
    private GameObject exitObject;
    private GameObject petObject;

    /// <summary>
    /// Each list records objects taken from one pool so that Reset can hand them back; an object
    /// that is not added to its list is not returned by Reset.
    /// </summary>
    private List<GameObject> walls = new List<GameObject>();
    private List<GameObject> floors = new List<GameObject>();
    private List<GameObject> enemies = new List<GameObject>();
    private List<GameObject> items = new List<GameObject>();
    private List<GameObject> traps = new List<GameObject>();
    private List<GameObject> npcs = new List<GameObject>();
    private List<GameObject> eggHatchers = new List<GameObject>();


    /// <summary>
    /// Save keys built in Start from the Savable save path; the grid and the room list are stored
    /// under separate keys.
    /// </summary>
    private string gridPath;
    private string roomPath;

    /// <summary>
    /// table drives random floor loot and RollItem; shopTable drives shop stock. SetupLootTable
    /// builds both once from the per-category tables below.
    /// </summary>
    private rds.RDSTable table;
    private rds.RDSTable shopTable;
    /// <summary>
    /// Only stored by Reset and read back through IsMission.
    /// </summary>
    private bool isMission;

    private rds.RDSTable accessoriesTable;
    private rds.RDSTable miscTable;
    private rds.RDSTable weaponTable;
    private rds.RDSTable armorTable;
    private rds.RDSTable scrollTable;
    private rds.RDSTable magicTable;
    private rds.RDSTable eggsTable;

    /// <summary>
    /// When the game is over, writes nothing and deletes both saved files, so the next Start finds
    /// no grid and generates a new level. Otherwise the two writes are bracketed by a "Good" flag,
    /// set false before and true after. If the writes are interrupted, the flag stays false and
    /// Start will not load the partial data.
    /// </summary>
    public override void Save() {
        base.Save();

        if(GameController.instance.IsGameOver()) {
            ES2.Delete(gridPath);
            ES2.Delete(roomPath);
            return;
        }

        ES2.Save<bool>(false, "Good");

        ES2.Save2DArray<Node>(grid.Tiles, gridPath);
        ES2.Save<Room>(rooms, roomPath);

        ES2.Save<bool>(true, "Good");
    }

    /// <summary>
    /// Replaces the grid's node array and the rooms list with saved data. The grid must already
    /// exist (Start calls SetupTilesArray first), and LoadMap must follow, because only node data
    /// is restored here, not GameObjects.
    /// </summary>
    protected override void Load() {
        base.Load();

        grid.Tiles = ES2.Load2DArray<Node>(gridPath);
        rooms = ES2.LoadList<Room>(roomPath);
    }

    /// <summary>
    /// Order matters here. The save paths are built first because the existence check and Load need
    /// them, and the pools must exist before any Add method or the player instance asks for them.
    /// </summary>
    private void Start() {
        tag = "&tag=board";
        mySavePath = savePath + tag;
        gridPath = mySavePath + "_grid";
        roomPath = mySavePath + "_rooms";

        InitPools();

        boardHolder = new GameObject("BoardHolder");
        grid = GetComponent<Grid>();

        SetupTilesArray();
        SetupLootTable();

        // A save is used only when the grid file exists and the Good flag exists and reads true. A
        // missing or false flag means the last Save did not finish, so a new level is generated
        // instead.
        if (ES2.Exists(gridPath) && ES2.Exists("Good") && ES2.Load<bool>("Good")) {
            Load();
            LoadMap();
        }
        else {
            Generate();
        }
    }

    /// <summary>
    /// Registers one pool per spawned kind under the Definitions ids that every Add method later
    /// looks up. It then takes the one player instance used for the whole session.
    /// </summary>
    private void InitPools() {
        FastPoolManager.GetPool(Definitions.kExitPoolId, exitPrefab, true);
        FastPoolManager.GetPool(Definitions.kWallPoolId, wallTiles[0], true);
        FastPoolManager.GetPool(Definitions.kTilePoolId, floorTiles[0], true);
        FastPoolManager.GetPool(Definitions.kItemPoolId, itemPrefab, true);
        FastPoolManager.GetPool(Definitions.kEnemyPoolId, enemyPrefab, true);
        FastPoolManager.GetPool(Definitions.kTrapPoolId, trapPrefab, true);
        FastPoolManager.GetPool(Definitions.kNPCPoolId, npcPrefab, true);
        FastPoolManager.GetPool(Definitions.kPlayerPoolId, player, true);
        FastPoolManager.GetPool(Definitions.kPetPoolId, petPrefab, true);
        FastPoolManager.GetPool(Definitions.kDamageTextPoolId, damagePrefab, true);
        FastPoolManager.GetPool(Definitions.kEggHatcherPoolId, eggHatcherPrefab, true);

        playerObject = FastPoolManager.GetPool(Definitions.kPlayerPoolId).FastInstantiate();
    }

    /// <summary>
    /// Clears the board for a new level. It resets the grid and the turn controller, returns every
    /// tracked wall, floor, enemy, item, trap, NPC and egg hatcher to its pool, empties each list,
    /// then generates. The player and exit objects are kept and reinitialised when the new level
    /// places them.
    /// </summary>
    public void Reset(bool mission) {
        isMission = mission;
        grid.Reset();

        GameController.instance.turnController.Reset();

        foreach(GameObject wall in walls) {
            FastPoolManager.GetPool(Definitions.kWallPoolId).FastDestroy(wall);
        }
        walls.Clear();

        foreach (GameObject floor in floors) {
            FastPoolManager.GetPool(Definitions.kTilePoolId).FastDestroy(floor);
        }
        floors.Clear();

        foreach (GameObject enemy in enemies) {
            FastPoolManager.GetPool(Definitions.kEnemyPoolId).FastDestroy(enemy);
        }

        enemies.Clear();

        foreach (GameObject item in items) {
            FastPoolManager.GetPool(Definitions.kItemPoolId).FastDestroy(item);
        }
        items.Clear();

        foreach (GameObject trap in traps) {
            FastPoolManager.GetPool(Definitions.kTrapPoolId).FastDestroy(trap);
        }
        traps.Clear();

        foreach(GameObject npc in npcs) {
            FastPoolManager.GetPool(Definitions.kNPCPoolId).FastDestroy(npc);
        }
        npcs.Clear();

        foreach(GameObject eggHatcher in eggHatchers) {
            // Egg hatchers get their own Remove call before pooling; the other kinds are pooled
            // directly.
            eggHatcher.GetComponent<EggHatcher>().Remove();
            FastPoolManager.GetPool(Definitions.kEggHatcherPoolId).FastDestroy(eggHatcher);
        }
        eggHatchers.Clear();

        Generate();
    }

    /// <summary>
    /// Chooses the layout from the score controller's level number. Level 0 builds the town, and
    /// levels 5 and 13 build the outpost, each followed by InstantiateTiles. Any other level starts
    /// the RandomPiece component on the object tagged PhyMapGen and returns without creating tiles;
    /// on that path, tiles are created in MapBuilt.
    /// </summary>
    private void Generate() {
        int lvl = GameController.instance.scoreController.Levels;

        if(lvl == 0) {
            GenerateTown();
            InstantiateTiles();
            return;
        }

        if(lvl == 5) {
            GenerateOutpost();
            InstantiateTiles();
            return;
        }

        if (lvl == 13) {
            GenerateOutpost();
            InstantiateTiles();
            return;
        }

        GameObject.FindGameObjectWithTag("PhyMapGen").GetComponent<RandomPiece>().Build();
    }

    /// <summary>
    /// Rebuilds every GameObject from the restored nodes, cell by cell. Each cell always gets a
    /// floor tile, then a wall, player, enemy, NPC, item, trap, egg hatcher or exit wherever the
    /// node's load fields call for one. A load id of -1, a null loadItem or a false flag means
    /// nothing of that kind is on the cell. node.visited is passed on to tiles and walls.
    /// </summary>
    private void LoadMap() {
        // Instantiating Tiles, Items, Traps, Eggs
        Node node;
        for (int x = 0; x < columns; x++) {
            for (int y = 0; y < rows; y++) {
                node = grid.Tiles[x, y];
                AddTile(x, y, node.visited);

                if(node.IsWall) {
                    AddWall(x, y, node.visited);
                }

                if(node.player) {
                    AddPlayer(x, y);
                }

                if(node.loadEnemyId > -1) {
                    AddEnemy(x, y);
                }

                if(node.loadNpcId > -1) {
                    // npcAdditionals is read as three ints: [0] is 1 when the NPC has already
                    // acted, [1] is its UnitState, and [2] is 1 when it is Free. The shop entrance
                    // and stand positions come back from the node's shopDoor and shopStand.
                    int[] npcAdds = node.npcAdditionals;
                    Unit npc = AddNPC(x, y, node.loadNpcId, npcAdds[0] == 1);
                    (npc as Npc).StoreEntrance = node.shopDoor;
                    (npc as Npc).StoreSpot = node.shopStand;
                    (npc as Npc).State = (UnitState)npcAdds[1];
                    (npc as Npc).Free = npcAdds[2] == 1;
                }

                if(node.loadItem != null) {
                    // loadItem holds five ints: category, item id, level, charges and a cursed
                    // flag (1 means cursed). The item is created with newItem false, and level,
                    // charges and cursed are then written onto ActualItem.
                    Item item = AddItem(x, y, (ItemCategory)node.loadItem[0], node.loadItem[1], node.shopTile, false);
                    item.ActualItem.level = node.loadItem[2];
                    item.ActualItem.charges = node.loadItem[3];
                    item.ActualItem.cursed = node.loadItem[4] == 1;
                }

                if(node.loadTrap > -1) {
                    AddTrap(x, y, (TrapType)node.loadTrap);
                }

                if(node.loadEggHatcher) {
                    AddEggHatcher(x, y);
                }

                if (node.loadExit) {
                    AddExit(x, y);
                }
            }
        }
    }


    /// <summary>
    /// Finishes a procedurally built level; points are matched against room V2Center values to pick
    /// the entrance and exit rooms. The player and exit go first so that CreatePlayerAndExit has
    /// marked the ENTRANCE room before traps, items and NPCs ask RandomUnoccupiedPoint to exclude
    /// it, and so that AddEnemy and AddNPC already see the player's cell. Enemies are not kept out
    /// of the entrance room. Tiles are instantiated last.
    /// </summary>
    public void MapBuilt(List<Vector2> points) {
        CreatePlayerAndExit(points);
        AddEnemies();
        AddItems();
        AddTraps();
        AddNpcs();
        DecorateRooms();
        InstantiateTiles();
    }

    /// <summary>
    /// Stocks each SHOP room. It places NPC id 3 at the keeper spot, skipping the room if that
    /// fails, and gives the NPC the shop door as its entrance. It then marks every interior cell as
    /// shopTile and lays shopTable results, with needPay set, along the interior ring next to the
    /// walls, leaving the side that faces room.direction empty.
    /// </summary>
    private void DecorateRooms() {
        foreach (Room room in rooms) {
            if (room.type == RoomType.SHOP) {
                Debug.Log(" SHOP");
                Unit npc = AddNPC(room.keeperSpot.x, room.keeperSpot.y, 3);
                if (npc == null) continue;
                
                (npc as Npc).StoreEntrance = room.shopDoor;
                (npc as Npc).StoreSpot = new Vector3(room.keeperSpot.x, room.keeperSpot.y);

                // Asks for width*height results, which is more than the interior ring can hold.
                // Example: a 6x5 room requests 30 results, while its ring has 10 cells.
                shopTable.rdsCount = room.roomWidth * room.roomHeight;
                int itemCount = 0;

                IEnumerable<rds.IRDSObject> itemList = shopTable.rdsResult;
                // x and y cover only the interior (1 to width-2 and 1 to height-2), so the room's
                // outer border is untouched. shopTile is set before the direction checks, so the
                // skipped door-side row is still marked as shop.
                for (int x = 1; x < room.roomWidth - 1; x++) {
                    for (int y = 1; y < room.roomHeight - 1; y++) {
                        grid.Tiles[x + room.xPos, y + room.yPos].shopTile = true;

                        // The interior row or column on the door side, chosen by room.direction,
                        // is kept free of stock. Example: a North-facing room of height 5 skips y
                        // == 3, its top interior row.
                        if (room.direction == Direction.North && y == room.roomHeight - 2) {
                            continue;
                        }
                        if (room.direction == Direction.South && y == 1) {
                            continue;
                        }
                        if (room.direction == Direction.East && x == 1) {
                            continue;
                        }
                        if (room.direction == Direction.West && x == room.roomWidth - 2) {
                            continue;
                        }

                        // Only cells on the edge of the interior receive items, which leaves the
                        // middle of the room free.
                        if (x == 1 || y == 1 || x == room.roomWidth - 2 || y == room.roomHeight - 2) {
                            int actual = -1;
                            // Enumerates itemList from its start for each cell, takes the element
                            // at position itemCount, and advances itemCount. If the enumeration
                            // has fewer elements, the cell stays empty.
                            foreach (RDSItem item in itemList) {
                                actual++;
                                if (actual == itemCount) {
                                    itemCount++;

                                    AddItem(room.xPos + x, room.yPos + y, item.Item.categoryId, item.Item.itemId, true, true);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks a random point for the player and the point half the list further on for the exit,
    /// wrapping with modulo. Example: with 6 points and playerOrder 4, exitOrder = (3 + 4) % 6 = 1.
    /// The room whose V2Center equals each point is retyped ENTRANCE or EXIT, and a random walkable
    /// cell inside it is chosen.
    /// </summary>
    private void CreatePlayerAndExit(List<Vector2> points) {
        int playerOrder = UnityEngine.Random.Range(0, points.Count);
        int exitOrder = (points.Count / 2 + playerOrder) % points.Count;

        Vector2 playerPos = points[playerOrder];
        Vector2 exitPos = points[exitOrder];

        bool playerDone = false;
        bool exitDone = false;

        foreach (Room room in rooms) {
            if (playerDone && exitDone) break;

            if (room.V2Center == playerPos) {
                room.type = RoomType.ENTRANCE;
                Point p = room.GetRandomPoint();
                // Draws random points in the room until one is walkable, so the room must contain
                // at least one walkable cell.
                if (!grid.Tiles[p.x, p.y].walkable) {
                    do {
                        p = room.GetRandomPoint();
                    } while (!grid.Tiles[p.x, p.y].walkable);
                }
                AddPlayer(p.x, p.y);
            }
            else if (room.V2Center == exitPos) {
                room.type = RoomType.EXIT;
                Point p = room.GetRandomPoint();
                if (!grid.Tiles[p.x, p.y].walkable) {
                    do {
                        p = room.GetRandomPoint();
                    } while (!grid.Tiles[p.x, p.y].walkable);
                }
                AddExit(p.x, p.y);
            }
        }
    }

    /// <summary>
    /// Target enemy count: 4, plus the level modulo 5, plus a random 0 to 5 (the int Range upper
    /// bound is exclusive). Example: level 7 gives 4 + 2 + 0..5, so 6 to 11. The modulo term drops
    /// back to zero at each multiple of 5, and every call rolls a new value.
    /// </summary>
    public int EnemyCount() {
        return 4 + GameController.instance.scoreController.Levels % 5 + UnityEngine.Random.Range(0, 6);
    }

    /// <summary>
    /// Adds at most one enemy per call, and none on the town or outpost levels. The live count
    /// passed in is compared with a freshly rolled EnemyCount. The new enemy goes on an unoccupied,
    /// walkable room cell whose grid.visibility entry is false.
    /// </summary>
    public void Respawner(int enemyCount) {
        int lvl = GameController.instance.scoreController.Levels;
        if (lvl == 0 || lvl == 5 || lvl == 13) return;

        if (enemyCount < EnemyCount()) {
            Point p = RandomUnoccupiedPoint();
            if (grid.visibility[p.x, p.y]) {
                do {
                    p = RandomUnoccupiedPoint();
                }while(grid.visibility[p.x,p.y]);
            }
            AddEnemy(p.x, p.y);
        }
    }

    /// <summary>
    /// Picks a random room, redrawing while it is the entrance if excludeEntrance is set, and
    /// returns a random point in it without checking walkability or occupancy. rooms must not be
    /// empty.
    /// </summary>
    private Point RandomPoint(bool excludeEntrance = false) {
        Room room = rooms[UnityEngine.Random.Range(0, rooms.Count)];
        if (excludeEntrance) {
            if (room.type == RoomType.ENTRANCE) {
                do {
                    room = rooms[UnityEngine.Random.Range(0, rooms.Count)];
                } while (room.type == RoomType.ENTRANCE);
            }
        }

        Point point = room.GetRandomPoint();
        return point;
    }

    /// <summary>
    /// With excludeEntrance set, both ENTRANCE and SHOP rooms are rejected, whereas RandomPoint
    /// rejects only the entrance. The point is then redrawn inside that same room until its node is
    /// walkable and unoccupied, so the chosen room must contain such a cell.
    /// </summary>
    public Point RandomUnoccupiedPoint(bool excludeEntrance = false) {
        Room room = rooms[UnityEngine.Random.Range(0, rooms.Count)];
        if (excludeEntrance) {
            if (room.type == RoomType.ENTRANCE || room.type == RoomType.SHOP) {
                do {
                    room = rooms[UnityEngine.Random.Range(0, rooms.Count)];
                } while (room.type == RoomType.ENTRANCE || room.type == RoomType.SHOP);
            }
        }

        Point point = room.GetRandomPoint();
        if (grid.Tiles[point.x, point.y].occupied || !grid.Tiles[point.x, point.y].walkable) {
            do {
                point = room.GetRandomPoint();
            } while (grid.Tiles[point.x, point.y].occupied || !grid.Tiles[point.x, point.y].walkable);
        }

        return point;
    }

    /// <summary>
    /// Registers an item object created elsewhere so that Reset returns it to the item pool; an
    /// object already in the list is not added again.
    /// </summary>
    public void AddItemToList(GameObject item) {
        if(!items.Contains(item))items.Add(item);
    }

    /// <summary>
    /// Keeps drawing points until EnemyCount enemies have actually been placed. A draw is not
    /// counted when AddEnemy refuses because the cell holds a unit or the player.
    /// </summary>
    private void AddEnemies() {
        int enemyCount = EnemyCount();                 

        while (enemyCount > 0) {
            Point p = RandomUnoccupiedPoint();                      
            if (AddEnemy(p.x, p.y))
                enemyCount--;
        }
    }

    /// <summary>
    /// No traps on levels 0 and 1. Otherwise the count is random, from 1 up to rooms.Count + level
    /// - 1, because the int upper bound is exclusive. Example: 8 rooms on level 3 give 1 to 10
    /// traps.
    /// </summary>
    private int TrapCount() {
        int lvl = GameController.instance.scoreController.Levels;
        if (lvl <= 1) return 0;
        return UnityEngine.Random.Range(1, rooms.Count + lvl);
    }

    /// <summary>
    /// NPC ids are chosen by level: id 12 on level 1, id 4 on levels 6 and 12, and from level 2
    /// onward ids 5 and 7, each by its own Definitions chance and marked Free. All of them go on
    /// free cells outside entrance and shop rooms and are set wandering.
    /// </summary>
    private void AddNpcs() {
        int lvl = GameController.instance.scoreController.Levels;

        if(lvl == 1) {
            Point p = RandomUnoccupiedPoint(true);
            Unit npc = AddNPC(p.x, p.y, 12);
            npc.Wander();
        }

        if (lvl > 1 && UnityEngine.Random.value < Definitions.kSmithSpawnChance) {
            Point p = RandomUnoccupiedPoint(true);
            Unit npc = AddNPC(p.x, p.y, 5);
            npc.Wander();
            (npc as Npc).Free = true;
        }

        if (lvl > 1 && UnityEngine.Random.value < Definitions.kCurseSpawnChance) {
            Point p = RandomUnoccupiedPoint(true);
            Unit npc = AddNPC(p.x, p.y, 7);
            npc.Wander();
            (npc as Npc).Free = true;
        }

        if (lvl == 6) {
            Point p = RandomUnoccupiedPoint(true);
            Unit npc = AddNPC(p.x, p.y, 4);
            npc.Wander();
        }

        if (lvl == 12) {
            Point p = RandomUnoccupiedPoint(true);
            Unit npc = AddNPC(p.x, p.y, 4);
            npc.Wander();
        }
    }

    /// <summary>
    /// Tries TrapCount cells outside entrance and shop rooms, each trap type drawn uniformly from
    /// the trap list indices. The loop counts draws, not placements, so a draw that lands on a cell
    /// already holding a trap adds nothing.
    /// </summary>
    private void AddTraps() {
        int trapCount = TrapCount();
        for (int i = 0; i < trapCount; i++) {
            Point p = RandomUnoccupiedPoint(true);
            TrapType trapId = (TrapType)UnityEngine.Random.Range(0, GameController.instance.trapList.traps.Length);
            AddTrap(p.x, p.y, trapId);
        }
    }

    /// <summary>
    /// Shows every tracked trap on the minimap.
    /// </summary>
    public void RevealTrap() {
        foreach(GameObject trap in traps) {
            trap.GetComponent<Trap>().ShowMiniMap();
        }
    }

    /// <summary>
    /// Shows the tiles, tile objects and exits inside every room on the minimap. It then shows
    /// every walkable tile across the whole grid, which also covers walkable cells outside the
    /// rooms.
    /// </summary>
    public void RevealMap() {
        foreach(Room room in rooms) {
            for(int x = 0; x < room.roomWidth; x++) {
                for(int y = 0; y < room.roomHeight; y++) {
                    Node node = grid.Tiles[room.xPos + x, room.yPos + y];
                    if(node.tile != null)
                        node.tile.ShowMiniMap();
                    if(node.tileObject != null) node.tileObject.ShowMiniMap();
                    if (node.exit) node.exit.ShowMiniMap();
                }
            }
        }

        foreach (Node node in grid.Tiles) {
            if (node.walkable) {
                node.tile.ShowMiniMap();
            }
        }
    }

    /// <summary>
    /// Builds the loot tables once; the null check on table makes later calls do nothing. Each
    /// category table holds one RDSItem per item, weighted by the item's dropChance, and the
    /// category tables are weighted into table by the Definitions probabilities. shopTable reuses
    /// the same category objects, so weight changes made in AddItems also apply to it.
    /// </summary>
    public void SetupLootTable() {
        if (table == null) {
            table = new rds.RDSTable();
            shopTable = new rds.RDSTable();

            accessoriesTable = new rds.RDSTable();
            foreach (InventoryItem item in GameController.instance.accessoryList.items) {
                accessoriesTable.AddEntry(new RDSItem(item.title, item), item.dropChance);
            }

            miscTable = new rds.RDSTable();
            foreach (InventoryItem item in GameController.instance.miscItemList.items) {
                miscTable.AddEntry(new RDSItem(item.title, item), item.dropChance);
            }

            weaponTable = new rds.RDSTable();
            foreach (InventoryItem item in GameController.instance.weaponList.items) {
                weaponTable.AddEntry(new RDSItem(item.title, item), item.dropChance);
            }

            armorTable = new rds.RDSTable();
            foreach (InventoryItem item in GameController.instance.armorList.items) {
                armorTable.AddEntry(new RDSItem(item.title, item), item.dropChance);
            }

            scrollTable = new rds.RDSTable();
            foreach (InventoryItem item in GameController.instance.itemList.items) {
                scrollTable.AddEntry(new RDSItem(item.title, item), item.dropChance);
            }

            magicTable = new rds.RDSTable();
            foreach (InventoryItem item in GameController.instance.magicBallList.items) {
                magicTable.AddEntry(new RDSItem(item.title, item), item.dropChance);
            }

            eggsTable = new rds.RDSTable();
            foreach (InventoryItem item in GameController.instance.eggList.items) {
                eggsTable.AddEntry(new RDSItem(item.title, item), item.dropChance);
            }

            table.AddEntry(accessoriesTable, Definitions.kAccessProb);
            table.AddEntry(miscTable, Definitions.kMiscProb);
            table.AddEntry(weaponTable, Definitions.kWeaponProb);
            table.AddEntry(armorTable, Definitions.kArmorProb);
            table.AddEntry(scrollTable, Definitions.kScrollProb);
            table.AddEntry(magicTable, Definitions.kMagicProb);
            table.AddEntry(eggsTable, Definitions.kEggProb);

            // The shop's misc table is a filtered copy that leaves out money items. shopTable also
            // has no egg table.
            rds.RDSTable shopMiscTable = new rds.RDSTable();
            foreach (InventoryItem item in GameController.instance.miscItemList.items) {
                if (!item.IsMoney()) shopMiscTable.AddEntry(new RDSItem(item.title, item), item.dropChance);
            }

            shopTable.AddEntry(accessoriesTable, Definitions.kAccessProb);
            shopTable.AddEntry(shopMiscTable, Definitions.kMiscProb);
            shopTable.AddEntry(weaponTable, Definitions.kWeaponProb);
            shopTable.AddEntry(armorTable, Definitions.kArmorProb);
            shopTable.AddEntry(scrollTable, Definitions.kScrollProb);
            shopTable.AddEntry(magicTable, Definitions.kMagicProb);

        }
    }

    /// <summary>
    /// Rolls three results from table and returns the first one whose category is not none, or null
    /// when all three are none.
    /// </summary>
    public InventoryItem RollItem() {
        table.rdsCount = 3;

        InventoryItem result = null;

        foreach (RDSItem rdsItem in table.rdsResult) {
            if (rdsItem.Item.categoryId != ItemCategory.none) {
                result = rdsItem.Item;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// The floor loot count starts at 5 and grows by one for each consecutive Random.value below p
    /// = 0.4 plus the accessory's Treasure. Example: with no accessory, p = 0.4, so 5 items come
    /// 60% of the time, 6 items 24% and 7 items about 10%. The accessory's Luck is added to the
    /// accessory, weapon, armor and egg table weights, which are reset from the base constants on
    /// every call, so the bonus does not build up.
    /// </summary>
    private void AddItems() {
        int count = 5;
        InventoryItem accessory = GameController.instance.inventory.Accessory;
        float treasureBonus = accessory != null ? accessory.Treasure : 0f;
        float luckBonus = accessory != null ? accessory.Luck : 0f;
        float p = 0.4f + treasureBonus;

        accessoriesTable.rdsProbability = Definitions.kAccessProb + luckBonus;
        weaponTable.rdsProbability = Definitions.kWeaponProb + luckBonus;
        armorTable.rdsProbability = Definitions.kArmorProb + luckBonus;
        eggsTable.rdsProbability = Definitions.kEggProb + luckBonus;

        while(UnityEngine.Random.value < p) {
            count++;
        }

        table.rdsCount = count;
        // Each rolled item goes to a random free cell outside entrance and shop rooms. If that
        // cell already has a tile object, AddItem returns null and the item is not placed.
        foreach (RDSItem rdsItem in table.rdsResult) {
            Point point = RandomUnoccupiedPoint(true);
            AddItem(point.x, point.y, rdsItem.Item.categoryId, rdsItem.Item.itemId, false, true);
        }
    }

    /// <summary>
    /// Writes a fixed 10 by 10 floor at x and y 10 to 19. The shop is the corner x &gt;= 16, y
    /// &gt;= 15, marked shopTile. It is enclosed by a wall along y = 14 from x = 16 and along x =
    /// 15 from y = 14, with a gap at (15, 17) that serves as the store entrance of the keeper NPC
    /// at (14, 18).
    /// </summary>
    private void GenerateOutpost() {
        for(int x = 10; x < 20; x++) {
            for(int y = 10; y < 20; y++) {
                grid.Tiles[x, y].tileType = TileType.Floor;
                grid.Tiles[x, y].walkable = true;

                if (x >= 16 && y >= 15) {
                    grid.Tiles[x, y].shopTile = true;
                }

                if ((x == 15 && y >= 14 && y != 17) || (y == 14 && x >= 16)) {
                    grid.Tiles[x, y].tileType = TileType.Wall;
                    grid.Tiles[x, y].walkable = false;
                }
            }
        }

        Npc npc = (Npc)AddNPC(14, 18, 3);
        npc.StoreEntrance = grid.Tiles[15, 17].worldPosition;
        npc.StoreSpot = grid.Tiles[14, 18].worldPosition;

        // The ten shop cells at x 18 and 19, y 15 to 19 get items that are passed to Item.Init
        // with category none, id -1 and needPay set.
        AddItem(19, 15, ItemCategory.none, -1, true, true);
        AddItem(19, 16, ItemCategory.none, -1, true, true);
        AddItem(19, 17, ItemCategory.none, -1, true, true);
        AddItem(19, 18, ItemCategory.none, -1, true, true);
        AddItem(19, 19, ItemCategory.none, -1, true, true);
        AddItem(18, 15, ItemCategory.none, -1, true, true);
        AddItem(18, 16, ItemCategory.none, -1, true, true);
        AddItem(18, 17, ItemCategory.none, -1, true, true);
        AddItem(18, 18, ItemCategory.none, -1, true, true);
        AddItem(18, 19, ItemCategory.none, -1, true, true);

        // The player start, the exit and NPCs 6, 5 and 7 are all placed on open floor outside the
        // shop walls.
        AddPlayer(10, 13);
        AddExit(19, 11);
        AddNPC(15, 13, 6);
        AddNPC(14, 14, 5);
        AddNPC(11, 18, 7);
    }

    /// <summary>
    /// Writes a fixed 15 by 13 floor at x 10 to 24, y 10 to 22. It then hand-places five walled
    /// buildings, the NPCs, three egg hatchers, the player at (15, 10) and the exit at (19, 21).
    /// Door cells keep the walkable state from the first loop.
    /// </summary>
    private void GenerateTown() {
        for (int x = 10; x < 25; x++) {
            for (int y = 10; y < 23; y++) {
                grid.Tiles[x, y].tileType = TileType.Floor;
                grid.Tiles[x, y].walkable = true;

                // The lower-left block at x 10 to 16, y 21 and 22 becomes ShopFloor; the walls of
                // Room One and Room Two below then split it along x = 13.
                if(x >= 10 && x <= 16 && y >= 21) {
                    grid.Tiles[x, y].tileType = TileType.ShopFloor;
                }
            }
        }

        // Room One
        grid.Tiles[10, 23].tileType = TileType.RoomWallWithRoof;
        grid.Tiles[11, 23].tileType = TileType.RoomWallWithRoof;
        grid.Tiles[12, 23].tileType = TileType.RoomWallWithRoof;
        grid.Tiles[13, 23].tileType = TileType.RoomWallWithRoof;
        grid.Tiles[14, 23].tileType = TileType.RoomWallWithRoof;
        grid.Tiles[15, 23].tileType = TileType.RoomWallWithRoof;
        grid.Tiles[16, 23].tileType = TileType.RoomWallWithRoof;
        grid.Tiles[17, 23].tileType = TileType.RoomWallWithRoof;
        grid.Tiles[13, 22].tileType = TileType.RoomWallWithRoof; grid.Tiles[13, 22].walkable = false;
        grid.Tiles[13, 21].tileType = TileType.RoomWallWithRoof; grid.Tiles[13, 21].walkable = false;
        grid.Tiles[13, 20].tileType = TileType.RoomWall; grid.Tiles[13, 20].walkable = false;
        grid.Tiles[12, 20].tileType = TileType.RoomWall; grid.Tiles[12, 20].walkable = false;
        grid.Tiles[11, 20].tileType = TileType.Door;
        grid.Tiles[10, 20].tileType = TileType.RoomWall; grid.Tiles[10, 20].walkable = false;

        // Room One, left of the x = 13 wall, holds three egg hatchers on its back row. NPC 8
        // stands on its door cell at (11, 20), and NPC 13 stands just outside.
        AddEggHatcher(10, 22);
        AddEggHatcher(11, 22);
        AddEggHatcher(12, 22);
        AddNPC(11, 20, 8);
        AddNPC(10, 19, 13);
        // Room Two
        grid.Tiles[17, 22].tileType = TileType.RoomWallWithRoof; grid.Tiles[17, 22].walkable = false;
        grid.Tiles[17, 21].tileType = TileType.RoomWallWithRoof; grid.Tiles[17, 21].walkable = false;
        grid.Tiles[17, 20].tileType = TileType.RoomWall; grid.Tiles[17, 20].walkable = false;
        grid.Tiles[16, 20].tileType = TileType.RoomWall; grid.Tiles[16, 20].walkable = false;
        grid.Tiles[15, 20].tileType = TileType.Door;
        grid.Tiles[14, 20].tileType = TileType.RoomWall; grid.Tiles[14, 20].walkable = false;

        AddNPC(15, 22, 2);
        // Room Three
        grid.Tiles[13, 16].tileType = TileType.RoomWallWithRoof; grid.Tiles[13, 16].walkable = false;
        grid.Tiles[13, 15].tileType = TileType.RoomWallWithRoof; grid.Tiles[13, 15].walkable = false;
        grid.Tiles[13, 14].tileType = TileType.RoomWallWithRoof; grid.Tiles[13, 14].walkable = false;
        grid.Tiles[12, 16].tileType = TileType.RoomWallWithRoof; grid.Tiles[12, 16].walkable = false;
        grid.Tiles[11, 16].tileType = TileType.RoomWallWithRoof; grid.Tiles[11, 16].walkable = false;
        grid.Tiles[10, 16].tileType = TileType.RoomWallWithRoof; grid.Tiles[10, 16].walkable = false;
        grid.Tiles[13, 13].tileType = TileType.RoomWall; grid.Tiles[13, 13].walkable = false;
        grid.Tiles[12, 13].tileType = TileType.RoomWall; grid.Tiles[12, 13].walkable = false;
        grid.Tiles[11, 13].tileType = TileType.Door;
        grid.Tiles[10, 13].tileType = TileType.RoomWall; grid.Tiles[10, 13].walkable = false;

        // Room Three is walled along x = 13 and y = 16, with its door at (11, 13). Its inside
        // cells, x 10 to 12 and y 14 and 15, are set to ShopFloor.
        grid.Tiles[10, 14].tileType = TileType.ShopFloor;
        grid.Tiles[10, 15].tileType = TileType.ShopFloor;
        grid.Tiles[11, 14].tileType = TileType.ShopFloor;
        grid.Tiles[11, 15].tileType = TileType.ShopFloor;
        grid.Tiles[12, 14].tileType = TileType.ShopFloor;
        grid.Tiles[12, 15].tileType = TileType.ShopFloor;

        AddNPC(11, 15, 5);
        // Room Four
        grid.Tiles[17, 16].tileType = TileType.RoomWallWithRoof; grid.Tiles[17, 16].walkable = false;
        grid.Tiles[18, 16].tileType = TileType.RoomWallWithRoof; grid.Tiles[18, 16].walkable = false;
        grid.Tiles[19, 16].tileType = TileType.RoomWallWithRoof; grid.Tiles[19, 16].walkable = false;
        grid.Tiles[20, 16].tileType = TileType.RoomWallWithRoof; grid.Tiles[20, 16].walkable = false;
        grid.Tiles[21, 16].tileType = TileType.RoomWallWithRoof; grid.Tiles[21, 16].walkable = false;
        grid.Tiles[22, 16].tileType = TileType.RoomWallWithRoof; grid.Tiles[22, 16].walkable = false;
        grid.Tiles[22, 15].tileType = TileType.RoomWallWithRoof; grid.Tiles[22, 15].walkable = false;
        grid.Tiles[22, 14].tileType = TileType.RoomWallWithRoof; grid.Tiles[22, 14].walkable = false;
        grid.Tiles[22, 13].tileType = TileType.RoomWall; grid.Tiles[22, 13].walkable = false;
        grid.Tiles[18, 13].tileType = TileType.RoomWall; grid.Tiles[18, 13].walkable = false;
        grid.Tiles[19, 13].tileType = TileType.RoomWall; grid.Tiles[19, 13].walkable = false;
        grid.Tiles[20, 13].tileType = TileType.RoomWall; grid.Tiles[20, 13].walkable = false;
        grid.Tiles[21, 13].tileType = TileType.Door;
        grid.Tiles[17, 15].tileType = TileType.RoomWallWithRoof; grid.Tiles[17, 15].walkable = false;
        grid.Tiles[17, 14].tileType = TileType.RoomWallWithRoof; grid.Tiles[17, 14].walkable = false;
        grid.Tiles[17, 13].tileType = TileType.RoomWall; grid.Tiles[17, 13].walkable = false;

        // Room Four spans x 17 to 22 and y 13 to 16, with its door at (21, 13); its inside cells,
        // x 18 to 21 and y 14 and 15, become ShopFloor.
        grid.Tiles[21, 14].tileType = TileType.ShopFloor;
        grid.Tiles[21, 15].tileType = TileType.ShopFloor;
        grid.Tiles[20, 14].tileType = TileType.ShopFloor;
        grid.Tiles[20, 15].tileType = TileType.ShopFloor;
        grid.Tiles[19, 14].tileType = TileType.ShopFloor;
        grid.Tiles[19, 15].tileType = TileType.ShopFloor;
        grid.Tiles[18, 14].tileType = TileType.ShopFloor;
        grid.Tiles[18, 15].tileType = TileType.ShopFloor;

        // Room Five
        grid.Tiles[21, 23].tileType = TileType.RoomWallWithRoof; grid.Tiles[21, 23].walkable = false;
        // Room Five, at x 21 to 24 and y 20 to 23, is filled entirely with non-walkable wall cells
        // and has no door.
        grid.Tiles[22, 23].tileType = TileType.RoomWallWithRoof; grid.Tiles[22, 23].walkable = false;
        grid.Tiles[23, 23].tileType = TileType.RoomWallWithRoof; grid.Tiles[23, 23].walkable = false;
        grid.Tiles[24, 23].tileType = TileType.RoomWallWithRoof; grid.Tiles[24, 23].walkable = false;
        grid.Tiles[21, 22].tileType = TileType.RoomWallWithRoof; grid.Tiles[21, 22].walkable = false;
        grid.Tiles[22, 22].tileType = TileType.RoomWallWithRoof; grid.Tiles[22, 22].walkable = false;
        grid.Tiles[23, 22].tileType = TileType.RoomWallWithRoof; grid.Tiles[23, 22].walkable = false;
        grid.Tiles[24, 22].tileType = TileType.RoomWallWithRoof; grid.Tiles[24, 22].walkable = false;
        grid.Tiles[21, 21].tileType = TileType.RoomWallWithRoof; grid.Tiles[21, 21].walkable = false;
        grid.Tiles[22, 21].tileType = TileType.RoomWallWithRoof; grid.Tiles[22, 21].walkable = false;
        grid.Tiles[23, 21].tileType = TileType.RoomWallWithRoof; grid.Tiles[23, 21].walkable = false;
        grid.Tiles[24, 21].tileType = TileType.RoomWallWithRoof; grid.Tiles[24, 21].walkable = false;
        grid.Tiles[21, 20].tileType = TileType.RoomWall; grid.Tiles[21, 20].walkable = false;
        grid.Tiles[22, 20].tileType = TileType.RoomWall; grid.Tiles[22, 20].walkable = false;
        grid.Tiles[23, 20].tileType = TileType.RoomWall; grid.Tiles[23, 20].walkable = false;
        grid.Tiles[24, 20].tileType = TileType.RoomWall; grid.Tiles[24, 20].walkable = false;




        // NPC 1 goes inside Room Four and NPC 9 on that room's door cell; the remaining NPCs, the
        // player and the exit stand on open ground.
        AddNPC(18, 15, 1);
        AddNPC(21, 13, 9);
        AddPlayer(15, 10);
        AddExit(19, 21);
        AddNPC(17, 19, 11);
        AddNPC(12, 12, 0);
        AddNPC(21, 19, 7);
        AddNPC(19, 12, 10);
        AddNPC(24, 19, 14);
        AddNPC(23, 15, 15);
    }

    /// <summary>
    /// Returns a point from a random room as a Vector3 with z 0, without checking walkability or
    /// occupancy.
    /// </summary>
    public Vector3 GetRandomRoomPoint() {
        Point point = rooms[UnityEngine.Random.Range(0, rooms.Count)].GetRandomPoint();
        return new Vector3(point.x, point.y, 0f);
    }

    /// <summary>
    /// Sizes the grid from columns and rows; Load and every generator write into this grid
    /// afterwards.
    /// </summary>
    private void SetupTilesArray() {
        grid.NewGrid(columns, rows);
    }

    /// <summary>
    /// Spawns only on a cell with no unit and no player. The NPC is registered with the turn
    /// controller and tracked only when Npc.Init accepts it; otherwise the object goes straight
    /// back to the pool. Returns null in both refusal cases.
    /// </summary>
    private Unit AddNPC(int x, int y, int id, bool actionPerformed = false) {
        if (grid.NodeFromCoordinates(x, y).unitObject == null && !grid.NodeFromCoordinates(x, y).player) {
            GameObject npcObject = FastPoolManager.GetPool(Definitions.kNPCPoolId).FastInstantiate();
            Npc npc = npcObject.GetComponent<Npc>();
            if (npc.Init(id, x, y, actionPerformed)) {
                npcs.Add(npcObject);
                GameController.instance.turnController.AddEnemy(npc);
                return npc;
            }
            else {
                FastPoolManager.GetPool(Definitions.kNPCPoolId).FastDestroy(npcObject);
                return null;
            }
        }
        return null;
    }

    public bool IsMission { get { return isMission; } }

    /// <summary>
    /// Moves the single player instance to the cell; repeated calls relocate it rather than create
    /// another.
    /// </summary>
    private void AddPlayer(int x, int y) {
        playerObject.GetComponent<Player>().Init(x, y);
    }

    /// <summary>
    /// Takes the exit from its pool only the first time; later calls reposition the same object.
    /// </summary>
    private void AddExit(int x, int y) {
        if(exitObject == null) {
            exitObject = FastPoolManager.GetPool(Definitions.kExitPoolId).FastInstantiate();
        }
        exitObject.GetComponent<Exit>().Init(new Vector3(x, y, 0f), x, y);
    }

    /// <summary>
    /// Returns false and spawns nothing when the cell already holds a trap; otherwise spawns,
    /// initialises and tracks one.
    /// </summary>
    private bool AddTrap(int x, int y, TrapType trapId) {
        if (grid.NodeFromCoordinates(x, y).trap == null) {
            GameObject trapObject = FastPoolManager.GetPool(Definitions.kTrapPoolId).FastInstantiate();
            trapObject.GetComponent<Trap>().Init(new Vector3(x, y, 0f), x, y, trapId);
            traps.Add(trapObject);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the same free-cell rule as AddNPC. A placed enemy joins the turn controller and the
    /// enemies list, and the returned bool tells AddEnemies whether to count it.
    /// </summary>
    private bool AddEnemy(int x, int y) {
        if (grid.NodeFromCoordinates(x, y).unitObject == null && !grid.NodeFromCoordinates(x, y).player) {
            GameObject enemyObject = FastPoolManager.GetPool(Definitions.kEnemyPoolId).FastInstantiate();
            Unit enemy = enemyObject.GetComponent<Enemy>();
            enemy.Init(x, y);
            GameController.instance.turnController.AddEnemy(enemy);
            enemies.Add(enemyObject);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Has no occupancy check; the town calls it only on fixed cells.
    /// </summary>
    private void AddEggHatcher(int x, int y) {
        GameObject obj = FastPoolManager.GetPool(Definitions.kEggHatcherPoolId).FastInstantiate();
        obj.GetComponent<EggHatcher>().Init(new Vector3(x, y), x, y);
        eggHatchers.Add(obj);
    }

    /// <summary>
    /// Places an item only where the node has no tileObject and returns null otherwise. Its sixth
    /// Init argument is false, whereas DropItem passes true.
    /// </summary>
    private Item AddItem(int x, int y, ItemCategory category = ItemCategory.none, int id = -1,
        bool needPay = false, bool newItem = true) {
        if (grid.NodeFromCoordinates(x, y).tileObject == null) {
            GameObject itemObject = FastPoolManager.GetPool(Definitions.kItemPoolId).FastInstantiate();
            Item item = itemObject.GetComponent<Item>();
            item.Init(new Vector3(x, y, 0f), x, y, category, id, false, needPay, newItem);
            items.Add(itemObject);
            return item;
        }
        return null;
    }

    /// <summary>
    /// Unlike AddItem, it skips the tileObject check and does not add the object to items, so Reset
    /// returns it only if it is registered through AddItemToList. The given InventoryItem replaces
    /// ActualItem after Init.
    /// </summary>
    public void DropItem(int x, int y, InventoryItem inventoryItem) {
        GameObject itemObject = FastPoolManager.GetPool(Definitions.kItemPoolId).FastInstantiate();
        Item item = itemObject.GetComponent<Item>();
        item.Init(new Vector3(x, y, 0f), x, y, inventoryItem.categoryId, inventoryItem.itemId, true, false, false);
        item.ActualItem = inventoryItem;
        item.ThrowItemTo(0, 0);
    }

    /// <summary>
    /// Creates a floor tile for every cell and a wall object for each IsWall cell, all with visited
    /// false. Freshly generated levels use it, while LoadMap does the same with the saved visited
    /// flags.
    /// </summary>
    private void InstantiateTiles() {
        // Instantiating Tiles and Walls
        for (int x = 0; x < columns; x++) {
            for (int y = 0; y < rows; y++) {
                AddTile(x, y);
                if(grid.Tiles[x,y].IsWall) {
                    AddWall(x, y);
                }
            }
        }
    }

    /// <summary>
    /// Calls ItemNeedsToBePaid on items. In town it scans the whole grid; elsewhere it checks only
    /// cells within the bounds of SHOP rooms, border included.
    /// </summary>
    public void UpdateShopItems() {
        if (GameController.instance.turnController.IsTown()) {
            foreach (Node node in grid.Tiles) {
                if (node.tileObject != null && node.tileObject.GetComponent<Item>() != null) {
                    node.tileObject.GetComponent<Item>().ItemNeedsToBePaid();
                }
            }
        }
        else {
            // Update All Items on Shop
            foreach (Room room in rooms) {
                if (room.type == RoomType.SHOP) {
                    for (int x = 0; x < room.roomWidth; x++) {
                        for (int y = 0; y < room.roomHeight; y++) {
                            Node node = grid.Tiles[x + room.xPos, y + room.yPos];
                            if (node.tileObject != null && node.tileObject.GetComponent<Item>() != null) {
                                node.tileObject.GetComponent<Item>().ItemNeedsToBePaid();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Write-only; replaces the rooms list read by MapBuilt, random placement and Save.
    /// </summary>
    public List<Room> RoomsList { set { rooms = value; } }

    /// <summary>
    /// A wall object is added on top of the floor tile for the same cell, and both are tracked for
    /// Reset.
    /// </summary>
    private void AddWall(int x, int y, bool visited = false) {
        Vector3 pos = new Vector3(x, y, 0f);
        GameObject obj = FastPoolManager.GetPool(Definitions.kWallPoolId).FastInstantiate();
        obj.GetComponent<Wall>().Init(pos, x, y, visited);
        walls.Add(obj);
    }

    /// <summary>
    /// The tile's look comes from the node's tileType, so generators must set tile types before
    /// InstantiateTiles or LoadMap runs.
    /// </summary>
    private void AddTile(int x, int y, bool visited = false) {
        Vector3 pos = new Vector3(x, y, 0f);
        GameObject obj = FastPoolManager.GetPool(Definitions.kTilePoolId).FastInstantiate();
        obj.GetComponent<Tile>().Init(0, pos, x, y, grid.Tiles[x, y].tileType, visited);
        floors.Add(obj);
    }
}
