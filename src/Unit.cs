/*
 * Base class for every grid creature: player, pets and NPCs. It keeps each one's cell, its
 * on-screen position and its claim on grid nodes in step, and it handles how the unit is drawn and
 * whether it is visible. A move updates currentX/currentY and actualPosition at once, claims the
 * new node, frees the old one and tweens the transform from myLastPosition. After that, FinishTurn
 * runs PostMove (traps, poison, visibility) and either calls ProcessTurn again for another move or
 * invokes the stored callback. Items reach a unit through UseItem or ItemThrownFrom, which both go
 * through UsedItem, and damage goes through TakeDamage or Take1Damage. Awake must run before Init,
 * because Init uses emoji, path and statController.
 */
using UnityEngine; 
using System.Collections.Generic;
using System;
using DG.Tweening; 

public class Unit : Savable
{
	/// <summary>
	/// Grid cell of the unit, derived from actualPosition by SetCoordinates; it drives the sorting
	/// order, trap checks and node lookups.
	/// </summary>
	public int currentX, currentY;
	public Unit target;
	/// <summary>
	/// World position of the cell the unit logically stands on. It changes at once on a move while
	/// the transform is still tweening toward it.
	/// </summary>
	public Vector3 actualPosition;

	/// <summary>
	/// Cell the unit stood on before its latest move. It is the tween start and the node to free,
	/// and it is overwritten with actualPosition once the move is applied.
	/// </summary>
	protected Vector3 myLastPosition;
	public bool isPet;
	protected bool isNpc;

    [SerializeField] protected GameObject rangeAttackPrefab;
    [SerializeField] protected GameObject throwItemPrefab;
    
	protected Animator anim3d;
	public bool is3d = true;

	protected List<Node> path;
	protected Action callback;
	protected Animator anim ;
	/// <summary>
	/// Facing set by SetDirectionFromMove: 0 for +y, 1 for +x, 2 for -y or no change, 3 for -x.
	/// KnockBack reads the same encoding.
	/// </summary>
	protected float direction;
 	protected SpriteRenderer sprite;
    protected SpriteRenderer shadow;
    protected SpriteRenderer minimap;
    protected BoxCollider2D collider;

	public bool isPlayer;

    protected DynamicLight light2d;

	protected UnitStats statController; 
	protected TextMeshFloatGone emoji;
    /// <summary>
    /// Ensures kill experience is granted once even if TakeDamage drops this unit to zero HP again.
    /// </summary>
    protected bool diedAlready;
    protected bool undeadDead;
 
	protected bool stunned;
	protected bool started;

    protected GameObject model;

    protected InventoryItem holdingItem;

	protected UnitState state;

    /// <summary>
    /// Last cell checked for traps, so standing still on a trap does not trigger it again each
    /// turn.
    /// </summary>
    int lastTrapXCheck;
    int lastTrapYCheck;

    /// <summary>
    /// Set by ShowMiniMap; once true, Discovered(false) no longer hides the minimap icon.
    /// </summary>
    protected bool revealed;

   
    /// <summary>
    /// Child order is fixed: 0 sprite, 1 shadow, 2 minimap, 3 emoji text. Reordering the prefab's
    /// children breaks these lookups.
    /// </summary>
    protected virtual void Awake ()
	{	
		anim = GetComponentInChildren<Animator>();
		sprite = transform.GetChild(0).GetComponent<SpriteRenderer>();
        shadow = transform.GetChild(1).GetComponent<SpriteRenderer>();
        minimap = transform.GetChild(2).GetComponent<SpriteRenderer>();
        emoji = transform.GetChild(3).gameObject.GetComponent<TextMeshFloatGone>();

		statController = new UnitStats();
		collider = GetComponent<BoxCollider2D>();
		path = new List<Node>();
	}

	protected virtual void Start ()
	{
	}

