/*
 * Holds game-wide settings as public static fields, along with a few static helpers. The fields
 * cover timings, object pool ids, short string codes, score awards, chances and rates, floor names
 * and word lists, and the helpers wrap text in rich-text colour tags. No field is const or
 * readonly, so any code can change them at runtime. In the shown code, TurnController reads
 * kTurnLag, kRespawnRate and kDefaultFOV, and EggHatcher reads kPetPoolId and kEggHatchTime.
 */
using UnityEngine;

public class Definitions {
    public static float kAnimationSpeed = 0.3f;
    public static float kRangeAttackAnimationSpeed = 0.5f;
	/// <summary>
	/// TurnController waits this many seconds after the last enemy acts before PostProcess runs,
	/// and again in WaitTurnLag before clearing processing.
	/// </summary>
	public static float kTurnLag = 0.15f;

    public static bool kCanAttack = true;
    public static bool kCanNotAttack = false;

    public static int kWallPoolId = 9999;
    public static int kPlayerPoolId = 9998;
    public static int kEnemyPoolId = 9997;
    public static int kItemPoolId = 9996;
    public static int kObjectPoolId = 9995;
    public static int kExitPoolId = 9994;
    public static int kTreasurePoolId = 9993;
    public static int kCameraPoolId = 9992;
    public static int kFlyingDaggerPoolId = 9991;
    public static int kTilePoolId = 9000;
    public static int kNPCPoolId = 8999;
    public static int kLogTextPoolId = 8998;
    public static int kTrapPoolId = 8997;
    public static int kMapGenTilePoolId = 1231;
    public static int kPetPoolId = 8996;
    public static int kDamageTextPoolId = 8995;
    public static int kEggHatcherPoolId = 8994;
    public static int kEmojiTextPoolId = 8993;
    public static int kTorchPoolId = 8992;

    public static Color CursedCol = new Color(.56078434f, .25882354f, .25882354f);
    public static Color DiscoverCol = new Color(.9647059f, .8f, .30588236f);
    public static Color LockedCol = new Color(.19607843f, .19607843f, .19607843f);
    public static Color SlotCol = new Color(.3f, .3f, .3f);

    public static string kPlayer = "p";
    public static string kWall = "w";
    public static string kEnemy = "e";
    public static string kItem = "i";
    public static string kObject = "o";
    public static string kExit = "x";
    public static string kTreasure = "t";
    public static string kCamera = "c";
    public static string kCameraStart = "cc";
    public static string kUnwalkable = "u";

    public static int kMaxInventorySlots = 20;
    public static int kUnlockedSlots = 20;

    public static int kNoInventoryItem = -1;

    public static int kLogTextCount = 5;
    public static int kSortingGap = -3;
    public static int kSortingUnit = 2;
    public static int kSortingBack = 1;
    public static int kDefaultStunRate = 4;
    public static int kVampireChance = 4;
    /// <summary>
    /// TurnController.PostProcess respawns when its turn count is a multiple of this, e.g. turns
    /// 40, 80 and 120, and never on level 0; a value of 0 would make that modulo throw.
    /// </summary>
    public static int kRespawnRate = 40;
    /// <summary>
    /// Vision radius given to the player on levels TurnController.IsTown rejects (town levels get
    /// 8); TurnController.Skip always uses this value.
    /// </summary>
    public static int kDefaultFOV = 3;

    //score + other
    public static int kLevelUpScore = 50;
    public static int kStairScore = 25;
    public static int kEnemyScore = 15;
    public static int kItemScore = 10;
    public static int kItemUseScore = 5;

    public static int kMoveRegen = 1;

    public static float kSpecialAttackChance = .15f;

    public static float kCursedItemRate = .15f;
    public static string kUndiscoveredString = "Unidentified";

    public static float kLevel0Chance = .6f;
    public static float kLevel1Chance = .8f;
    public static float kLevel2Chance = .9f;
    public static float kLevelM1Chance = .96f;

