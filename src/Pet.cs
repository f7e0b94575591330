/*
 * Runs a pet unit that fights beside the player. Init loads a monster definition by id, sets up
 * either sprite animation or a pooled 3D model, and restores stats saved for its unique id or
 * builds fresh ones. Each turn, ProcessTurn picks a target, asks for a path to that target or to
 * the player, and OnPathFound moves, re-plans or attacks before ending the turn. Remove drops any
 * held item, returns the model and the pet to their pools, frees its grid node and clears the
 * player's pet reference.
 */
using UnityEngine;
using System.Collections.Generic;
using MyTween;

public class Pet : Unit {

	/// <summary>
	/// Monster definition that supplies prefab, animator, name and starting stats; Init reads its
	/// prefab to release the old model before replacing it.
	/// </summary>
	MonsterList.Monster petBase;
	Player player;
	/// <summary>
	/// A negative id means the pet has no save slot, so Init and Save skip persistence.
	/// </summary>
	int myUniqueId;
	/// <summary>
	/// Set only in Start, so a disable that happens before Start never writes stats.
	/// </summary>
	bool inited;
	// Use this for initialization
	protected override void Start () {
		base.Start();
		player = GameController.instance.player;
		isPet = true;
		inited = true;
	}

	public override void Save()
	{
		base.Save();
		if(myUniqueId > -1 && inited)
		{
			ES2.Save<UnitStats>(statController, mySavePath);
		}
	}

	public void Init(int x, int y, int id, int uniqueId){
		base.Init(x, y);
		// Release must happen before petBase is replaced, because the pool is looked up by the
		// previous pet's prefab.
		if(model != null){
			FastPoolManager.GetPool(petBase.prefab,false).FastDestroy(model);
		}

		petBase = GameController.instance.petList.monsters[id];
		// Each unique id gets its own save tag, so separate pets keep separate stats.
		mySavePath = "save.es?encrypt=true&password=savable&tag=pet_"+uniqueId;
		if(!is3d){
			anim.runtimeAnimatorController = petBase.anim;
		}
		else{
			model = FastPoolManager.GetPool(petBase.prefab, true).FastInstantiate();
			model.transform.parent = this.transform;
			model.transform.localPosition = new Vector3(0,-0.15f,-1);
			model.SetActive(false);
			anim3d = model.GetComponent<Animator>();
		}
		myUniqueId = uniqueId;
		// A saved record replaces the stat object outright; otherwise the existing one is
		// reinitialised from the monster definition.
		if(uniqueId > -1 && ES2.Exists(mySavePath)){
			statController = ES2.Load<UnitStats>(mySavePath);
		}
		else{
			statController.Init(ClassList.Class.ENEMY, petBase);
		}
		gameObject.name = "Pet "+ petBase.name;
		diedAlready = false;
		undeadDead = false;
		stunned = false;
		target = null;
		SetDirectionFromMove(actualPosition, actualPosition, true);
		state = UnitState.FOLLOW;

		Discovered(true);
	}

	void OnDisable()
	{
		Save();
	}

	public void SwitchSpot(int x, int y){
		Vector3 targetPosition = new Vector3(x,y);

		SetDirectionFromMove(transform.position,targetPosition, true);
		
		actualPosition = targetPosition;
		SetCoordinates();

		AnimateMove();
		// The tween starts at the last settled position and calls LookAtTarget when it ends, so
		// the pet faces its target or the player.
		Tweener.MoveTo(gameObject, myLastPosition, actualPosition, Definitions.kAnimationSpeed, 0f, Tweener.TweenerEaseType.EaseInOutSine, LookAtTarget);
		myLastPosition = actualPosition;
	}

	public override void ProcessTurn (System.Action _callback)
	{
		base.ProcessTurn (_callback);
		callback = _callback;
		if(CanAct()){
			// A null target adopts the player's target, a dead target becomes null, and a living
			// one is kept; after a kill the pet walks toward the player for that turn.
			target = target == null ? player.target : target.Dead ? null : target;
			if(target != null){
				FindNewPath(false);
			}
			else{
				FindNewPath(true);
			}
		}
		else{
			FinishTurn();
		}
	}