	/// <summary>
	/// Places the unit on cell (x, y), resets state, path and held item, and registers it as the
	/// occupant of that node. It then hides the unit until Discovered(true) is called.
	/// </summary>
	public virtual void Init(int x, int y) 
	{
		state = UnitState.NONE;
		started = false;
		transform.position = new Vector3(x, y, 0);
		actualPosition = transform.position;
		myLastPosition = actualPosition;
		
        revealed = false;

		currentX = x;
		currentY = y;
		path.Clear();

		UpdateSortingLayer();


		holdingItem = null;

		emoji.gameObject.SetActive(false);

		GameController.instance.gridHelper.OccupyNodeAtWorldSpace(actualPosition, null, this, true, statController.CanBeAttacked);

        if(is3d == false){
            sprite.enabled = true;
        }else{
			sprite.enabled = false;
		}
        // Because revealed was just reset, this hides the minimap icon as well as the shadow and
        // model.
        Discovered(false);
    }

    public void ShowMiniMap(){
        revealed = true;
        minimap.enabled = true;
    }

	public UnitState State{
		get{
			return state;
		}
		set{
			state = value;
		}
	}

	/// <summary>
	/// True wakes a sleeping unit into WANDER and shows its visuals. False hides them but keeps a
	/// revealed minimap icon. NPCs call this after every move with the visibility of their cell.
	/// </summary>
	public void Discovered(bool discovered = true)
	{ 
		if(discovered)
		{
			started = true;
			if(state == UnitState.SLEEP){
				state = UnitState.WANDER;
			}
			if(is3d == false){
				sprite.enabled = true;
			}

			shadow.enabled = true;
			minimap.enabled = true;

			if(model != null){
				model.SetActive(true);
			}
		}
        else
        {
			if(is3d == false){
				sprite.enabled = false;
			}

            shadow.enabled = false;

            if(revealed == false){
                minimap.enabled = false;
            }

            if(model != null){
				model.SetActive (false);
			}
        }
    
    }

    public virtual void ProcessTurn(Action _callback){}

	/// <summary>
	/// The x comparison wins, so a diagonal step resolves to east or west. Example: from (2,2) to
	/// (3,3) gives direction 1, and with attack true the to.y &gt; from.y branch picks the
	/// (328,45,333) rotation.
	/// </summary>
	protected virtual void SetDirectionFromMove(Vector3 from, Vector3 to, bool attack = true)
	{
		if (from.x == to.x) {
			if (from.y < to.y) {
				direction = 0;
			} else if(from.y > to.y) {
				direction = 2;
			} else {
				direction = 2;
			}
		}
		else if (from.x < to.x) {
			direction = 1;
		} 
		else if (from.x > to.x) {
			direction = 3;
		}

		// Only the 3D model is rotated. With attack false, only the four base rotations are used.
		if (model != null) {
			if (direction == 2) {
				model.transform.rotation = Quaternion.Euler (new Vector3 (40, 180, 0));
				if (attack) {
					if (to.x > from.x) {
						model.transform.rotation = Quaternion.Euler (new Vector3 (30, 135, 333));
					} else if (to.x < from.x) {
						model.transform.rotation = Quaternion.Euler (new Vector3 (30, 230, 30));
					}
				}
			} else if (direction == 1) {
				model.transform.rotation = Quaternion.Euler (new Vector3 (360, 90, 320));
				if (attack) {
					if (to.y > from.y) {
						model.transform.rotation = Quaternion.Euler (new Vector3 (328, 45, 333));
					} else if (to.y < from.y) {
						model.transform.rotation = Quaternion.Euler (new Vector3 (30, 135, 333));
					}
				}
			} else if (direction == 0) {
				model.transform.rotation = Quaternion.Euler (new Vector3 (320, 360, 0));
				if (attack) {
					if (to.x > from.x) {
						model.transform.rotation = Quaternion.Euler (new Vector3 (328, 45, 333));
					} else if (to.x < from.x) {
						model.transform.rotation = Quaternion.Euler (new Vector3 (333, 305, 32));
					}
				}
			} else {
				model.transform.rotation = Quaternion.Euler (new Vector3 (0, 270, 40));
				if (attack) {
					if (to.y > from.y) {
						model.transform.rotation = Quaternion.Euler (new Vector3 (333, 305, 32));
					} else if (to.y < from.y) {
						model.transform.rotation = Quaternion.Euler (new Vector3 (30, 230, 30));
					}
				}
			}
		}

		// Refreshed here because the move may have changed currentY.
		UpdateSortingLayer();
	}

