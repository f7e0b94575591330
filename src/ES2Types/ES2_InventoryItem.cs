/*
 * Serializes an InventoryItem as a fixed sequence of its fields and rebuilds it by reading the
 * same fields back in the same order. Write and Read must stay in step: each write has a matching
 * read of the same type at the same position. Adding, removing or reordering a field on one side
 * only shifts every later value and no longer matches data already saved in this layout.
 */
namespace ES2Types {
    /// <summary>
    /// Saves an item with all its rolled values. The icon is not saved: the InventoryItem copy
    /// constructor takes it from the item list again.
    /// </summary>
    public class ES2_InventoryItem : ES2Type {
        /// <summary>
        /// Passes InventoryItem to the base type, which binds this serializer to that type.
        /// </summary>
        public ES2_InventoryItem() : base(typeof(InventoryItem)) {
        }

        public override void Write(object data, ES2Writer writer) {
            InventoryItem item = (InventoryItem)data;
            writer.Write(item.categoryId);
            writer.Write(item.itemId);
            // Enums are written as they are and read back as the same enum types, so the matching
            // read must use the same enum.
            writer.Write(item.type);
            writer.Write(item.value);
            writer.Write(item.dropChance);
            writer.Write(item.effectType);
            writer.Write(item.willStun);
            writer.Write(item.desc);
            writer.Write(item.title);
            writer.Write(item.baseTitle);
            writer.Write(item.charges);
            writer.Write(item.level);
            writer.Write(item.maxLevel);
            writer.Write(item.accuracy);
            writer.Write(item.cursed);
            writer.Write(item.equipped);
            writer.Write(item.discovered);
            writer.Write(item.needPay);
            // The read side replaces a missing list with an empty one, so loaded items always
            // carry a list.
            writer.Write(item.itemProperties);
            writer.Write(item.basePrice);
            writer.Write(item.uniqueId);
        }

        public override object Read(ES2Reader reader) {
            // Fields that are never written keep whatever the parameterless constructor gives
            // them.
            InventoryItem item = new InventoryItem();
            item.categoryId = reader.Read<ItemCategory>();
            item.itemId = reader.Read<int>();
            item.type = reader.Read<InventoryItem.ItemType>();
            item.value = reader.Read<int>();
            item.dropChance = reader.Read<float>();
            item.effectType = reader.Read<EffectsManager.Effect>();
            item.willStun = reader.Read<bool>();
            item.desc = reader.Read<string>();
            item.title = reader.Read<string>();
            item.baseTitle = reader.Read<string>();
            item.charges = reader.Read<int>();
            item.level = reader.Read<int>();
            item.maxLevel = reader.Read<int>();
            item.accuracy = reader.Read<float>();
            item.cursed = reader.Read<bool>();
            item.equipped = reader.Read<bool>();
            item.discovered = reader.Read<bool>();
            item.needPay = reader.Read<bool>();
            item.itemProperties = reader.Read<System.Collections.Generic.List<ItemProperty>>() ?? new System.Collections.Generic.List<ItemProperty>();
            item.basePrice = reader.Read<int>();
            item.uniqueId = reader.Read<int>();
            return item;
        }
    }
}
