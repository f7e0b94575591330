/*
 * Runs a non-hostile unit that can walk, fight back and hold a conversation in the HUD dialogue
 * box. Init loads a definition from NpcList by id, and skips the NPC when its quest is already
 * complete. ProcessTurn moves it toward a target, wanders, or keeps a merchant at its store spot
 * or entrance. Talk and Next step through speech lines. Done then either shows a type-specific
 * yes/no prompt (CallbackCheck) or closes the dialogue and runs PerformDoneAction. Yes carries out
 * the service for the NPC's type. npcActionPerformed marks that the service was used, and switches
 * later talks to doneSpeech.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using TMPro;

public class Npc : Unit {

	GameObject conversation;
	TextMeshProUGUI text;
	TextMeshProUGUI nameLabel;
	int npcId;
	Button button;
	string[] speech;
	int currentSpeech;
	bool randomSpeech;
	NpcList.TheNpc npcBase;
	Player player;
	bool talking;
	string doneSpeech;
	int chatLimit = 3;
	bool npcActionPerformed;
	InventoryItem giveItem;
	NpcType type;
	Vector3 storeEntrance;
	Vector3 storeSpot;
	bool free;
	GameObject rHand;
	GameObject lHand;

	protected override void Start ()
	{
		// The dialogue text, name label and button are found by child index under the shared
		// Conversation panel. Reordering that panel's children breaks these lookups.
		conversation = GameController.instance.hud.Conversation;
		text = conversation.transform.GetChild (0).GetChild (1).GetComponent<TextMeshProUGUI> ();
		nameLabel = conversation.transform.GetChild (0).GetChild (2).GetComponent<TextMeshProUGUI> ();
		button = conversation.transform.GetChild (0).GetComponent<Button> ();
		player = GameController.instance.player;
		isNpc = true;
	}
		
	/// <summary>
	/// Returns false without setting up the unit when its quest is already complete. Callers must
	/// check the result.
	/// </summary>
	public bool Init(int id, int x, int y, bool npcActionPerformed = false){
		// The old pooled model is released first, while npcBase still refers to the previous
		// definition's prefab that the model came from.
		if (model != null) {
			FastPoolManager.GetPool (npcBase.prefab, false).FastDestroy (model);
			model = null;
		}
		npcBase = GameController.instance.npcList.npcs[id];
		if (npcBase.questId > 0) {
			if (GameController.instance.quest.IsQuestComplete (npcBase.questId)) {
				return false;
			}
		}

		base.Init (x, y);
		free = false;
		target = null;

		npcId = id;
		talking = false;
		this.npcActionPerformed = npcActionPerformed;
		name = npcBase.name;
		if (npcBase.giveItemCategory != ItemCategory.none) {
			// A new InventoryItem is built from the catalogue entry, so the NPC hands out its own
			// instance rather than the list entry.
			giveItem = new InventoryItem(InventoryItem.GetList (npcBase.giveItemCategory) [npcBase.giveItemId]);
		} else {
			giveItem = null;
		}
		//player will target storekeeper as he wanders around the levels
		if (npcId == 3) {
			gameObject.tag = "StoreKeeper";
		}
		state = UnitState.NONE;
		statController.InitNpc (npcId);
		if (!is3d) {
			anim.runtimeAnimatorController = npcBase.anim;
		} else {
			model = FastPoolManager.GetPool (npcBase.prefab, true).FastInstantiate (null);
			model.transform.parent = transform;
			model.transform.localPosition = new Vector3 (0, -0.15f, -1f);
			model.SetActive (false);
			anim3d = model.GetComponent<Animator> ();

			// Only for the Knight model. The hand objects are reached through a fixed child path
			// and hidden, so a change to that prefab's hierarchy breaks this chain.
			if (model.transform.GetChild (0).name == "Knight") {
				rHand = model.transform.GetChild (7).GetChild (2).GetChild (0).GetChild (0).GetChild (2).GetChild (0).GetChild (0).gameObject;
				lHand = model.transform.GetChild (7).GetChild (2).GetChild (0).GetChild (0).GetChild (0).GetChild (0).GetChild (0).gameObject;
				rHand.SetActive (false);
				lHand.SetActive (false);
			}
		}
		SetDirectionFromMove (actualPosition, actualPosition, true);
		type = npcBase.type;
		doneSpeech = npcBase.doneSpeech;
		speech = npcBase.speech;
		randomSpeech = npcBase.randomSpeech;
		return true;
	}

	protected override bool UsedItem (InventoryItem item, bool useItem = true, Unit from = null)
	{
		if (npcBase.wantCat == item.categoryId && npcBase.wantItemId == item.itemId) {
			Emoji ("!");
			npcActionPerformed = true;
			GameController.instance.quest.CompleteQuest (npcBase.questId);
			return true;
		} else {
			return base.UsedItem (item, useItem, from);
		}
	}

	public bool Free {
		get{ return free; }
		set{ free = value;}
	}

	public int ID {
		get{ return npcId;}
	}

	public Vector3 StoreEntrance {
		get{ return storeEntrance; }
		set{ storeEntrance = value; }
	}

	public Vector3 StoreSpot {
		get{ return storeSpot; }
		set{ storeSpot = value; }
	}

	/// <summary>
	/// The branches are checked in order. A unit with a target or in WANDER mode paths first: it
	/// reuses an existing wander path, otherwise it requests a new one. A merchant with nothing
	/// owed (NeedToPay is 0) returns to storeSpot and waits there. A merchant with an open bill
	/// moves to storeEntrance. Any other NPC just ends its turn.
	/// </summary>
	public override void ProcessTurn (Action _callback)
	{
		base.ProcessTurn (_callback);
		// Kept for FinishTurn once the movement or the path request finishes.
		callback = _callback;
		bool canAct = CanAct ();
		if ((target != null || state == UnitState.WANDER) && canAct) {
			if (state == UnitState.WANDER && path.Count > 0) {
				OnPathFound (path, true);
			} else {
				FindNewPath (true, true);
			}
		} else if(type == NpcType.MERCHANT && GameController.instance.inventory.NeedToPay == 0){
			if (actualPosition != storeSpot) {
				path.Clear ();
				Node storeSpotNode = GameController.instance.gridHelper.NodeAtCoordinates ((int)storeSpot.x, (int)storeSpot.y);
				// If the spot is taken, the merchant waits this turn rather than moving onto an
				// occupied node.
				if (storeSpotNode.occupied) {
					FinishTurn ();
					return;
				}
				path.Add (storeSpotNode);
				FollowPath ();
			} else {
				FinishTurn ();
			}
		} else if(type == NpcType.MERCHANT && actualPosition != storeEntrance){
			path.Clear ();
			path.Add (GameController.instance.gridHelper.NodeAtCoordinates ((int)storeEntrance.x, (int)storeEntrance.y));
			FollowPath ();
		} else {
			FinishTurn ();
		}
	}

	/// <summary>
	/// The findPlayer argument is not used here. Without a target, a random room point becomes the
	/// destination.
	/// </summary>
	protected override void FindNewPath (bool findPlayer, bool blockedSearch = true)
	{
		Vector3 targetPos;
		if (target != null) {
			targetPos = target.actualPosition;
		} else {
			targetPos = GameController.instance.board.GetRandomRoomPoint ();
		}
		PathFindingManager.RequestPath (actualPosition, targetPos, blockedSearch, false, OnPathFound);
	}

	/// <summary>
	/// A successful but empty path means no step is left before the target, so the NPC attacks if
	/// it has a target. When the first step is occupied, a new path is requested instead of moving.
	/// </summary>
	public override void OnPathFound (List<Node> newPath, bool success)
	{
		if (success) {
			path = newPath;
			if (path.Count > 0) {
				if (path[0].occupied) {
					FindNewPath (true, true);
				} else {
					FollowPath ();
				}
			} else {
				if (target != null) {
					Attack ();
				}
				FinishTurn ();
			}
		} else {
			FinishTurn ();
		}
	}

	/// <summary>
	/// Needs a non-null target. The target is cleared when TakeDamage reports it died, and moves
	/// per turn go back to 1 after each attack.
	/// </summary>
	public override void Attack (Unit targetOverride = null)
	{
		GameController.instance.effects.PlaySwordAttack (target.actualPosition);
		SetDirectionFromMove (transform.position, target.actualPosition);
		base.Attack ();
		if(target.TakeDamage (statController.Damage (target), this)){
			target = null;
		}
		statController.MovesPerTurn = 1;
	}

	void DoBeforeDestroy(){
		if (model != null) {
			FastPoolManager.GetPool (npcBase.prefab, false).FastDestroy (model);
			model = null;
		}
		MyTween.Tweener.Stop (gameObject);
	}

	/// <summary>
	/// Any held item is dropped on the current cell before the pooled model is released. The NPC is
	/// then taken out of turn order, its node is freed and it is deactivated rather than destroyed.
	/// </summary>
	protected override void Remove(){
		base.Remove ();
		if (holdingItem != null) {
			GameController.instance.board.DropItem (currentX, currentY, holdingItem);
			holdingItem = null;
		}
		DoBeforeDestroy ();
		GameController.instance.turnController.RemoveEnemy (this);
		GameController.instance.gridHelper.FreeNodeAtWorldSpace(actualPosition, true);
		gameObject.SetActive (false);
	}

	/// <summary>
	/// The NPC turns on whoever hit it only when it has no target already.
	/// </summary>
	public override bool TakeDamage (int damage, Unit attacker, bool stun = false, bool magic = false)
	{	
		bool didDie = base.TakeDamage (damage, attacker, stun, magic);

		if (target == null) {
			target = attacker;
			Hunt ();
		}
		return didDie;
	}

	/// <summary>
	/// A second Talk during an open conversation is ignored. Listeners are cleared before Next is
	/// added so that clicks don't stack handlers.
	/// </summary>
	public void Talk(){
		if (talking) {
			return;
		}
		talking = true;
		GameController.instance.soundController.PlaySfx (SFX.dialogText);
		SetDirectionFromMove (actualPosition, player.actualPosition, true);
		button.onClick.RemoveAllListeners ();
		if(!conversation.activeInHierarchy)
			GameController.instance.hud.ShowConversation (true);
		button.onClick.AddListener (delegate {
			Next();
		});
		text.text = string.Empty;
		nameLabel.text = name;
		if (randomSpeech) {
			currentSpeech = UnityEngine.Random.Range(0, speech.Length);
		}
		// doneSpeech is shown once the service was used, or when there are no lines. With
		// randomSpeech a random line is picked each time.
		if (npcActionPerformed || speech.Length == 0) {
			text.DOText (doneSpeech, 1f);
		} else {
			text.DOText (speech [currentSpeech], 1f);
		}
	}

	/// <summary>
	/// The click first finishes the typing tween, then advances. A random-speech NPC closes after
	/// its one line.
	/// </summary>
	void Next(){
		GameController.instance.soundController.PlaySfx (SFX.dialogText);
		text.DOComplete ();
		currentSpeech++;
		if (randomSpeech || currentSpeech >= speech.Length || npcActionPerformed) {
			Done (npcActionPerformed);
		} else {
			text.text = string.Empty;
			text.DOText (speech [currentSpeech], 1f);
		}
	}

	/// <summary>
	/// When not forced, CallbackCheck may replace the text with a yes/no prompt and keep the
	/// dialogue open. Otherwise state resets, the done action runs and the panel hides. Yes and No
	/// call this with forceClose true so the prompt is not shown again.
	/// </summary>
	void Done(bool forceClose = false){
		
		if (!forceClose) {
			if (CallbackCheck ()) {
				return;
			}
		}
		talking = false;
		SetDirectionFromMove (actualPosition, actualPosition, true);
		text.DOComplete ();
		currentSpeech = 0;
		button.onClick.RemoveAllListeners ();
		PerformDoneAction ();
		GameController.instance.hud.ShowConversation (false);
	}

	public bool ActionPerformed {
		get { return npcActionPerformed; }
	}

	/// <summary>
	/// Returns true when a prompt was shown. The conversation then stays open and waits for Yes or
	/// No.
	/// </summary>
	bool CallbackCheck(){
		text.DOComplete ();
		text.text = string.Empty;
		if (type == NpcType.MERCHANT) {
			// A positive amount is a purchase. A negative one is what the merchant pays for items
			// left in the shop, so -40 is shown as 40 coins. With 0 there is nothing to prompt and
			// the dialogue closes.
			int buy = GameController.instance.inventory.NeedToPay;
			if (buy != 0) {
				if (buy > 0) {
					text.DOText ("The total for your shopping today is.. " + buy + " coins. Is that okay?", 1f);
				} else {
					text.DOText ("I'll buy the items you left here for.. " + buy*-1 + " coins. Is that okay?", 1f);
				}

				GameController.instance.hud.SetConversationActions (Yes, No,npcBase.callbackYes, npcBase.callbackNo);
				return true;
			}
		} else if(type == NpcType.ITEMREWARD && npcBase.callbackText != string.Empty){
			text.DOText (npcBase.callbackText, 1f);
			GameController.instance.hud.SetConversationActions (Yes, No, npcBase.callbackYes, npcBase.callbackNo);
			return true;
		} else if (type == NpcType.BLACKSMITH) {
			if (free) {
				text.DOText (npcBase.callbackFreeText, 1f);
			} else {
				text.DOText (npcBase.callbackText, 1f);
			}
			GameController.instance.hud.SetConversationActions (Yes, No, npcBase.callbackYes, npcBase.callbackNo);
			return true;
		} else if (type == NpcType.TELEPORT) {
			text.DOText (npcBase.callbackText, 1f);
			GameController.instance.hud.SetConversationActions (Yes, No, npcBase.callbackYes, npcBase.callbackNo);
			return true;
		} else if (type == NpcType.REMOVECURSE) {
			if (free) {
				text.DOText (npcBase.callbackFreeText, 1f);
			} else {
				text.DOText (npcBase.callbackText, 1f);
			}
			GameController.instance.hud.SetConversationActions (Yes, No, npcBase.callbackYes, npcBase.callbackNo);
			return true;
		} else if (type == NpcType.GAMBLE) {
			text.DOText (npcBase.callbackText, 1f);
			GameController.instance.hud.SetConversationActions (Yes, No, npcBase.callbackYes, npcBase.callbackNo);
			return true;
		} else if (type == NpcType.RESCUE) {
			text.DOText (npcBase.callbackText, 1f);
			GameController.instance.hud.SetConversationActions (Yes, No, npcBase.callbackYes, npcBase.callbackNo);
			return true;
		} else if (type == NpcType.NAME) {
			text.DOText (npcBase.callbackText, 1f);
			GameController.instance.hud.SetConversationActions (Yes, No, npcBase.callbackYes, npcBase.callbackNo);
			return true;
		} else if (type == NpcType.RATE) {
			text.DOText (npcBase.callbackText, 1f);
			GameController.instance.hud.SetConversationActions (Yes, No, npcBase.callbackYes, npcBase.callbackNo);
			return true;
		}
		return false;
	}

	/// <summary>
	/// STORAGE opens the inventory in storage mode on every close, before the action flag is
	/// checked.
	/// </summary>
	void PerformDoneAction(){
		if (type == NpcType.STORAGE) {
			GameController.instance.hud.ShowInventoryStorageSwitch (true);
			GameController.instance.inventory.isStoringItem = true;
			GameController.instance.hud.ShowInventory (true);
		}
		if (npcActionPerformed) {
			if (type == NpcType.TELEPORT) {
				// Invoke looks the method up by its name string, so renaming TeleportNextLevel
				// breaks this delayed call.
				Invoke ("TeleportNextLevel", 1f);
				GameController.instance.effects.PlayByEffectId (EffectsManager.Effect.portal, GameController.instance.player.actualPosition, 2);
			}
			return;
		}
		if (giveItem != null) {
			if (type == NpcType.ITEMGIVER) {
				// The flag is set only when the item fits, so a later talk can try again with a
				// full inventory.
				if(GameController.instance.inventory.AddItem (giveItem)){
					npcActionPerformed = true;
				}
			}
		}
	}

	/// <summary>
	/// Handles the confirm button for each NPC type. BLACKSMITH and REMOVECURSE leave the dialogue
	/// open with the inventory shown and hand the item choice to Upgrade or RemoveCurse. Most other
	/// types close it with Done(true).
	/// </summary>
	void Yes(){
		GameController.instance.soundController.PlayClick ();
		text.DOComplete ();
		text.text = string.Empty;
		if (type == NpcType.MERCHANT) {
			int buy = GameController.instance.inventory.NeedToPay;
			// With a negative bill this check always passes, and AddMoney(-buy) then pays the
			// player.
			if (GameController.instance.inventory.Money >= buy) {
				GameController.instance.inventory.AddMoney (buy * -1);
				// Closing comes before AllItemsPaidFor, while NeedToPay still reflects the bill.
				// The shop items are then refreshed and the player's turn ends.
				Done (true);
				GameController.instance.inventory.AllItemsPaidFor ();
				GameController.instance.board.UpdateShopItems ();
				GameController.instance.turnController.EndTurn ();
			} else {
				text.DOText ("You don't have enough coins...", 1f);
			}
		} else if (type == NpcType.ITEMREWARD) {
			// The item is granted in GrantItem, which is passed as the reward callback, so the
			// dialogue closes right away whether or not the reward arrives.
			GameController.instance.adcontroller.ShowVideoAdWithReward (true, GrantItem);
			Done (true);
		} else if (type == NpcType.BLACKSMITH) {
			if (GameController.instance.inventory.Money >= npcBase.callbackCost || free) {
				GameController.instance.BlackSmithing (true);
				GameController.instance.hud.ShowInventory (true);
				GameController.instance.hud.ItemInfoBox.SetCallback (Upgrade);
			} else {
				text.DOText ("You don't have enough coins...", 1f);
			}
		} else if (type == NpcType.TELEPORT) {
			text.DOText ("Here we go...!", 1f);
			// Set before Done so that PerformDoneAction schedules the teleport.
			npcActionPerformed = true;
			Done (true);
		} else if (type == NpcType.REMOVECURSE) {
			if (GameController.instance.inventory.Money >= npcBase.callbackCost || free) {
				GameController.instance.RemoveCursing (true);
				GameController.instance.hud.ShowInventory (true);
				GameController.instance.hud.ItemInfoBox.SetCallback (RemoveCurse);
			} else {
				text.DOText ("You don't have enough coins...", 1f);
			}
		} else if (type == NpcType.GAMBLE) {
			GameController.instance.hud.Gamble.Show ();
			Done (true);
		} else if (type == NpcType.RESCUE) {
			GameController.instance.quest.GetQuests ();
			Done (true);
		} else if (type == NpcType.NAME) {
			GameController.instance.hud.ShowNameChange (true);
			Done (true);
		} else if (type == NpcType.RATE) {
			GameController.instance.quest.CompleteQuest (npcBase.questId);
			GameController.instance.iapContent.AddGems (3);
			GameController.instance.Rate ();
			npcActionPerformed = true;
			Done (true);
		}
	}

	void TeleportNextLevel(){
		GameController.instance.ReturnToTown ();
	}

	/// <summary>
	/// Called from the item info box after the player picks an item. Only weapons are accepted, and
	/// the cost is charged only after a successful upgrade and when the service is not free.
	/// </summary>
	void Upgrade(){
		text.DOComplete ();
		text.text = string.Empty;
		if (GameController.instance.inventory.GetSelectedItem.IsWeapon ()) {
			if (GameController.instance.inventory.UpgradeSelectedItem ()) {
				GameController.instance.hud.ShowConversationActions (false);
				GameController.instance.hud.ShowInventory (false);
				text.DOText ("Shiny and Sharp..!", 1f);
				npcActionPerformed = true;
				if (!free) {
					GameController.instance.inventory.AddMoney (-npcBase.callbackCost);
				}
			} else {
				text.DOText ("Your weapon is already maxed level!", 1f);
			}
		} else {
			text.DOText ("That is not a weapon..", 1f);
		}
	}

	/// <summary>
	/// Called from the item info box. It works only on a cursed item, and charges the cost after
	/// success unless the service is free.
	/// </summary>
	void RemoveCurse(){
		text.DOComplete ();
		text.text = string.Empty;
		if (GameController.instance.inventory.GetSelectedItem.cursed) {
			if (GameController.instance.inventory.CurseItem (false, true)) {
				GameController.instance.hud.ShowConversationActions (false);
				GameController.instance.hud.ShowInventory (false);
				text.DOText ("BA BAM..!", 1f);
				npcActionPerformed = true;
				if (!free) {
					GameController.instance.inventory.AddMoney (-npcBase.callbackCost);
				}
			} else {
				text.DOText ("Your weapon is already maxed level!", 1f);
			}
		} else {
			text.DOText ("You want me to curse that..?", 1f);
		}
	}

	/// <summary>
	/// Reward callback from the video ad. Like the ITEMGIVER path, the flag is set only if the item
	/// fits.
	/// </summary>
	void GrantItem(){
		if (GameController.instance.inventory.AddItem (giveItem)) {
			npcActionPerformed = true;
		}
	}

	void No(){
		GameController.instance.soundController.PlayClick ();
		Done (true);
	}
}