	protected void UpdateSortingLayer(){
		// Order grows linearly with the row by kSortingGap and is offset by kSortingUnit, so units
		// in the same row share an order.
		int sorting = currentY * Definitions.kSortingGap + Definitions.kSortingUnit;
		sprite.sortingOrder =  sorting;
		shadow.sortingOrder = sorting;
	}

	public void OnMouseUpAsButton()
	{
		// A click acts only when no HUD panel is open, or when an item is waiting for a target.
		if(GameController.instance.hud.HudDisplayed () == null || GameController.instance.IsItemInUse()){
			UseItem ();
		}

	}
	
	public virtual void Heal (int value)
	{
		statController.AddHP (value);
	}

    /// <summary>
    /// Detaches the item from the thrower's cell node, then flies it to the target over
    /// kAnimationSpeed + 0.2 seconds. On arrival it hides the item and applies it through
    /// ItemThrownFrom.
    /// </summary>
    public void ThrowItemAt(GameObject itemObject, Unit thrower, Unit target){
        Vector3 from = thrower.actualPosition;
		Vector3 to = target.actualPosition;
		GameController.instance.grid.NodeFromCoordinates (thrower.currentX, thrower.currentY).tileObject = null;

        Item item = itemObject.GetComponent<Item>();
        item.SetSpriteSortLayer(10);

        Action myAction = ()=>{
            itemObject.SetActive(false);
            target.ItemThrownFrom (thrower, item);
            GameController.instance.hud.AddToLog(thrower.CName + " threw " + item.CName + " at " + target.CName);

        };

		// Plays the normal attack animation, not the special one.
		thrower.AnimateAttack(false);
   
		MyTween.Tweener.MoveTo (itemObject, from, to, Definitions.kAnimationSpeed + 0.2f , 0, MyTween.Tweener.TweenerEaseType.EaseInOutSine, myAction);

    }


    /// <summary>
    /// An explicit invItem takes priority over the Item component's ActualItem. UsedItem is called
    /// with useItem false, so no inventory entry is discarded.
    /// </summary>
    public void ItemThrownFrom(Unit thrower, Item _item, InventoryItem invItem = null)
    {
        InventoryItem item = invItem != null ? invItem : _item.ActualItem;
        if (UsedItem(item, false, thrower))
        {
            GameController.instance.effects.PlayByEffectId(item.effectType, actualPosition, 2);       
        }
        else
        {
            // An item with no applicable effect still hits for 1. This goes through TakeDamage, so
            // it can miss.
            TakeDamage(1, thrower);
            GameController.instance.effects.PlayByEffectId(EffectsManager.Effect.smoke, actualPosition, 2);
            GameController.instance.soundController.PlaySfx(SFX.whoosh);
        }
    }
	
	/// <summary>
	/// Player click path: a selected non-range item is applied to this unit, and on success it is
	/// discarded, the turn ends and its effect plays. Otherwise, clicking a pet shows its info box.
	/// </summary>
	public virtual void UseItem ()
	{
        if (GameController.instance.IsItemInUse() && GameController.instance.IsRangeItemInUse() == false)
        {
            InventoryItem item = GameController.instance.inventory.GetSelectedItem;
            if (UsedItem(item))
            {
                GameController.instance.inventory.DiscardItem(false);
                GameController.instance.turnController.EndTurn();
                GameController.instance.effects.PlayByEffectId(item.effectType, actualPosition, 2);
            }
        }
        else if (isPet)
        {
            GameController.instance.hud.ItemInfoBox.ShowPetInfo(this);
        }

	}

