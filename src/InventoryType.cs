public enum InventoryType {
	INVENTORY,
	STORAGE
}