    public void TeleportToPlayer(int x, int y)
    {
        actualPosition = new Vector3(x, y, 0);
        transform.position = actualPosition;
        SetCoordinates();

        GameController.instance.gridHelper.OccupyNodeAtWorldSpace(actualPosition, null, this, true, statController.CanBeAttacked);
        GameController.instance.gridHelper.FreeNodeAtWorldSpace(myLastPosition, true);
        myLastPosition = actualPosition;
    }

    protected override void FindNewPath (bool findPlayer, bool blockedSearch = true)
	{
		// findPlayer false dereferences target, so callers must pass false only while a target is
		// set, as ProcessTurn does.
		Vector3 targetPosition = findPlayer ? player.actualPosition : target.actualPosition;
		PathFindingManager.RequestPath(actualPosition, targetPosition, blockedSearch, false, OnPathFound);
	}

	public override void OnPathFound (List<Node> newPath, bool success)
	{
        if (success)
        {
            path = newPath;
            if (path.Count > 0)
            {
                // If the first step is taken, the pet re-plans toward the player instead of
                // waiting on the blocked node.
                if (path[0].occupied)
                {
                    FindNewPath(true);
                }
                else
                    FollowPath();
            }
            else
            {
                // A successful empty path is treated as being in reach: attack if there is a
                // target, then end the turn either way.
                if (target != null)
                    Attack();
                FinishTurn();
            }
        }
        else
        {
            FinishTurn();
        }
	}

	public override void Attack (Unit targetOverride = null)
	{
		GameController.instance.effects.PlaySwordAttack(target.actualPosition, 1f);
		
		SetDirectionFromMove(transform.position,target.actualPosition, true);
		
		base.Attack ();
		
		// A true result is treated as a kill, so the target is dropped and the next turn adopts
		// the player's target again.
		if(target.TakeDamage(statController.Damage(target, false), this)){
			target = null;
		}
	}

	public override bool TakeDamage (int damage, Unit attacker, bool stun = false, bool magic = false)
	{
		bool killed = base.TakeDamage (damage, attacker, stun, magic);
		// Retaliation only switches to non-player attackers, and only when no target is already
		// set.
		if(target == null && !attacker.isPlayer){
			target = attacker;
		}
		return killed;
	}

	protected override void Remove ()
	{
		base.Remove ();

		if(holdingItem != null){
			GameController.instance.board.DropItem(currentX, currentY, holdingItem);
			holdingItem = null;
		}
		DoBeforeDestroy();
		GameController.instance.turnController.RemoveEnemy(this);
		GameController.instance.gridHelper.FreeNodeAtWorldSpace(actualPosition, true);
		GameController.instance.player.NoPet ();
		FastPoolManager.GetPool(Definitions.kPetPoolId).FastDestroy(gameObject);
	}

	public void Unsummon()
	{
		Remove ();
	}

	public void DoBeforeDestroy(){
		if(model != null){
			FastPoolManager.GetPool(petBase.prefab,false).FastDestroy(model);
			model = null;
		}
		// HP is refilled and tweens stopped before pooling, so a reused instance starts clean.
		statController.HP = statController.MaxHP;
		Tweener.Stop (gameObject);
	}

	public override bool GainExp (int value)
	{
		if(base.GainExp (value))
		{
			Emoji("ROAR");
			GameController.instance.effects.PlayByEffectId (EffectsManager.Effect.levelUp, actualPosition);
			GameController.instance.hud.AddToLog(CName + " is now level "+ Definitions.ColorString(statController.Level.ToString(), "red") + ".");
		}
		// Returns true whether or not a level was gained; the level-up effects run only on the
		// base result.
		return true;
	}

	protected override void LookAtTarget ()
	{
		// Faces the target when set, otherwise the player.
		SetDirectionFromMove(actualPosition, target != null ? target.actualPosition : player.actualPosition, true);
	}
}