    /// <summary>
    /// Only the first matching branch of the chain applies. Food is checked separately afterwards,
    /// so a healing food heals and feeds the player. The return value tells callers whether to
    /// consume the item and play its effect.
    /// </summary>
    protected virtual bool UsedItem(InventoryItem item, bool useItem = true, Unit from = null)
    {
        bool itemWasUsed = false;

        if (item.Heal())
        {
            Heal(item.Value);
            itemWasUsed = true;
        }
        else if (item.SkipTurn())
        {
            itemWasUsed = true;

            // NPCs lose their next turn; the player ends the current turn.
            if (isPlayer == false)
            {
                statController.DelayTurnsBy(1);
            }
            else
            {
                GameController.instance.turnController.EndTurn();
            }
        }
        else if (item.NextLevel())
        {
            // NextLevel stays false but discards the item and plays its effect itself when useItem
            // is set, so UseItem does not repeat those steps.
            itemWasUsed = false;

            if (isPlayer)
            {
                Save();
                GameController.instance.turnController.processing = true;
                // Invoke looks up the method by name, so the string must match an existing method.
                // Setting processing first holds the turn flow during the one-second delay.
                Invoke("TeleportNextLevel", 1f);
            }
            else
            {
                Remove();
            }

            if (useItem)
            {
                GameController.instance.inventory.DiscardItem(false);
            }

            GameController.instance.effects.PlayByEffectId(item.effectType, actualPosition, 2);
        }
        else if (item.Damage())
        {
            // Credits the thrower when there is one, otherwise this unit itself; TakeDamage uses
            // that unit for the hit roll and the kill experience.
            TakeDamage(item.value, from != null ? from : this, item.willStun, item.ContainsProperty(ItemProperty.magic));
            itemWasUsed = true;
        }
        else if (item.Slows())
        {
            statController.AddStatus(UnitStatus.SLOW, 10);
            itemWasUsed = true;
        }
        else if (item.Stun())
        {
            Stun();
            itemWasUsed = true;
        }
        else if (item.Sleep())
        {
            statController.DelayTurnsBy(item.value);
            itemWasUsed = true;

        }
        else if (item.ContainsProperty(ItemProperty.cureBlind))
        {
            statController.AddStatus(UnitStatus.BLIND, 0);
            GameController.instance.statusController.UpdateStatus(UnitStatus.BLIND, 0);
            itemWasUsed = true;
        }
        else if (item.ContainsProperty(ItemProperty.curePoison))
        {
            // Sets POISON to 0 on a poisoned unit; on a healthy unit it adds POISON with
            // item.value instead.
            if (statController.IsPoisoned())
            {
                statController.AddStatus(UnitStatus.POISON, 0);
                GameController.instance.statusController.UpdateStatus(UnitStatus.POISON, 0);
            }
            else
            {
                statController.AddStatus(UnitStatus.POISON, item.value);
            }

            itemWasUsed = true;
        }
        else if (item.ContainsProperty(ItemProperty.undead) && statController.Undead)
        {
            GameController.instance.effects.PlayDead(actualPosition, 2);
            Remove();
            itemWasUsed = true;

        } else if (item.ContainsProperty(ItemProperty.antiAir) && statController.Air)
        {
            GameController.instance.effects.PlayDead(actualPosition, 2);
            Remove();
            itemWasUsed = true;
        } else if (item.ContainsProperty(ItemProperty.bugKiller) && statController.Bug)
        {
            GameController.instance.effects.PlayDead(actualPosition, 2);
            Remove();
            itemWasUsed = true;
        } else if (item.ContainsProperty(ItemProperty.plantKiller) && statController.Plant)
        {
            GameController.instance.effects.PlayDead(actualPosition, 2);
            Remove();
            itemWasUsed = true;
        }

        // Only the player is fed, whatever else the item did.
        if (isPlayer && item.IsFood())
        {
            Hungry(item.FoodValue);
            GameController.instance.hud.ShowHunger(true, true);

			itemWasUsed = true;
        }

        return itemWasUsed;

    }

