/// <summary>
/// SoundController plays the sound node's child at this index, so the nodes follow this order.
/// </summary>
public enum SFX {
	click,
	move,
	hit,
	whoosh,
	die,
	alert,
	lootItem,
	itemOverlayToggle,
	dialogText,
	levelUp,
	hungry,
	haste,
	sleep,
	rust,
	lightMagic,
	tamed,
	teleport,
	potion,
	fireball,
	rolling,
	rollDone,
	win
}
