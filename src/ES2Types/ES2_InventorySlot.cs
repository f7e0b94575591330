namespace ES2Types {
    /// <summary>
    /// Saves an inventory or storage slot: its item index, its lock and the item in it (or null).
    /// </summary>
    public class ES2_InventorySlot : ES2Type {
        public ES2_InventorySlot() : base(typeof(InventorySlot)) {
        }

        public override void Write(object data, ES2Writer writer) {
            InventorySlot slot = (InventorySlot)data;
            writer.Write(slot.item);
            writer.Write(slot.locked);
            writer.Write(slot.actualItem);
        }

        public override object Read(ES2Reader reader) {
            int item = reader.Read<int>();
            bool locked = reader.Read<bool>();
            return new InventorySlot(item, locked, reader.Read<InventoryItem>());
        }
    }
}
