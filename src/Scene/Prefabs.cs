/*
 * Builds every prefab in code and keeps each one in a static field that Hud.Build and the scripts
 * read afterwards. Build runs in a fixed order: the flying shot comes first because each unit
 * prefab receives it as its range attack. The status, gem item and gem pack prefabs must exist
 * before Hud.Build reads them. Helpers add children in a fixed order, because scripts reach them
 * by sibling index. Effects uses reflection to fill an array of EffectsManager's non-public nested
 * entry type, and Build ends by creating two pools that are looked up only by id.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneUtil;

/// <summary>
/// The prefabs (assets) the scripts instantiate or pool, each with exactly the children the
/// scripts reach by index.
/// </summary>
public static class Prefabs
{
    public static GameObject player, enemy, npc, pet, item, exit, trap, eggHatcher, tile, wall;
    public static GameObject damageText, logText, flyingShot, questItem, inventoryGrid, storageGrid;
    public static GameObject statusIcon, gemItemSlot, gemPack, guiAnim;
    /// <summary>
    /// Its entries are instances of a non-public nested type, which is why the field is a plain
    /// Array.
    /// </summary>
    public static Array effects;

    /// <summary>
    /// An effect's pool id is this base plus the effect's enum value, so an effect with value 3
    /// gets 7003.
    /// </summary>
    public const int kEffectPoolBase = 7000;

    public static void Build()
    {
        // Built first, because Unit<T> hands flyingShot to every unit; built later, each unit
        // would get null.
        flyingShot = Host.NewPrefab("FlyingShot");
        SpriteChild(flyingShot, "Sprite");
        flyingShot.AddComponent<Weapon>();

        // Unit<Player> already adds four children (sprite, shadow, minimap, emoji), so the model
        // lands at index 4.
        player = Unit<Player>("Hero");
        // Child 4: the hero's model, with the hands that show the weapon and the shield.
        GameObject model = Child(player, "Model");
        FillModel(model, true);
        player.AddComponent<ShadowCal>();
        player.AddComponent<InputManager>();

        enemy = Unit<Enemy>("Enemy");
        npc = Unit<Npc>("Npc");
        pet = Unit<Pet>("Pet");

        // TileObject adds children 0 and 1, so the money text is child 2 and the shadow is child
        // 3.
        item = TileObject<Item>("Item");
        TextMesh money = Child<TextMesh>(item, "MoneyValue");
        // The money label starts blank.
        money.text = string.Empty;
        SpriteChild(item, "Shadow");

        exit = TileObject<Exit>("Exit");
        trap = TileObject<Trap>("Trap");

        eggHatcher = TileObject<EggHatcher>("EggHatcher");
        // Timer (child 2) and egg (child 3) show only while an egg is in the hatcher.
        Child<TextMeshPro>(eggHatcher, "Timer").gameObject.SetActive(false);
        SpriteChild(eggHatcher, "Egg").gameObject.SetActive(false);

        // The root holds the sprite renderer, and its children are 0 Minimap, 1 Fog and 2 Roof.
        tile = Host.NewPrefab("Tile");
        tile.AddComponent<SpriteRenderer>();
        SpriteChild(tile, "Minimap");
        SpriteChild(tile, "Fog");
        SpriteChild(tile, "Roof");
        Tile tileScript = tile.AddComponent<Tile>();
        // Six blank sprites named "Floor 0" to "Floor 5" fill the tiles field.
        Sprite[] tileSprites = new Sprite[6];
        for (int i = 0; i < tileSprites.Length; i++)
        {
            tileSprites[i] = BlankSprite("Floor " + i);
        }
        Set(tileScript, "tiles", tileSprites);

        // Walls use the same layout as tiles, with six blank sprites named "Wall 0" to "Wall 5".
        wall = Host.NewPrefab("Wall");
        wall.AddComponent<SpriteRenderer>();
        SpriteChild(wall, "Minimap");
        SpriteChild(wall, "Fog");
        SpriteChild(wall, "Roof");
        Wall wallScript = wall.AddComponent<Wall>();
        Sprite[] wallSprites = new Sprite[6];
        for (int i = 0; i < wallSprites.Length; i++)
        {
            wallSprites[i] = BlankSprite("Wall " + i);
        }
        Set(wallScript, "tiles", wallSprites);

        damageText = Host.NewPrefab("DamageText");
        damageText.AddComponent<TextMeshPro>();
        // Uses the same TextMeshPro and TextMeshFloatGone pair as a unit's emoji child.
        damageText.AddComponent<TextMeshFloatGone>();

        logText = Host.NewPrefab("LogText");
        logText.AddComponent<TextMeshProUGUI>();

        questItem = QuestItemPrefab();
        inventoryGrid = SlotGrid("InventoryGrid");
        storageGrid = SlotGrid("StorageGrid");
        statusIcon = StatusPrefab();
        gemItemSlot = GemItemPrefab();
        gemPack = GemPackPrefab();

        guiAnim = Host.NewPrefab("GUIAnimSystem");
        guiAnim.AddComponent<GUIAnimSystem>();

        effects = Effects();

        // Pools the scripts fetch by id without handing over a prefab.
        FastPoolManager.GetPool(Definitions.kLogTextPoolId, logText, true);
        // Creating the pools here with their prefabs lets later lookups by id find them.
        FastPoolManager.GetPool(8991, questItem, true);
    }

    /// <summary>A model prefab for a monster, pet or townsperson (pooled by prefab).</summary>
    public static GameObject Model(string name, bool knight = false)
    {
        GameObject model = Host.NewPrefab(name);
        // The plain kind (knight false) gets only an Animator and one body sprite.
        FillModel(model, knight);
        return model;
    }

    // Child 0 is the body ("Knight" for the armed kind); the armed kind has its rig at child 7 with the
    // hands at 7/2/0/0/2/0/0 (right, child 0 = weapon) and 7/2/0/0/0/0/0 (left, child 0 = shield).
    static void FillModel(GameObject model, bool knight)
    {
        model.AddComponent<Animator>();
        SpriteChild(model, knight ? "Knight" : "Body");
        if (!knight)
        {
            return;
        }
        // Six parts after the body fill indices 1 to 6, which puts the rig at index 7; adding or
        // removing a part would shift it.
        string[] parts = { "Head", "Hair", "Cloak", "Belt", "Boots", "Gloves" };
        foreach (string part in parts)
        {
            Child(model, part);
        }
        GameObject rig = Child(model, "Rig");
        // Root and Pelvis come before Hips, which puts Hips at index 2 under the rig.
        Child(rig, "Root");
        Child(rig, "Pelvis");
        GameObject hips = Child(rig, "Hips");
        GameObject spine = Child(hips, "Spine");
        GameObject chest = Child(spine, "Chest");
        GameObject leftHand = Child(Child(Child(chest, "ShoulderL"), "ArmL"), "HandL");
        // Neck is created between the two shoulders, so ShoulderL is chest child 0 and ShoulderR
        // is child 2. The right-hand path 7/2/0/0/2/0/0 is therefore rig, Hips, Spine, Chest,
        // ShoulderR, ArmR, HandR.
        Child(chest, "Neck");
        GameObject rightHand = Child(Child(Child(chest, "ShoulderR"), "ArmR"), "HandR");
        // Shield and weapon each become child 0 of their hand and start hidden.
        SpriteChild(leftHand, "Shield").gameObject.SetActive(false);
        SpriteChild(rightHand, "WeaponInHand").gameObject.SetActive(false);
    }

    // Children: 0 sprite, 1 shadow, 2 minimap, 3 emoji.
    static GameObject Unit<T>(string name) where T : Unit
    {
        GameObject root = Host.NewPrefab(name);
        // Each unit gets a BoxCollider2D on its root, and the sprite child gets its own Animator.
        root.AddComponent<BoxCollider2D>();
        SpriteChild(root, "Sprite").gameObject.AddComponent<Animator>();
        SpriteChild(root, "Shadow");
        SpriteChild(root, "Minimap");
        GameObject emoji = Child(root, "Emoji");
        emoji.AddComponent<TextMeshPro>();
        emoji.AddComponent<TextMeshFloatGone>();
        T unit = root.AddComponent<T>();
        // The unit component is added last, after the child layout, and receives the flying shot
        // built at the start of Build.
        Set(unit, "rangeAttackPrefab", flyingShot);
        return root;
    }

    // Children: 0 sprite, 1 minimap (more are added by the caller).
    static GameObject TileObject<T>(string name) where T : TileObject
    {
        GameObject root = Host.NewPrefab(name);
        root.AddComponent<BoxCollider2D>();
        SpriteChild(root, "Sprite");
        SpriteChild(root, "Minimap");
        // The caller's component type is added after the two children, so callers append children
        // from index 2 on.
        root.AddComponent<T>();
        return root;
    }

    static GameObject QuestItemPrefab()
    {
        GameObject root = Host.NewPrefab("QuestItem");
        root.AddComponent<Image>();
        QuestItem quest = root.AddComponent<QuestItem>();
        Set(quest, "field", Label(root, "QuestText"));
        Button accept = MakeButton(root, "AcceptQuest", "RESCUE", quest.AcceptQuest);
        // The RESCUE button is named by ButtonNamer with the "Quest_" prefix.
        accept.gameObject.AddComponent<ButtonNamer>().Setup("Quest_", true);
        return root;
    }

    // 20 slots, each a direct child (a slot's sibling index is its inventory index).
    static GameObject SlotGrid(string name)
    {
        GameObject root = Host.NewPrefab(name);
        // Slot i is named "InventorySlot_i" and created in index order, so slot 5, for example, is
        // sibling 5.
        for (int i = 0; i < Definitions.kMaxInventorySlots; i++)
        {
            GameObject slot = Child(root, "InventorySlot_" + i);
            Image background = slot.AddComponent<Image>();
            Button button = slot.AddComponent<Button>();
            InventorySlotItem slotItem = slot.AddComponent<InventorySlotItem>();
            Set(slotItem, "slotImage", background);
            Set(slotItem, "slotItem", ImageChild(slot, "ItemIcon"));
            Set(slotItem, "equipped", ImageChild(slot, "Equipped"));
            Set(slotItem, "itemLevel", Label(slot, "ItemLevel"));
            Set(slotItem, "cost", Label(slot, "Cost"));
            // Each slot's button calls SelectItem on that same slot's InventorySlotItem.
            button.onClick.AddPersistentListener(slotItem.SelectItem);
        }
        return root;
    }

    // Children: 0 icon, 1 turns left (the first label), 2 status name.
    static GameObject StatusPrefab()
    {
        GameObject root = Host.NewPrefab("Status");
        root.AddComponent<Image>();
        ImageChild(root, "StatusIcon");
        // StatusTurns is created before StatusName, so it is the first label in the prefab.
        Label(root, "StatusTurns");
        Label(root, "StatusName");
        return root;
    }

    static GameObject GemItemPrefab()
    {
        GameObject root = Host.NewPrefab("GemItem");
        root.AddComponent<Image>();
        Button button = root.AddComponent<Button>();
        IAPItemSlot slot = root.AddComponent<IAPItemSlot>();
        slot.image = ImageChild(root, "Icon");
        slot.title = Label(root, "Title");
        slot.desc = Label(root, "Desc");
        slot.costt = Label(root, "Cost");
        // Clicking anywhere on the slot calls Buy, and ButtonNamer is set up with the "GemItem_"
        // prefix.
        button.onClick.AddPersistentListener(slot.Buy);
        root.AddComponent<ButtonNamer>().Setup("GemItem_", false);
        return root;
    }

    static GameObject GemPackPrefab()
    {
        GameObject root = Host.NewPrefab("GemPack");
        root.AddComponent<Image>();
        Button button = root.AddComponent<Button>();
        IAPSlot slot = root.AddComponent<IAPSlot>();
        slot.title = Label(root, "Title");
        slot.value = Label(root, "Value");
        slot.price = Label(root, "Price");
        // Clicking a pack calls Purchase, and ButtonNamer is set up with the "GemPack_" prefix.
        button.onClick.AddPersistentListener(slot.Purchase);
        root.AddComponent<ButtonNamer>().Setup("GemPack_", false);
        return root;
    }

    // One entry per effect after none, in enum order, each with its own pool id.
    static Array Effects()
    {
        // The nested entry type is non-public, so it is found by name and created by reflection;
        // Activator's true argument allows its non-public constructor.
        Type entryType = typeof(EffectsManager).GetNestedType("Effects", System.Reflection.BindingFlags.NonPublic);
        Array values = Enum.GetValues(typeof(EffectsManager.Effect));
        // One slot fewer than the enum has values, because the none value gets no entry.
        Array entries = Array.CreateInstance(entryType, values.Length - 1);
        foreach (EffectsManager.Effect effect in values)
        {
            if (effect == EffectsManager.Effect.none)
            {
                continue;
            }
            GameObject prefab = Host.NewPrefab("Effect " + effect);
            prefab.AddComponent<SpriteRenderer>().sprite = BlankSprite(effect.ToString());
            object entry = Activator.CreateInstance(entryType, true);
            Set(entry, "prefab", prefab);
            Set(entry, "poolID", kEffectPoolBase + (int)effect);
            // An entry's index is its enum value minus one, so the effect with value 1 fills slot
            // 0 with pool id 7001.
            entries.SetValue(entry, (int)effect - 1);
        }
        return entries;
    }
}