    public static float kSellValue = .25f;

    public static float kSmithSpawnChance = .15f;
    public static float kCurseSpawnChance = .15f;

    /// <summary>
    /// EggHatcher.Hatch adds this to Helpers.GetTimeStamp() for the hatch time, and Update formats
    /// the difference with 3600 per hour and 60 per minute, so a fresh egg shows 24h 0min.
    /// </summary>
    public static int kEggHatchTime = 86400;
    public static int kRotValue = 5;

    /// <summary>
    /// Indices 0, 5 and 13 hold Town, Outpost and Old Barrack, the same numbers
    /// TurnController.IsTown compares Levels against.
    /// </summary>
    public static string[] floorNames = {
        "Town",
        "Valley 1",
        "Valley 2",
        "Valley 3",
        "Valley 4",
        "Outpost",
        "Chamber 1",
        "Chamber 2",
        "Chamber 3",
        "Chamber 4",
        "Chamber 5",
        "Chamber 6",
        "Chamber 7",
        "Old Barrack",
        "Tower 1",
        "Tower 2",
        "Tower 3",
        "Tower 4",
        "Tower 5",
        "Death Despire 1",
        "Death Despire 2",
        "Death Despire 3",
        "Death Despire 4",
        "Death Despire 5",
        "Death Despire 6",
        "Happy Valley",
    };

    public static string[] RandomWord = {
        "Loving",
        "Extroverted",
        "Needy",
        "Witty",
        "Hard", 
        "Soft", 
        "Jealous", 
        "Denomination",
        "Convictious",
        "Worship",
        "Altrusitic",
        "Kind",
        "Fliratious",
        "Waffling",
        "Shallow",
        "Smoking",
        "Prudent",
        "Evangelism",
        "Classic",
        "Fanatic",
        "Wealth",
        "Education",
    };

    public static string[] CurseWord = {
        "!@#!...",
        "*#$!@",
        "****!",
        "..",
        "Arrgh!",
        "WAAH-",
    };

    public static string Cursing(){
        // Unity's integer Random.Range excludes its upper bound, so passing Length picks an index
        // from 0 to Length - 1 (0 to 5 for the six entries here); an empty array would throw.
        return CurseWord[Random.Range(0, CurseWord.Length)];
    }

    public static string GetRandomWord(){
        // Same picking rule as Cursing, over the 22 entries of RandomWord.
        return RandomWord[Random.Range(0, RandomWord.Length)];
    }

    public static string ColorString(string s, string color){
        // color goes into the tag exactly as given, so it must be something the rich-text renderer
        // accepts; ColorString("5", "red") returns <color=red>5</color>.
        return "<color=" + color + ">" + s + "</color>";
    }

    public static string DamageColor(string s){
        return "<color=red>" + s + "</color>";
    }

    public static string HeroColor(string s){
        // Uses a hex colour tag instead of a named colour, closed with the usual </color>.
        return "<#3CA6B5FF>" + s + "</color>";
    }

    public static string EnemyColor(string s){
        return "<color=red>" + s + "</color>";
    }

    public static string ItemColor(string s){
        return "<color=yellow>" + s + "</color>";
    }

    public static string PoisonColor(string s){
        return "<color=purple>" + s + "</color>";
    }

    public static string CoinText(string s){
        // Only the G is coloured: CoinText("120") returns 120 <color=yellow>G</color>.
        return s + " <color=yellow>G</color>";
    }

    public static string GemText(string s){
        return s;
    }

    public static float kArmorProb = .10f;
    public static float kWeaponProb = .2f;
    public static float kAccessProb = .03f;
    public static float kScrollProb = .30f;
    public static float kMiscProb = .35f;
    public static float kMagicProb = .25f;
    public static float kEggProb = .03f;

    public static int kArrowLimit = 99;
    public static int kGambleCost = 800;
    public static int kFreeNewGameGems = 10;
}
