/*
 * Traps placed on board cells, each taking its behaviour from an entry of the shared trap list.
 * Init registers the trap on its node and picks a type, at random or as given. Trigger is called
 * when a unit steps on the trap and decides whether it fires. TriggerTrap applies the effect by
 * type, logs it and shows the unit's reaction. Discovered keeps untriggered traps hidden unless
 * the player's accessory can see traps.
 */
using UnityEngine;

public class Trap : TileObject {
	public TrapType type;
	TrapList.TheTrap trap;
	bool triggered;
	bool noTrigger;

	public override void Init (Vector3 pos, int x, int y) {
		base.Init (pos, x, y);
		GameController.instance.gridHelper.NodeAtCoordinates (x, y).trap = this;
		// Every entry of the trap list is equally likely. The enum value doubles as the index into
		// traps.
		type = (TrapType)Random.Range (0, GameController.instance.trapList.traps.Length);
		trap = GameController.instance.trapList.traps [(int)type];
		triggered = false;
		sprite.sprite = trap.icon;
		gameObject.name = trap.type + " Trap"; 
		noTrigger = false;
	}

	public void Init(Vector3 pos, int x, int y, TrapType trapId) {
		base.Init (pos, x, y);
		GameController.instance.gridHelper.NodeAtCoordinates (x, y).trap = this;
		type = trapId;
		trap = GameController.instance.trapList.traps [(int)type];
		triggered = false;
		sprite.sprite = trap.icon;
		gameObject.name = trap.type + " Trap"; 
		noTrigger = false;
	}

	public bool Trigger (Unit unit) {		
		InventoryItem acc = GameController.instance.inventory.Accessory;
		// A trap that is disabled never fires. Non-player units only set traps off while the
		// player wears an accessory with seeTrap.
		if (noTrigger || (!unit.isPlayer && (acc == null || !acc.ContainsProperty(ItemProperty.seeTrap)))) {
			return false;
		}
		
		if (triggered) {
			// An already sprung trap fires again on 15% of later steps.
			if (Random.value <= 0.15f) {				
				GameController.instance.effects.PlayByEffectId (trap.effectType, transform.position, 2f, null);
				TriggerTrap (unit);
				Discovered (true);
				// The trap's minimap icon is hidden again when the triggering unit's cell is out
				// of view.
				if (!GameController.instance.grid.visibility [unit.currentX, unit.currentY]) {
					minimap.enabled = false;
				}
				return true;
			} else {
				return false;
			}
		} else {
			triggered = true;
			TriggerTrap (unit);
			Discovered (true);
			if (!GameController.instance.grid.visibility [unit.currentX, unit.currentY]) {
				minimap.enabled = false;
			}
			GameController.instance.effects.PlayByEffectId (trap.effectType, transform.position, 2f, null);
			return true;
		}
	}

	/// <summary>
	/// A sprung trap shows at full opacity like any object. An unsprung one is always hidden when
	/// out of view. It is revealed, at 0.4 alpha, only when a seeTrap accessory is worn.
	/// </summary>
	public override void Discovered (bool discovered = true) {
		
		if (triggered) {			
			base.Discovered (discovered);
			sprite.color = new Color (1, 1, 1, 1);			
		} else {
			if (!discovered) {
				base.Discovered (discovered);
			}
			InventoryItem acc = GameController.instance.inventory.Accessory;
			if (acc != null && acc.ContainsProperty (ItemProperty.seeTrap)) {
				base.Discovered (discovered);
				if (discovered)
					sprite.color = new Color (1, 1, 1, 0.4f);
			}
		}
	}

	void TriggerTrap (Unit unit) {
		// Logs the event first, then applies the effect for the trap type. The unit only shows a
		// reaction when a case set one.
		GameController.instance.hud.AddToLog (unit.CName + " triggered " + CName);
		string emoji = string.Empty;
		switch (trap.type) {
		case TrapType.Haste:
			unit.Stats.AddStatus (UnitStatus.HASTE, 15);
			GameController.instance.soundController.PlaySfx (SFX.haste);
			emoji = "Ohh!";			
			break;
		case TrapType.Hunger:
			if (unit.isPlayer) {
				unit.Hungry (-20);
				GameController.instance.hud.ShowHunger (true, true);
				emoji = Definitions.Cursing ();
			} else {
				unit.TrapDamage (100, this);
			}
			break;
		case TrapType.Portal:
			if (unit.isPlayer) {
				// The level change is delayed by one second so the portal effect can play first.
				Invoke ("TeleportNextLevel", 1f);
				GameController.instance.effects.PlayByEffectId (EffectsManager.Effect.portal, unit.actualPosition, 2f, null);			
				emoji = Definitions.Cursing ();
			}
			break;
		case TrapType.Sleep:
			// Sleep disables this trap for good, so later Trigger calls return false.
			noTrigger = true;
			unit.Stats.DelayTurnsBy (10);
			GameController.instance.soundController.PlaySfx (SFX.sleep);
			emoji = Definitions.Cursing ();
			break;
		case TrapType.Slow:
			unit.Stats.AddStatus (UnitStatus.SLOW, 10);
			emoji = Definitions.Cursing ();
			GameController.instance.soundController.PlaySfx (SFX.rust);
			break;
		case TrapType.Teleport:
			// The unit is moved to a random unoccupied point on the board.
			Point t = GameController.instance.board.RandomUnoccupiedPoint (false);
			unit.TeleportTo (t.x, t.y, true);
			emoji = Definitions.Cursing ();
			break;
		case TrapType.Hunt:
			if (unit.isPlayer) {
				GameController.instance.turnController.Hunt ();
				GameController.instance.soundController.PlaySfx (SFX.alert);
				GameController.instance.hud.AddToLog (Definitions.ColorString ("You have been exposed!  You are being HUNTED!", "red"));
				
				emoji = Definitions.Cursing ();
			}
			break;
		case TrapType.Curse:
			if (unit.isPlayer) {
				GameController.instance.inventory.CurseItem (true, false);
				GameController.instance.soundController.PlaySfx (SFX.rust);
				emoji = Definitions.Cursing ();
			} else {
				unit.Stats.Defenseless ();
			}
			break;
		case TrapType.Poison:
			if (unit.isPlayer) {
				unit.TrapDamage (5, this);
				emoji = Definitions.Cursing ();
			}
			break;
		case TrapType.Rust:
			if (unit.isPlayer) {
				GameController.instance.inventory.RustIt ();
				emoji = Definitions.Cursing ();
			} else {
				unit.Stats.Defenseless ();
			}
			GameController.instance.soundController.PlaySfx (SFX.rust);
			break;
		case TrapType.Disarm:
			if (unit.isPlayer) {
				// Disarm sets no reaction, so the unit shows none.
				GameController.instance.inventory.ForceUnequipAll ();
			} else {
				unit.Stats.Defenseless ();
			}
			GameController.instance.soundController.PlaySfx (SFX.rust);
			break;
		case TrapType.Ad:
			// show ad
			if (unit.isPlayer) {
				
				GameController.instance.soundController.PlaySfx (SFX.alert);
				GameController.instance.adcontroller.ShowAdInterstitial ();
				emoji = Definitions.Cursing ();
			}
			break;
		default:
			break;
		}
		if (emoji != string.Empty) {
			unit.Emoji (emoji);
		}
	}	

	void TeleportNextLevel () {
		GameController.instance.NextLevel ();
	}

}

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
