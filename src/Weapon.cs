using UnityEngine;

/// <summary>
/// A pooled shot (kFlyingDaggerPoolId). It flies from its shooter's tile along a direction to the
/// first unit or wall, acts on what it hit, then goes back to its pool.
/// </summary>
public class Weapon : MonoBehaviour {
	Unit user;
	Unit hit;
	InventoryItem item;
	int damage;
	EffectsManager.Effect effect;
	bool enemyShot;

	/// <summary>
	/// The player's staff or arrow shot: the unit hit gets the item as if it were thrown at it
	/// (ItemThrownFrom), then the turn ends. An enemyShot leaves ending the turn to the shooter.
	/// </summary>
	public void UseWeapon(int x, int y, int dirX, int dirY, InventoryItem item, bool enemyShot, Unit user) {
		GameController.instance.turnController.processing = true;
		this.item = item;
		this.enemyShot = enemyShot;
		this.user = user;
		Fly(x, y, dirX, dirY, Definitions.kRangeAttackAnimationSpeed, false, WeaponHit);
	}

	/// <summary>
	/// A monster's shot: the unit hit takes the damage. The enemy ends its own turn.
	/// </summary>
	public void EnemyAttack(int x, int y, int dirX, int dirY, int damage, EffectsManager.Effect effect, Unit attacker) {
		this.damage = damage;
		this.effect = effect;
		user = attacker;
		Fly(x, y, dirX, dirY, Definitions.kAnimationSpeed, true, EnemyHit);
	}

	/// <summary>
	/// Steps from (x, y) until a tile holds a unit (the player too when hitsPlayer) or cannot be
	/// walked, and moves there. hit is that unit, or null for a wall or the map's edge.
	/// </summary>
	void Fly(int x, int y, int dirX, int dirY, float duration, bool hitsPlayer, System.Action onHit) {
		GridHelper gridHelper = GameController.instance.gridHelper;
		hit = null;
		transform.position = new Vector3(x, y, 0);
		while (true) {
			x += dirX;
			y += dirY;
			if (!gridHelper.NodeWalkableAtCoordinates(x, y)) {
				break;
			}
			Node node = gridHelper.NodeAtCoordinates(x, y);
			if (node.unitObject != null) {
				hit = node.unitObject;
				break;
			}
			if (hitsPlayer && node.player) {
				hit = GameController.instance.player;
				break;
			}
		}
		MyTween.Tweener.MoveTo(gameObject, transform.position, new Vector3(x, y, 0), duration, 0f,
			MyTween.Tweener.TweenerEaseType.Linear, onHit);
	}

	void WeaponHit() {
		if (hit != null) {
			hit.ItemThrownFrom(user, null, item);
		}
		Done();
		if (!enemyShot) {
			GameController.instance.turnController.EndTurn();
		}
	}

	void EnemyHit() {
		if (hit != null) {
			GameController.instance.effects.PlayByEffectId(effect, hit.actualPosition);
			hit.TakeDamage(damage, user);
		}
		Done();
	}

	void Done() {
		item = null;
		FastPoolManager.GetPool(Definitions.kFlyingDaggerPoolId).FastDestroy(gameObject);
	}
}
