using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a dungeon floor on the grid (sits on the object tagged PhyMapGen). Rooms are placed apart
/// from each other, a spanning tree of corridors (Kruskal, union-find on Delaunay.Node) joins every
/// room, a few extra corridors make loops. Sometimes one room becomes a shop with a single door in its
/// north or south wall. The rooms go to BoardCreator.RoomsList and the centres of the non-shop rooms,
/// in order round the map, to BoardCreator.MapBuilt, which places the player, exit, monsters and items.
/// All randomness comes from UnityEngine.Random, so a seeded run builds the same floor.
/// </summary>
public class RandomPiece : MonoBehaviour {
    public int minRooms = 6;
    public int maxRooms = 9;
    // Room sizes count the walls.
    public int minRoomSize = 6;
    public int maxRoomSize = 11;
    // The floor uses at most this many columns and rows of the grid.
    public int maxMapSize = 60;
    public float shopChance = 0.25f;
    public float extraCorridorChance = 0.1f;

    const int kRoomGap = 2;
    const int kMaxExtraCorridors = 2;
    const int kTurnCost = 3;

    // Outward steps for North, East, South, West.
    static readonly int[] dirX = { 0, 1, 0, -1 };
    static readonly int[] dirY = { 1, 0, -1, 0 };

    Grid grid;
    List<Room> rooms;
    int[,] roomAt;
    Point[,] doors;
    int width;
    int height;

