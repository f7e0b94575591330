using UnityEngine;

namespace ES2Types {
    /// <summary>
    /// Saves a grid tile. Writing reads the live objects on the tile into the load* fields
    /// (enemy, npc with npcAdditionals = action done, state, free, and its shop door and stand,
    /// item = category, id, level, charges, cursed, trap, exit, egg hatcher); reading restores them
    /// with the plain tile fields so BoardCreator.LoadMap can rebuild the floor. Links to live
    /// objects, occupancy and visibility are not saved: LoadMap's Init calls set them again.
    /// </summary>
    public class ES2_Node : ES2Type {
        public ES2_Node() : base(typeof(Node)) {
        }

        public override void Write(object data, ES2Writer writer) {
            Node node = (Node)data;
            FillFromLiveObjects(node);

            writer.Write(node.walkable);
            writer.Write(node.worldPosition);
            writer.Write(node.gridX);
            writer.Write(node.gridY);
            writer.Write((int)node.tileType);
            writer.Write(node.doorway);
            writer.Write(node.player);
            writer.Write(node.visited);
            writer.Write(node.shopTile);
            writer.Write(node.roomWall);
            writer.Write((int)node.wallDirection);

            writer.Write(node.loadEnemyId);
            writer.Write(node.loadNpcId);
            writer.Write(node.npcAdditionals);
            writer.Write(node.shopDoor);
            writer.Write(node.shopStand);
            writer.Write(node.loadItem);
            writer.Write(node.loadTrap);
            writer.Write(node.loadExit);
            writer.Write(node.loadEggHatcher);
        }

        public override object Read(ES2Reader reader) {
            bool walkable = reader.Read<bool>();
            Vector3 worldPosition = reader.Read<Vector3>();
            int gridX = reader.Read<int>();
            int gridY = reader.Read<int>();
            Node node = new Node(walkable, worldPosition, gridX, gridY, (TileType)reader.Read<int>());
            node.doorway = reader.Read<bool>();
            node.player = reader.Read<bool>();
            node.visited = reader.Read<bool>();
            node.shopTile = reader.Read<bool>();
            node.roomWall = reader.Read<bool>();
            node.wallDirection = (Direction)reader.Read<int>();

            node.loadEnemyId = reader.Read<int>();
            node.loadNpcId = reader.Read<int>();
            node.npcAdditionals = reader.Read<int[]>();
            node.shopDoor = reader.Read<Vector3>();
            node.shopStand = reader.Read<Vector3>();
            node.loadItem = reader.Read<int[]>();
            node.loadTrap = reader.Read<int>();
            node.loadExit = reader.Read<bool>();
            node.loadEggHatcher = reader.Read<bool>();
            return node;
        }

        static bool QuestDone(Npc npc) {
            int questId = GameController.instance.npcList.npcs[npc.ID].questId;
            return questId > 0 && GameController.instance.quest.IsQuestComplete(questId);
        }

        // Only live (active, not destroyed) objects count; a unit must still stand on this tile.
        static void FillFromLiveObjects(Node node) {
            node.loadEnemyId = -1;
            node.loadNpcId = -1;
            node.npcAdditionals = null;
            node.shopDoor = Vector3.zero;
            node.shopStand = Vector3.zero;
            node.loadItem = null;
            node.loadTrap = -1;
            node.loadExit = false;
            node.loadEggHatcher = false;

            Unit unit = node.unitObject;
            if (unit != null && unit.gameObject.activeSelf && !unit.Dead && unit.currentX == node.gridX && unit.currentY == node.gridY) {
                // Npc.Init refuses an npc whose quest is done, so it is not saved.
                if (unit is Npc && !QuestDone((Npc)unit)) {
                    Npc npc = (Npc)unit;
                    node.loadNpcId = npc.ID;
                    node.npcAdditionals = new int[] { npc.ActionPerformed ? 1 : 0, (int)npc.State, npc.Free ? 1 : 0 };
                    node.shopDoor = npc.StoreEntrance;
                    node.shopStand = npc.StoreSpot;
                }
                else if (unit is Enemy) {
                    node.loadEnemyId = ((Enemy)unit).ID;
                }
            }

            TileObject tileObject = node.tileObject;
            if (tileObject != null && tileObject.gameObject.activeSelf) {
                Item item = tileObject as Item;
                if (item != null && item.ActualItem != null) {
                    InventoryItem i = item.ActualItem;
                    node.loadItem = new int[] { (int)i.categoryId, i.itemId, i.level, i.charges, i.cursed ? 1 : 0 };
                }
                if (tileObject is EggHatcher) {
                    node.loadEggHatcher = true;
                }
            }

            if (node.trap != null && node.trap.gameObject.activeSelf) {
                node.loadTrap = (int)node.trap.type;
            }

            node.loadExit = node.exit != null && node.exit.gameObject.activeSelf;
        }
    }
}
