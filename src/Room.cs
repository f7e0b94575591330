using UnityEngine;

public enum RoomType {
    NORMAL,
    ENTRANCE,
    EXIT,
    SHOP
}

/// <summary>
/// Side of a room (or wall) a door faces. North is +y, East is +x.
/// </summary>
public enum Direction {
    North,
    East,
    South,
    West
}

/// <summary>
/// A rectangular room on the grid. xPos/yPos is the lower-left wall corner; roomWidth and roomHeight
/// count the walls, so the floor is x in [1, roomWidth - 2], y in [1, roomHeight - 2] (relative).
/// Plain fields: saved by ES2Types.ES2_Room.
/// </summary>
public class Room {
    public int xPos;
    public int yPos;
    public int roomWidth;
    public int roomHeight;
    public RoomType type = RoomType.NORMAL;

    // Shops only: the side of the single door, the door tile and the keeper's tile just inside it.
    public Direction direction = Direction.South;
    public Point keeperSpot = new Point();
    public Vector3 shopDoor;

    public Room() {
    }

    public Room(int xPos, int yPos, int roomWidth, int roomHeight) {
        this.xPos = xPos;
        this.yPos = yPos;
        this.roomWidth = roomWidth;
        this.roomHeight = roomHeight;
    }

    /// <summary>
    /// The centre floor tile, as the point handed to BoardCreator.MapBuilt.
    /// </summary>
    public Vector2 V2Center {
        get {
            return new Vector2(xPos + roomWidth / 2, yPos + roomHeight / 2);
        }
    }

    /// <summary>
    /// A random floor tile inside the walls.
    /// </summary>
    public Point GetRandomPoint() {
        return new Point(Random.Range(xPos + 1, xPos + roomWidth - 1), Random.Range(yPos + 1, yPos + roomHeight - 1));
    }
}
