/*
 * Drives the game's heads-up display: serialized panels that are slid in and out through
 * GUIAnimSystem, the HP, hunger and experience bars, a pooled message log, and the yes/no buttons
 * of the conversation box. Start must run first, because it sends every panel out and caches the
 * bars, buttons and texts that most other methods use. Showing a panel activates its object before
 * calling MoveIn, while hiding only calls MoveOut and never deactivates the object itself. Most
 * modal panels switch on a shared blockSwipe object, and several close paths leave it on while the
 * conversation box is still active. HudDisplayed and CloseOpenedWindow test the panels in the same
 * order, so the panel one reports is the panel the other closes.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HudController : MonoBehaviour
{
	[SerializeField]
	private GameObject menu;
	[SerializeField]
	private GameObject gameover;
	[SerializeField]
	private GameObject loading;
	[SerializeField]
	private GameObject levelOverlay;
	[SerializeField]
	private TextMeshProUGUI levelOverlayText;
	[SerializeField]
	private GameObject targetingOverlay;
	[SerializeField]
	private TextMeshProUGUI targetingText;
	[SerializeField]
	private GameObject levelUp;
	[SerializeField]
	private TextMeshProUGUI coinText;
	[SerializeField]
	private GameObject options;
	[SerializeField]
	private GameObject startingBonus;
	[SerializeField]
	private GameObject conversation;
	/// <summary>
	/// Start reads index 0 as the no button and index 1 as the yes button, so each entry needs a
	/// Button and a TextMeshProUGUI somewhere in its children.
	/// </summary>
	[SerializeField]
	private GameObject[] conversationActions;
	[SerializeField]
	private GameObject nextLevelPrompt;


	[SerializeField]
	private GameObject inventoryContainer;
	[SerializeField]
	private GameObject storageContainer;
	[SerializeField]
	private GameObject itemInfoBox;
	[SerializeField]
	private TextMeshProUGUI levelText;
	[SerializeField]
	private GameObject[] inventoryStorageSwitches;
	/// <summary>
	/// Switched on by most modal panels while they are up; ShowInventory, ShowStorage, ShowOptions,
	/// ShowLevelOverlay and ShowGameover leave it on when closing if the conversation box is
	/// active, so that box stays covered.
	/// </summary>
	[SerializeField]
	private GameObject blockSwipe;

	[SerializeField] private TextMeshProUGUI floorText;

	[SerializeField] private GameObject pickUpInfo;

	[SerializeField] private GameObject questList;

	[SerializeField] private GameObject rescuePrompt;
	public TextMeshProUGUI myRescueText;

    [SerializeField] private GameObject missionComplete;

    [SerializeField] private GameObject nameChange;

    [SerializeField] private GameObject settings;

    [SerializeField] private GameObject iap;
    [SerializeField] private TextMeshProUGUI gemText;
    

	/// <summary>
	/// Filled in Start from the objects tagged HPBar, ExpBar and HungerBar, and null until then;
	/// the properties further down can swap them.
	/// </summary>
	private EnergyBar hpBar;
	private EnergyBar expBar;
	private EnergyBar hungerBar;
	private StartingBonusController gamble;
	private TextMeshProUGUI nextLevelText;

	private Button yesButton;
	private Button noButton;
	private Button conversationButton;


	private TextMeshProUGUI noButtonText;
	private TextMeshProUGUI yesButtonText;

	private Button rescueYes;
	private TextMeshProUGUI rescueText;

	private Transform questContainer;
	/// <summary>
	/// Parent of the pooled log lines; AddToLog appends at the end, so child 0 is always the oldest
	/// line.
	/// </summary>
	public GameObject logTextContainer;
	private ItemInfoBoxController itemInfoBoxController;
	public void ShowIAP(bool show)
	{
		if (show)
		{
			MyAnalytics.LogScreen("ItemIAP");
			blockSwipe.SetActive(true);
			GameController.instance.soundController.PlaySfx(SFX.click);
			iap.gameObject.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(iap.transform,true);
		}
		else
		{
			blockSwipe.SetActive(false);
			GUIAnimSystem.Instance.MoveOut(iap.transform,true);
		}
	}

	public void ShowSettings(bool show)
	{
		if (show)
		{
			GameController.instance.soundController.PlaySfx(SFX.click);
            settings.gameObject.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(settings.transform,true);
        }
		else
		{
			GUIAnimSystem.Instance.MoveOut(settings.transform,true);
		}
	}

	/// <summary>
	/// Returns the grandchild cached in Start (child 0 of questList's child 1), so it is null
	/// before Start has run.
	/// </summary>
	public Transform QuestContainer
	{
		get { return questContainer; }
	}
	public void ShowQuest(bool show)
	{
		if (show)
		{
			MyAnalytics.LogScreen("Quest");
            blockSwipe.SetActive(true);
			questList.gameObject.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(questList.transform,true);
		}
		else
		{
			blockSwipe.SetActive(false);
			GUIAnimSystem.Instance.MoveOut(questList.transform,true);
		}
	}

    public void ShowMissionComplete(bool show)
    {
        if (show)
        {
			MyAnalytics.LogScreen("MissionComplete");
            blockSwipe.SetActive(true);
            missionComplete.gameObject.SetActive(true);
            GUIAnimSystem.Instance.MoveIn(missionComplete.transform, true);
        }
        else
        {
            blockSwipe.SetActive(false);
            GUIAnimSystem.Instance.MoveOut(missionComplete.transform, true);
        }
    }

    /// <summary>
    /// Every panel is sent out first so the HUD starts with none of them shown. The lookups below
    /// depend on the scene hierarchy: the next-level text is child 1 of its prompt, the rescue text
    /// and yes button are children 1 and 2 of the rescue prompt, and the conversation's own button
    /// is its child 0. Reordering those children breaks these lookups.
    /// </summary>
    private void Start()
	{
		GUIAnimSystem.Instance.MoveOut(nextLevelPrompt.transform, true);
		GUIAnimSystem.Instance.MoveOut(loading.transform, true);
		GUIAnimSystem.Instance.MoveOut(levelOverlay.transform, true);
		GUIAnimSystem.Instance.MoveOut(targetingOverlay.transform, true);
		GUIAnimSystem.Instance.MoveOut(gameover.transform, true);
		GUIAnimSystem.Instance.MoveOut(options.transform, true);
		GUIAnimSystem.Instance.MoveOut(inventoryContainer.transform, true);
		GUIAnimSystem.Instance.MoveOut(storageContainer.transform, true);
		GUIAnimSystem.Instance.MoveOut(itemInfoBox.transform, true);
		GUIAnimSystem.Instance.MoveOut(conversation.transform, true);
		GUIAnimSystem.Instance.MoveOut(pickUpInfo.transform, true);
        GUIAnimSystem.Instance.MoveOut(startingBonus.transform, true);
        GUIAnimSystem.Instance.MoveOut(questList.transform, true);
		GUIAnimSystem.Instance.MoveOut(rescuePrompt.transform, true);
        GUIAnimSystem.Instance.MoveOut(missionComplete.transform, true);
        GUIAnimSystem.Instance.MoveOut(nameChange.transform, true);
        GUIAnimSystem.Instance.MoveOut(settings.transform, true);
        GUIAnimSystem.Instance.MoveOut(iap.transform, true);

        gamble = startingBonus.GetComponent<StartingBonusController>();
		
		SetFloorText();

		hpBar = GameObject.FindGameObjectWithTag("HPBar").GetComponent<EnergyBar>();
		hungerBar = GameObject.FindGameObjectWithTag("HungerBar").GetComponent<EnergyBar>();
		expBar = GameObject.FindGameObjectWithTag("ExpBar").GetComponent<EnergyBar>();

		nextLevelText = nextLevelPrompt.transform.GetChild(1).GetComponent<TextMeshProUGUI>();

		noButton = conversationActions[0].GetComponent<Button>();
		yesButton = conversationActions[1].GetComponent<Button>();

		noButtonText = noButton.GetComponentInChildren<TextMeshProUGUI>(true);
		yesButtonText = yesButton.GetComponentInChildren<TextMeshProUGUI>(true);
		conversationButton = conversation.transform.GetChild(0).GetComponent<Button>();
		itemInfoBoxController = itemInfoBox.GetComponent<ItemInfoBoxController>();

		rescueYes = rescuePrompt.transform.GetChild(2).GetComponent<Button>();
		rescueText = rescuePrompt.transform.GetChild(1).GetComponent<TextMeshProUGUI>();

		questContainer = questList.transform.GetChild(1).GetChild(0);
		// ShowHunger and ShowExp both work on the bars found above, so these calls have to stay
		// after the tag lookups.
		ShowHunger(false, true);
		ShowExp(false, true);
	}

	public EnergyBar HpBar
	{
		get { return hpBar; }
		set { hpBar = value; }
	}

	public EnergyBar ExpBar
	{
		get { return expBar; }
		set { expBar = value; }
	}

	public EnergyBar HungerBar
	{
		get { return hungerBar; }
		set { hungerBar = value; }
	}

	/// <summary>
	/// Looked up again on every read, from child 1 of child 0 of the settings panel.
	/// </summary>
	public Image SoundToggle
	{
		get { return settings.transform.GetChild(0).GetChild(1).GetComponent<Image>(); }
	}

	/// <summary>
	/// Returns the first active panel in a fixed priority order: settings, options, quest list,
	/// targeting, item info, IAP, inventory, storage. It returns null when none is active. If the
	/// item info box and the inventory are both open, the item info box is returned.
	/// </summary>
	public GameObject HudDisplayed()
	{
		if (settings.activeInHierarchy)
		{
			return settings;
        }
        if (options.activeInHierarchy)
		{
			return options;
		}
		if (questList.activeInHierarchy)
		{
			return questList;
		}
		if(targetingOverlay.activeInHierarchy){
			return targetingOverlay;
		}
		if(itemInfoBox.activeInHierarchy){
			return itemInfoBox;
		}
        if (iap.activeInHierarchy)
		{
			return iap;
        }
		if(inventoryContainer.activeInHierarchy){
			return inventoryContainer;
		}
		if(storageContainer.activeInHierarchy){
			return storageContainer;
		}
		return null;
	}

	/// <summary>
	/// Closes only one panel per call, the highest in HudDisplayed's order; with the item info box
	/// open over the inventory, a first call closes the info box and a second call closes the
	/// inventory.
	/// </summary>
	public void CloseOpenedWindow()
	{
		if (settings.activeInHierarchy)
		{
			ShowSettings(false);
        }
        else if (options.activeInHierarchy) //Close Option as priv popup
        {
            ShowOptions(false);
        }
        else if (questList.activeInHierarchy) //Close Quest
        {
			ShowQuest(false);
        }
        else if (targetingOverlay.activeInHierarchy) //Close Targeting Reticle
        {
            ShowTargeting(false);
        }
		else if(itemInfoBox.activeInHierarchy){//Close Item Info
			ShowItemInfoBox(false);
		}
        else if (iap.activeInHierarchy)
        {
            ShowIAP(false);
        }
        else if(inventoryContainer.activeInHierarchy){ //Close Inventory
			ShowInventory(false);
		}
		else if(storageContainer.activeInHierarchy){
			ShowStorage(false);
		}
	}

	public void ShowRescuePrompt(bool show, Action callback, int floor, int start)
	{
		if (show)
		{
			blockSwipe.SetActive(true);
			rescuePrompt.gameObject.SetActive(true);

			// Listeners are cleared first so that a click runs only the callback passed in the
			// latest call.
			rescueYes.onClick.RemoveAllListeners();
			rescueYes.onClick.AddListener(()=>callback.Invoke());
			MyAnalytics.LogScreen("RescuePrompt");

			rescueText.text = "Are you ready for the Rescue Mission? The fallen adventurer is on floor "+floor+".";

			GUIAnimSystem.Instance.MoveIn(rescuePrompt.transform,true);
		}
		else
		{
			blockSwipe.SetActive(false);
			GUIAnimSystem.Instance.MoveOut(rescuePrompt.transform,true);
		
		}
		}

	public void ShowPickUpInfo(bool show)
	{
		if (show)
		{
			// Returns early when already shown so MoveIn is not started again on a visible panel.
			if (pickUpInfo.activeInHierarchy)
				return;

			pickUpInfo.gameObject.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(pickUpInfo.transform,true);
		}
		else
		{
			GUIAnimSystem.Instance.MoveOut(pickUpInfo.transform,true);
		}
	}

    public void ShowNameChange(bool show)
    {
        if (show)
        {
			MyAnalytics.LogScreen("NameChange");
            blockSwipe.SetActive(true);
            nameChange.gameObject.SetActive(true);
            GUIAnimSystem.Instance.MoveIn(nameChange.transform, true);
        }
        else
        {
			blockSwipe.SetActive(false);
            GUIAnimSystem.Instance.MoveOut(nameChange.transform, true);
        }
    }

    /// <summary>
    /// With autoHide, a newly shown bar is slid out two seconds later by HideHunger. With autoHide
    /// false, any pending hide is stopped before the already-visible check, so a bar that was shown
    /// briefly stays up. ShowOptions relies on this to pin the bar while options are open.
    /// </summary>
    public void ShowHunger(bool show = false, bool autoHide = true)
	{
		if (show)
		{
			if (!autoHide)
				StopCoroutine("HideHunger");
			if (hungerBar.gameObject.activeInHierarchy)
				return;

			hungerBar.gameObject.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(hungerBar.transform, true);

			if (autoHide)
			{
				// The name-based StopCoroutine only stops coroutines started by name, which is why
				// both calls use the string form; restarting gives a fresh two-second delay.
				StopCoroutine("HideHunger");
				StartCoroutine("HideHunger");
			}
		}
		else
		{
			GUIAnimSystem.Instance.MoveOut(hungerBar.transform, true);
		}
	}
	
	private IEnumerator HideHunger()
	{
		yield return new WaitForSeconds(2);
		GUIAnimSystem.Instance.MoveOut(hungerBar.transform, true);

	}
	
	/// <summary>
	/// Follows the same flow as ShowHunger, but the delayed hide is scheduled with Invoke and
	/// cancelled with CancelInvoke on HideExp instead of using a coroutine.
	/// </summary>
	public void ShowExp(bool show = false, bool autoHide = true)
	{
		if (show)
		{
			if (!autoHide)
				CancelInvoke("HideExp");
			if (expBar.gameObject.activeInHierarchy)
				return;

			expBar.gameObject.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(expBar.transform, true);

			if (autoHide)
			{
				Invoke("HideExp", 2);
			}
		}
		else
		{
			HideExp();
		}
	}

	private void HideExp()
	{
		GUIAnimSystem.Instance.MoveOut(expBar.transform, true);
	}

	public GameObject Conversation
	{
		get { return conversation; }
	}

	/// <summary>
	/// Only the hide branch does any work. It hides both buttons, drops their listeners and
	/// re-enables the conversation's own button, undoing SetConversationActions.
	/// </summary>
	public void ShowConversationActions(bool show)
	{
		if (show)
		{
		}
		else
		{
			conversationActions[0].SetActive(false);
			conversationActions[1].SetActive(false);
			noButton.onClick.RemoveAllListeners();
			yesButton.onClick.RemoveAllListeners();
			conversationButton.enabled = true;
		}
	}

	/// <summary>
	/// Listeners are added without clearing, so ShowConversationActions(false), which
	/// ShowConversation(false) also reaches, has to run between uses; otherwise one click runs
	/// every callback added since. Disabling the conversation's own button leaves yes or no as the
	/// only way to answer.
	/// </summary>
	public void  SetConversationActions(Action yesCallback, Action noCallback, string yesText="", string noText="")
	{
		
		noButtonText.text = noText;
		noButton.onClick.AddListener(() => noCallback());
		noButton.gameObject.SetActive(true);
		noButton.enabled = true;
		yesButtonText.text = yesText;
		yesButton.onClick.AddListener(() => yesCallback());
		yesButton.gameObject.SetActive(true);
		yesButton.enabled = true;
		conversationButton.enabled = false;
	}

	public ItemInfoBoxController   ItemInfoBox
	{
		get { return itemInfoBoxController; }
	}

	/// <summary>
	/// When the container already holds Definitions.kLogTextCount lines, the oldest line at child 0
	/// goes back to the pool before a new one is taken, filled and appended last. Stopping and
	/// restarting ClearLog by name means the clear comes five seconds after the latest message, not
	/// the first one.
	/// </summary>
	public void AddToLog(string log)
	{
		StopCoroutine("ClearLog");
		FastPool pool = FastPoolManager.GetPool(Definitions.kLogTextPoolId);
		
		if (logTextContainer.transform.childCount >= Definitions.kLogTextCount)
		{
			pool.FastDestroy(logTextContainer.transform.GetChild(0).gameObject);
		}
		
		GameObject logText = pool.FastInstantiate();
		
		logText.GetComponent<TextMeshProUGUI>().text = log;
		// Passing false keeps the pooled object's local position, rotation and scale relative to
		// the new parent instead of preserving its world pose.
		logText.transform.SetParent(logTextContainer.transform, false);
		logText.transform.SetAsLastSibling();
		StartCoroutine("ClearLog");
	}

	/// <summary>
	/// Waits five seconds, then walks the container's children by index and hands each one to
	/// FastDestroy of the log pool.
	/// </summary>
	IEnumerator ClearLog()
	{
		yield return new WaitForSeconds(5);
		FastPool pool = FastPoolManager.GetPool(Definitions.kLogTextPoolId);
		
		for (int i = 0; i < logTextContainer.transform.childCount; i++)
		{
			pool.FastDestroy(logTextContainer.transform.GetChild(i).gameObject);
		}
	}


	public void ShowItemInfoBox(bool show){
		// The toggle sound plays on both opening and closing.
		GameController.instance.soundController.PlaySfx(SFX.itemOverlayToggle);
		if(show){		
			itemInfoBox.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(itemInfoBox.transform,true);
		}
		else{
			GUIAnimSystem.Instance.MoveOut(itemInfoBox.transform,true);
		}
	}

	public void ShowInventoryStorageSwitch(bool show){
		foreach(GameObject obj in inventoryStorageSwitches){
			obj.SetActive(show);
		}
	}

	public GameObject Inventory
	{
		get { return inventoryContainer; }
	}
	/// <summary>
	/// Closing also ends item-storing mode and hides the inventory/storage switches before taking
	/// the shared close path at speed 3.
	/// </summary>
	public void ShowInventory(bool show){

		if(!show){
			GameController.instance.inventory.isStoringItem=false;
			ShowInventoryStorageSwitch(false);
		}
		ShowInventory(show, 3.0f);
	}

	public void ShowInventory(bool show, float speed)
	{
		// m_GUISpeed is a value on the shared GUIAnimSystem instance, not a setting of this panel
		// alone.
		GUIAnimSystem.Instance.m_GUISpeed=speed;
		GameController.instance.soundController.PlaySfx(SFX.itemOverlayToggle);
		// The show branch runs only when the inventory is inactive, so ShowInventory(true) on an
		// open inventory falls into the else branch and closes it.
		if (show && !inventoryContainer.activeInHierarchy)
		{
			blockSwipe.SetActive(true);
			inventoryContainer.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(inventoryContainer.transform,true);
		}
		else
		{
			if (!conversation.activeInHierarchy)
			{
				blockSwipe.SetActive(false);
			}
			GameController.instance.BlackSmithing(false);
			GUIAnimSystem.Instance.MoveOut(inventoryContainer.transform,true);
		}
	}
	
	public GameObject Storage
	{
		get { return storageContainer; }
	}
	public void ShowStorage(bool show){
		if(!show){
			GameController.instance.inventory.isStoringItem=false;
			ShowInventoryStorageSwitch(false);
		}
		ShowStorage(show, 3.0f);
	}

	/// <summary>
	/// Uses the same toggle test and blockSwipe handling as the inventory overload, but makes no
	/// BlackSmithing call.
	/// </summary>
	public void ShowStorage(bool show, float speed)
	{
		GUIAnimSystem.Instance.m_GUISpeed = speed;
		GameController.instance.soundController.PlaySfx(SFX.itemOverlayToggle);
		if(show && !storageContainer.activeInHierarchy)
		{
			blockSwipe.SetActive(true);
			storageContainer.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(storageContainer.transform,true);
		}
		else
		{
			if (!conversation.activeInHierarchy)
			{
				blockSwipe.SetActive(false);
			}
			GUIAnimSystem.Instance.MoveOut(storageContainer.transform,true);
		}
	}

	public void SetLevel(string level)
	{
		levelText.text = level;
	}

	public void ShowNextLevelPrompt(bool show)
	{

		if (show)
		{
			nextLevelPrompt.SetActive(true);

			// A Levels value of 0 gets the opening prompt; any other value asks to proceed.
			if (GameController.instance.scoreController.Levels == 0)
			{
				nextLevelText.text = "Are you ready to begin your Adventure?";
			}
			else
			{
				nextLevelText.text = "Proceed to next level?";
			}
			GUIAnimSystem.Instance.MoveIn(nextLevelPrompt.transform, true);
		}
		else
		{
			GUIAnimSystem.Instance.MoveOut(nextLevelPrompt.transform, true);
		}
	}

	public void ShowMenu(bool show, bool showLoading = false)
	{
		if (show)
		{
			menu.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(menu.transform, true);
		}
		else
		{
			GUIAnimSystem.Instance.MoveOut(menu.transform, true);
		}

		// Handled after the show/hide branch and whatever the value of show, so ShowMenu(false,
		// true) slides the menu out and brings up the loading panel.
		if (showLoading)
		{
			ShowLoading(true);
		}
	}


	public void ShowConversation(bool show)
	{

		if (show)
		{
            blockSwipe.SetActive(true);
            conversation.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(conversation.transform, true);
		}
		else
		{
			// Closing the conversation clears blockSwipe unconditionally and resets the yes/no
			// buttons through ShowConversationActions.
			blockSwipe.SetActive(false);
			GUIAnimSystem.Instance.MoveOut(conversation.transform, true);
			ShowConversationActions(false);
		}
	}

	public StartingBonusController Gamble
	{
		get { return gamble; }
	}

	public void ShowStartingBonus(bool show)
	{

		if (show)
		{
			MyAnalytics.LogScreen("Gamble");
			startingBonus.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(startingBonus.transform, true);
		}
		else
		{
			GUIAnimSystem.Instance.MoveOut(startingBonus.transform, true);
		}
	}

	public void ShowOptions(bool show){
        GameController.instance.soundController.PlaySfx(SFX.click);
        // Uses the same toggle test as the inventory: calling with true while options are open
        // closes them. Opening pins the experience and hunger bars with autoHide false, and
        // closing slides both out.
        if (show && !options.activeInHierarchy)
        {
            blockSwipe.SetActive(true);
            options.SetActive(true);
            ShowExp(true, autoHide : false);
            ShowHunger(true, autoHide : false);
            GUIAnimSystem.Instance.MoveIn(options.transform,true);
        }
        else
        {
            if (!conversation.activeInHierarchy)
            {
                blockSwipe.SetActive(false);
            }
            ShowExp(false, false);
            ShowHunger(false, false);
            GUIAnimSystem.Instance.MoveOut(options.transform, true);
        }
    }


	public void SetTargetingText(string text)
	{
		targetingText.text = text;
	}

	public void SetCoinText(string value)
	{
		coinText.text = Definitions.CoinText(value);
	}

    public void SetGemText(string value)
    {
        gemText.text = Definitions.GemText(value);
    }

    public void ShowLevelUp(bool show=true)
	{
		
	}

	public void ShowTargeting(bool show=true)
	{
		GameController.instance.soundController.PlaySfx(SFX.itemOverlayToggle);
		if (show)
		{
			targetingOverlay.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(targetingOverlay.transform, true);
		}
		else
		{
			GUIAnimSystem.Instance.MoveOut(targetingOverlay.transform, true);
		}
	}

	public void ShowLevelOverlay(bool show=true)
	{
		if (show)
		{
			// Floor names repeat by modulo; with, say, 5 names, level 7 shows the name at index 2.
			levelOverlayText.text = Definitions.floorNames[GameController.instance.scoreController.Levels % Definitions.floorNames.Length];
			levelOverlay.SetActive(true);
			SetFloorText();
			GUIAnimSystem.Instance.MoveIn(levelOverlay.transform, true);
		}
		else
		{
			GUIAnimSystem.Instance.MoveOut(levelOverlay.transform, true);
			if (!conversation.activeInHierarchy)
			{
				blockSwipe.SetActive(false);
			}
		}
	}

	private void SetFloorText()
	{
		// Level 0 gives an empty label and level 3 gives "f3"; ShowLevelOverlay calls this so the
		// label follows each new level.
		floorText.text = GameController.instance.scoreController.Levels == 0?string.Empty: "f" + GameController.instance.scoreController.Levels;
	}

	public void ShowLoading(bool show=true){
		if (show)
		{
			loading.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(loading.transform, true);
		}
		else
		{
			GUIAnimSystem.Instance.MoveOut(loading.transform, true);
		}
	}

	public void ShowGameover(bool show, bool showLoading = false)
	{
		
		if (show)
		{
			blockSwipe.SetActive(true);
			gameover.SetActive(true);
			GUIAnimSystem.Instance.MoveIn(gameover.transform, true);
		}
		else
		{
			if (!conversation.activeInHierarchy)
			{
				blockSwipe.SetActive(false);
			}
			GUIAnimSystem.Instance.MoveOut(gameover.transform, true);
		}


		// As in ShowMenu, the loading panel is shown whatever the value of show.
		if (showLoading)
		{
			ShowLoading(true);
		}
	}


}
