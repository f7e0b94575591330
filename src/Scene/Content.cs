/*
 * Builds the game's content tables in code and hangs each one on a new GameObject whose name and
 * tag are the list's name. Build is the only entry point: it creates seven ItemList objects, then
 * MonsterList objects for monsters and pets, an NpcList and a TrapList. Small factories fill the
 * shared defaults. Wrappers such as Ranged, Offer and Gives change and return the same instance,
 * so they nest inline. Each list then patches single entries by index. The static townsfolkModel
 * is shared by every Npc call and is reset at the start of Build.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ItemType = InventoryItem.ItemType;
using Fx = EffectsManager.Effect;
using Move = MonsterList.SpecialMove;

/// <summary>
/// The content lists the designers would fill in the inspector: items by category, monsters,
/// pets, townsfolk and traps. Each list sits on its own tagged object.
/// </summary>
public static class Content
{
    /// <summary>
    /// Each call adds a new set of objects. Nothing here removes objects left by an earlier call,
    /// so more than one object can then carry the same tag.
    /// </summary>
    public static void Build()
    {
        // Cleared so that the first Npc call of this build fetches the townsfolk model again
        // instead of keeping one from an earlier build.
        townsfolkModel = null;
        // Scrolls go under the ItemList tag; the other categories have tags named after them.
        List("ItemList", Scrolls());
        List("WeaponList", Weapons());
        List("ArmorList", Armors());
        List("AccessoryList", Accessories());
        List("MagicBallList", MagicBalls());
        List("MiscItemList", Misc());
        List("EggList", Eggs());

        // The object initializer sets the tag before AddComponent. Monsters and pets both use
        // MonsterList and are told apart only by their object's tag.
        new GameObject("MonsterList") { tag = "MonsterList" }.AddComponent<MonsterList>().monsters = Monsters();
        new GameObject("PetList") { tag = "PetList" }.AddComponent<MonsterList>().monsters = Pets();
        new GameObject("NpcList") { tag = "NpcList" }.AddComponent<NpcList>().npcs = Npcs();
        new GameObject("TrapList") { tag = "TrapList" }.AddComponent<TrapList>().traps = Traps();
    }

    /// <summary>
    /// The tag doubles as the object's name. Unity throws when a tag is assigned that is not
    /// defined in the project's tag settings, so each tag used here must exist there.
    /// </summary>
    static void List(string tag, List<InventoryItem> items)
    {
        GameObject go = new GameObject(tag);
        go.tag = tag;
        go.AddComponent<ItemList>().items = items;
    }

    // ---------------------------------------------------------------- items

    static InventoryItem It(ItemCategory cat, int id, string title, string baseTitle, ItemType type, int value,
        float drop, Fx effect, int price, string desc, params ItemProperty[] props)
    {
        // Fills every field the tables pass in, plus fixed defaults: discovered true, accuracy 1,
        // one charge and a uniqueId of -1.
        InventoryItem item = new InventoryItem();
        item.categoryId = cat;
        item.itemId = id;
        item.title = title;
        item.baseTitle = baseTitle;
        item.type = type;
        item.value = value;
        item.dropChance = drop;
        item.effectType = effect;
        item.basePrice = price;
        item.desc = desc;
        item.itemIcon = SceneUtil.BlankSprite(title);
        // A fresh list built from the params array. It is empty, not null, when no properties are
        // passed, so every item owns its own list.
        item.itemProperties = new List<ItemProperty>(props);
        item.discovered = true;
        item.accuracy = 1f;
        item.charges = 1;
        item.uniqueId = -1;
        return item;
    }

    static InventoryItem Gear(ItemCategory cat, int id, string title, string baseTitle, int value, int maxLevel,
        float accuracy, float drop, int price, string desc, params ItemProperty[] props)
    {
        // Gear is always a targetAttack item with no effect. Only accuracy and maxLevel differ
        // from It, and discovered is turned back to false.
        InventoryItem item = It(cat, id, title, baseTitle, ItemType.targetAttack, value, drop, Fx.none, price, desc, props);
        item.maxLevel = maxLevel;
        item.accuracy = accuracy;
        item.discovered = false;
        return item;
    }

    static List<InventoryItem> Weapons()
    {
        ItemCategory c = ItemCategory.weapon;
        // Gear arguments after the titles run value, maxLevel, accuracy, drop, price. For example,
        // the Dagger has value 1, max level 5, accuracy 1.2, drop 10 and price 60. Ids equal list
        // positions 0 to 8.
        return new List<InventoryItem> {
            Gear(c, 0, "Dagger", "Short Blade", 1, 5, 1.2f, 10, 60, "A plain knife, quick in the hand."),
            Gear(c, 1, "Runed Blade", "Strange Sword", 6, 9, 1f, 2, 900, "Its runes drink the blood of the struck.", ItemProperty.lifeleech),
            Gear(c, 2, "Oak Club", "Heavy Stick", 2, 5, 1f, 10, 80, "A knotted branch. It hurts."),
            Gear(c, 3, "Short Sword", "Sword", 3, 6, 1f, 6, 250, "Reliable steel."),
            Gear(c, 4, "Hand Axe", "Axe", 3, 6, 0.9f, 6, 280, "Its blows can stagger a foe.", ItemProperty.stun),
            Gear(c, 5, "Long Sword", "Long Blade", 4, 7, 1f, 4, 450, "A well balanced blade.", ItemProperty.accuracy),
            Gear(c, 6, "Sun Mace", "Mace", 6, 9, 1f, 2, 850, "Blessed against the restless dead.", ItemProperty.undead),
            Gear(c, 7, "Sky Spear", "Spear", 6, 9, 1.1f, 2, 850, "Long reach for fliers and crawlers.", ItemProperty.antiAir, ItemProperty.bugKiller),
            Gear(c, 8, "Woodcutter's Greataxe", "Great Axe", 7, 9, 0.9f, 2, 950, "Fells trees and men alike.", ItemProperty.plantKiller, ItemProperty.mankiller),
        };
    }

    static List<InventoryItem> Armors()
    {
        ItemCategory c = ItemCategory.armor;
        // Two armours carry opposite hunger properties: the Leather Jerkin doubles hunger speed
        // and the Traveller's Coat halves it.
        return new List<InventoryItem> {
            Gear(c, 0, "Padded Vest", "Soft Armour", 1, 5, 1f, 10, 60, "Quilted cloth, better than nothing."),
            Gear(c, 1, "Leather Jerkin", "Light Armour", 1, 5, 1f, 10, 90, "Stiff and heavy: hunger comes faster.", ItemProperty.doubleHungerSpeed),
            Gear(c, 2, "Ring Mail", "Chain Armour", 2, 6, 1f, 6, 260, "Rings of iron sewn on leather."),
            Gear(c, 3, "Wooden Buckler", "Small Shield", 1, 5, 1f, 10, 70, "A round board with a grip."),
            Gear(c, 4, "Traveller's Coat", "Long Coat", 2, 6, 1f, 6, 280, "Deep pockets keep food fresh.", ItemProperty.halveHungerSpeed),
            Gear(c, 5, "Scale Armour", "Heavy Armour", 4, 8, 1f, 3, 600, "Overlapping plates of steel."),
            Gear(c, 6, "Mirror Plate", "Shining Armour", 4, 8, 1f, 2, 800, "Polished to turn spells aside.", ItemProperty.mirror),
            Gear(c, 7, "Oiled Brigandine", "Studded Armour", 3, 7, 1f, 4, 400, "Never rusts.", ItemProperty.antiRust),
            Gear(c, 8, "Guard's Plate", "Full Armour", 5, 9, 1f, 2, 900, "Fastened tight against thieving hands.", ItemProperty.thiefProtect),
        };
    }

    static List<InventoryItem> Accessories()
    {
        // Accessories pass value 0 and maxLevel 0. Some properties repeat: treasure on ids 2 and
        // 4, accuracy on 5 and 7.
        ItemCategory c = ItemCategory.accessory;
        // An empty base title gets a random one when the item is rolled.
        return new List<InventoryItem> {
            Gear(c, 0, "Ring of Keen Eyes", "", 0, 0, 1f, 3, 400, "Shows hidden traps.", ItemProperty.seeTrap),
            Gear(c, 1, "Lucky Charm", "", 0, 0, 1f, 3, 500, "Better things turn up.", ItemProperty.lucky),
            Gear(c, 2, "Prospector's Band", "", 0, 0, 1f, 3, 500, "More treasure on every floor.", ItemProperty.treasure),
            Gear(c, 3, "Band of Learning", "", 0, 0, 1f, 5, 300, "Every step teaches something.", ItemProperty.expPerTurn),
            Gear(c, 4, "Belt of Plenty", "", 0, 0, 1f, 5, 300, "More treasure on every floor.", ItemProperty.treasure),
            Gear(c, 5, "Hunter's Chain", "", 0, 0, 1f, 4, 100, "Strikes land truer.", ItemProperty.accuracy),
            Gear(c, 6, "Feather Pendant", "", 0, 0, 1f, 3, 450, "Blows slip past.", ItemProperty.evasion),
            Gear(c, 7, "Hawk Ring", "", 0, 0, 1f, 3, 450, "Strikes land truer.", ItemProperty.accuracy),
            Gear(c, 8, "Locket of Guarding", "", 0, 0, 1f, 3, 400, "Thieves find nothing to take.", ItemProperty.thiefProtect),
        };
    }

    static List<InventoryItem> Scrolls()
    {
        ItemCategory c = ItemCategory.scroll;
        // It arguments after the titles run type, value, drop, effect, price. For example, the
        // Scroll of Embers is a targetAttack with value 12, drop 5, the fireball effect and price
        // 200. Ids equal positions 0 to 21.
        List<InventoryItem> list = new List<InventoryItem> {
            It(c, 0, "Scroll of Homecoming", "Scroll", ItemType.teleportHome, 0, 1, Fx.portal, 300, "Carries the reader back to town."),
            It(c, 1, "Scroll of Insight", "Scroll", ItemType.identify, 0, 10, Fx.heal, 60, "Reveals the nature of an item."),
            It(c, 2, "Scroll of Cleansing", "Scroll", ItemType.removeCurse, 0, 8, Fx.heal, 90, "Lifts a curse from an item."),
            It(c, 3, "Scroll of Whetting", "Scroll", ItemType.upgradeWeapon, 0, 6, Fx.levelUp, 150, "Sharpens a weapon."),
            It(c, 4, "Scroll of Plating", "Scroll", ItemType.upgradeArmor, 0, 6, Fx.levelUp, 150, "Strengthens armour."),
            It(c, 5, "Scroll of Mapping", "Scroll", ItemType.revealMap, 0, 8, Fx.magicCircle, 100, "Draws the rooms of this floor."),
            It(c, 6, "Scroll of Snares", "Scroll", ItemType.revealTrap, 0, 6, Fx.magicCircle, 80, "Shows every trap on this floor."),
            It(c, 7, "Scroll of the Hunter", "Scroll", ItemType.revealEnemies, 0, 6, Fx.alert, 80, "Shows every monster on this floor."),
            It(c, 8, "Scroll of Remedy", "Scroll", ItemType.statusHeal, 0, 6, Fx.heal, 120, "Cures every ailment."),
            It(c, 9, "Scroll of Oiling", "Scroll", ItemType.antiRust, 0, 4, Fx.bubbles, 120, "Keeps rust away from gear."),
            It(c, 10, "Scroll of Thirst", "Scroll", ItemType.enchantment, 0, 2, Fx.magicCircle, 400, "Teaches a weapon to drink blood.", ItemProperty.lifeleech),
            It(c, 11, "Scroll of Embers", "Scroll", ItemType.targetAttack, 12, 5, Fx.fireball, 200, "Burns a target.", ItemProperty.normalAttack),
            It(c, 12, "Scroll of Thunder", "Scroll", ItemType.targetAttack, 10, 4, Fx.lightStrike, 250, "Strikes and stuns a target.", ItemProperty.magic),
            It(c, 13, "Scroll of Slumber", "Scroll", ItemType.targetAttack, 8, 5, Fx.sleep, 150, "Puts a target to sleep.", ItemProperty.sleep),
            It(c, 14, "Scroll of Banishing", "Scroll", ItemType.targetAttack, 0, 3, Fx.portal, 300, "Sends a target far away.", ItemProperty.vanish),
            It(c, 15, "Scroll of Sanctity", "Scroll", ItemType.targetAttack, 0, 4, Fx.lightStrike, 250, "Lays the undead to rest.", ItemProperty.undead),
            It(c, 16, "Scroll of Gales", "Scroll", ItemType.targetAttack, 0, 4, Fx.smoke, 200, "Brings fliers down.", ItemProperty.antiAir),
            It(c, 17, "Scroll of Blight", "Scroll", ItemType.targetAttack, 0, 4, Fx.purpleSmoke, 200, "Kills crawling vermin.", ItemProperty.bugKiller),
            It(c, 18, "Scroll of Withering", "Scroll", ItemType.targetAttack, 0, 4, Fx.purpleSmoke, 200, "Kills walking plants.", ItemProperty.plantKiller),
            It(c, 19, "Scroll of Frost", "Scroll", ItemType.targetAttack, 0, 5, Fx.bubbles, 120, "Slows a target.", ItemProperty.slow),
            It(c, 20, "Scroll of Dazing", "Scroll", ItemType.targetAttack, 0, 5, Fx.stunned, 120, "Stuns a target.", ItemProperty.stun),
            It(c, 21, "Scroll of Stillness", "Scroll", ItemType.targetAttack, 0, 5, Fx.sleep, 80, "Costs a target its turn.", ItemProperty.skipTurn),
        };
        // Index 12 is the Scroll of Thunder. It has no parameter for willStun, so the flag is set
        // here by position, and reordering the list would move it to another scroll.
        list[12].willStun = true;
        return list;
    }

    static List<InventoryItem> MagicBalls()
    {
        ItemCategory c = ItemCategory.magicball;
        // An empty base title gets a random staff name when the item is rolled.
        List<InventoryItem> list = new List<InventoryItem> {
            It(c, 0, "Staff of Fire", "", ItemType.swipeAttack, 6, 5, Fx.fireball, 300, "Hurls fire along a line.", ItemProperty.normalAttack),
            It(c, 1, "Staff of Lightning", "", ItemType.swipeAttack, 5, 4, Fx.lightStrike, 350, "Lightning that stuns.", ItemProperty.magic),
            It(c, 2, "Staff of Sleep", "", ItemType.swipeAttack, 6, 4, Fx.sleep, 250, "Sends a foe to sleep.", ItemProperty.sleep),
            It(c, 3, "Staff of Slowness", "", ItemType.swipeAttack, 0, 4, Fx.bubbles, 250, "Slows a foe.", ItemProperty.slow),
            It(c, 4, "Staff of Mending", "", ItemType.swipeAttack, 10, 3, Fx.heal, 300, "Heals whatever it hits.", ItemProperty.heal),
        };
        // Index 1 is the Staff of Lightning, patched by position like the Thunder scroll.
        list[1].willStun = true;
        // Staffs are turned to undiscovered, while scrolls and misc items keep the true set by It.
        foreach (InventoryItem item in list)
        {
            item.discovered = false;
        }
        return list;
    }

    static List<InventoryItem> Misc()
    {
        ItemCategory c = ItemCategory.misc;
        // The Loaf of Bread at id 1 and the Healing Draught at id 4 are the misc ids the NPC table
        // gives or asks for, so these ids must stay put.
        return new List<InventoryItem> {
            It(c, 0, "Gold", "Gold", ItemType.money, 0, 20, Fx.none, 0, "Coins for the shops."),
            It(c, 1, "Loaf of Bread", "Loaf of Bread", ItemType.selfUse, 0, 10, Fx.heal, 40, "Fills the belly.", ItemProperty.normalFood),
            It(c, 2, "Wild Berries", "Wild Berries", ItemType.selfUse, 0, 10, Fx.heal, 15, "A small snack.", ItemProperty.miniFood),
            It(c, 3, "Arrows", "Arrows", ItemType.swipeAttack, 4, 8, Fx.blueArrow, 40, "Equip them, then shoot along a swipe.", ItemProperty.magic),
            It(c, 4, "Healing Draught", "Healing Draught", ItemType.selfUse, 20, 10, Fx.heal, 80, "Restores health.", ItemProperty.heal),
            It(c, 5, "Hearty Stew", "Hearty Stew", ItemType.selfUse, 0, 4, Fx.heal, 90, "A full meal.", ItemProperty.fullFood),
            It(c, 6, "Antidote", "Antidote", ItemType.selfUse, 0, 6, Fx.heal, 50, "Cures poison.", ItemProperty.curePoison),
            It(c, 7, "Eye Salve", "Eye Salve", ItemType.selfUse, 0, 5, Fx.heal, 50, "Cures blindness.", ItemProperty.cureBlind),
        };
    }

    static List<InventoryItem> Eggs()
    {
        // Companion has drop 0. The eggs' values 0, 1 and 2 equal the ids of Beetle, Bat and Drake
        // in Pets.
        ItemCategory c = ItemCategory.eggs;
        // Entry 0 is the template for a hatched pet; its value and unique id are set on hatching.
        return new List<InventoryItem> {
            It(c, 0, "Companion", "Companion", ItemType.summon, 0, 0, Fx.tamed, 100, "A loyal pet. Use it to call it to your side."),
            It(c, 1, "Bug Egg", "Bug Egg", ItemType.summon, 0, 4, Fx.tamed, 200, "Something small stirs inside."),
            It(c, 2, "Bat Egg", "Bat Egg", ItemType.summon, 1, 3, Fx.tamed, 300, "It twitches at night."),
            It(c, 3, "Dragon Egg", "Dragon Egg", ItemType.summon, 2, 1, Fx.tamed, 900, "Warm to the touch."),
        };
    }

    // ---------------------------------------------------------------- units

    static MonsterList.Monster Mon(int id, string name, UnitType type, int hp, int dmg, int exp, int armor,
        int attack, int defense, int sight, Move move)
    {
        // Mon arguments after the name run type, hp, damage, exp, armor, attack, defense, sight,
        // move. For example, the Burrow Rat has 4 hp, 1 damage, 4 exp, armour 1, attack 3, defense
        // 2 and sight 5.
        MonsterList.Monster m = new MonsterList.Monster();
        m.id = id;
        m.name = name;
        m.unitType = type;
        m.hp = hp;
        m.damage = dmg;
        m.exp = exp;
        m.armor = armor;
        m.attackSkill = attack;
        m.defenseSkill = defense;
        m.sightRange = sight;
        m.specialMove = move;
        // The prefab is requested under "Model " plus the name, so renaming a monster changes
        // which model is asked for.
        m.prefab = Prefabs.Model("Model " + name);
        // Melee monsters keep blueArrow as their range effect; Ranged replaces it.
        m.rangeEffectType = Fx.blueArrow;
        // Only AIR units fly: Cave Bat, Dusk Owl, Storm Wyvern and the Bat pet.
        m.canFly = type == UnitType.AIR;
        return m;
    }

    static MonsterList.Monster Ranged(MonsterList.Monster m, int range, Fx effect)
    {
        // Changes and returns the same instance, so it can wrap a Mon call inline; for example,
        // the Bog Witch gets range 6 and a fireball.
        m.rangeAttack = true;
        m.range = range;
        m.rangeEffectType = effect;
        return m;
    }

    static MonsterList.Monster[] Monsters()
    {
        // Each list index equals the monster's id, 0 to 17.
        MonsterList.Monster[] list = {
            Mon(0, "Burrow Rat", UnitType.NONE, 4, 1, 4, 1, 3, 2, 5, Move.ROT),
            Mon(1, "Moss Slime", UnitType.PLANT, 6, 1, 5, 1, 2, 1, 4, Move.SLOW),
            Mon(2, "Cave Bat", UnitType.AIR, 3, 1, 4, 0, 4, 3, 6, Move.NONE),
            Mon(3, "Sneak Goblin", UnitType.HUMAN, 8, 2, 8, 1, 5, 3, 6, Move.STEAL),
            Mon(4, "Bone Walker", UnitType.UNDEAD, 10, 2, 9, 2, 5, 2, 5, Move.CRIT),
            Ranged(Mon(5, "Thorn Archer", UnitType.PLANT, 7, 2, 9, 1, 5, 2, 6, Move.BIND), 5, Fx.blueArrow),
            Mon(6, "Giant Beetle", UnitType.BUG, 14, 3, 12, 3, 6, 3, 5, Move.HEAVY),
            Mon(7, "Rust Mite", UnitType.BUG, 9, 2, 11, 1, 6, 4, 5, Move.RUST),
            Ranged(Mon(8, "Bog Witch", UnitType.HUMAN, 10, 3, 14, 1, 7, 4, 7, Move.CURSE), 6, Fx.fireball),
            Mon(9, "Ghoul", UnitType.UNDEAD, 16, 3, 15, 2, 7, 3, 5, Move.POISON),
            Mon(10, "Dusk Owl", UnitType.AIR, 10, 3, 14, 1, 8, 6, 7, Move.BLIND),
            Mon(11, "Hill Ogre", UnitType.HUMAN, 24, 5, 22, 3, 8, 3, 5, Move.PUSH),
            Ranged(Mon(12, "Spore Lord", UnitType.PLANT, 20, 4, 20, 2, 8, 4, 6, Move.CONFUSE), 5, Fx.purpleSmoke),
            Mon(13, "Grave Knight", UnitType.UNDEAD, 28, 5, 25, 4, 9, 5, 5, Move.UNEQUIP),
            Ranged(Mon(14, "Storm Wyvern", UnitType.AIR, 30, 6, 30, 3, 10, 6, 7, Move.CRIT), 6, Fx.lightStrike),
            Mon(15, "Hive Queen", UnitType.BUG, 32, 6, 32, 4, 10, 5, 6, Move.POISON),
            Mon(16, "Shadow Cutpurse", UnitType.HUMAN, 26, 6, 30, 3, 11, 7, 7, Move.STEAL),
            Mon(17, "Gilded Peddler", UnitType.NONE, 15, 2, 60, 2, 8, 8, 6, Move.ADVERT),
        };
        // Patches by index, which must match the ids above: 3 is Sneak Goblin, 16 Shadow Cutpurse,
        // 11 Hill Ogre, 2 Cave Bat, 6 Giant Beetle and 13 Grave Knight.
        list[3].unitSkill = UnitSkill.THIEF;
        list[16].unitSkill = UnitSkill.THIEF;
        list[3].canThrowItem = true;
        list[11].canThrowItem = true;
        list[2].movesPerTurn = 2;
        list[6].turnsToMove = 2;
        list[13].canBeStunned = false;
        return list;
    }

    static MonsterList.Monster[] Pets()
    {
        // Pets give 0 exp, and their names request models such as "Model Beetle", apart from the
        // monsters' "Model Giant Beetle". The Drake's type is NONE, so it cannot fly.
        return new MonsterList.Monster[] {
            Mon(0, "Beetle", UnitType.BUG, 12, 2, 0, 2, 6, 3, 6, Move.NONE),
            Mon(1, "Bat", UnitType.AIR, 10, 2, 0, 1, 7, 5, 7, Move.NONE),
            Mon(2, "Drake", UnitType.NONE, 20, 4, 0, 3, 8, 4, 7, Move.NONE),
        };
    }

    /// <summary>
    /// Shared by every Npc call between the resets in Build.
    /// </summary>
    static GameObject townsfolkModel;

    /// <summary>
    /// Sets the stats every townsperson shares: 60 hp, 4 damage, 5 exp and so on. The offer text
    /// stays empty and both item ids stay at -1 until Offer, Gives or a patch in Npcs changes them.
    /// </summary>
    static NpcList.TheNpc Npc(string name, NpcType type, params string[] speech)
    {
        NpcList.TheNpc n = new NpcList.TheNpc();
        n.name = name;
        n.type = type;
        // One model for all townsfolk: a pooled NPC can still hold the model of the NPC it was
        // before (see Npc.Init), and releasing it needs a pool that exists.
        if (townsfolkModel == null)
        {
            townsfolkModel = Prefabs.Model("Model Townsfolk");
        }
        n.prefab = townsfolkModel;
        n.hp = 60;
        n.damage = 4;
        n.exp = 5;
        n.movesPerTurn = 1;
        n.turnsToMove = 1;
        n.armor = 2;
        n.attackSkill = 8;
        n.defenseSkill = 6;
        n.canBeAttacked = true;
        n.speech = speech;
        n.doneSpeech = "Good luck down there.";
        n.callbackText = string.Empty;
        n.callbackFreeText = string.Empty;
        n.callbackYes = "Yes";
        n.callbackNo = "No";
        n.giveItemId = -1;
        n.wantItemId = -1;
        return n;
    }

    /// <summary>
    /// Cost and free text default to 0 and empty. Smith Hilda passes 300 and a free line, and
    /// Sister Elin passes 200.
    /// </summary>
    static NpcList.TheNpc Offer(NpcList.TheNpc n, string text, string yes, string no, int cost = 0, string freeText = "")
    {
        n.callbackText = text;
        n.callbackYes = yes;
        n.callbackNo = no;
        // callbackCost is set only here; Npc leaves it at its default.
        n.callbackCost = cost;
        n.callbackFreeText = freeText;
        return n;
    }

    /// <summary>
    /// Only the item to give is set. Old Marta gets misc 4, the Healing Draught, and the Bard gets
    /// scroll 0, the Scroll of Homecoming. Wanted items are patched directly instead.
    /// </summary>
    static NpcList.TheNpc Gives(NpcList.TheNpc n, ItemCategory cat, int id)
    {
        n.giveItemCategory = cat;
        n.giveItemId = id;
        return n;
    }

    static NpcList.TheNpc[] Npcs()
    {
        // The numbered comments give each NPC's index, which the patches below rely on.
        NpcList.TheNpc[] list = {
            // 0: town square, hands out a potion once.
            Gives(Npc("Old Marta", NpcType.ITEMGIVER, "Going down into the valley?", "Take this, you will need it more than me."), ItemCategory.misc, 4),
            // 1: inside the storage house.
            Npc("Dozing Porter", NpcType.NONE, "Zzz...", "Hm? The keeper is at the door."),
            // 2: the gambling hall.
            Offer(Npc("Lucky Tomas", NpcType.GAMBLE, "Feeling lucky today?"), "Spin the wheel and take what it gives!", "Spin", "Later"),
            // 3: shopkeeper in the dungeon shops and the outposts.
            Offer(Npc("Shopkeeper Brannoc", NpcType.MERCHANT, "Welcome! Take what you like, pay on the way out."), "", "Pay", "Not yet"),
            // 4: wanders floors 6 and 12.
            Offer(Npc("Wandering Mystic", NpcType.TELEPORT, "These halls are no place to linger."), "Shall I send you back to town?", "Please", "No"),
            // 5: upgrades a weapon; free when met in the dungeon.
            Offer(Npc("Smith Hilda", NpcType.BLACKSMITH, "Steel needs care, like people."), "I can sharpen a weapon for 300 coins.", "Sharpen", "No", 300, "You look like you need help. I'll sharpen one for free."),
            // 6: at the outposts.
            Offer(Npc("Waystone Keeper", NpcType.TELEPORT, "The waystone still hums."), "The stone can carry you back to town. Go?", "Go", "Stay"),
            // 7: lifts curses; free when met in the dungeon.
            Offer(Npc("Sister Elin", NpcType.REMOVECURSE, "I feel a dark weight on you."), "I can lift a curse for 200 coins.", "Lift it", "No", 200, "Let me lift a curse for you, no charge."),
            // 8: guards the hatchery door until given bread.
            Npc("Hungry Guard", NpcType.NONE, "Nobody goes into the hatchery.", "...unless they bring me a loaf of bread. I'm starving."),
            // 9: keeps the storage chest, at the storage house door.
            Npc("Keeper Osric", NpcType.STORAGE, "Your chest is safe with me.", "Let's see what you want to leave."),
            // 10: the rescue board.
            Offer(Npc("Herald Pim", NpcType.RESCUE, "Adventurers fall every day. Some can still be saved."), "Do you want to see the rescue board?", "Show me", "Later"),
            // 11: gives a reward after a video.
            Gives(Offer(Npc("Traveling Bard", NpcType.ITEMREWARD, "Would you hear a short tale?"), "Listen to my tale and I'll give you a scroll.", "Listen", "No"), ItemCategory.scroll, 0),
            // 12: on floor 1, hands out bread.
            Gives(Npc("Lost Scout", NpcType.ITEMGIVER, "I got lost. Here, I won't need this.", "The stairs are always far from where you arrive."), ItemCategory.misc, 1),
            // 13: gives the hero a name.
            Offer(Npc("Town Scribe", NpcType.NAME, "Every hero needs a name for the chronicle."), "Shall I write your name down?", "Yes", "No"),
            // 14: asks for a rating, once.
            Offer(Npc("Busy Critic", NpcType.RATE, "Do you like our little town?"), "Would you rate us? I'll give you 3 gems.", "Rate", "No"),
            // 15: chatter.
            Npc("Village Child", NpcType.NONE, "Have you seen a dragon egg?", "Monsters come back every while!", "Bats fly over walls, I heard."),
        };
        // Entries 1 and 15 set randomSpeech on top of their speech lines.
        list[1].randomSpeech = true;
        list[15].randomSpeech = true;
        // The Hungry Guard wants misc id 1, the Loaf of Bread, under quest 1. The Busy Critic
        // holds quest 2 with no wanted item.
        list[8].questId = 1;
        list[8].wantCat = ItemCategory.misc;
        list[8].wantItemId = 1;
        list[8].doneSpeech = "Thank you! I'll step aside once I've eaten.";
        list[14].questId = 2;
        list[14].doneSpeech = "Thanks for the kind words!";
        // Only the shopkeeper, the guard and the critic get a doneSpeech other than the default
        // set in Npc.
        list[3].doneSpeech = "Come back any time.";
        return list;
    }

    // ---------------------------------------------------------------- traps

    static TrapList.TheTrap[] Traps()
    {
        // Enum.GetValues lists the values in numeric order.
        Array types = Enum.GetValues(typeof(TrapType));
        TrapList.TheTrap[] traps = new TrapList.TheTrap[types.Length];
        foreach (TrapType type in types)
        {
            TrapList.TheTrap trap = new TrapList.TheTrap();
            trap.type = type;
            // The icon text is the enum name plus " Trap", such as "Haste Trap".
            trap.icon = SceneUtil.BlankSprite(type + " Trap");
            trap.effectType = TrapEffect(type);
            // Filling by (int)type needs TrapType values to run 0, 1, 2 and so on with no gaps; a
            // gap or a negative value would index outside the array.
            traps[(int)type] = trap;
        }
        return traps;
    }

    /// <summary>
    /// Several traps share an effect: Curse and Poison both use poison, Hunger and Rust both use
    /// purpleSmoke, and any value not listed falls through to alert.
    /// </summary>
    static Fx TrapEffect(TrapType type)
    {
        switch (type)
        {
            case TrapType.Haste: return Fx.haste;
            case TrapType.Hunger: return Fx.purpleSmoke;
            case TrapType.Portal: return Fx.portal;
            case TrapType.Sleep: return Fx.sleep;
            case TrapType.Slow: return Fx.bubbles;
            case TrapType.Teleport: return Fx.magicCircle;
            case TrapType.Hunt: return Fx.alert;
            case TrapType.Curse: return Fx.poison;
            case TrapType.Poison: return Fx.poison;
            case TrapType.Rust: return Fx.purpleSmoke;
            case TrapType.Disarm: return Fx.smoke;
            default: return Fx.alert;
        }
    }
}
