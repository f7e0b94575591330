/*
 * Describes one item's data and rules. Master lists hold these records as templates, and play
 * works on copies made by the cloning constructor, which also reads the icon from the matching
 * list through GetList. RollItem randomizes a fresh copy: the money amount, level, curse, charges
 * and an unidentified name. The predicates read categoryId, type or the itemProperties list.
 * Derived values such as Price, Title, FoodValue and AccuracyFactor are computed on every read,
 * with cursed flipping signs and discovered hiding the level, real title and description.
 * UseItemOnCurrentItem applies a consumable item to another item.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class InventoryItem
{
    /// <summary>
    /// Selects which master list GetList returns. Together with itemId it picks the template that
    /// the cloning constructor reads the icon from.
    /// </summary>
    [Header("This determines what the item is")]
    public ItemCategory categoryId;

    //normally set by inventory
    public Sprite itemIcon;
    [Header("Remember to change this")]
    public int itemId = -1;

    //What type of item is this
    public ItemType type;

    //how much does this item do(amount of hp it heals, damage etc.)
    public int value;

    public float dropChance;
    public EffectsManager.Effect effectType;
    public bool willStun;

    //discription of the item
    [Header("If checked, item will be consumed on use click")]
    public string desc = string.Empty;
    public string title = string.Empty;
    public string baseTitle = string.Empty;

    /// <summary>
    /// Rolled to 1..7 for magic balls and arrows and set to 1 for everything else. The slot shows
    /// it for discovered magic balls and arrows, and it scales the Price of magic balls.
    /// </summary>
    public int charges;

    [Header("Equipment stuff")]
    public int level;
    public int maxLevel;
    [Header("set this to 1. if 0, attack skill will be 0")]
    public float accuracy;
    /// <summary>
    /// Negates Value and FoodValue, and turns an upgrade scroll into a downgrade. While the item is
    /// equipped it also blocks Droppable.
    /// </summary>
    public bool cursed;

    [Header("DONT SET")]
    public bool equipped;
    [Header("Does it start off discovered?")]
    public bool discovered;
    [Header("False by default.  this flag is used for shopping")]
    public bool needPay;
    [Header("This is also used for magic balls, nothing means attack, anything else should be defined")]
    public List<ItemProperty> itemProperties = new List<ItemProperty>();

    public int basePrice = 1;
    /// <summary>
    /// An egg with a value of zero or more vanishes when a throw ends instead of landing.
    /// </summary>
    public int uniqueId;

    /// <summary>
    /// IsUseOnSelf and UseOnItem sort these types into self-targeted and item-targeted uses. Types
    /// such as the attacks, money, nextLevel and roomBlast match neither.
    /// </summary>
    public enum ItemType { targetAttack, swipeAttack, money, identify, removeCurse, upgradeArmor, upgradeWeapon, selfUse, revealMap, revealTrap, nextLevel, revealEnemies, antiRust, roomBlast, teleportHome, summon, statusHeal, enchantment };

    public InventoryItem() { }

    /// <summary>
    /// Builds a copy of a template. itemProperties gets a new list, so adding properties later
    /// leaves the template's list unchanged.
    /// </summary>
    public InventoryItem(InventoryItem toClone)
    {
        categoryId = toClone.categoryId;
        itemId = toClone.itemId;
        type = toClone.type;
        value = toClone.value;
        desc = toClone.desc;
        effectType = toClone.effectType;
        title = toClone.title;
        baseTitle = toClone.baseTitle;
        willStun = toClone.willStun;
        level = toClone.level;
        maxLevel = toClone.maxLevel;
        cursed = toClone.cursed;
        equipped = toClone.equipped;
        discovered = toClone.discovered;
        itemProperties = new List<ItemProperty>(toClone.itemProperties);
        charges = toClone.charges;
        accuracy = toClone.accuracy;
        needPay = toClone.needPay;
        basePrice = toClone.basePrice;
        uniqueId = toClone.uniqueId;

        // A none category has no list to look in, so the icon stays unset. Otherwise itemId must
        // be a valid index into that list.
        if (categoryId != ItemCategory.none)
        {
            itemIcon = GetList(categoryId)[itemId].itemIcon;
        }
    }

    /// <summary>
    /// Maps a category to the master list held by the game controller. none, or any category
    /// without a branch, yields null, so callers must not index the result for it.
    /// </summary>
    public static List<InventoryItem> GetList(ItemCategory category)
    {
        if (category == ItemCategory.weapon)
        {
            return GameController.instance.weaponList.items;
        }
        else if (category == ItemCategory.scroll)
        {
            return GameController.instance.itemList.items;
        }
        else if (category == ItemCategory.armor)
        {
            return GameController.instance.armorList.items;
        }
        else if (category == ItemCategory.accessory)
        {
            return GameController.instance.accessoryList.items;
        }
        else if (category == ItemCategory.magicball)
        {
            return GameController.instance.magicBallList.items;
        }
        else if (category == ItemCategory.misc)
        {
            return GameController.instance.miscItemList.items;
        }
        else if (category == ItemCategory.eggs)
        {
            return GameController.instance.eggList.items;
        }
        return null;
    }

    /// <summary>
    /// Randomizes a freshly cloned item. Money always gets a new amount. Level, curse and charges
    /// are rolled only when newItem is true, so items restored with known values keep them. A name
    /// is generated only when the template left baseTitle empty.
    /// </summary>
    public void RollItem(bool newItem)
    {
        if (IsMoney())
        {
            GenerateMoneyValue();
        }
        if (newItem)
        {
            GenerateLevel();
            GenerateCursed();
            GenerateCharges();
        }

        if (baseTitle == string.Empty)
            GenerateRandomTitle();
    }

    public bool Damage()
    {
        return (itemProperties.Contains(ItemProperty.normalAttack) || itemProperties.Contains(ItemProperty.magic));
    }

    public bool Heal()
    {
        return (itemProperties.Contains(ItemProperty.heal));
    }

    public bool IsMoney()
    {
        return type == ItemType.money;
    }

    public void GenerateMoneyValue(int floor = 1)
    {
        // Integer Random.Range excludes its upper bound, so the amount runs from 200 to 799.
        value = UnityEngine.Random.Range(200, 800);
    }

    /// <summary>
    /// Duplicates are skipped, so itemProperties behaves as a set.
    /// </summary>
    public void AddProperty(ItemProperty prop)
    {
        if (!itemProperties.Contains(prop))
        {
            itemProperties.Add(prop);
        }
    }

    public bool IsEquipable()
    {
        return categoryId == ItemCategory.weapon || categoryId == ItemCategory.armor || categoryId == ItemCategory.accessory || IsArrow();
    }

    private void GenerateLevel()
    {
        // Only weapons and armor vary in level; every other category is fixed at 0.
        if (IsWeapon() || IsArmor())
        {
            float r = UnityEngine.Random.value;
            // The thresholds are tested in order as cumulative bands. Each level gets a share only
            // if kLevel0Chance, kLevel1Chance, kLevel2Chance and kLevelM1Chance rise in that
            // order. A roll above all of them gives -2.
            if (r <= Definitions.kLevel0Chance)
            {
                level = 0;
            }
            else if (r <= Definitions.kLevel1Chance)
            {
                level = 1;
            }
            else if (r <= Definitions.kLevel2Chance)
            {
                level = 2;
            }
            else if (r <= Definitions.kLevelM1Chance)
            {
                level = -1;
            }
            else
            {
                level = -2;
            }
        }
        else
        {
            level = 0;
        }
    }

    private void GenerateCursed()
    {
        cursed = UnityEngine.Random.value < Definitions.kCursedItemRate;
    }

    private void GenerateCharges()
    {
        charges = 1;
        if (IsMagicBall() || IsArrow())
        { 
            // Integer Range excludes 8, so these items hold 1 to 7 charges.
            charges = UnityEngine.Random.Range(1, 8);
        }
    }

    public void GenerateRandomTitle()
    {
        // Magic balls and accessories get a random baseTitle, which is shown until the item is
        // discovered. Eggs instead get a random title and keep their baseTitle.
        if (IsMagicBall())
        {
            baseTitle = "Staff of " + Definitions.GetRandomWord();
        }
        else if (IsAccessory())
        {
            baseTitle = Definitions.GetRandomWord() + " Bangle";
        }
        else if (IsEgg())
        {
            title = Definitions.GetRandomWord() + " Egg";
        }
    }

    public bool IsUseOnSelf()
    {
        return type == ItemType.selfUse || type == ItemType.revealMap || type == ItemType.revealTrap || type == ItemType.revealEnemies
            || type == ItemType.teleportHome || type == ItemType.summon || type == ItemType.statusHeal;
    }

    public bool SkipTurn()
    {
        return (itemProperties.Contains(ItemProperty.skipTurn));
    }

    public bool Stun()
    {
        return itemProperties.Contains(ItemProperty.stun);
    }

    public bool Sleep()
    {
        return itemProperties.Contains(ItemProperty.sleep);
    }

    public bool Slows()
    {
        return itemProperties.Contains(ItemProperty.slow);
    }

    public bool NextLevel()
    {
        return itemProperties.Contains(ItemProperty.vanish);
    }

    public bool SwipeAttack()
    {
        return (type == ItemType.swipeAttack);
    }

    public bool IsAccessory()
    {
        return categoryId == ItemCategory.accessory;
    }

    public bool IsWeapon()
    {
        return categoryId == ItemCategory.weapon;
    }

    public bool IsArmor()
    {
        return categoryId == ItemCategory.armor;
    }

    public bool IsScroll()
    {
        return categoryId == ItemCategory.scroll;
    }

    public bool IsMagicBall()
    {
        return categoryId == ItemCategory.magicball;
    }

    public bool IsArrow()
    {
        // An arrow is a misc item carrying the magic property. That also makes it equipable, and
        // it gets charges when rolled.
        return categoryId == ItemCategory.misc && ContainsProperty(ItemProperty.magic);
    }

    public bool IsMiscItem()
    {
        return categoryId == ItemCategory.misc;
    }

    public bool IsEgg()
    {
        return categoryId == ItemCategory.eggs;
    }

    public bool IsRemoveCurse()
    {
        return (type == ItemType.removeCurse);
    }

    public bool IsID()
    {
        return (type == ItemType.identify);
    }

    public bool IsUpgradeWeapon()
    {
        return (type == ItemType.upgradeWeapon);
    }

    public bool IsAntiRust()
    {
        return (type == ItemType.antiRust);
    }

    public bool IsEnchantment()
    {
        return (type == ItemType.enchantment);
    }

    public bool IsUpgradeArmor()
    {
        return (type == ItemType.upgradeArmor);
    }

    public bool IsFood()
    {
        return ContainsProperty(ItemProperty.miniFood) ||
            ContainsProperty(ItemProperty.normalFood) ||
            ContainsProperty(ItemProperty.fullFood);
    }

    public bool IsRotten()
    {
        return ContainsProperty(ItemProperty.rottenFood);
    }

    public bool UseOnItem()
    {
        return type == ItemType.identify || type == ItemType.removeCurse || type == ItemType.upgradeArmor || type == ItemType.upgradeWeapon ||
            type == ItemType.antiRust || type == ItemType.enchantment;
    }

    public bool IsSummon()
    {
        return type == ItemType.summon;
    }

    public bool IsMirror()
    {
        return ContainsProperty(ItemProperty.mirror);
    }

    public bool Droppable()
    {
        // A cursed item cannot be dropped while equipped; any other combination can.
        if (equipped && cursed)
        {
            return false;
        }
        return true;
    }

    public float HungerModifier
    {
        get
        {
            // doubleHungerSpeed is checked first, so an item with both properties yields 0.5. With
            // neither property the factor is 1.
            if (itemProperties.Contains(ItemProperty.doubleHungerSpeed))
            {
                return 0.5f;
            }
            else if (itemProperties.Contains(ItemProperty.halveHungerSpeed))
            {
                return 2.0f;
            }
            return 1f;
        }
    }

    public bool ExpPerTurn
    {
        get
        {
            return (ContainsProperty(ItemProperty.expPerTurn));
        }
    }

    public float Luck
    {
        get
        {
            // ItemRoller adds this 0.2 from the equipped accessory to the floor-based luck that
            // shifts its class thresholds.
            return ContainsProperty(ItemProperty.lucky) ? 0.2f : 0f;
        }
    }

    public float Treasure
    {
        get
        {
            return ContainsProperty(ItemProperty.treasure) ? 0.2f : 0f;
        }
    }

    public bool Rust()
    {
        // Items with antiRust are unaffected. Otherwise the level drops by one with no lower
        // bound, and true reports the drop.
        if (itemProperties.Contains(ItemProperty.antiRust))
        {
            return false;
        }
        level--;
        return true;
    }

    public bool StealPrevention()
    {
        return itemProperties.Contains(ItemProperty.thiefProtect);
    }

    public bool UseItemOnCurrentItem(InventoryItem item)
    {
        // Called on the consumable with the target item. Remove-curse and identify work on any
        // target, while upgrades, anti-rust and enchantment need a matching equipment category.
        // False means nothing was applied, and SelectItem then keeps the consumable.
        if (IsRemoveCurse())
        {
            item.cursed = false;
            return true;
        }
        else if (IsID())
        {
            item.discovered = true;
            return true;
        }
        else if (IsUpgradeArmor() && item.IsArmor())
        {
            // A roll above 0.95 gives a double step, about 5% of uses.
            int xLvl = UnityEngine.Random.value > 0.95f ? 2 : 1;
            if (cursed)
            {
                // A cursed upgrade lowers the target by the same step.
                item.level = item.level - xLvl;
            }
            else
            {
                item.level = item.level + xLvl;
                // Clamp uses the value itself as its minimum, so it only caps at maxLevel. For
                // example, level 4 with maxLevel 5 and a double step gives 6, which is stored as
                // 5.
                item.level = Mathf.Clamp(item.level, item.level, item.maxLevel);
            }
            return true;
        }
        else if (IsUpgradeWeapon() && item.IsWeapon())
        {
            int xLvl = UnityEngine.Random.value > 0.95f ? 2 : 1;
            if (cursed)
            {
                item.level = item.level - xLvl;
            }
            else
            {
                item.level = item.level + xLvl;
                item.level = Mathf.Clamp(item.level, item.level, item.maxLevel);
            }
            return true;
        }
        else if (!IsEnchantment() && IsAntiRust() &&
            (item.IsWeapon() || item.IsArmor()))
        {
            item.AddProperty(ItemProperty.antiRust);
            return true;
        }
        else if (IsEnchantment() && (item.IsWeapon()))
        {
            // Grants the enchantment's first property, so an enchantment item needs at least one.
            // AddProperty ignores it if the weapon already has that property.
            item.AddProperty(itemProperties[0]);
            return true;
        }
        return false;
    }

    public bool UpgradeItem()
    {
        // Only an exact match with maxLevel stops the upgrade.
        if (level == maxLevel)
            return false;
        level++;
        return true;
    }

    public int Price
    {
        get
        {
            // Equipment adds a tenth of basePrice per level, with level 0 counted as 1. basePrice
            // 100 at level 2 costs 120, at level 0 costs 110, and at level -2 costs 80. Integer
            // division makes the bonus 0 when basePrice is below 10.
            int price = basePrice;
            if (IsEquipable())
            {
                price += ((level == 0 ? 1 : level) * (basePrice / 10));
            }
            else if (IsMagicBall() || IsArrow())
            {
                // Charges scale the price the same way, with 0 charges counted as 1. Arrows
                // already took the equipable branch above, so only magic balls reach this branch.
                price += ((charges == 0 ? 1 : charges) * (basePrice / 10));
            }
            // Items not awaiting payment are valued at kSellValue of that price, truncated to an
            // int.
            return needPay ? price : (int)(price * Definitions.kSellValue);
        }
    }

    public int Value
    {
        get
        {
            return cursed ? -value : value;
        }
    }

    public int FoodValue
    {
        get
        {
            // Rotten is tested first, so rotten food ignores any size property. A cursed item
            // returns the negative amount.
            if (IsRotten())
            {
                return cursed ? -Definitions.kRotValue : Definitions.kRotValue;
            }
            else if (ContainsProperty(ItemProperty.miniFood))
            {
                return cursed ? -10 : 10;
            }
            else if (ContainsProperty(ItemProperty.normalFood))
            {
                return cursed ? -50 : 50;
            }
            else if (ContainsProperty(ItemProperty.fullFood))
            {
                return cursed ? -100 : 100;
            }

            return 0;
        }
    }

    public string Title
    {
        get
        {
            if (IsMoney())
            {
                return title + " (" + value + ")";
            }

            // Money always shows its amount; value 350 appends (350) to title. Other items show
            // title plus the level suffix once discovered, and baseTitle before that.
            return discovered ? title + Level : baseTitle;
        }
    }

    public string CTitle
    {
        get
        {
            // Uses the same rule as Title but without the money case, wrapped in a yellow
            // rich-text color tag.
            return "<color=yellow>" + (discovered ? title + Level : baseTitle) + "</color>";
        }
    }

    public string Description
    {
        get
        {
            return discovered ? desc : string.Empty;
        }
    }

    public string Level
    {
        get
        {
            if (discovered)
            {
                // Level -2 gives a red suffix " -2", level 3 a yellow " +3", and level 0 nothing.
                return level < 0 ? Definitions.ColorString(" -" + Mathf.Abs(level), "red") : level == 0 ? string.Empty : Definitions.ColorString(" +" + level, "yellow");
            }
            return string.Empty;
        }
    }

    public bool ContainsProperty(ItemProperty prop)
    {
        return itemProperties.Contains(prop);
    }

    public float AccuracyFactor
    {
        get
        {
            // An accuracy of 0 is treated as 1, and the accuracy property multiplies by 1.5. For
            // example, accuracy 1.2 with the property gives 1.8.
            return (itemProperties.Contains(ItemProperty.accuracy) ? 1.5f : 1f) * (accuracy == 0 ? 1f : accuracy);
        }
    }

    public float EvasionFactor
    {
        get
        {
            return (itemProperties.Contains(ItemProperty.evasion) ? 1.5f : 1f);
        }
    }
}

/// <summary>
/// none marks "no item" / "roll a random category"; Item draws 1..count-1 at random and the
/// starting-bonus spin draws 1..5 (weapon to magicball).
/// </summary>
public enum ItemCategory {
    none,
    weapon,
    armor,
    accessory,
    scroll,
    magicball,
    misc,
    eggs
}

/// <summary>
/// Values stored in itemProperties; each predicate above tests for one or a few of them.
/// </summary>
public enum ItemProperty {
    normalAttack,
    magic,
    heal,
    skipTurn,
    stun,
    sleep,
    slow,
    vanish,
    cureBlind,
    curePoison,
    undead,
    lifeleech,
    halveHungerSpeed,
    doubleHungerSpeed,
    antiRust,
    thiefProtect,
    evasion,
    accuracy,
    antiAir,
    plantKiller,
    bugKiller,
    mankiller,
    mirror,
    seeTrap,
    lucky,
    treasure,
    expPerTurn,
    miniFood,
    normalFood,
    fullFood,
    rottenFood
}
