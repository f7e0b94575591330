/*
 * Central hub of the game that every other module reaches through the static instance property. On
 * first Awake it collects module components from its own GameObject and from tagged scene objects,
 * then keeps a single copy alive. It tracks the main flow in currentState and a separate side mode
 * in extraState, which other code queries through the Is methods. Level changes pause play, show
 * the loading overlay and after half a second call Reset, which counts toward an end-of-game ad
 * before the board is rebuilt; HideLevelOverlay then returns play to the playing state.
 */
using UnityEngine;
using UnityEngine.UI;


public class GameController : MonoBehaviour {

    /// <summary>
    /// Used by two independent fields: currentState holds the main flow (menu, playing, paused,
    /// item targeting, game over) and extraState holds one side mode (blacksmith, egg hatching,
    /// curse removal). Starting a side mode replaces any other side mode, and ending one writes
    /// playing into extraState, which currentState checks never read.
    /// </summary>
    private enum GameState {
        playing,
        menu,
        gameover,
        paused,
        itemInUse,
        throwingItem,
        blacksmith,
        hatchingEgg,
        removeCursing
    }

    public bool dontDestoryOnLoad;

    static GameController _instance;

    /// <summary>
    /// Lazy lookup for callers that run before this object's Awake; when the object is found and
    /// marked dontDestoryOnLoad, it is kept across scene loads here as well.
    /// </summary>
    public static GameController instance{
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<GameController>();
                if (_instance.dontDestoryOnLoad)
                    DontDestroyOnLoad(_instance.gameObject);
            }
            
