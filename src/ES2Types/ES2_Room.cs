using UnityEngine;

namespace ES2Types {
    /// <summary>
    /// Saves a room of the floor: its place and size, type, door side, and for shops the keeper's
    /// tile and the door.
    /// </summary>
    public class ES2_Room : ES2Type {
        public ES2_Room() : base(typeof(Room)) {
        }

        public override void Write(object data, ES2Writer writer) {
            Room room = (Room)data;
            writer.Write(room.xPos);
            writer.Write(room.yPos);
            writer.Write(room.roomWidth);
            writer.Write(room.roomHeight);
            writer.Write(room.type);
            writer.Write(room.direction);
            writer.Write(room.keeperSpot);
            writer.Write(room.shopDoor);
        }

        public override object Read(ES2Reader reader) {
            Room room = new Room(reader.Read<int>(), reader.Read<int>(), reader.Read<int>(), reader.Read<int>());
            room.type = reader.Read<RoomType>();
            room.direction = reader.Read<Direction>();
            room.keeperSpot = reader.Read<Point>() ?? new Point();
            room.shopDoor = reader.Read<Vector3>();
            return room;
        }
    }
}