	/// <summary>
	/// Slides the unit cell by cell in a facing direction until the next cell is unwalkable or
	/// holds a unit or the player. Example: direction 1 from (4,5) with a wall at (7,5) checks
	/// (5,5) and (6,5), stops, and lands on (6,5).
	/// </summary>
	public void KnockBack(float direction)
	{	
		int loopTimes = 0;

		// Same encoding as SetDirectionFromMove: 1 is +x, 3 is -x, 0 is +y, 2 is -y.
		int xDirection = direction == 3 ? -1 : direction == 1 ? 1 : 0;
		int yDirection = direction == 0 ? 1 : direction == 2 ? -1 : 0;
		
		Vector3 foundPos = Vector3.zero;

		int checkX = currentX;
		int checkY = currentY;

		while (true)
		{	
			int nextX = checkX + xDirection;
			int nextY = checkY + yDirection;

			// Out-of-bounds cells do not advance the check position, so the loop only ends through
			// the 200-iteration cap.
			if (GameController.instance.grid.PosInBound (nextX, nextY))
			{
				Node nextNode = GameController.instance.grid.NodeFromCoordinates (nextX, nextY);
				if (!nextNode.walkable) { 
					foundPos = new Vector3 (checkX, checkY, 0);
					break;
				}
				else if (nextNode.unitObject != null || nextNode.player)
				{
					foundPos = new  Vector3(checkX, checkY, 0);
					break;
				}
				
				checkX = nextX;
				checkY = nextY;
			}

			loopTimes++;
			if (loopTimes > 200) {break;}

		}
		// Reaching the cap cancels the knockback with no movement, sound or damage.
		if (loopTimes >= 200) {return;}

		GameController.instance.soundController.PlaySfx (SFX.die);
		GameController.instance.effects.PlayByEffectId (EffectsManager.Effect.smoke, this.actualPosition, 2);
		actualPosition = foundPos;
		SetCoordinates ();
		AnimateMove();

		// The player's occupancy is tracked with node flags directly rather than through the
		// gridHelper occupy/free calls.
		if (isPlayer) {
			Node oldNode = GameController.instance.gridHelper.NodeAtCoordinates ((int)myLastPosition.x, (int)myLastPosition.y);
			Node newNode = GameController.instance.gridHelper.NodeAtCoordinates (currentX, currentY);
			oldNode.occupied = false;
			oldNode.player = false;
			newNode.occupied = true;
			newNode.player = true;
		} else {
			GameController.instance.gridHelper.FreeNodeAtWorldSpace (myLastPosition, true);
			GameController.instance.gridHelper.OccupyNodeAtWorldSpace (actualPosition, null, this, true, statController.CanBeAttacked);
		}

		// The 1 HP landing damage is applied only when the slide tween finishes.
		Action myAction =  () => {
			Take1Damage();
		};

		MyTween.Tweener.MoveTo (gameObject, myLastPosition, actualPosition, Definitions.kAnimationSpeed, 0,  MyTween.Tweener.TweenerEaseType.EaseInOutSine, myAction);

		myLastPosition = actualPosition;
		
	}

	void Take1Damage(){
		Take1Damage (false);
	}

	/// <summary>
	/// Removes exactly 1 HP with no hit roll and no CalculateDamage. Poison ticks skip the sound
	/// and smoke and colour the number. A death here grants no experience.
	/// </summary>
	void Take1Damage(bool poison){
		GameObject textObj = FastPoolManager.GetPool (Definitions.kDamageTextPoolId).FastInstantiate();

		statController.HP--;
		string newText = "1"; 

		if (!poison) {
			GameController.instance.soundController.PlaySfx (SFX.hit);
			GameController.instance.effects.PlayByEffectId (EffectsManager.Effect.smoke, actualPosition, 2);
		}  else {
			newText = Definitions.PoisonColor("1");
		}
		textObj.GetComponent<TextMeshFloatGone>().SetText (newText, actualPosition + Vector3.up);

		if (isPlayer) {
			GameController.instance.hud.HpBar.SetValueCurrent (statController.HP);
		}

		if (statController.HP <= 0) {
			GameController.instance.effects.PlayDead (actualPosition, 2);
			Remove();
		}
	}