    public void Build() {
        BoardCreator board = GameController.instance.board;
        grid = GameController.instance.grid;
        width = Mathf.Min(grid.Tiles.GetLength(0), maxMapSize);
        height = Mathf.Min(grid.Tiles.GetLength(1), maxMapSize);

        rooms = new List<Room>();
        PlaceRooms();

        Room shop = null;
        if (rooms.Count >= 3 && Random.value < shopChance) {
            shop = rooms[0];
            foreach (Room room in rooms) {
                if (room.roomWidth * room.roomHeight < shop.roomWidth * shop.roomHeight) {
                    shop = room;
                }
            }
            shop.type = RoomType.SHOP;
        }

        roomAt = new int[width, height];
        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                roomAt[x, y] = -1;
            }
        }
        for (int i = 0; i < rooms.Count; i++) {
            CarveRoom(rooms[i], i);
        }

        doors = new Point[rooms.Count, 4];
        ConnectRooms(shop);

        board.RoomsList = rooms;
        List<Vector2> centres = new List<Vector2>();
        foreach (Room room in rooms) {
            if (room != shop) {
                centres.Add(room.V2Center);
            }
        }
        // In order round the map's middle, so that halfway round the list is the far side.
        centres.Sort((a, b) => System.Math.Atan2(a.y - height / 2f, a.x - width / 2f).CompareTo(System.Math.Atan2(b.y - height / 2f, b.x - width / 2f)));
        board.MapBuilt(centres);
    }

    void PlaceRooms() {
        int target = Random.Range(minRooms, maxRooms + 1);
        for (int attempt = 0; attempt < 1000 && rooms.Count < target; attempt++) {
            int w = Random.Range(minRoomSize, maxRoomSize + 1);
            int h = Random.Range(minRoomSize, maxRoomSize + 1);
            // Rooms keep two tiles off the map's edge, so a corridor fits around them.
            if (width - w - 1 <= 2 || height - h - 1 <= 2) {
                continue;
            }
            int x = Random.Range(2, width - w - 1);
            int y = Random.Range(2, height - h - 1);

            bool free = true;
            foreach (Room other in rooms) {
                if (x < other.xPos + other.roomWidth + kRoomGap && other.xPos < x + w + kRoomGap &&
                    y < other.yPos + other.roomHeight + kRoomGap && other.yPos < y + h + kRoomGap) {
                    free = false;
                    break;
                }
            }
            if (free) {
                rooms.Add(new Room(x, y, w, h));
            }
        }
    }

    void CarveRoom(Room room, int index) {
        for (int x = room.xPos; x < room.xPos + room.roomWidth; x++) {
            for (int y = room.yPos; y < room.yPos + room.roomHeight; y++) {
                roomAt[x, y] = index;
                Node node = grid.Tiles[x, y];
                bool wall = x == room.xPos || y == room.yPos ||
                    x == room.xPos + room.roomWidth - 1 || y == room.yPos + room.roomHeight - 1;
                if (wall) {
                    node.tileType = TileType.RoomWall;
                    node.roomWall = true;
                    node.walkable = false;
                } else {
                    node.tileType = room.type == RoomType.SHOP ? TileType.ShopFloor : TileType.Floor;
                    node.walkable = true;
                }
            }
        }
    }

    void ConnectRooms(Room shop) {
        // Candidate corridors between every two non-shop rooms, shortest first.
        List<int[]> edges = new List<int[]>();
        for (int a = 0; a < rooms.Count; a++) {
            for (int b = a + 1; b < rooms.Count; b++) {
                if (rooms[a] == shop || rooms[b] == shop) continue;
                edges.Add(new int[] { a, b, CentreDistance(rooms[a], rooms[b]) });
            }
        }
        edges.Sort((e1, e2) => {
            if (e1[2] != e2[2]) return e1[2].CompareTo(e2[2]);
            if (e1[0] != e2[0]) return e1[0].CompareTo(e2[0]);
            return e1[1].CompareTo(e2[1]);
        });

        Delaunay.Node[] sets = new Delaunay.Node[rooms.Count];
        for (int i = 0; i < rooms.Count; i++) {
            sets[i] = Delaunay.Node.pool.Count > 0 ? Delaunay.Node.pool.Pop() : new Delaunay.Node();
            sets[i].parent = sets[i];
            sets[i].treeSize = 1;
        }

        List<int[]> spare = new List<int[]>();
        foreach (int[] edge in edges) {
            if (Union(sets[edge[0]], sets[edge[1]])) {
                Dig(edge[0], edge[1], shop);
            } else {
                spare.Add(edge);
            }
        }

        int extra = 0;
        foreach (int[] edge in spare) {
            if (extra >= kMaxExtraCorridors) break;
            if (Random.value < extraCorridorChance) {
                Dig(edge[0], edge[1], shop);
                extra++;
            }
        }

        // The shop hangs off its nearest room by its only corridor.
        if (shop != null) {
            int shopIndex = rooms.IndexOf(shop);
            int nearest = -1;
            for (int i = 0; i < rooms.Count; i++) {
                if (i == shopIndex) continue;
                if (nearest < 0 || CentreDistance(shop, rooms[i]) < CentreDistance(shop, rooms[nearest])) {
                    nearest = i;
                }
            }
            Dig(shopIndex, nearest, shop);
        }

        foreach (Delaunay.Node n in sets) {
            n.parent = null;
            n.treeSize = 0;
            Delaunay.Node.pool.Push(n);
        }
    }

    static Delaunay.Node Find(Delaunay.Node n) {
        while (n.parent != n) {
            n.parent = n.parent.parent;
            n = n.parent;
        }
        return n;
    }

    static bool Union(Delaunay.Node a, Delaunay.Node b) {
        a = Find(a);
        b = Find(b);
        if (a == b) return false;
        if (a.treeSize < b.treeSize) {
            Delaunay.Node t = a;
            a = b;
            b = t;
        }
        b.parent = a;
        a.treeSize += b.treeSize;
        return true;
    }

    static int CentreDistance(Room a, Room b) {
        Vector2 d = a.V2Center - b.V2Center;
        return (int)(Mathf.Abs(d.x) + Mathf.Abs(d.y));
    }

    // Side of room a that faces room b. The shop only gets doors north or south.
    static Direction Facing(Room a, Room b, bool northSouthOnly) {
        Vector2 d = b.V2Center - a.V2Center;
        if (!northSouthOnly && Mathf.Abs(d.x) > Mathf.Abs(d.y)) {
            return d.x > 0 ? Direction.East : Direction.West;
        }
        return d.y > 0 ? Direction.North : Direction.South;
    }

    // Door of room index on the given side; a room reuses the door it already has on that side.
    Point Door(int index, Direction side) {
        if (doors[index, (int)side] != null) {
            return doors[index, (int)side];
        }
        Room room = rooms[index];
        Point door;
        switch (side) {
            case Direction.North:
                door = new Point(Random.Range(room.xPos + 1, room.xPos + room.roomWidth - 1), room.yPos + room.roomHeight - 1);
                break;
            case Direction.South:
                door = new Point(Random.Range(room.xPos + 1, room.xPos + room.roomWidth - 1), room.yPos);
                break;
            case Direction.East:
                door = new Point(room.xPos + room.roomWidth - 1, Random.Range(room.yPos + 1, room.yPos + room.roomHeight - 1));
                break;
            default:
                door = new Point(room.xPos, Random.Range(room.yPos + 1, room.yPos + room.roomHeight - 1));
                break;
        }
        doors[index, (int)side] = door;

        Node node = grid.Tiles[door.x, door.y];
        node.tileType = TileType.Door;
        node.roomWall = false;
        node.walkable = true;

        if (room.type == RoomType.SHOP) {
            room.direction = side;
            room.shopDoor = node.worldPosition;
            room.keeperSpot = new Point(door.x - dirX[(int)side], door.y - dirY[(int)side]);
        }
        return door;
    }

    // Corridor from a door of room a to a door of room b.
    void Dig(int a, int b, Room shop) {
        Direction sideA = Facing(rooms[a], rooms[b], rooms[a] == shop);
        Direction sideB = Facing(rooms[b], rooms[a], rooms[b] == shop);
        Point doorA = Door(a, sideA);
        Point doorB = Door(b, sideB);

        List<Point> path = Route(doorA.x + dirX[(int)sideA], doorA.y + dirY[(int)sideA], (int)sideA,
            doorB.x + dirX[(int)sideB], doorB.y + dirY[(int)sideB]);
        foreach (Point p in path) {
            Node node = grid.Tiles[p.x, p.y];
            node.tileType = TileType.Floor;
            node.walkable = true;
        }
    }

    bool Open(int x, int y) {
        return x >= 1 && y >= 1 && x < width - 1 && y < height - 1 && roomAt[x, y] < 0;
    }

    // Cheapest 4-way path between two free tiles, outside every room. Corridor tiles already dug
    // are cheaper and turns cost extra, so corridors run straight and merge. The free tiles form one
    // region (rooms never touch each other or the edge), so a path always exists.
    List<Point> Route(int sx, int sy, int startDir, int tx, int ty) {
        int states = width * height * 4;
        int[] dist = new int[states];
        int[] prev = new int[states];
        for (int i = 0; i < states; i++) {
            dist[i] = int.MaxValue;
            prev[i] = -1;
        }

        List<List<int>> buckets = new List<List<int>>();
        int start = (sy * width + sx) * 4 + startDir;
        dist[start] = 0;
        Push(buckets, 0, start);

        int found = -1;
        for (int cost = 0; cost < buckets.Count && found < 0; cost++) {
            List<int> bucket = buckets[cost];
            if (bucket == null) continue;
            for (int k = 0; k < bucket.Count; k++) {
                int state = bucket[k];
                if (dist[state] != cost) continue;
                int cell = state / 4;
                int dir = state % 4;
                int x = cell % width;
                int y = cell / width;
                if (x == tx && y == ty) {
                    found = state;
                    break;
                }
                for (int d = 0; d < 4; d++) {
                    int nx = x + dirX[d];
                    int ny = y + dirY[d];
                    if (!Open(nx, ny)) continue;
                    int step = grid.Tiles[nx, ny].walkable ? 1 : 2;
                    if (d != dir) step += kTurnCost;
                    int next = (ny * width + nx) * 4 + d;
                    if (cost + step < dist[next]) {
                        dist[next] = cost + step;
                        prev[next] = state;
                        Push(buckets, cost + step, next);
                    }
                }
            }
        }

        List<Point> path = new List<Point>();
        for (int s = found; s >= 0; s = prev[s]) {
            int cell = s / 4;
            path.Add(new Point(cell % width, cell / width));
        }
        return path;
    }

    static void Push(List<List<int>> buckets, int cost, int state) {
        while (buckets.Count <= cost) {
            buckets.Add(null);
        }
        if (buckets[cost] == null) {
            buckets[cost] = new List<int>();
        }
        buckets[cost].Add(state);
    }
}
