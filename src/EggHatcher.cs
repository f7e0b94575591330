/*
 * Runs a pet-hatching station on a grid tile: the player hands it a summon item, it counts down to
 * a hatch time, then shows a pet that can be taken as an inventory item. All progress sits in the
 * four-int hatchData array (pet id, unique id, hatch timestamp, egg id), saved with ES2 under a
 * path tagged with the tile's coordinates and reloaded in Init. Talk opens the shared HUD
 * conversation and wires its button to Next, which closes it or offers Take or Hatch Egg; HatchEgg
 * opens the inventory with Hatch as the info box callback. Update drives the countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class EggHatcher : TileObject {
    private const string savePath = "save.es?encrypt=true&password=savable";

    private bool hasEgg;

    GameObject petObject;
    GameObject conversation;
    TextMeshProUGUI text;
    TextMeshProUGUI nameLabel;
    Button button;

    bool talking;
    bool done;
    TextMeshPro timer;
    SpriteRenderer egg;
    string tag = string.Empty;
    string mySavePath = string.Empty;

    /// <summary>
    /// Seconds gathered since Update last refreshed the timer label; set back to 0 after each
    /// refresh.
    /// </summary>
    float timeSinceCheck;
    int[] hatchData = new int[4];

    protected override void Awake()
    {
        base.Awake();
        // -2 in slots 0 and 1 marks an empty hatcher: Talk, Next and Save test PetId > -2, while
        // Init restores only when PetId > -1. Slot 2 at -1 makes Hatching false, since it tests >
        // -1.
        hatchData[0] = -2;  // petId
        hatchData[1] = -2;  // uniqueId
        hatchData[2] = -1;  // time
        hatchData[3] = -1;  // egg id
        // Prefab child order matters: child 2 must hold the TextMeshPro timer and child 3 the egg
        // sprite.
        timer = transform.GetChild(2).GetComponent<TextMeshPro>();
        egg = transform.GetChild(3).GetComponent<SpriteRenderer>();
    }

    protected override void Start()
    {
        base.Start();
        conversation = GameController.instance.hud.Conversation;
        // The panel's child 0 carries the Button, and its children 1 and 2 are the message text
        // and the speaker label.
        text = conversation.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>();
        nameLabel = conversation.transform.GetChild(0).GetChild(2).GetComponent<TextMeshProUGUI>();
        button = conversation.transform.GetChild(0).GetComponent<Button>();
        name = "Egginator";
    }

    public override void Init(Vector3 pos, int x, int y)
    {
        base.Init(pos, x, y);

        var tile = GameController.instance.grid.Tiles[x, y];
        tile.occupied = true;
        tile.tileObject = this;
        talking = false;
        done = false;

        // One save per grid cell: x = 3, y = 7 appends &tag=eggHatcher_3_7, so hatchers at
        // different positions keep separate data.
        mySavePath = savePath + "&tag=eggHatcher_" + x + "_" + y;

        if (ES2.Exists(mySavePath))
        {
            hatchData = ES2.LoadArray<int>(mySavePath);
            // A hatch time still set brings back the egg; otherwise the hatched pet is spawned
            // from the pool.
            if (PetId > -1)
            {
                if (!Hatching)
                {
                    LoadPet();
                }
                else
                {
                    LoadEgg();
                }
            }
        }
    }

    void LoadPet(){
        petObject = FastPoolManager.GetPool(Definitions.kPetPoolId).FastInstantiate();
        petObject.GetComponent<Pet>().Init(currentX, currentY, PetId, UniqueId);

        timer.gameObject.SetActive(false);
        egg.gameObject.SetActive(false);
    }

    /// <summary>
    /// icon is null when restoring from a save, so the sprite is looked up in eggList by EggId;
    /// Hatch passes the used item's icon instead.
    /// </summary>
    void LoadEgg(Sprite icon = null){
        timer.gameObject.SetActive(true);
        egg.gameObject.SetActive(true);
        if(icon == null){
            egg.sprite = GameController.instance.eggList.items[EggId].itemIcon;
        } else{
            egg.sprite = icon;
        }
    }

    int PetId{
        get {return hatchData[0];}
    }

    public int UniqueId{
        get {return hatchData[1];}
    }

    public bool Hatching{
        get {return hatchData[2] > -1;}
    }

    public int EggId{
        get {return hatchData[3];}
    }

    bool Taken{
        // True when the inventory reports a pet with this hatcher's UniqueId, the id Yes copies
        // onto the item it adds.
        get {return GameController.instance.inventory.FindPet(UniqueId);}
    }

    public void Remove(){
        if(petObject != null){
            FastPoolManager.GetPool(Definitions.kPetPoolId).FastDestroy(petObject);
        }
    }

    /// <summary>
    /// Puts pet id, unique id and hatch time back to their empty values and deletes this cell's
    /// save; slot 3 is left as is, and LoadEgg reads it only while Hatching.
    /// </summary>
    public void DestroyEgg(){
        hatchData[0] = -2;
        hatchData[1] = -2;
        hatchData[2] = -1;
        ES2.Delete(mySavePath);
        Debug.Log("REMOVE");
    }

    public void Talk(){
        if(talking) return;

        done = false;
        talking = true;
		GameController.instance.soundController.PlaySfx(SFX.dialogText);
        // The button is shared with other conversations, so old listeners are cleared to leave
        // Next as its only handler.
        button.onClick.RemoveAllListeners();
        if(!conversation.activeInHierarchy){
            GameController.instance.hud.ShowConversation(true);
        }
        button.onClick.AddListener(()=>{Next();});
        text.text = string.Empty;
        nameLabel.text = name;
        // A pet id that is set and not in the inventory gets the waiting or the offer line, a
        // taken pet gets a short remark, and an empty hatcher says there is none.
        if(PetId > -2 && !Taken){
            if(Hatching){
                text.DOText("Ohh it's going to hatch soon..!", 1f);
            }else{
                text.DOText("Would you like to take this pet with you?", 1f);
            }
        }else if(Taken){
            text.DOText("Fine pet", 1f);
        }else{
            text.DOText("Theres no pet", 1f);
        }
    }

    void Done(){
        talking = false;
        done = false;
        text.DOComplete();
        button.onClick.RemoveAllListeners();
        GameController.instance.hud.ShowConversation(false);
    }

    void Next(){
		GameController.instance.soundController.PlaySfx(SFX.dialogText);
        text.DOComplete();
        // A taken pet, a finished Hatch (done) or a running countdown just closes the panel;
        // otherwise the player is offered Take for a ready pet or Hatch Egg for an empty hatcher.
        if(Taken || done || Hatching){
            Done();
            return;
        }
        if(PetId > -2){
            GameController.instance.hud.SetConversationActions(Yes, No, "Take", "No");
        }else{
            GameController.instance.hud.SetConversationActions(HatchEgg, No, "Hatch Egg", "No");
        }
    }

    void HatchEgg(){
        GameController.instance.HatchingEgg(true);
        GameController.instance.hud.ShowInventory(true);
        // Hatch runs later from the item info box and reads whichever item the inventory has
        // selected.
        GameController.instance.hud.ItemInfoBox.SetCallback(Hatch);
    }

    void Update(){
        // Checks about once per second rather than every frame, using timeSinceCheck as an
        // accumulator.
        if(hatchData[2] > 0){
            timeSinceCheck += Time.deltaTime;
            if(timeSinceCheck >= 1f){
                int now = (int)Helpers.GetTimeStamp();
                int secondsLeft = hatchData[2] - now;
                if(secondsLeft > 3600){
                    // Integer division already truncates. For example, secondsLeft = 5400 gives
                    // 1 h and 90 - 60 = 30 min.
                    float hours = Mathf.Floor(secondsLeft/ 3600);
                    float minutes = Mathf.Floor(secondsLeft / 60) - (hours * 60);
                    timer.text = hours + "h \n" + minutes + "min";
                }else{
                    float minutes = Mathf.Floor(secondsLeft / 60);
                    // If a saved egg's time passed while the game was closed, Init still shows the
                    // egg and the first check here hatches it. When secondsLeft is an exact
                    // negative multiple of 60, seconds is 0, so hatching waits one more check.
                    int seconds = secondsLeft % 60;
                    if(seconds > 59) seconds = 59; 
                    // Once hatch time has passed, secondsLeft is negative and C# % keeps the sign:
                    // secondsLeft = -5 gives -5. Slot 2 is then cleared and the pet appears; the
                    // new state is written by the next Save.
                    if(seconds < 0) {
                        minutes = 0; 
                        seconds = 0;
                        hatchData[2] = -1;
                        LoadPet();
                    }
                    // Under an hour, e.g. secondsLeft = 125 gives 2 min and 5 sec, shown as 2min,
                    // a line break, 5sec; zero minutes are left out.
                    timer.text = ((minutes > 0) ? minutes + "min \n" : string.Empty) + seconds + "sec";
                }
                timeSinceCheck = 0;
            }
        }
    }

    void Hatch(){
        text.text = string.Empty;
        var item = GameController.instance.inventory.GetSelectedItem;
        if(item.IsSummon()){
            timer.gameObject.SetActive(true);
            hatchData[0] = item.value;
            // Random.Range excludes its upper bound, so the id is 0 to 999998.
            hatchData[1] = Random.Range(0, 999999);
            // The hatch time is stored as an absolute timestamp, so time passed while the game is
            // closed still counts.
            hatchData[2] = (int)Helpers.GetTimeStamp() + Definitions.kEggHatchTime;
            hatchData[3] = item.itemId;
            text.DOText("I must wait now..", 1f);
            LoadEgg(item.itemIcon);
            GameController.instance.hud.ShowConversationActions(false);
            GameController.instance.inventory.DiscardItem(true);
            // Saved at once instead of waiting for quit or pause, because the summon item has just
            // been discarded.
            Save();
        }else{
            text.DOText("I don't think that will hatch in a million years..", 1f);
        }
        GameController.instance.hud.ShowInventory(false);
        // done makes Next close the panel on the next click; a non-summon item stays in the
        // inventory, which still closes.
        done = true;
    }

    void Yes(){
        Done();
        // eggList entry 0 serves as the item template; the copied unique id is what Taken later
        // looks for.
        var petItem = new InventoryItem(GameController.instance.eggList.items[0]);
        petItem.uniqueId = UniqueId;
        petItem.value = PetId;
        GameController.instance.inventory.AddItem(petItem);
    }

    void No(){
        Done();
    }

    public void Save()
    {
        // An empty hatcher (PetId -2) never writes a file; DestroyEgg is what deletes one.
        if(PetId > -2)
        {
            ES2.Save<int>(hatchData, mySavePath);
        }
    }

    void OnApplicationQuit()
    {
        Save();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Save();
        }
    }
}
