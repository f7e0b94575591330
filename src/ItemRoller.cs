/*
 * Picks an index into a category's master list for a new item, weighted by dungeon floor and luck.
 * Weapons and armor are grouped into fixed index classes A to D, and deeper floor bands unlock
 * more of them; shop rolls act three floors deeper. Magic balls, scrolls, misc items and eggs are
 * drawn uniformly over a range of indices. A return of -1 means nothing was rolled, which
 * Item.GetBaseItem turns into misc item 0.
 */
using UnityEngine;

public class ItemRoller
{
    /// <summary>
    /// Each class lists indices into the weapon master list; the floor bands below decide which
    /// classes can appear.
    /// </summary>
    static int[] ClassAWeapon = { 1, 6, 7, 8 };
    static int[] ClassBWeapon = { 5 };
    static int[] ClassCWeapon = { 3, 4 };
    static int[] ClassDWeapon = { 0, 2 };

    /// <summary>
    /// ClassAArmor is empty, so armor rolls never pick from it. Its zero length still enters the
    /// count used from floor 12.
    /// </summary>
    static int[] ClassAArmor = { };
    static int[] ClassBArmor = { 5, 6, 8 };
    static int[] ClassCArmor = { 2, 4, 7 };
    static int[] ClassDArmor = { 0, 1, 3 };