    public virtual void Hungry(int value)
    {

    }

    protected virtual void Stun(){}

    public UnitStats Stats
    {
        get
        {
            return statController;
        }
    }

	/// <summary>
	/// The 2D animator needs the facing before the trigger; 3D models play a named state.
	/// </summary>
	protected void AnimateMove()
	{
		if (is3d == false) {
			anim.SetFloat ("direction", direction);
			anim.SetTrigger ("walk");
		}

		if(model != null){
			anim3d.Play("Walk");
		}
	}

	protected void AnimateAttack(bool special = false)
	{
		if (is3d == false) {

			anim.SetFloat ("direction", direction);
			anim.SetTrigger ("attack");
		}

		if(model != null){
			if(special){
				anim3d.Play ("Attack02");
			}else{
				anim3d.Play ("Attack01");
			}
		}
	}

	public virtual void Attack(Unit targetOverride = null)
	{	
		AnimateAttack();
	}

	public bool Dead
	{
		get{
			return statController.HP <= 0;
		}
	}

	public virtual void TrapDamage(int damage, Trap trap){
		
    }

	public virtual string CName
	{
        get {
			return Definitions.HeroColor (name);
        }
	}

	public void Emoji(string text)
	{
		emoji.HideIn(text, 3);
	}

	/// <summary>
	/// Magic always hits. Otherwise each side rolls an integer in [0, skill) and a tie goes to the
	/// attacker; with DefenseSkill 1 the defender always rolls 0, so every attack hits. Returns
	/// true only on a killing blow.
	/// </summary>
	public virtual bool TakeDamage (int damage, Unit attacker, bool stun = false, bool magic = false)
	{	
		GameObject textObj = FastPoolManager.GetPool (Definitions.kDamageTextPoolId).FastInstantiate();
		if (magic || UnityEngine.Random.Range(0, attacker.Stats.AttackSkill) >= UnityEngine.Random.Range(0, statController.DefenseSkill))
        {
			int adjustedDamage = statController.CalculateDamage (damage, magic);
			statController.HP -= adjustedDamage;
			GameController.instance.hud.AddToLog(attacker.CName + " did " + Definitions.DamageColor(adjustedDamage.ToString()) + " damage to " + this.CName + "\n");
			textObj.GetComponent<TextMeshFloatGone>().SetText (adjustedDamage.ToString(), actualPosition + Vector3.up);

			if (statController.HP <= 0 ) {
				GameController.instance.effects.PlayDead (actualPosition, 2);
				this.Remove();
				GameController.instance.hud.AddToLog(attacker.CName + " defeated " + this.CName);

				if (diedAlready == false)
				{
					diedAlready = true;
					// Kills by a pet credit the player.
					if (attacker.isPet)
					{
						GameController.instance.player.GainExp(statController.KilledEXP);
					}
					else
					{
						attacker.GainExp(statController.KilledEXP);
					}
				}

				return true;
			}
            else
            {
				// About one hit in ten makes the survivor curse.
				if (UnityEngine.Random.value < 0.1f)
                {
					Emoji (Definitions.Cursing()); 
				}

				// A forced stun always applies. Otherwise a stunnable unit rolls 1..100 against
				// the attacker's StunRate, so a StunRate of 25 stuns on rolls 1 to 25.
				if (stun || (statController.CanBeStunned && UnityEngine.Random.Range (1, 101) <= attacker.StunRate)) {
					Stun ();
				}
			}
			
			GameController.instance.soundController.PlaySfx (SFX.hit);
        }
        else
        {
            textObj.GetComponent<TextMeshFloatGone>().SetText("Missed", actualPosition + Vector3.up);
			GameController.instance.soundController.PlaySfx (SFX.whoosh);
            GameController.instance.hud.AddToLog(attacker.CName + " missed it's attack.\n");
        }
		return false;
	}

