/*
 * Controls the player unit. Awake registers it with GameController, and Init restores saved stats,
 * marks its grid node, fills the HUD bars, re-places a living pet beside it and reveals vision.
 * Actions such as MovePlayer, SwitchSpot, Attack and UseItem update grid nodes and position, play
 * effects, set turnController.processing and end in ProcessTurnCallBack. That method adds a turn
 * lag, handles exit tiles, or hands the turn to the enemies. Damage, traps and hunger feed the
 * HUD. HP at or below zero calls Die, which resets stats, unsummons the pet and saves. Experience
 * gained is passed on to the pet.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using MyTween;

public class Player : Unit {

	/// <summary>
	/// Field-of-view helper that UpdateVision asks to recompute visible cells.
	/// </summary>
	ShadowCal fov;
	/// <summary>
	/// Pooled pet instance; it is cleared by UnsummonPet, by NoPet when the pet removes itself, or
	/// by Init when the pet is dead.
	/// </summary>
	GameObject petObject;
	/// <summary>
	/// Hand bones are assigned only in 3D mode; ShowWeapon and ShowShield return early otherwise.
	/// </summary>
	GameObject rHand;
	GameObject lHand;

	protected override void Awake ()
	{
		base.Awake ();
		GameController.instance.player = this;
		mySavePath = "save.es?encrypt=true&password=savable&tag=playerUnit";
		// Child index 4 is taken as the 3D model, so reordering the prefab's children breaks this.
		model = transform.GetChild(4).gameObject;
		fov = GetComponent<ShadowCal>();
	}

	protected override void Start ()
	{
		ProCamera2D.Instance.AddCameraTarget(this.transform);	
		Load();
	}

	protected override void Load ()
	{
		
	}

	public override void Save ()
	{
		base.Save ();
		ES2.Save<UnitStats>(statController, mySavePath);
	}

	/// <summary>
	/// Wipes stats to a new character and overwrites the save at once; Die relies on this to start
	/// the next run fresh.
	/// </summary>
	public void Reset()
	{
		statController.Init(-1, null);
		ES2.Save<UnitStats>(statController, mySavePath);
	}

	public void PoisonTest(){
		statController.AddStatus (UnitStatus.POISON, 20);
	}

	public override void Init (int x, int y)
	{
		if(ES2.Exists(mySavePath)){
			statController = ES2.Load<UnitStats>(mySavePath);
		}
		else{
			statController.Init(-1, null);
		}
		target = null;
		actualPosition = new Vector3(x, y, 0);
		myLastPosition = actualPosition;
		transform.position = actualPosition;
		currentX = x;
		currentY = y;
		UpdateSortingLayer();
		isPlayer = true;

		// Flags the start node as player and occupied so pathfinding and other units treat it as
		// taken.
		GameController.instance.grid.NodeFromCoordinates(x,y).player = true;
		GameController.instance.grid.NodeFromCoordinates(x,y).occupied = true;

		if(!is3d){
			sprite.enabled = true;
			model.SetActive(false);
		}
		else{
			sprite.enabled = false;
			model.SetActive(true);
			// Fixed child-index paths into the model's rig; any change to the bone hierarchy
			// breaks both hand lookups.
			rHand = model.transform.GetChild(7).GetChild(2).GetChild(0).GetChild(0).GetChild(2).GetChild(0).GetChild(0).gameObject;
			lHand = model.transform.GetChild(7).GetChild(2).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).gameObject;
			anim3d = model.GetComponent<Animator>();
		}
		minimap.enabled = true;
		stunned = false;
		GameController.instance.hud.HpBar.SetValueMax(statController.MaxHP);
		GameController.instance.hud.HpBar.SetValueCurrent(statController.HP);

		// Hunger is shown on a fixed 0–100 scale.
		GameController.instance.hud.HungerBar.SetValueMax(100);
		GameController.instance.hud.HungerBar.SetValueCurrent(statController.FoodFullness);

		GameController.instance.hud.ExpBar.SetValueMax(statController.MaxExp);
		GameController.instance.hud.ExpBar.SetValueCurrent(statController.Exp);

		// The hero name comes from its own save key, separate from the stat record.
		gameObject.name = ES2.Exists("heroname") ? ES2.Load<string>("heroname") : "HERO";
		GameController.instance.hud.ShowExp(false, true);
		GameController.instance.hud.ShowHunger(false, true);
		// Unity's bool check on petObject is false for a destroyed object. A living pet is
		// teleported beside the player and added back to the turn order, but only if a free node
		// exists around the player.
		if(petObject && !petObject.GetComponent<Pet>().Dead)
		{
			Node tempNode = GameController.instance.gridHelper.FindUnoccupiedNodeAround(currentX,currentY);
			if(tempNode != null)
			{
				petObject.GetComponent<Pet>().TeleportToPlayer(tempNode.gridX,tempNode.gridY);
				GameController.instance.turnController.AddEnemy(petObject.GetComponent<Unit>());
			}
		}
		else{
			petObject = null;
		}
		ShowWeapon();
		ShowShield();
		GameController.instance.hud.SetLevel ("lv. "+ Definitions.ColorString(statController.Level.ToString(), "red"));
		// Vision opens at the default range first and is widened to 5 after half a second by
		// RevealStart.
		StartCoroutine("RevealStart");
		UpdateVision (Definitions.kDefaultFOV);
	}

	IEnumerator RevealStart()
	{
		yield return new WaitForSeconds(0.5f);
		UpdateVision (5);
	}

	public void IncreaseMaxHP(int amount = 1){
		statController.IncreaseMaxHP (amount);
		GameController.instance.hud.HpBar.SetValueMax(statController.MaxHP);
		GameController.instance.hud.HpBar.SetValueCurrent(statController.HP);
	}

	public override void Heal (int value)
	{
		base.Heal (value);
		GameController.instance.hud.HpBar.SetValueCurrent(statController.HP);
	}

	/// <summary>
	/// value is added to fullness, so negative values mean getting hungrier. Going from 31 to 30
	/// hits a multiple of ten: the bar is shown with a flag of true and the hungry sound plays. At
	/// 10 or below every change shows it with false. Eating 25 from 40 gives 65, which is no
	/// multiple of ten, but value &gt; 10 still shows the bar, without sound.
	/// </summary>
	public override void Hungry (int value)
	{
		statController.FoodFullness += value;
		GameController.instance.hud.HungerBar.SetValueCurrent(statController.FoodFullness);
		if(statController.FoodFullness % 10 == 0 || statController.FoodFullness <= 10)
		{
			GameController.instance.hud.ShowHunger(true, statController.FoodFullness > 10);
			GameController.instance.soundController.PlaySfx(SFX.hungry);
		}
		else if(value > 10)
		{
			GameController.instance.hud.ShowHunger (true, true);
		}
	}

	/// <summary>
	/// Nothing happens when the node holds no unit. Otherwise the turn is marked as processing and
	/// AttackAnimation is restarted, not stacked, so ProcessTurnCallBack fires once after the
	/// swing.
	/// </summary>
	public void Attack(Node node)
	{
		if(node.unitObject != null)
		{
			SetDirectionFromMove(transform.position,node.unitObject.actualPosition, true);
			GameController.instance.turnController.processing = true;
			AnimateAttack(false);
			StopCoroutine("AttackAnimation");
			StartCoroutine("AttackAnimation");
			GameController.instance.soundController.PlaySfx(SFX.hit);
			
			// A surviving unit becomes the target. A kill clears the target and, 15% of the time,
			// shows a cursing emoji.
			if(!node.unitObject.TakeDamage(statController.Damage(node.unitObject, false), this)){
				target = node.unitObject;
			}
			else{
				if(Random.value < 0.15f)
				{
					Emoji(Definitions.Cursing());
				}
				target = null;
			}
		}
	}

	public Unit Pet(){
		if(petObject != null){
			return petObject.GetComponent<Unit>();
		}
		return null;
	}

	void TeleportNextLevel()
	{
		GameController.instance.NextLevel();
	}
	
	/// <summary>
	/// x and y are offsets to an adjacent cell whose occupant trades places with the player;
	/// petObject must be set, because the pet is always moved to the vacated cell.
	/// </summary>
	public void SwitchSpot(int x, int y){
		Node currentNode = GameController.instance.gridHelper.NodeAtCoordinates(currentX,currentY);
		Node targetNode = GameController.instance.gridHelper.NodeAtCoordinates(currentX + x,currentY + y);
		
		currentNode.player = false;
		
		// The target cell's unit data is copied before the target node is cleared, and both nodes
		// stay occupied because the swap only exchanges who is where.
		currentNode.unitObject = targetNode.unitObject;
		currentNode.attackable = targetNode.attackable;
		currentNode.occupied = true;
		
		targetNode.player = true;
		targetNode.unitObject = null;
		targetNode.occupied = true;

		target = null;
		
		GameController.instance.soundController.PlaySfx(SFX.move);
		
		GameController.instance.turnController.processing = true;
		actualPosition = new Vector3((currentX + x), (currentY + y), 0);
		SetCoordinates();
		SetDirectionFromMove(transform.position,actualPosition, true);
		AnimateMove();
		// The tween is 0.08 s shorter than the animation time so the move settles before the next
		// turn.
		Tweener.MoveTo(gameObject, transform.position, actualPosition, Definitions.kAnimationSpeed - 0.08f, 0f);
		Loot ();
		myLastPosition = actualPosition;
		
		// currentNode still has the player's old cell, which is where the pet is sent.
		petObject.GetComponent<Pet>().SwitchSpot(currentNode.gridX,currentNode.gridY);
		ProcessTurnCallBack();
	}

	/// <summary>
	/// The selected inventory item is spawned at the player's cell, faced toward the offset and
	/// thrown, then removed from the inventory.
	/// </summary>
	public void ThrowItem(int x, int y, bool thrown = true)
	{
		InventoryItem item = GameController.instance.inventory.GetSelectedItem;
		GameObject itemObject = FastPoolManager.GetPool(Definitions.kItemPoolId).FastInstantiate();
		Item thrownItem = itemObject.GetComponent<Item>();
		SetDirectionFromMove(actualPosition,new Vector3(currentX + x, currentY + y, 0), true);
		thrownItem.Init (actualPosition, currentX, currentY, item.categoryId, item.itemId, true, false, false);
		thrownItem.ActualItem = item;
		thrownItem.ThrowItemTo (x, y, thrown);
		GameController.instance.inventory.DiscardItem(true);
	}

	public void RangeAttack(int x, int y)
	{
		InventoryItem item = GameController.instance.inventory.GetSelectedItem;
			// Only items whose SwipeAttack returns true are fired; otherwise nothing happens and
			// no turn is spent.
			if(item.SwipeAttack())
			{
				SetDirectionFromMove(actualPosition,new Vector3(currentX + x, currentY + y, 0), true);
				GameObject missile = FastPoolManager.GetPool(Definitions.kFlyingDaggerPoolId,this.rangeAttackPrefab, true).FastInstantiate();
				missile.GetComponent<Weapon>().UseWeapon(currentX, currentY, x, y, item, false, this);
				GameController.instance.inventory.DiscardItem(false);
				AnimateAttack (true);
			}	
	}
	
	void Loot()
	{
		TileObject tileObject = GameController.instance.gridHelper.ItemAtCoordinates(currentX,currentY);
		if(tileObject != null && tileObject.GetComponent<Item>() != null)
		{
			// The pick-up prompt is shown only when auto-looting fails; an empty cell hides it.
			if(!tileObject.GetComponent<Item>().LootItem(true)){
				GameController.instance.hud.ShowPickUpInfo(true);
			}
		}
		else
		{
			GameController.instance.hud.ShowPickUpInfo(false);
		}
	}

	/// <summary>
	/// Any current pet is unsummoned first. If no free node exists around the player, no new pet is
	/// spawned and petObject stays null.
	/// </summary>
	public void SummonPet(int petId, int uniqueId)
	{
		UnsummonPet();
		Node tempNode = GameController.instance.gridHelper.FindUnoccupiedNodeAround(currentX,currentY);
		if(tempNode != null)
		{
			petObject = FastPoolManager.GetPool(Definitions.kPetPoolId).FastInstantiate();
			petObject.GetComponent<Pet>().Init(tempNode.gridX,tempNode.gridY, petId, uniqueId);
			GameController.instance.turnController.AddEnemy(petObject.GetComponent<Pet>());
		}
	}

	public void UnsummonPet()
	{
		if(petObject)
		{
			petObject.GetComponent<Pet>().Unsummon ();
			petObject = null;
		}
	}

	/// <summary>
	/// Called by Pet.Remove, so the player never holds a reference to a pooled pet.
	/// </summary>
	public void NoPet()
	{
		petObject = null;
	}

	/// <summary>
	/// Trap damage skips the hit roll and CalculateDamage, so the full amount is subtracted.
	/// </summary>
	public override void TrapDamage (int damage, Trap trap)
	{
		statController.AddHP(-damage);
		GameController.instance.hud.HpBar.SetValueCurrent(statController.HP);
		ProCamera2DShake.Instance.Shake();
		
		if(statController.HP <= 0)
		{
			Die ();
		}
		GameController.instance.hud.AddToLog(trap.CName +" did "+Definitions.DamageColor(damage.ToString())+" damage to "+CName +"\n");
	}

	public override bool TakeDamage (int damage, Unit attacker, bool stun = false, bool magic = false)
	{
		// Once the game is over, hits are ignored and true is returned.
		if(GameController.instance.IsGameOver())
			return true;
		GameObject damageText = FastPoolManager.GetPool(Definitions.kDamageTextPoolId).FastInstantiate();
		// Magic always hits. Otherwise each side rolls an integer from 0 up to, but not including,
		// its skill. For example, AttackSkill 10 against DefenseSkill 5 compares 0–9 against 0–4,
		// and a tie counts as a hit.
		if(magic || Random.Range(0, attacker.Stats.AttackSkill) >= Random.Range(0,statController.DefenseSkill))
		{
			int adjustedDamage = statController.CalculateDamage(damage, magic);

			damageText.GetComponent<TextMeshFloatGone>().SetText(adjustedDamage.ToString(), actualPosition + Vector3.up);

			statController.AddHP(-adjustedDamage);
			GameController.instance.hud.AddToLog(attacker.CName +" did "+Definitions.DamageColor(adjustedDamage.ToString())+" damage to " + CName + ".\n");
			GameController.instance.hud.HpBar.SetValueCurrent(statController.HP);
			ProCamera2DShake.Instance.Shake();

			if(statController.HP <= 0)
			{
				Die ();
				GameController.instance.soundController.PlaySfx(SFX.die);
			}
			else{
				GameController.instance.soundController.PlaySfx(SFX.hit);
			}
		}
		else
		{
			damageText.GetComponent<TextMeshFloatGone>().SetText("Missed", actualPosition + Vector3.up);
			GameController.instance.soundController.PlaySfx(SFX.whoosh);
			GameController.instance.hud.AddToLog(attacker.CName+" missed it's attack.\n");
		}
		// Hits, misses and a killing blow all return false; only the game-over case returns true.
		return false;
	}

	public override bool GainExp (int value)
	{
		if(base.GainExp (value))
		{
			Emoji("I'm Strong");
			GameController.instance.hud.ExpBar.SetValueMax(statController.MaxExp);
			GameController.instance.hud.SetLevel ("lv. "+ Definitions.ColorString(statController.Level.ToString(), "red"));
			GameController.instance.effects.PlayByEffectId (EffectsManager.Effect.levelUp, actualPosition);
			
			GameController.instance.hud.HpBar.SetValueMax(statController.MaxHP);
			GameController.instance.hud.HpBar.SetValueCurrent(statController.HP);
			GameController.instance.hud.AddToLog("You are now level "+ Definitions.ColorString(statController.Level.ToString(), "red")+".");
		}
		
		GameController.instance.hud.ExpBar.SetValueCurrent (statController.Exp);
		GameController.instance.hud.ShowExp(true, true);
		
		if(petObject != null)
		{
			// The pet receives the same experience amount, whether or not the player levelled up.
			petObject.GetComponent<Pet>().GainExp (value);
		}
		return true;
	}

	void Die(){
		GameController.instance.hud.AddToLog("You are dead.");
		// The floor is read before the inventory reset and score screen so the analytics and reset
		// get the floor the player died on.
		int floor = GameController.instance.scoreController.Levels;
		GameController.instance.scoreController.ShowStats();
		MyAnalytics.LogDead(floor.ToString());
		GameController.instance.inventory.Reset (true, floor);
		GameController.instance.hud.ShowGameover(true);
		GameController.instance.hud.HpBar.SetValueCurrent(0);
		GameController.instance.GameOver();
		GameController.instance.soundController.PlayGameover();
		GameController.instance.quest.ClearMission ();
		// Stats are reset and the pet unsummoned before the global save, so the saved state is a
		// fresh run.
		Reset();
		UnsummonPet ();
        GameController.instance.Save();

    }

	IEnumerator AttackAnimation()
	{
		// Waits one animation length before continuing the turn, so enemies act after the swing is
		// seen.
		yield return new WaitForSeconds(Definitions.kAnimationSpeed);
		ProcessTurnCallBack();
	}

	public void MovePlayer(int x, int y)
	{
		target = null;
		int newX = currentX + x;
		int newY = currentY + y;
		// When bound, the player turns toward the chosen cell and spends the turn without moving.
		if(statController.IsBind())
		{
			GameController.instance.hud.AddToLog ("Can't move!");
			SetDirectionFromMove(transform.position,new Vector3(newX, newY, 0), true);
			ProcessTurnCallBack();
			return;
		}
		currentX = newX;
		currentY = newY;
		
		GameController.instance.soundController.PlaySfx(SFX.move);
		
		GameController.instance.turnController.processing = true;
		// The previous node is found from myLastPosition, not from currentX/Y, because those
		// already hold the new coordinates.
		Node lastNode = GameController.instance.gridHelper.NodeAtCoordinates((int)myLastPosition.x,(int)myLastPosition.y);				
		lastNode.occupied = false;
		lastNode.player = false;
		
		Node newNode = GameController.instance.gridHelper.NodeAtCoordinates(currentX,currentY);
		newNode.occupied = true;
		newNode.player = true;
		
		actualPosition = new Vector3(currentX, currentY, 0);
		SetCoordinates();
		SetDirectionFromMove(transform.position,actualPosition, true);
		AnimateMove();
		Tweener.MoveTo(gameObject, transform.position, actualPosition, Definitions.kAnimationSpeed - 0.08f, 0f);
		Loot ();
		myLastPosition = actualPosition;
		ProcessTurnCallBack ();
	}

	public void UpdateVision(int range = 3)
	{
		// Blindness forces a range of 0 whatever range is asked for.
		range = statController.IsBlind () ? 0 : range;
		fov.CheckCell (currentX, currentY, range);
	}

	protected override void PostMove ()
	{
		base.PostMove ();
		// On a regen step, HP is restored by kMoveRegen, or lost by the same amount when fullness
		// is 0 or below.
		if(statController.RegenHP())
		{
			if(statController.FoodFullness <= 0)
			{
				Heal(-Definitions.kMoveRegen);
			}
			else
			{
				Heal (Definitions.kMoveRegen);
			}
		}
		if(GameController.instance.inventory.Accessory != null && GameController.instance.inventory.Accessory.ExpPerTurn)
		{
			GainExp (1);
		}
        // Hunger never drops in town.
        if (!GameController.instance.turnController.IsTown())
        {
            if (statController.HungerMeter())
            {
                Hungry(-1);
            }
        }
		// Checked last, so starvation or regen damage from this move can kill.
		if(statController.HP <= 0)
		{
            
			Die ();
		}
	}

	public override void UseItem ()
	{
		// Runs only when an item is selected for use and it is not a ranged item.
		if(GameController.instance.IsItemInUse() && !GameController.instance.IsRangeItemInUse())
		{
			InventoryItem itemInUse = GameController.instance.inventory.GetSelectedItem;

			if(itemInUse.IsScroll())
			{
				if(itemInUse.type == InventoryItem.ItemType.revealEnemies)
				{
					GameController.instance.turnController.RevealEnemies ();
				}
				else if(itemInUse.type == InventoryItem.ItemType.revealTrap)
				{
					GameController.instance.board.RevealTrap();
				}
				else if(itemInUse.type == InventoryItem.ItemType.revealMap)
				{
					GameController.instance.board.RevealMap();
				}
				else if(itemInUse.type == InventoryItem.ItemType.teleportHome){
					// An unpaid teleport scroll is refused without being consumed or spending a
					// turn.
					if(itemInUse.needPay){
						GameController.instance.hud.AddToLog ("The scroll doesn't seem to be activated yet.. Maybe the shopkeeper has to scan it?");
						return;
					}
					GameController.instance.adcontroller.ShowVideoAdWithReward(true, null);
					GameController.instance.inventory.DiscardItem(false);
					GameController.instance.hud.ShowInventory(false);
					// Teleporting home returns before EndTurn and the shared discard, because the
					// level is left.
					GameController.instance.ReturnToTown();
					return;
				}
				else if(itemInUse.type == InventoryItem.ItemType.statusHeal) {
					statController.ResetStatus();
					GameController.instance.statusController.HideAllStatus();
				}
				GameController.instance.inventory.DiscardItem(false);
				GameController.instance.turnController.EndTurn();
				GameController.instance.effects.PlayByEffectId (itemInUse.effectType, actualPosition);
			}
			else
			{
				if(itemInUse.IsEgg())
				{
					// Eggs end the turn and summon a pet using the item's value as monster id and
					// its unique id as save slot.
					GameController.instance.turnController.EndTurn();
					GameController.instance.effects.PlayByEffectId (itemInUse.effectType, actualPosition);
					SummonPet(itemInUse.value, itemInUse.uniqueId);
					GameController.instance.inventory.DiscardItem(false);
					return;
				}
				// Other items are consumed and end the turn only when UsedItem reports success.
				if(UsedItem(itemInUse))
				{
					GameController.instance.inventory.DiscardItem(false);
					GameController.instance.turnController.EndTurn();
					GameController.instance.effects.PlayByEffectId (itemInUse.effectType, actualPosition);
				}		
			}
		}
	}

	public void ProcessTurnCallBack()
	{
		// When ConsumeMove returns true, TurnLag runs instead of the exit check or the enemy turn.
		if(statController.ConsumeMove())
		{
			GameController.instance.turnController.TurnLag ();
		}
		else if(GameController.instance.gridHelper.IsExit(currentX, currentY))
		{
            // Reaching the exit on the mission floor of a mission board completes the mission; any
            // other exit offers the next level and saves.
            if(GameController.instance.board.IsMission 
                && GameController.instance.quest.currentMissionFloor == GameController.instance.scoreController.Levels)
            {
                GameController.instance.hud.ShowMissionComplete(true);
                GameController.instance.soundController.PlaySfx(SFX.win);
            }
            else
            {
                GameController.instance.hud.ShowNextLevelPrompt(true);
                Save();
            }
			
		} 
		else
		{
			GameController.instance.turnController.ProcessTurn();
		}

	}

	/// <summary>
	/// Runs the per-move upkeep, counts a step, and returns UseTurn's result to the caller.
	/// </summary>
	public bool FinishTurn(){
		PostMove();
		GameController.instance.scoreController.Steps++;
		return statController.UseTurn ();
	}

	public void ShowWeapon()
	{
		if(!is3d)
			return;
		bool active = GameController.instance.inventory.Weapon != null;
		rHand.transform.GetChild(0).gameObject.SetActive(active);
	}

	public void ShowShield()
	{
		if(!is3d)
			return;
		bool active = GameController.instance.inventory.Armor != null;
		lHand.transform.GetChild(0).gameObject.SetActive(active);
	}
}