            return _instance;
        }
    }

    //modules
    public Grid grid;
    public TurnController turnController;
    public BoardCreator board;
    public Player player;
    public GridHelper gridHelper;
    public SoundController soundController;
    public ItemList itemList;
    public ItemList weaponList;
    public ItemList armorList;
    public ItemList accessoryList;
    public ItemList magicBallList;
    public ItemList miscItemList;
    public ItemList eggList;

    public HudController hud;
    public ScoreController scoreController;
    public Inventory inventory;
    public MonsterList monsterList;
    public MonsterList petList;
    public NpcList npcList;
    public TrapList trapList;
    public EffectsManager effects;
    public AdController adcontroller;
    public Storage storage;
    public StatusController statusController;
    public QuestController quest;
    public Purchase purchase;
    public IAPContentController iapContent;

    public bool HasAds;
    GameState currentState, extraState;
    bool loaded;
    int gameCount;

    [SerializeField]
    GameObject guiAnim;

    /// <summary>
    /// The first instance wires up modules before publishing itself; any later copy, such as one in
    /// a reloaded scene, destroys its whole GameObject so only one controller and one set of
    /// modules stay active.
    /// </summary>
    void Awake()
    {


        if (_instance == null)
        {
            Setup();
            _instance = this;
            if (dontDestoryOnLoad)
                DontDestroyOnLoad(this);
        }
        else if (this != _instance)
        {
            Destroy(this.gameObject);
        }
        
    }

    /// <summary>
    /// CanvasScaler matches height (1) in portrait and width (0) in any other orientation, so the
    /// UI scales along the screen's shorter side.
    /// </summary>
    void MyOrientationChangeCode(DeviceOrientation orientation)
    {
        if (orientation == DeviceOrientation.Portrait)
        {
            GameObject.FindGameObjectWithTag("Canvas").GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
        }
        else
        {
            GameObject.FindGameObjectWithTag("Canvas").GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        }
    }

    /// <summary>
    /// The loaded flag keeps the orientation handler from being subscribed twice if Setup runs
    /// again.
    /// </summary>
    void Setup(){

        if (!loaded)
        {
            DeviceChange.OnOrientationChange += MyOrientationChangeCode;

            loaded = true;

            // Play is capped at 30 frames per second.
            Application.targetFrameRate = 30;
            grid = GetComponent<Grid>();
            board = GetComponent<BoardCreator>();
            gridHelper = GetComponent<GridHelper>();
            currentState = GameState.menu;

            soundController = GetComponent<SoundController>();

            hud = GetComponent<HudController>();
            scoreController = GetComponent<ScoreController>();
            inventory = GetComponent<Inventory>();
            storage = GetComponent<Storage>();
            purchase = GetComponent<Purchase>();
            iapContent = GetComponent<IAPContentController>();
            

            // Each of these tagged objects must exist in the scene when Setup runs; the item, egg,
            // monster and pet lists are separate objects, not components on this one.
            itemList = GameObject.FindGameObjectWithTag("ItemList").GetComponent<ItemList>();
            weaponList = GameObject.FindGameObjectWithTag("WeaponList").GetComponent<ItemList>();
            armorList = GameObject.FindGameObjectWithTag("ArmorList").GetComponent<ItemList>();
            accessoryList = GameObject.FindGameObjectWithTag("AccessoryList").GetComponent<ItemList>();
            magicBallList = GameObject.FindGameObjectWithTag("MagicBallList").GetComponent<ItemList>();
            miscItemList = GameObject.FindGameObjectWithTag("MiscItemList").GetComponent<ItemList>();
            monsterList = GameObject.FindGameObjectWithTag("MonsterList").GetComponent<MonsterList>();
            eggList = GameObject.FindGameObjectWithTag("EggList").GetComponent<ItemList>();
            petList = GameObject.FindGameObjectWithTag("PetList").GetComponent<MonsterList>();
            npcList = GameObject.FindGameObjectWithTag("NpcList").GetComponent<NpcList>();
            trapList = GameObject.FindGameObjectWithTag("TrapList").GetComponent<TrapList>();

            statusController = GameObject.FindGameObjectWithTag("StatusPanel").GetComponent<StatusController>();

            effects = GetComponent<EffectsManager>();
            turnController = GetComponent<TurnController>();
            adcontroller = GetComponent<AdController>();
            quest = GetComponent<QuestController>();

            // Creates the GUI animation system from its prefab only when no instance exists yet,
            // so a scene reload does not add a second one.
            if (!GUIAnimSystem.Instance) {
                Instantiate(guiAnim);
            }

        }
        

    }



	
	// Update is called once per frame
	void Update () {

        // Escape, which Unity also reports for the Android back button, opens options when no HUD
        // window is shown and otherwise closes the one that is open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (hud.HudDisplayed() == null)
            {
                hud.ShowOptions(true);
            }
            else {
                hud.CloseOpenedWindow();
            }
        }
	
	}

    public bool IsRemoveCursing(){
        return extraState == GameState.removeCursing;
    }

    public bool IsBlackSmithing()
    {
        return extraState == GameState.blacksmith;
    }

    public bool IsHatchingEgg()
    {
        return extraState == GameState.hatchingEgg;
    }

    public bool IsPlaying(){
        return currentState == GameState.playing;
    }

    public bool IsThrowingItem()
    {
        return currentState == GameState.throwingItem;
    }

    public bool IsGameOver()
    {
        return currentState == GameState.gameover;
    }

    public bool IsItemInUse(){
        return currentState == GameState.itemInUse;
    }

    public void RemoveCursing(bool removing = true)
    {
        extraState = removing ? GameState.removeCursing : GameState.playing;
    }

    public void BlackSmithing(bool smithing = true)
    {
        extraState = smithing ? GameState.blacksmith : GameState.playing;
    }

    public void HatchingEgg(bool hatching = true)
    {
        extraState = hatching ? GameState.hatchingEgg : GameState.playing;
    }

    public void ItemInUse()
    {
        currentState = GameState.itemInUse;
    }

    public void ThrowingItem()
    {
        currentState = GameState.throwingItem;
    }

    public void GameOver()
    {
        currentState = GameState.gameover;
    }


    /// <summary>
    /// Only asks the inventory while an item is being used, so a stale range flag is ignored in any
    /// other state.
    /// </summary>
    public bool IsRangeItemInUse(){
        if (IsItemInUse())
        {
            return inventory.RangeItemInUse;
        }
        return false;
    }

    /// <summary>
    /// Ends item targeting: returns to playing, clears the selected item and hides the targeting
    /// overlay.
    /// </summary>
    public void HideItemOverlayAndResume(){
        currentState = GameState.playing;
        inventory.UnselectItem();
        hud.ShowTargeting(false);
    }

    /// <summary>
    /// Leaves the main menu for play.
    /// </summary>
    public void Play()
    {
        hud.ShowMenu(false, false);
		instance.soundController.PlaySfx(SFX.levelUp);
        currentState = GameState.playing;
    }

    /// <summary>
    /// Play is paused while the board rebuilds; the state stays paused until HideLevelOverlay sets
    /// it back to playing.
    /// </summary>
    public void Restart()
    {
        gameCount++;
        soundController.ResumeMusic();
        // Invoke calls by method name, so renaming DeadReset, NextLevelReset or MissionLevelReset
        // without updating these strings means the board silently never resets.
        Invoke("DeadReset", 0.5f);
        currentState = GameState.paused;
        hud.ShowLoading(true);

        statusController.HideAllStatus();

        scoreController.Reset();
    }

    /// <summary>
    /// Every reset, whether after death, a level change or a return to town, counts as a game for
    /// the end ad. For example, with an ad interval of 10 the 10th and 20th resets may show an
    /// interstitial.
    /// </summary>
    void Reset(bool mission) {
        adcontroller.ShowEndAd();
        board.Reset(mission);
    }

    void DeadReset()
    {
        Reset(false);
    }

    void NextLevelReset()
    {
        Reset(false);
    }

    void MissionLevelReset()
    {
        Reset(true);
    }

    /// <summary>
    /// Jumps straight to the given level and rebuilds the board with the mission flag set, clearing
    /// any pending payment first.
    /// </summary>
    public void Mission(int level)
    {        
        currentState = GameState.paused;
        scoreController.Levels = level;
        inventory.NeedToPay = 0;
        Invoke("MissionLevelReset", 0.5f);
        hud.ShowLoading(true);
        soundController.PlayMusic();
    }

    public void NextLevel()
    {
        currentState = GameState.paused;
        scoreController.Levels += 1;
        inventory.NeedToPay = 0;
        Invoke("NextLevelReset", 0.5f);
        hud.ShowLoading(true);
        // Checked before the delayed reset runs, so this is true when leaving town, and every
        // inventory item is identified on the way out.
        if (turnController.IsTown())
        {
            instance.inventory.IdentifyAllItems();
        }
        soundController.PlayMusic();
    }

	/// <summary>
	/// Level 0 is the town; this reuses the normal next-level reset, and also resets the player,
	/// sends the pet away and identifies all items.
	/// </summary>
	public void ReturnToTown() {
        currentState = GameState.paused;
		scoreController.Levels = 0;
		inventory.NeedToPay = 0;
		Invoke("NextLevelReset", 0.5f);
		hud.ShowLoading(true);
		statusController.HideAllStatus();
        player.Reset();
        player.UnsummonPet();
		soundController.PlayMusic();
        inventory.IdentifyAllItems();
	}

    /// <summary>
    /// Writes the player, inventory, board, quest and score state in that order.
    /// </summary>
    public void Save()
    {
        player.Save();
        inventory.Save();
        board.Save();
        quest.Save();
        scoreController.Save();
    }

    public void Quit()
    {
        MyAnalytics.LogClick("Quit");
        Application.Quit();
    }

    /// <summary>
    /// Opens the store page only on Android; other platforms just log the click.
    /// </summary>
    public void Rate()
    {
        MyAnalytics.LogClick("Rate");
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://details?id=com.talvoria.roguelike");
        }
    }

    public void MoreGames()
    {
        MyAnalytics.LogClick("MoreGames");
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://search?q=pub:Talvoria");
        }
    }

    public void PlayerUseItem()
    {
        player.UseItem();
    }

    public void HideLoading()
    {
        hud.ShowLoading(false);
    }

    /// <summary>
    /// Returns to playing after a level transition, but leaves the menu state alone so the overlay
    /// closing does not start play from the title screen.
    /// </summary>
    public void HideLevelOverlay()
    {
        hud.ShowLevelOverlay(false);
        if (currentState != GameState.menu)
            currentState = GameState.playing;
    }

    public void LoadingMoveOut()
    {
        hud.ShowLevelOverlay(true);
    }
}