    /// <summary>
    /// Leaves the body in place: it skips 3 turns and draws one step lower. It frees its node and
    /// disables its collider, so it no longer blocks movement or receives clicks.
    /// </summary>
    protected void FakeDeath()
    {
        undeadDead = true;
        this.statController.DelayTurnsBy(3);

        sprite.sortingOrder = sprite.sortingOrder - 1;
        shadow.sortingOrder = shadow.sortingOrder - 1;

        GameController.instance.gridHelper.FreeNodeAtWorldSpace(actualPosition, true); 
        collider.enabled = false;
		GameController.instance.soundController.PlaySfx (SFX.die);
    }

	public bool Attackable()
	{
		return true;
	}

	/// <summary>
	/// Strict square test: range 3 from (5,5) accepts targets with x and y each in 3..7. It reads
	/// target, so target must be set.
	/// </summary>
	protected bool TargetInRange(int range){
		Vector3 targetPos = target.actualPosition;
		if (currentX - range < targetPos.x && currentX + range > targetPos.x &&
			currentY - range < targetPos.y && currentY + range > targetPos.y) {
			return true;
		}
		return false;
	}

	protected virtual void Remove()
	{ 

	}
	 
	protected void SetCoordinates(){
		currentX = (int)actualPosition.x;
		currentY = (int)actualPosition.y;
	}
	
    public void Flee ()
	{	
		state = UnitState.FLEE;
	}

	public void Hunt ()
	{	
		state = UnitState.HUNT;
	}

	public void Wander()
	{
		state = UnitState.WANDER;
    }

    protected virtual void FindNewPath(bool findPlayer, bool blockedSearch = true)
    {
        
    }

	public virtual void OnPathFound(List<Node> newPath, bool success)
	{
		
	}

	/// <summary>
	/// Needs at least one node in path. A bound unit ends its turn without moving. Otherwise it
	/// takes one step, claims the new node and frees the old one.
	/// </summary>
	protected void FollowPath()
	{	
		if (statController.IsBind() ) {
			FinishTurn();
			return;
		}

		Vector3 nextMove = path[0].worldPosition;
		path.RemoveAt(0);
		SetDirectionFromMove(transform.position, nextMove);
		actualPosition = nextMove;
		SetCoordinates();
		AnimateMove(); 

		GameController.instance.gridHelper.OccupyNodeAtWorldSpace (actualPosition, null, this, true, statController.CanBeAttacked);
		GameController.instance.gridHelper.FreeNodeAtWorldSpace (myLastPosition, true);

		// With several moves per turn the unit skips the item throw. It updates myLastPosition
		// before FinishTurn, because FinishTurn may start the next step at once.
		if (statController.MovesPerTurn > 1) 
        {
			MyTween.Tweener.MoveTo (gameObject, myLastPosition, actualPosition, Definitions.kAnimationSpeed, 0, MyTween.Tweener.TweenerEaseType.EaseInOutSine, LookAtTarget);
			myLastPosition = actualPosition;
			FinishTurn();
			return;
		} 
			
		MyTween.Tweener.MoveTo (gameObject, myLastPosition, actualPosition, Definitions.kAnimationSpeed, 0, MyTween.Tweener.TweenerEaseType.EaseInOutSine, LookAtTarget);

        // Throws an item lying on the cell it just entered, if the target is within sight range.
        if (statController.CanThrowItem)
        {
            var tileObject = GameController.instance.grid.NodeFromCoordinates(currentX, currentY).tileObject;
            Item item = tileObject != null ? tileObject.GetComponent<Item>() : null;
            if (item != null && TargetInRange(statController.SightRange))
            {
                ThrowItemAt(GameController.instance.grid.NodeFromCoordinates(currentX, currentY).tileObject.gameObject, this, target);

            }
        }
        FinishTurn();

        myLastPosition = actualPosition;
	}

