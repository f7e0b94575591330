/// <summary>
/// TrapList.traps is indexed by these values, so its entries follow this order.
/// </summary>
public enum TrapType {
	Haste,
	Hunger,
	Portal,
	Sleep,
	Slow,
	Teleport,
	Hunt,
	Curse,
	Poison,
	Rust,
	Disarm,
	Ad
}
