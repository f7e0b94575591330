/*
 * Drives a monster unit on the turn-based grid. Init picks a monster definition for the current
 * floor, sets up its animator or pooled 3D model, and resets the per-life flags. Each turn,
 * ProcessTurn asks CanAct, which handles stun delay, the turn budget and undead revival. It then
 * either attacks, or requests a path and continues in OnPathFound, which steps, attacks a blocking
 * pet, retries, or ends the turn. Attack chooses between stealing, a special move and a normal
 * melee or ranged hit, and Remove drops any held item, returns pooled objects and frees the grid
 * cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : Unit
{
	public Enemy()
	{
		
	}
	
	/// <summary>
	/// Paths longer than this many nodes are not followed; OnPathFound ends the turn instead.
	/// </summary>
	private int maxPathLength = 50;
	/// <summary>
	/// True while the stored path leads to a random room point rather than the player, so later
	/// turns keep walking it instead of requesting a new one.
	/// </summary>
	private bool hasRoomPath;
	/// <summary>
	/// Remembers whether the last request targeted the player, so a retry from OnPathFound keeps
	/// the same goal.
	/// </summary>
	private bool playerSearch;
	
	private MonsterList.Monster enemyBase;
	
	/// <summary>
	/// Cleared after an ADVERT special, which stops further special attacks until Init sets it
	/// again.
	/// </summary>
	private bool canSpecial;
	
	/// <summary>
	/// The stun effect currently playing, kept so it can be stopped before a new one starts or when
	/// the enemy is removed.
	/// </summary>
	private GameObject stunnedEffect;

	protected override void Awake ()
	{
		base.Awake ();
	}

	public int ID
	{
		get
		{
			return enemyBase.id;
		}
	}
	
	public override void Init (int x, int y)
	{
		base.Init(x, y);
		
		target = GameController.instance.player;
		
		if(model != null){
			// Runs before enemyBase is replaced, so the old model goes back to the pool of the
			// prefab it came from.
			FastPoolManager.GetPool(enemyBase.prefab).FastDestroy(model);
		}
		
		enemyBase = GameController.instance.monsterList.GetMonsterByFloor(GameController.instance.scoreController.Levels);
		
		if(!is3d){
			anim.runtimeAnimatorController = enemyBase.anim;
		}
		else{
			
			model = FastPoolManager.GetPool(enemyBase.prefab, true).FastInstantiate();
			model.transform.parent = this.transform;
			model.transform.localPosition = new Vector3(0, -0.15f, -1);
			model.SetActive(false);
			anim3d = model.GetComponent<Animator>();
		}
		
		statController.Init(ClassList.Class.ENEMY, enemyBase);
		
		name = enemyBase.name;	
		
		hasRoomPath = false;
		playerSearch = false;
		diedAlready = false;
		undeadDead = false;
		stunned = false;
		canSpecial = true;
		
		SetDirectionFromMove(actualPosition, actualPosition, true);	
		
		// Random.value lies in [0,1], so about 80% of enemies start hunting the player and the
		// rest start idle.
		state = UnityEngine.Random.value >= 0.2f ? UnitState.HUNT : UnitState.IDLE;
	}
	
	public override string CName
	{
		get{
			return Definitions.EnemyColor(name);
		}	
	}
	
	public override void ProcessTurn (System.Action _callback)
	{
		base.ProcessTurn (_callback);
		callback = _callback;
		
		// CanAct also applies stun delays and undead revival, so it is called once per turn before
		// any other check.
		bool act = CanAct();
		
		if(state != UnitState.SLEEP && act){
			// Fleeing enemies skip this branch and wander, even when the target is in sight.
			if(TargetInRange(statController.SightRange) && state != UnitState.FLEE){
				if(CanRangeAttack() && TargetInRange(enemyBase.range)){
					Attack();
					// The turn ends after the attack animation delay rather than immediately.
					Invoke("FinishTurn", Definitions.kAnimationSpeed);
				}
				else{
					// Clearing hasRoomPath drops any wander route, so the next turn without sight
					// requests a fresh one.
					hasRoomPath = false;
					FindNewPath(true, false);
				}
			}
			else if(hasRoomPath && path.Count > 0){
				// Replays the stored wander path through the same handler that a new request would
				// use.
				OnPathFound(path, true);
			}
			else{
				hasRoomPath = true;
				FindNewPath(false, false);
			}
		}
		else{
			FinishTurn();
		}
	}
	
	/// <summary>
	/// Returns true only when the unit has a ranged attack, shares a row or column with the target,
	/// and every cell strictly between them is walkable. For example, with the enemy at (2,5) and
	/// the target at (6,5), dirX is 1 and cells (3,5), (4,5) and (5,5) are checked before the
	/// target is reached.
	/// </summary>
	private bool CanRangeAttack()
	{
		if(statController.RangeAttack){
			if(currentX == target.currentX || currentY == target.currentY){
				bool pathClear = true;
				int dirX = 0;
				int dirY = 0;
				
				if(currentX == target.currentX){
					if(currentY > target.currentY){
						dirY = -1;		
					}
					else{
						dirY = 1;
					}
				}	
				else if(currentX > target.currentX){
					dirX = -1;		
				}
				else{
					dirX = 1;		
				}
				
				int posX = currentX;
				int posY = currentY;
				
				while(true){
					posX += dirX;
					posY += dirY;
					
					if(posX == target.currentX && posY == target.currentY){
						break;
					}
					
					if(!GameController.instance.gridHelper.NodeWalkableAtCoordinates(posX, posY)){
						pathClear = false;
						break;
					}
				}
				
				return pathClear;
			}
		}	
		
		return false;
	}
	
	#region Movement
	
	/// <summary>
	/// HUNT overrides the argument and always searches for the player.
	/// </summary>
	protected override void FindNewPath (bool findPlayer, bool blockedSearch = true)
	{
		Vector3 targetPosition;
		
		if(state == UnitState.HUNT){
			findPlayer = true;
		}
		
		if(!findPlayer){
			playerSearch = false;
			// Non-player searches pick a random room point as a wander destination.
			targetPosition = GameController.instance.board.GetRandomRoomPoint();
		}
		else{
			playerSearch = true;
			targetPosition = GameController.instance.player.actualPosition;
			this.target = GameController.instance.player;
		}
		
		// OnPathFound receives the result and may call FindNewPath again when the next node is
		// blocked.
		PathFindingManager.RequestPath(actualPosition, targetPosition, blockedSearch, false, OnPathFound);
	}
	
	public override void OnPathFound (List<Node> newPath, bool success)
	{	
		if(success)
		{
			path = newPath;
			
			if(path.Count > 0){
				
				// path[0] is treated as the next step: an occupying pet is attacked, and anything
				// else triggers a new search with blockedSearch set.
				if(path[0].occupied){
					if(path[0].unitObject != null && path[0].unitObject.GetComponent<Pet>() != null){
						Attack(path[0].unitObject);
						FinishTurn();
					}
					else{
						FindNewPath(playerSearch, true);
					}
				}
				else{
					// With maxPathLength at 50, a 51-node path is not followed and the enemy waits
					// this turn.
					if(path.Count <= maxPathLength){
						FollowPath();
					}
					else{
						FinishTurn();
					}
				}
			}
			else{
				
				// An empty successful path means the goal is already reached; only a player search
				// turns that into an attack.
				if(playerSearch){
					// but player is next to him
					Attack();
				}
				
				FinishTurn();				
			}
		}
		else{
			FinishTurn();
		}
	}
	#endregion
	
	#region Damage

	public override void TrapDamage (int damage, Trap trap)
	{
		// Trap damage does not go through TakeDamage, so it does not count toward the kill score.
		statController.HP -= damage;
		
		if (statController.HP <= 0)
		{
			// Undead enemies fake death instead of being removed; CheckFakeDead later revives
			// them.
			if (statController.Undead)
			{
				FakeDeath();
			}
			else
			{
				GameController.instance.effects.PlayDead(this.actualPosition, 2.0f);
				Remove();
			}
			
			if (!diedAlready)
			{
				diedAlready = true;
			}
		}
		
		GameController.instance.hud.AddToLog(trap.CName +" did "+Definitions.DamageColor(damage.ToString())+" damage to "+CName+"\n");
	}

	public override bool TakeDamage (int damage, Unit attacker, bool stun = false, bool magic = false)
	{
		bool killed = base.TakeDamage (damage, attacker, stun, magic);
		
		if (killed)
		{
			GameController.instance.scoreController.Kills++;
		}
			
		return killed;
	}
	
	#endregion Damage
	
	
	#region States
	
	protected override void Stun ()
	{
		AnimateStunned (true);
		// The flag is consumed by CheckStunned on the enemy's next CanAct call.
		stunned = true;
	}
	
	/// <summary>
	/// Reoccupies the cell, halves HP, and restores sorting order and the collider so the unit can
	/// be hit again.
	/// </summary>
	private void ResurrectUndead()
	{
		GameController.instance.gridHelper.OccupyNodeAtWorldSpace(actualPosition, null, this, true, statController.CanBeAttacked);
		
		undeadDead = false;
		statController.HalveHP();
		
		sprite.sortingOrder += 1;
		shadow.sortingOrder += 1;
		collider.enabled = true;
	}
	
	private bool CheckFakeDead()
	{
		if (undeadDead)
		{			
			// While fake-dead the enemy cannot act. It revives only when its cell is free and the
			// target is not standing on it, and the revival turn is also spent, since both
			// branches return true.
			if (GameController.instance.gridHelper.NodeAtWorldSpaceOccupied(actualPosition) || target.actualPosition == actualPosition)
			{
				return true;
			}
			else
			{			
				ResurrectUndead();
				return true;
			}
		}
		
		return false;
	}
	
	private void CheckStunned()
	{
		// A TurnsUntilMove of -1 delays the enemy by 2 turns, -3 by 6, and 0 by none; any positive
		// value delays it by a flat 2.
		if(stunned){
			if(statController.TurnsUntilMove <= 0){
				statController.DelayTurnsBy(Mathf.Abs(statController.TurnsUntilMove * 2));
			}
			else{
				statController.DelayTurnsBy(2);
			}
			
			// The stun animation stays on until the next call without the flag clears it.
			stunned = false;
		}
		else{
			AnimateStunned (false);
		}
	}
	
	private void AnimateStunned(bool stun)
	{
		if(stun){
			if(!is3d){
				anim.SetBool("stunned", true);
			}
			
			// Any running stun effect is stopped first, so only one is attached at a time.
			if(stunnedEffect){
				GameController.instance.effects.StopEffect(EffectsManager.Effect.stunned, stunnedEffect);
			}
			
			stunnedEffect = GameController.instance.effects.PlayStunned(actualPosition + new Vector3(0, 0.5f, -2), 0, null);
		}
		else{
			if(!is3d){
				anim.SetBool("stunned", false);
			}
			
			if(stunnedEffect){
				GameController.instance.effects.StopEffect(EffectsManager.Effect.stunned, stunnedEffect);
				stunnedEffect = null;
			}
		}
	}
	
	#endregion
	
	#region Attacks
	
	public override void Attack (Unit targetOverride = null)
	{
		// A thief with empty hands steals instead of attacking and flees if it got something; once
		// it holds an item it attacks normally.
		if(holdingItem == null && enemyBase.unitSkill == UnitSkill.THIEF){
			holdingItem = GameController.instance.inventory.StealItem();
			if(holdingItem != null){
				Flee();
			}
		}
		else{
			Unit attackTarget = targetOverride != null ? targetOverride : target;
			SetDirectionFromMove(transform.position, attackTarget.actualPosition, true);
			
			// A special needs both a random roll below kSpecialAttackChance and canSpecial still
			// set.
			if(UnityEngine.Random.value < Definitions.kSpecialAttackChance && canSpecial){
				SpecialAttack(attackTarget);
			}
			else{
				NormalAttack(attackTarget);
			}
			
			// Each attack resets MovesPerTurn to 1.
			statController.MovesPerTurn = 1;
		}		
	}
	
	private void SpecialAttack(Unit attackTarget)
	{
		switch(enemyBase.specialMove){
			// NONE falls back to a normal hit; every other case replaces the damage with its own
			// effect.
			case MonsterList.SpecialMove.NONE:
				NormalAttack(attackTarget);
				break;
			case MonsterList.SpecialMove.CRIT:
				// CRIT returns instead of breaking, so AnimateAttack below is not called for this
				// case.
				NormalAttack(attackTarget, true);
				return;
			case MonsterList.SpecialMove.ROT:
				if(GameController.instance.inventory.RotItem()){
					GameController.instance.effects.PlayByEffectId(EffectsManager.Effect.purpleSmoke, attackTarget.actualPosition);
					GameController.instance.soundController.PlaySfx(SFX.hungry);
				}
				else{
					Emoji(Definitions.Cursing());
					GameController.instance.hud.AddToLog("Nothing was rotten.");
				}
				break;
			case MonsterList.SpecialMove.RUST:
				GameController.instance.inventory.RustIt();
				GameController.instance.effects.PlayByEffectId(EffectsManager.Effect.purpleSmoke, attackTarget.actualPosition);
				GameController.instance.soundController.PlaySfx(SFX.rust);
				break;
			case MonsterList.SpecialMove.STEAL:
				if(holdingItem == null){
					holdingItem = GameController.instance.inventory.StealItem();
					if(holdingItem != null){
						Flee();
						GameController.instance.soundController.PlaySfx(SFX.alert);
					}
					else{
						Emoji(Definitions.Cursing());
						GameController.instance.hud.AddToLog("Nothing was stolen");
					}
				}
				break;
			case MonsterList.SpecialMove.HEAVY:
				// HEAVY only plays the attack animation.
				break;
			case MonsterList.SpecialMove.UNEQUIP:
				GameController.instance.inventory.ForceUnequipAll();
				GameController.instance.effects.PlayByEffectId(EffectsManager.Effect.alert, attackTarget.actualPosition);
				GameController.instance.soundController.PlaySfx(SFX.alert);
				break;
			case MonsterList.SpecialMove.CURSE:
				if(GameController.instance.inventory.CurseItem(true)){
					GameController.instance.effects.PlayByEffectId(EffectsManager.Effect.poison, attackTarget.actualPosition + new Vector3(0, 0, -5));
					GameController.instance.soundController.PlaySfx(SFX.rust);
				}
				else{
					Emoji(Definitions.Cursing());
					GameController.instance.hud.AddToLog("Nothing was cursed.");
				}
				break;
			case MonsterList.SpecialMove.SLOW:
				GameController.instance.effects.PlayByEffectId(EffectsManager.Effect.poison, attackTarget.actualPosition + new Vector3(0, 0, -5));
				attackTarget.Stats.AddStatus(UnitStatus.SLOW, 10);
				GameController.instance.hud.AddToLog(CName + " slowed you.");
				GameController.instance.soundController.PlaySfx(SFX.haste);
				break;
			case MonsterList.SpecialMove.BLIND:
				GameController.instance.effects.PlayByEffectId(EffectsManager.Effect.alert, attackTarget.actualPosition + new Vector3(0, 0, -5));
				attackTarget.Stats.AddStatus(UnitStatus.BLIND, 10);
				GameController.instance.hud.AddToLog(CName + " blinded you.");
				GameController.instance.soundController.PlaySfx(SFX.sleep);
				break;
			case MonsterList.SpecialMove.BIND:
				GameController.instance.effects.PlayByEffectId(EffectsManager.Effect.magicCircle, attackTarget.actualPosition);
				attackTarget.Stats.AddStatus(UnitStatus.BIND, 10);
				GameController.instance.hud.AddToLog(CName + " rooted you to the ground.");
				GameController.instance.soundController.PlaySfx(SFX.lightMagic);
				break;
			case MonsterList.SpecialMove.CONFUSE:
				GameController.instance.effects.PlayByEffectId(EffectsManager.Effect.tamed, attackTarget.actualPosition + new Vector3(0, 1.0f, -5));
				attackTarget.Stats.AddStatus(UnitStatus.CONFUSE, 10);
				GameController.instance.hud.AddToLog(CName + " confused you.");
				GameController.instance.soundController.PlaySfx(SFX.tamed);
				break;
			case MonsterList.SpecialMove.PUSH:
				GameController.instance.hud.AddToLog(CName + " knocked you flying.");
				attackTarget.KnockBack(direction);
				break;
			case MonsterList.SpecialMove.POISON:
				GameController.instance.hud.AddToLog(CName + " poisoned you.");
				attackTarget.Stats.AddStatus(UnitStatus.POISON, 10);
				GameController.instance.effects.PlayByEffectId(EffectsManager.Effect.poison, attackTarget.actualPosition + new Vector3(0, 0, -5), 1.0f);
				GameController.instance.soundController.PlaySfx(SFX.rust);
				break;
			case MonsterList.SpecialMove.ADVERT:
				GameController.instance.effects.PlayByEffectId(EffectsManager.Effect.tamed, attackTarget.actualPosition + new Vector3(0, 1.0f, -5));
				GameController.instance.hud.AddToLog(CName + " showed you an ad.");
				GameController.instance.soundController.PlaySfx(SFX.alert);
				GameController.instance.adcontroller.ShowAdInterstitial();
				canSpecial = false;
				break;
		}
		
		AnimateAttack(true);
	}
	
	private void NormalAttack(Unit attackTarget, bool crit = false)
	{	
		base.Attack();
		
		if (statController.RangeAttack)
		{
			GameObject missile = FastPoolManager.GetPool(Definitions.kFlyingDaggerPoolId, rangeAttackPrefab).FastInstantiate();
			// Each axis gives the sign of the offset to the target, so a target at lower x on the
			// same row yields (-1, 0).
			int dirX = currentX > attackTarget.currentX ? -1 : currentX < attackTarget.currentX ? 1 : 0;
			int dirY = currentY > attackTarget.currentY ? -1 : currentY < attackTarget.currentY ? 1 : 0;
			
			missile.GetComponent<Weapon>().EnemyAttack(currentX, currentY, dirX, dirY, statController.Damage(attackTarget, crit), enemyBase.rangeEffectType, this);
		}
		else{
			GameController.instance.effects.PlaySwordAttack(attackTarget.actualPosition);
			// Melee damage is applied immediately, while ranged damage is carried by the missile.
			attackTarget.TakeDamage(statController.Damage(attackTarget, crit), this);
		}
	}
	
	#endregion
	
	void DoBeforeDestroy()
	{
		if(model != null){
			FastPoolManager.GetPool(enemyBase.prefab).FastDestroy(model);
			model = null;
		}
		
		MyTween.Tweener.Stop(transform.gameObject);
		StopEffects();
	}
	
	void StopEffects()
	{
		if(stunnedEffect){
			GameController.instance.effects.StopEffect(EffectsManager.Effect.stunned, stunnedEffect);
			stunnedEffect = null;
		}
	}
	
	protected override void Remove ()
	{
		base.Remove ();
		
		// A held stolen item is dropped on the enemy's current cell before cleanup.
		if(holdingItem != null){
			// drop item at current position
			GameController.instance.board.DropItem(currentX, currentY, holdingItem);
			holdingItem = null;
		}
		
		DoBeforeDestroy();
		
		GameController.instance.turnController.RemoveEnemy(this);
		
		// The cell is freed so pathfinding and movement no longer treat it as occupied by this
		// enemy.
		GameController.instance.gridHelper.FreeNodeAtWorldSpace(actualPosition, true);
		this.gameObject.SetActive(false);
	}
	
	protected override void PostMove ()
	{
		base.PostMove ();
	}
	
	protected override bool CanAct ()
	{
		// Runs before UseTurn, so any stun delay is added before the turn budget is checked.
		CheckStunned();
		
		// When UseTurn returns false the enemy has no move this turn; a fake-dead enemy also loses
		// its turn.
		if(statController.UseTurn()){						
			if(CheckFakeDead()){
				return false;
			}
			else{
				return true;
			}
		}
		else{
			return false;
		}
	}
}