	protected virtual void LookAtTarget()
	{
		if (target == null) {
			return;
		}
		SetDirectionFromMove (actualPosition, target != null ? target.actualPosition : actualPosition);
	}

	//prevent movement
	protected virtual bool CanAct()
	{
		return statController.UseTurn ();
	}

	/// <summary>
	/// ConsumeMove decides whether the unit moves again in this turn, by re-entering ProcessTurn
	/// with the stored callback, or hands control back. The callback must be set beforehand, since
	/// it is invoked directly.
	/// </summary>
	protected virtual void FinishTurn()
	{
		PostMove ();
		if (statController.ConsumeMove ()) {
			ProcessTurn (callback);
		} else {
			callback ();
		}
	}

	/// <summary>
	/// Order: trap check, then poison tick, then visibility. An NPC that dies on a trap or to
	/// poison still gets its visibility refreshed here.
	/// </summary>
	protected virtual void PostMove()
	{
        CheckTrapTrigger();
		if (statController.IsPoisoned ()) {
			Take1Damage (true);
		}
        if (isPlayer == false)
        {
            Discovered(GameController.instance.grid.visibility[currentX, currentY]);
        }
    }

    protected virtual void CheckTrapTrigger()
    {
        if (currentX != lastTrapXCheck || currentY != lastTrapYCheck)
        {
            lastTrapXCheck = currentX;
            lastTrapYCheck = currentY;
            Trap trap = GameController.instance.gridHelper.NodeAtCoordinates(currentX, currentY).trap;
            if (trap == null)
            {
                return;
            }
            trap.Trigger(this);
        }

    }

	/// <summary>
	/// Stops any running tween and snaps to the new cell. DOJump then plays a jump of height 5, one
	/// jump over 0.75 s, ending on the same spot, and the portal effect plays at the old position.
	/// </summary>
	public void TeleportTo(int x, int y, bool effect = true)
	{
		MyTween.Tweener.Stop (gameObject);
		currentX = x;
		currentY = y;
		Vector3 pastPosition = actualPosition;
		actualPosition = new Vector3 (currentX, currentY, 0);
		transform.position = actualPosition;
		transform.DOJump (actualPosition, 5, 1, 0.75f);

		if (effect) {
			GameController.instance.effects.PlayByEffectId (EffectsManager.Effect.portal, pastPosition, 2);
        }

		if (isPlayer) {
			GameController.instance.gridHelper.NodeAtCoordinates ((int)myLastPosition.x, (int)myLastPosition.y).occupied = false;
			GameController.instance.gridHelper.NodeAtCoordinates ((int)myLastPosition.x, (int)myLastPosition.y).player = false;
			GameController.instance.gridHelper.NodeAtCoordinates (currentX, currentY).occupied = true;
			GameController.instance.gridHelper.NodeAtCoordinates (currentX, currentY).player = true;
		} else {
			Discovered (false);
			GameController.instance.gridHelper.OccupyNodeAtWorldSpace (actualPosition, null, this, true, statController.CanBeAttacked);
			GameController.instance.gridHelper.FreeNodeAtWorldSpace (pastPosition, true);
			return;
		}

		myLastPosition = actualPosition; 
		
    }

    public virtual bool GainExp (int value)
	{
		// Passes on whatever AddExp reports.
		return statController.AddExp (value);
    }

	public int StunRate
	{
		get{
			return statController.StunRate;
		}
	}
	 

}

/// <summary>
/// Saved as an int with an NPC (Node npcAdditionals), so the order must stay fixed.
/// </summary>
public enum UnitState {
	NONE,
	IDLE,
	SLEEP,
	WANDER,
	HUNT,
	FLEE,
	FOLLOW
}
