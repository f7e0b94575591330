/*
 * Builds the game's UI canvas in code, one section per window, and hands each piece to the script
 * that drives it. HudController receives most windows and labels, and StatusController,
 * ItemInfoBoxController, StartingBonusController, NameController and the score, shop and purchase
 * controllers receive their own parts. Buttons call methods on the controllers carried by
 * SceneBuilder.Main, so every controller in m must already exist. Prefabs.Build must also have
 * run, because the status, gem item and gem pack prefabs are read here. Windows are added to the
 * canvas in a fixed order, and in uGUI later siblings draw over earlier ones.
 */
using Mad;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneUtil;

/// <summary>
/// The canvas: the always-on HUD, the windows HudController opens and closes, and every button
/// wired to the handler the scripts leave to the scene. Views that HudController moves out in its
/// Start are built active (as laid out in the editor); the blocker, loading and floor-name views
/// start hidden.
/// </summary>
public static class Hud
{
    public static void Build(SceneBuilder.Main m)
    {
        GameController gc = m.game;
        HudController hud = m.hud;

        GameObject canvas = new GameObject("Canvas");
        // Setting a tag that isn't defined in the project's tag list throws in Unity, so "Canvas"
        // and every other tag set here must already be defined.
        canvas.tag = "Canvas";
        // Laid out for a phone held upright (GameController switches it when the phone turns).
        canvas.AddComponent<CanvasScaler>().matchWidthOrHeight = 1;

        // ------------------------------------------------------------ HUD
        GameObject top = Child(canvas, "Hud");
        // Each bar's object name doubles as its tag (see Bar), so these three tags must be defined
        // too.
        Bar(top, "HPBar", "HP");
        Bar(top, "HungerBar", "Hunger");
        Bar(top, "ExpBar", "EXP");
        // Coin and gem labels start at "0", while the level and floor labels start with no text.
        Set(hud, "coinText", Label(top, "CoinText", "0"));
        Set(hud, "gemText", Label(top, "GemText", "0"));
        Set(hud, "levelText", Label(top, "LevelText"));
        Set(hud, "floorText", Label(top, "FloorText"));
        // This field is assigned directly, while the others go through Set by field name.
        hud.logTextContainer = Child(top, "Log");
        GameObject statusPanel = Child(top, "StatusPanel");
        statusPanel.tag = "StatusPanel";
        // Reads Prefabs.statusIcon, so if Prefabs.Build hasn't run yet the StatusController gets
        // null.
        Set(statusPanel.AddComponent<StatusController>(), "statusPrefab", Prefabs.statusIcon);
        MakeButton(top, "OptionsButton", "Options", () => hud.ShowOptions(true));
        MakeButton(top, "InventoryButton", "Bag", () => hud.ShowInventory(true));
        // Rest is a pair of buttons on the turn controller: Skip starts it and StopSkip ends it.
        MakeButton(top, "RestHold", "Rest", m.turn.Skip);
        MakeButton(top, "RestRelease", "Stop", m.turn.StopSkip);
        MakeButton(top, "UseArrow", "Shoot", m.inventory.UseArrow);
        Set(hud, "levelUp", Child(top, "LevelUp", false));

        // This is added right after the HUD, so it draws over the HUD but under every window built
        // later. An Image is a raycast target by default, so while this is active it takes the
        // pointer input over its area.
        GameObject blocker = Child(canvas, "BlockSwipe", false);
        blocker.AddComponent<Image>();
        blocker.AddComponent<SwipeBlocker>();
        Set(hud, "blockSwipe", blocker);

        // ------------------------------------------------------------ menu
        GameObject menu = Child(canvas, "Menu");
        Label(menu, "MenuTitle", "Dungeon of the Valley");
        MakeButton(menu, "Play", "Play", gc.Play);
        // The promo is an image with its own Button and Promo components rather than a MakeButton,
        // so its click is attached with Wire.
        GameObject promoObject = Child(menu, "Promo");
        promoObject.AddComponent<RectTransform>();
        Image promoImage = promoObject.AddComponent<Image>();
        promoObject.AddComponent<Button>();
        Promo promo = promoObject.AddComponent<Promo>();
        Set(promo, "image", promoImage);
        Wire(promoObject, promo.GoPromo);
        Set(hud, "menu", menu);

        // ------------------------------------------------------------ options and settings
        GameObject options = Child(canvas, "Options");
        Label(options, "OptionsTitle", "Options");
        MakeButton(options, "SettingsButton", "Settings", () => hud.ShowSettings(true));
        // Closes the options window first, then asks the quest controller for the board.
        MakeButton(options, "QuestsButton", "Rescue board", () => { hud.ShowOptions(false); m.quest.GetQuests(); });
        // Closes options before opening the gem shop, so only one of the two is shown.
        MakeButton(options, "GemShopButton", "Gem shop", () => { hud.ShowOptions(false); hud.ShowIAP(true); });
        MakeButton(options, "Rate", "Rate", gc.Rate);
        MakeButton(options, "MoreGames", "More games", gc.MoreGames);
        MakeButton(options, "Quit", "Quit", gc.Quit);
        MakeButton(options, "CloseOptions", "Close", () => hud.ShowOptions(false));
        Set(hud, "options", options);

        GameObject settings = Child(canvas, "Settings");
        GameObject settingsPanel = Child(settings, "SettingsPanel");
        Label(settingsPanel, "SettingsTitle", "Settings");
        // The sound toggle sits inside the panel, while Close is a direct child of the settings
        // view.
        MakeButton(settingsPanel, "SoundToggle", "Sound", m.sound.ToggleSound);
        MakeButton(settings, "CloseSettings", "Close", () => hud.ShowSettings(false));
        Set(hud, "settings", settings);

        // ------------------------------------------------------------ inventory and storage
        GameObject inventory = Child(canvas, "Inventory");
        Child(inventory, "InventorySlots");
        Label(inventory, "InventoryTitle", "Bag");
        MakeButton(inventory, "CloseInventory", "Close", () => hud.ShowInventory(false));
        // Each window's switch button calls SwitchTo on the other side's controller, so this
        // Storage button inside the bag goes to m.storage.
        Button toStorage = MakeButton(inventory, "SwitchToStorage", "Storage", m.storage.SwitchTo, false);
        Set(hud, "inventoryContainer", inventory);

        GameObject storage = Child(canvas, "Storage");
        Child(storage, "StorageSlots");
        Label(storage, "StorageTitle", "Storage");
        MakeButton(storage, "CloseStorage", "Close", () => hud.ShowStorage(false));
        Button toInventory = MakeButton(storage, "SwitchToInventory", "Bag", m.inventory.SwitchTo, false);
        Set(hud, "storageContainer", storage);
        // Index 0 is the Storage button inside the bag and index 1 is the Bag button inside
        // storage.
        Set(hud, "inventoryStorageSwitches", new GameObject[] { toStorage.gameObject, toInventory.gameObject });

        // ------------------------------------------------------------ item info
        GameObject info = Child(canvas, "ItemInfo");
        // The item box is created before the pick-up view below, because FloorItem calls its
        // ShowFloorItem.
        ItemInfoBoxController infoBox = info.AddComponent<ItemInfoBoxController>();
        Set(infoBox, "icon", ImageChild(info, "ItemIcon"));
        Set(infoBox, "itemName", Label(info, "ItemName"));
        Set(infoBox, "itemDesc", Label(info, "ItemDesc"));
        Set(infoBox, "itemStat", Label(info, "ItemStat"));
        GameObject actionRow = Child(info, "Actions");
        // The array order fixes each action's index on the controller; Use must stay first because
        // its text is fetched from actions[0] below.
        GameObject[] actions = {
            MakeButton(actionRow, "ItemUse", "Use", infoBox.UseItem).gameObject,
            MakeButton(actionRow, "ItemDrop", "Drop", infoBox.DropItem).gameObject,
            MakeButton(actionRow, "ItemThrow", "Throw", infoBox.ThrowItem).gameObject,
            MakeButton(actionRow, "ItemStore", "Store", infoBox.StoreItem).gameObject,
            MakeButton(actionRow, "ItemWithdraw", "Withdraw", infoBox.WithdrawItem).gameObject,
            // Buy gets its listener at run time (ShowInfoBoxShop).
            MakeButton(actionRow, "ItemBuy", "Buy").gameObject,
            MakeButton(actionRow, "ItemCancel", "Cancel", infoBox.CancelPurchase).gameObject,
            MakeButton(actionRow, "ItemCallback", "OK", infoBox.Callback).gameObject,
            MakeButton(actionRow, "ItemPickUp", "GET", infoBox.Pickup).gameObject,
        };
        Set(infoBox, "actions", actions);
        // Takes the first child of the Use button, its label, so reordering the array would point
        // this field at another button's text.
        Set(infoBox, "useButtonText", actions[0].transform.GetChild(0).GetComponent<TextMeshProUGUI>());
        GameObject attributes = Child(info, "Attributes");
        string[] attributeNames = {
            "Holy", "Life leech", "Stun", "Slow hunger", "Fast hunger", "Rustproof", "Thief guard", "Evasion",
            "Accuracy", "Cursed", "Unidentified", "Anti air", "Plant killer", "Bug killer", "Man killer",
            "Identified trinket", "Mirror",
        };
        // Labels are created in the array's order, so a label's sibling index under Attributes
        // matches the name's position; for example "Stun" is at index 2.
        foreach (string attribute in attributeNames)
        {
            Label(attributes, "Attr " + attribute, attribute);
        }
        Set(infoBox, "attributes", attributes);
        MakeButton(info, "CloseItemInfo", "Close", () => hud.ShowItemInfoBox(false));
        Set(hud, "itemInfoBox", info);

        GameObject pickUp = Child(canvas, "PickUpInfo");
        // Depends on infoBox, which is built above.
        MakeButton(pickUp, "FloorItem", "Item here", infoBox.ShowFloorItem);
        Set(hud, "pickUpInfo", pickUp);

        GameObject targeting = Child(canvas, "Targeting");
        Set(hud, "targetingText", Label(targeting, "TargetingText"));
        // Cancel leaves targeting through GameController instead of through HudController.
        MakeButton(targeting, "TargetingCancel", "Cancel", gc.HideItemOverlayAndResume);
        Set(hud, "targetingOverlay", targeting);

        // ------------------------------------------------------------ conversation
        // Child 0 is the tap-to-continue button (text at 1, name at 2); the NPCs wire it at run time,
        // as they do the no (action 0) and yes (action 1) buttons.
        GameObject conversation = Child(canvas, "Conversation");
        // Built with a null label; the portrait, text and name children are added under the button
        // itself.
        GameObject tap = MakeButton(conversation, "ConversationTap", null).gameObject;
        ImageChild(tap, "Portrait");
        Label(tap, "ConversationText");
        Label(tap, "ConversationName");
        GameObject no = MakeButton(conversation, "ConversationNo", "No", null, false).gameObject;
        GameObject yes = MakeButton(conversation, "ConversationYes", "Yes", null, false).gameObject;
        Set(hud, "conversation", conversation);
        Set(hud, "conversationActions", new GameObject[] { no, yes });

        // ------------------------------------------------------------ prompts
        GameObject nextLevel = Child(canvas, "NextLevelPrompt");
        Label(nextLevel, "NextLevelTitle", "Stairs");
        Label(nextLevel, "NextLevelText");
        // Both answers hide the prompt first: Yes moves to the next floor, and No lets the turn be
        // processed.
        MakeButton(nextLevel, "NextLevelYes", "Yes", () => { hud.ShowNextLevelPrompt(false); gc.NextLevel(); });
        MakeButton(nextLevel, "NextLevelNo", "No", () => { hud.ShowNextLevelPrompt(false); m.turn.ProcessTurn(); });
        Set(hud, "nextLevelPrompt", nextLevel);

        GameObject mission = Child(canvas, "MissionComplete");
        Label(mission, "MissionCompleteText", "Rescue complete! The fallen adventurer's gear is safe. +1 gem");
        // Hides the window, then lets the quest controller confirm the finished mission.
        MakeButton(mission, "MissionCompleteYes", "Back to town", () => { hud.ShowMissionComplete(false); m.quest.ConfirmCompleteMission(); });
        Set(hud, "missionComplete", mission);

        GameObject gameover = Child(canvas, "GameOver");
        Label(gameover, "GameOverTitle", "You died");
        // Each row holds the score controller's field name, the caption and the starting value
        // text.
        string[,] stats = {
            { "enemies", "Kills", "0" }, { "items", "Loot", "0" }, { "levels", "Floors", "0" }, { "steps", "Steps", "0" },
            { "score", "Score", "0" }, { "highscore", "HighScore", "0" }, { "level", "Level", "1" },
            { "weapon", "Weapon", "None" }, { "armor", "Armor", "None" }, { "accessory", "Accessory", "None" },
        };
        // Row 0, for example, creates "StatKills" with caption "Kills:" and a value label "0" that
        // is handed to m.score as "enemies".
        for (int i = 0; i < stats.GetLength(0); i++)
        {
            GameObject row = Child(gameover, "Stat" + stats[i, 1]);
            Label(row, "Stat" + stats[i, 1] + "Caption", stats[i, 1] + ":");
            Set(m.score, stats[i, 0], Label(row, "Stat" + stats[i, 1] + "Value", stats[i, 2]));
        }
        MakeButton(gameover, "Restart", "Restart", () => { hud.ShowGameover(false); gc.Restart(); });
        // The rescue request goes through the inventory controller rather than the quest
        // controller.
        MakeButton(gameover, "RescueRequest", "Ask for rescue", m.inventory.SubmitRescueRequest);
        Set(hud, "gameover", gameover);

        GameObject loading = Child(canvas, "Loading", false);
        Label(loading, "LoadingText", "Loading...");
        // After one second the timer's onElapsed calls gc.HideLoading.
        ViewTimer loadingTimer = loading.AddComponent<ViewTimer>();
        loadingTimer.seconds = 1f;
        loadingTimer.onElapsed.AddPersistentListener(gc.HideLoading);
        // When the loading view's move-out animation ends, GameController is notified through
        // LoadingMoveOut.
        loading.AddComponent<GUIAnimEvents>().onMovedOut.AddPersistentListener(gc.LoadingMoveOut);
        Set(hud, "loading", loading);

        GameObject levelOverlay = Child(canvas, "LevelOverlay", false);
        Set(hud, "levelOverlayText", Label(levelOverlay, "LevelOverlayText"));
        ViewTimer overlayTimer = levelOverlay.AddComponent<ViewTimer>();
        // The floor overlay stays up for 1.5 seconds before gc.HideLevelOverlay is called.
        overlayTimer.seconds = 1.5f;
        overlayTimer.onElapsed.AddPersistentListener(gc.HideLevelOverlay);
        Set(hud, "levelOverlay", levelOverlay);

        // ------------------------------------------------------------ gamble
        GameObject gamble = Child(canvas, "Gamble");
        StartingBonusController bonus = gamble.AddComponent<StartingBonusController>();
        Set(bonus, "icon", ImageChild(gamble, "GambleIcon"));
        Set(bonus, "title", Label(gamble, "GambleTitle", "SPIN TO WIN! NO SPIN NO WIN!"));
        Set(bonus, "desc", Label(gamble, "GambleDesc", "Spin for a video, or for coins."));
        Button take = MakeButton(gamble, "GambleTake", "Take", bonus.Take);
        Set(bonus, "takeButton", take.gameObject);
        // As with the Use button, the Take button's first child is its label.
        Set(bonus, "takeText", take.transform.GetChild(0).GetComponent<TextMeshProUGUI>());
        Set(bonus, "paidSpin", MakeButton(gamble, "GamblePaidSpin", "Spin", bonus.RerollForSouls).gameObject);
        Button adSpin = MakeButton(gamble, "GambleSpin", "Spin for a video", m.ads.ShowVideoAd);
        // This button carries two listeners: the video ad call given to MakeButton, and Roll added
        // after it.
        adSpin.onClick.AddPersistentListener(bonus.Roll);
        Set(bonus, "adSpin", adSpin.gameObject);
        // Done closes the bonus view through HudController, not through StartingBonusController.
        Set(bonus, "doneButton", MakeButton(gamble, "GambleDone", "Done", () => hud.ShowStartingBonus(false)).gameObject);
        Set(hud, "startingBonus", gamble);

        // ------------------------------------------------------------ rescue board
        // Child 1/0 holds the entries; the prompt's child 1 is its text, child 2 its yes button.
        GameObject quests = Child(canvas, "QuestList");
        Label(quests, "QuestTitle", "Rescue board");
        // QuestContainer sits inside QuestScroll, which is the list's second child after the
        // title; this is the 1/0 path the note above refers to.
        Child(Child(quests, "QuestScroll"), "QuestContainer");
        // Assigned directly, like logTextContainer.
        hud.myRescueText = Label(quests, "MyRescueText", "None");
        MakeButton(quests, "ClaimRescue", "Claim", m.quest.ClaimRescue);
        MakeButton(quests, "CloseQuests", "Close", () => hud.ShowQuest(false));
        Set(hud, "questList", quests);

        GameObject rescue = Child(canvas, "RescuePrompt");
        Label(rescue, "RescueTitle", "Rescue mission");
        Label(rescue, "RescueText");
        // Go gets no listener here; keeping title, text and Go in this order keeps Go at index 2
        // and the text at index 1.
        MakeButton(rescue, "RescueYes", "Go");
        // Not now hides the prompt, passing null and zeros for the remaining arguments.
        MakeButton(rescue, "RescueNo", "Not now", () => hud.ShowRescuePrompt(false, null, 0, 0));
        Set(hud, "rescuePrompt", rescue);

        // ------------------------------------------------------------ name
        GameObject nameChange = Child(canvas, "NameChange");
        NameController namer = nameChange.AddComponent<NameController>();
        GameObject inputObject = Child(nameChange, "NameInput");
        InputField input = inputObject.AddComponent<InputField>();
        // The placeholder is a legacy UI Text child; the property is typed as Graphic, which is
        // why it is cast below.
        input.placeholder = Child<Text>(inputObject, "NamePlaceholder");
        ((Text)input.placeholder).text = "HERO";
        Set(namer, "input", input);
        MakeButton(nameChange, "NameDone", "Done", namer.Done);
        Set(hud, "nameChange", nameChange);

        // ------------------------------------------------------------ gem shop
        // Child 0 switches to the gem packs: a gem item with too few gems invokes it
        // (slot -> container -> view -> shop -> child 0).
        GameObject shop = Child(canvas, "GemShop");
        // The packs tab must stay the shop's first child, because it is the button reached as
        // child 0.
        GameObject packsTab = MakeButton(shop, "GemPacksTab", "Gem packs").gameObject;
        GameObject itemsTab = MakeButton(shop, "GemItemsTab", "Items").gameObject;
        GameObject itemsView = Child(shop, "GemItemsView");
        GameObject itemsContainer = Child(itemsView, "GemItemsContainer");
        // The packs view starts hidden, so the items view is what the shop shows first.
        GameObject packsView = Child(shop, "GemPacksView", false);
        GameObject packsContainer = Child(packsView, "GemPacksContainer");
        MakeButton(packsView, "RestorePurchases", "Restore purchases", m.purchase.RestorePurchases);
        MakeButton(shop, "CloseGemShop", "Close", () => hud.ShowIAP(false));
        // Each tab hides the other view before showing its own, so only one view is active at a
        // time.
        Wire(packsTab, () => { itemsView.SetActive(false); packsView.SetActive(true); });
        Wire(itemsTab, () => { packsView.SetActive(false); itemsView.SetActive(true); });
        Set(hud, "iap", shop);
        // The shop content controller gets the items container and the slot prefab, so gem item
        // slots are created under the items view.
        Set(m.iapContent, "iapItemContainer", itemsContainer);
        Set(m.iapContent, "iapItemSlotPrefab", Prefabs.gemItemSlot);
        Set(m.purchase, "iapPrefab", Prefabs.gemPack);
        // The purchase controller puts gem pack entries under the packs container, which is inside
        // the view hidden at start.
        Set(m.purchase, "storePanel", packsContainer.transform);
    }

    /// <summary>
    /// Creates a child whose name and tag are both the given string, adds an EnergyBar to it, and
    /// gives it a caption label named after the tag.
    /// </summary>
    static void Bar(GameObject parent, string tag, string label)
    {
        GameObject bar = Child(parent, tag);
        bar.tag = tag;
        bar.AddComponent<EnergyBar>();
        Label(bar, tag + "Label", label);
    }
}