    /// <summary>
    /// Accessory indices offered on floors 3 to 5; deeper floors draw from the whole list.
    /// </summary>
    static int[] ClassDAccessory = { 3, 4 };
    /// <summary>
    /// Chance that a scroll roll returns index 0.
    /// </summary>
    static float TELEPORT_HOME_CHANCE = 0.02f;
    public static int RollItem(ItemCategory category, int currentFloor, bool shop)
    {
        InventoryItem accessory = GameController.instance.inventory.Accessory;
        float roll = UnityEngine.Random.value;
        // Luck is the accessory's bonus plus one percent per floor counted from 1, using the real
        // floor rather than the shop-shifted one. For example, floor 3 with no lucky accessory
        // gives 0.04.
        float luck = (accessory != null ? accessory.Luck : 0f) + ((float)(currentFloor + 1) / 100);
        // Shop rolls act as if three floors deeper, so a shop on floor 0 already uses the 3 to 5
        // band.
        int shopFloor = currentFloor + (shop ? 3 : 0);
        switch (category)
        {
            case ItemCategory.weapon: //ROLLING WEAPONS
                switch (shopFloor)
                {
                    case 0:
                    case 1:
                    case 2:
                        // Floors 0 to 2 give only class D weapons.
                        return ClassDWeapon[UnityEngine.Random.Range(0, ClassDWeapon.Length)];
                    case 3:
                    case 4:
                    case 5:
                        // The negative thresholds are reachable only with enough luck. At luck
                        // 0.04, class A needs a roll under -0.15 and never happens, class C takes
                        // rolls under 0.29, and D takes the rest. With a lucky accessory (luck
                        // 0.24), A takes rolls under 0.05, B rolls from 0.05 up to 0.06, and C
                        // rolls up to 0.49.
                        if (roll < -0.19f + luck)
                        {
                            return ClassAWeapon[UnityEngine.Random.Range(0, ClassAWeapon.Length)];
                        }
                        else if (roll < -0.18f + luck)
                        {
                            return ClassBWeapon[UnityEngine.Random.Range(0, ClassBWeapon.Length)];
                        }
                        else if (roll < 0.25f + luck)
                        {
                            return ClassCWeapon[UnityEngine.Random.Range(0, ClassCWeapon.Length)];
                        }
                        else
                        {
                            return ClassDWeapon[UnityEngine.Random.Range(0, ClassDWeapon.Length)];
                        }
                    case 6:
                    case 7:
                    case 8:
                        // Same shape as floors 3 to 5, with both negative thresholds 0.01 higher.
                        if (roll < -0.18f + luck)
                        {
                            return ClassAWeapon[UnityEngine.Random.Range(0, ClassAWeapon.Length)];
                        }
                        else if (roll < -0.17f + luck)
                        {
                            return ClassBWeapon[UnityEngine.Random.Range(0, ClassBWeapon.Length)];
                        }
                        else if (roll < 0.25f + luck)
                        {
                            return ClassCWeapon[UnityEngine.Random.Range(0, ClassCWeapon.Length)];
                        }
                        else
                        {
                            return ClassDWeapon[UnityEngine.Random.Range(0, ClassDWeapon.Length)];
                        }
                    case 9:
                    case 10:
                    case 11:
                        // From floor 9, class A needs only a roll below luck, so any luck above
                        // zero gives it a chance.
                        if (roll < luck)
                        {
                            return ClassAWeapon[UnityEngine.Random.Range(0, ClassAWeapon.Length)];
                        }
                        else if (roll < 0.25f + luck)
                        {
                            return ClassBWeapon[UnityEngine.Random.Range(0, ClassBWeapon.Length)];
                        }
                        else if (roll < 0.50f + luck)
                        {
                            return ClassCWeapon[UnityEngine.Random.Range(0, ClassCWeapon.Length)];
                        }
                        else
                        {
                            return ClassDWeapon[UnityEngine.Random.Range(0, ClassDWeapon.Length)];
                        }
                    case 12:
                    case 13:
                    case 14:
                    default:
                        // From floor 12, class B widens to 0.35 and class C to 0.60 above luck.
                        if (roll < luck)
                        {
                            return ClassAWeapon[UnityEngine.Random.Range(0, ClassAWeapon.Length)];
                        }
                        else if (roll < 0.35f + luck)
                        {
                            return ClassBWeapon[UnityEngine.Random.Range(0, ClassBWeapon.Length)];
                        }
                        else if (roll < 0.60f + luck)
                        {
                            return ClassCWeapon[UnityEngine.Random.Range(0, ClassCWeapon.Length)];
                        }
                        else
                        {
                            return ClassDWeapon[UnityEngine.Random.Range(0, ClassDWeapon.Length)];
                        }
                }
            case ItemCategory.armor: //ROLLING ARMOR
                switch (shopFloor)
                {
                    case 0:
                    case 1:
                    case 2:
                        return ClassDArmor[UnityEngine.Random.Range(0, ClassDArmor.Length)];
                    case 3:
                    case 4:
                    case 5:
                        // Armor skips class B until floor 9; here class C takes rolls below 0.25
                        // plus luck.
                        if (roll < 0.25f + luck)
                        {
                            return ClassCArmor[UnityEngine.Random.Range(0, ClassCArmor.Length)];
                        }
                        else
                        {
                            return ClassDArmor[UnityEngine.Random.Range(0, ClassDArmor.Length)];
                        }
                    case 6:
                    case 7:
                    case 8:
                        if (roll < 0.35f + luck)
                        {
                            return ClassCArmor[UnityEngine.Random.Range(0, ClassCArmor.Length)];
                        }
                        else
                        {
                            return ClassDArmor[UnityEngine.Random.Range(0, ClassDArmor.Length)];
                        }
                    case 9:
                    case 10:
                    case 11:
                        if (roll < 0.25f + luck)
                        {
                            return ClassBArmor[UnityEngine.Random.Range(0, ClassBArmor.Length)];
                        }
                        else if (roll < 0.50f + luck)
                        {
                            return ClassCArmor[UnityEngine.Random.Range(0, ClassCArmor.Length)];
                        }
                        else
                        {
                            return ClassDArmor[UnityEngine.Random.Range(0, ClassDArmor.Length)];
                        }
                    case 12:
                    case 13:
                    case 14:
                    default:
                        // From floor 12 the class lists are ignored. The sum of their lengths, 9,
                        // bounds a uniform pick of indices 0 to 8 from the armor list.
                        return UnityEngine.Random.Range(0, ClassAArmor.Length + ClassBArmor.Length + ClassCArmor.Length + ClassDArmor.Length);
                }
            case ItemCategory.accessory: //ROLLING ACCESSORY
                switch (shopFloor)
                {
                    case 0:
                    case 1:
                    case 2:
                        // -1 makes Item.GetBaseItem fall back to misc item 0.
                        return -1; //no accessories for you
                    case 3:
                    case 4:
                    case 5:
                        return ClassDAccessory[UnityEngine.Random.Range(0, ClassDAccessory.Length)];
                    default:
                        // Deeper floors draw any accessory uniformly.
                        return UnityEngine.Random.Range(0, GameController.instance.accessoryList.items.Count);
                }
            case ItemCategory.magicball:
                return UnityEngine.Random.Range(0, GameController.instance.magicBallList.items.Count);
            case ItemCategory.scroll:
                // About 2% of scroll rolls return index 0. The rest are spread over indices 1 to
                // count-1, so index 0 gets no further share.
                if (UnityEngine.Random.value <= TELEPORT_HOME_CHANCE)
                {
                    return 0;
                }
                else
                    return UnityEngine.Random.Range(1, GameController.instance.itemList.items.Count);
            case ItemCategory.misc:
                int startIndex = shop ? 1 : 0; //exclude teleport home arrow from spawning in shop
                return UnityEngine.Random.Range(startIndex, GameController.instance.miscItemList.items.Count);
            case ItemCategory.eggs:
                // Eggs start at index 1, so index 0 is never rolled here.
                return UnityEngine.Random.Range(1, GameController.instance.eggList.items.Count);
        }
        // Reached for none, or for any category without a case above.
        return -1;
    }
}
