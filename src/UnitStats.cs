        /*
         * Holds one unit's combat, movement, status, experience and hunger numbers, filled by the
         * full-argument constructor, by Init (the player when unitID is negative, otherwise a
         * monster) or by InitNpc from the GameController lists. UseTurn reports whether the unit
         * acts on this tick and ticks down timed statuses. ConsumeMove spends moves within an
         * acting turn, and RegenHP and HungerMeter count down their own timers. For the player,
         * the skill, damage and armor figures also read the equipped weapon, accessory and armor
         * from GameController.instance.inventory, and status changes are passed to its
         * statusController. Timed statuses live in one int array indexed by the UnitStatus enum.
         */
        using UnityEngine;

        public class UnitStats {
          private int currentHP;

          private bool canBeStunned;

          private int level = 1;

          private UnitType unitType;

          private bool canFly;

          private bool rangeAttack;

          private int baseHP;

          private int baseDMG;

          private int baseMovesPerTurn;

          private int currentMovesPerTurn;

          private int baseTurnsToMove;

          private int currentTurnsUntilMove;

          private bool canBeAttacked;

          private int sightRange;

          private int stunChance;

          private float hpRegenSpeed;

          /// <summary>
          /// Float countdown, so fractional regen intervals carry over from one regen tick to the
          /// next.
          /// </summary>
          private float currentTurnsUntilHPRegen;

          private int hungerSpeed;

          private int currentTurnsUntilHungry;

          private int foodFullness;

          private int exp;

          /// <summary>
          /// Switches many getters between inventory-based player formulas and plain stat formulas.
          /// </summary>
          private bool isPlayer;

          private bool canThrowItem;

          private int attackSkill;

          private int defenseSkill;

          /// <summary>
          /// One duration per UnitStatus slot, sized by UnitStatus.MAX; a value above zero means
          /// the status is active, and the private Duration properties below read and write these
          /// slots.
          /// </summary>
          private int[] unitStatus = new int[(int)global::UnitStatus.MAX];

          private int killedExp;

          private int armor;

          /// <summary>
          /// Experience needed to leave each level, indexed by the current level through MaxExp;
          /// filled by InitLevelRequirements.
          /// </summary>
          private int[] levelRequirement;

          /// <summary>
          /// Turns between HP regeneration ticks, indexed by level; lower values regenerate faster.
          /// </summary>
          private float[] hpRegenSpeeds;

          /// <summary>
          /// Only builds the level tables; the stats keep their defaults until Init or InitNpc is
          /// called.
          /// </summary>
          public UnitStats() {
            InitLevelRequirements();
          }

          public UnitStats(int unitID) {
            InitLevelRequirements();
            Init(unitID);
          }

          /// <summary>
          /// Restores a unit from saved values in one step without consulting the monster or NPC
          /// lists. The unitStatus argument replaces the array built by the field initializer, so
          /// this object and the caller share the same array; durations index slots 0 to 5, so it
          /// needs at least six entries.
          /// </summary>
          public UnitStats(int hp,bool canBeStunned,UnitType unitType,bool canFly,
          bool rangeAttack,int maxHP,int baseDmg,int baseMovesPerTurn,int movesPerTurn,int baseTurnsToMove,int turnsUntilMove,
          bool canBeAttacked,int sightRange,int stunRate,int exp, float hpRegen, float hpNext,int hungerSpeed,int nextHunger,int foodFull,
          int level,bool isPlayer, bool canThrowItem,int attackSkill,int defenseSkill,int[] unitStatus,int armor,int killedExp) {
            InitLevelRequirements();
            this.currentHP=hp;
            this.canBeStunned = canBeStunned;
            this.unitType = unitType;
            this.canFly = canFly;
            this.rangeAttack = rangeAttack;
            this.baseHP = maxHP;
            this.baseDMG = baseDmg;
            this.baseMovesPerTurn = baseMovesPerTurn;
            this.currentMovesPerTurn = movesPerTurn;
            this.baseTurnsToMove = baseTurnsToMove;
            this.currentTurnsUntilMove = turnsUntilMove;
            this.canBeAttacked = canBeAttacked;
            this.sightRange = sightRange;
            this.stunChance = stunRate;
            this.exp = exp;
            this.hpRegenSpeed = hpRegen;
            this.currentTurnsUntilHPRegen = hpNext;
            this.hungerSpeed = hungerSpeed;
            this.currentTurnsUntilHungry = nextHunger;
            this.foodFullness = foodFull;
            this.level = level;
            this.isPlayer = isPlayer;
            this.canThrowItem = canThrowItem;
            this.attackSkill = attackSkill;
            this.defenseSkill = defenseSkill;
            this.unitStatus = unitStatus;
            this.armor = armor;
            this.killedExp = killedExp;
          }

          /// <summary>
          /// Every constructor rebuilds both tables. With 31 requirement entries, MaxExp covers
          /// levels 0 to 30. With 14 regen entries, AddExp stops changing hpRegenSpeed once level
          /// reaches 14, leaving the level 13 value of 1.85 turns in place.
          /// </summary>
          private void InitLevelRequirements() {
            levelRequirement = new int[31];
            levelRequirement[0]=0;
            levelRequirement[1]=10;
            levelRequirement[2]=30;
            levelRequirement[3]=60;
            levelRequirement[4]=100;
            levelRequirement[5]=150;
            levelRequirement[6]=230;
            levelRequirement[7]=350;
            levelRequirement[8]=500;
            levelRequirement[9]=700;
            levelRequirement[10]=950;
            levelRequirement[11]=1200;
            levelRequirement[12]=1500;
            levelRequirement[13]=1800;
            levelRequirement[14]=2300;
            levelRequirement[15]=2800;
            levelRequirement[16]=3500;
            levelRequirement[17]=4200;
            levelRequirement[18]=5000;
            levelRequirement[19]=6000;
            levelRequirement[20]=7000;
            levelRequirement[21]=8000;
            levelRequirement[22]=10000;
            levelRequirement[23]=13000;
            levelRequirement[24]=16000;
            levelRequirement[25]=20000;
            levelRequirement[26]=25000;
            levelRequirement[27]=30000;
            levelRequirement[28]=36000;
            levelRequirement[29]=42000;
            levelRequirement[30]=48000;

            hpRegenSpeeds = new float[14];
            hpRegenSpeeds[0]=10f;
            hpRegenSpeeds[1]=10f;
            hpRegenSpeeds[2]=8f;
            hpRegenSpeeds[3]=5.75f;
            hpRegenSpeeds[4]=4.65f;
            hpRegenSpeeds[5]=4.1f;
            hpRegenSpeeds[6]=3.55f;
            hpRegenSpeeds[7]=3.2f;
            hpRegenSpeeds[8]=2.8f;
            hpRegenSpeeds[9]=2.75f;
            hpRegenSpeeds[10]=2.45f;
            hpRegenSpeeds[11]=2.3f;
            hpRegenSpeeds[12]=2.15f;
            hpRegenSpeeds[13]=1.85f;
          }

          /// <summary>
          /// Zeroes each of the six timed statuses; Init and InitNpc call it first so no duration
          /// carries over.
          /// </summary>
          public void ResetStatus() {
            SlowDuration = 0;
            HasteDuration = 0;
            BlindDuration = 0;
            BindDuration = 0;
            ConfuseDuration = 0;
            PoisonDuration = 0;
          }

          /// <summary>
          /// Loads an NPC from npcList by index. Fields not set here, such as experience, level,
          /// hunger, food and stun chance, keep whatever values the instance already had. The regen
          /// interval of 1000 turns means RegenHP seldom fires for NPCs.
          /// </summary>
          public void InitNpc(int unitID) {
            ResetStatus();
            this.isPlayer = false;
            NpcList.TheNpc npc = GameController.instance.npcList.npcs[unitID];
            this.baseHP = npc.hp;
            this.baseDMG = npc.damage;
            this.canBeStunned = false;
            this.unitType = UnitType.NONE;
            this.baseMovesPerTurn = npc.movesPerTurn;
            this.baseTurnsToMove = npc.turnsToMove;
            this.canFly = false;
            this.rangeAttack = false;
            this.canBeAttacked = npc.canBeAttacked;
            this.sightRange = 15;
            this.killedExp = 5;
            this.canThrowItem = false;
            this.armor = npc.armor;
            this.attackSkill = npc.attackSkill;
            this.defenseSkill = npc.defenseSkill;
            this.hpRegenSpeed = 1000f;

            // Countdowns start from their base values, so with baseTurnsToMove 2 the unit's first
            // UseTurn returns false and the second returns true.
            this.currentTurnsUntilMove = baseTurnsToMove;
            this.currentMovesPerTurn = baseMovesPerTurn;
            this.currentHP = baseHP;
          }

          /// <summary>
          /// A negative unitID sets up the player with fixed starting values; otherwise a monster
          /// is built from the given Monster object or, when that is null, from monsterList at
          /// unitID. Either way HP, the move counter and the turn countdown end at their base
          /// values.
          /// </summary>
          public void Init(int unitID, MonsterList.Monster monster = null) {
            ResetStatus();
            if(unitID < 0) {
              isPlayer = true;

              // Init Player
              baseHP = 15;
              baseDMG = 3;
              canBeStunned = true;
              unitType = UnitType.HUMAN;
              baseMovesPerTurn = 1;
              baseTurnsToMove = 1;
              canFly = false;
              rangeAttack = false;
              canBeAttacked = true;
              sightRange = 4;
              killedExp = 0;
              exp = 0;
              level = 1;
              canThrowItem = true;
              // level was just set to 1, so this reads hpRegenSpeeds[1], one regen every 10 turns.
              hpRegenSpeed = hpRegenSpeeds[level];
              hungerSpeed = 10;
              // The hunger countdown starts full, so the first hunger step comes on the 10th
              // HungerMeter call.
              currentTurnsUntilHungry = hungerSpeed;
              foodFullness = 100;
              attackSkill = 10;
              defenseSkill = 5;
            } else {
              isPlayer = false;

              // Init Monster Based On Monster Object or Monster ID
              MonsterList.Monster m = monster != null ? monster : GameController.instance.monsterList.monsters[unitID];

              baseHP = m.hp;
              baseDMG = m.damage;
              canBeStunned = m.canBeStunned;
              unitType = m.unitType;
              baseMovesPerTurn = m.movesPerTurn;
              baseTurnsToMove = m.turnsToMove;
              canFly = m.canFly;
              rangeAttack = m.rangeAttack;
              canBeAttacked = m.canBeAttacked;
              sightRange = m.sightRange;
              killedExp = m.exp;
              canThrowItem = m.canThrowItem;
              armor = m.armor;
              attackSkill = m.attackSkill;
              defenseSkill = m.defenseSkill;

              exp = 0;
              level = 1;
              // Monsters get a fixed 10-turn regen interval here rather than a table lookup.
              hpRegenSpeed = 10f;
            }

            currentTurnsUntilMove = baseTurnsToMove;
            currentMovesPerTurn = baseMovesPerTurn;
            currentHP = baseHP;
          }

          public bool CanBeStunned
          {
            get{
              return canBeStunned;
            }
          }

          public UnitType UnitType
          {
            get{
              return unitType;
            }
          }

          /// <summary>
          /// The five type checks below feed DoubleDamage; each compares the single unitType, so at
          /// most one is true.
          /// </summary>
          public bool Undead
          {
            get{
              return unitType == UnitType.UNDEAD;
            }
          }

          public bool Bug
          {
            get{
              return unitType == UnitType.BUG;
            }
          }

          public bool Air
          {
            get{
              return unitType == UnitType.AIR;
            }
          }

          public bool Plant
          {
            get{
              return unitType == UnitType.PLANT;
            }
          }

          public bool Human
          {
            get{
              return unitType == UnitType.HUMAN;
            }
          }

          /// <summary>
          /// Moves left in the current acting turn; ConsumeMove counts it down and refills it from
          /// baseMovesPerTurn.
          /// </summary>
          public int MovesPerTurn
          {
            get {
              return currentMovesPerTurn;
            }
            set {
              currentMovesPerTurn = value;
            }
          }

          public int TurnsUntilMove
          {
            get {
              return currentTurnsUntilMove;
            }
          }

          public bool CanFly
          {
            get {
              return canFly;
            }
          }

          public bool RangeAttack
          {
            get {
              return rangeAttack;
            }
          }

          public bool CanBeAttacked
          {
            get {
              return canBeAttacked;
            }
            set {
              canBeAttacked = value;
            }
          }

          /// <summary>
          /// Blindness shrinks sight to 1 regardless of the base range.
          /// </summary>
          public int SightRange
          {
            get {
              return IsBlind() ? 1 : sightRange;
            }
          }

          public int HP
          {
            get {
              return currentHP;
            }
            set {
              currentHP = value;
            }
          }

          public bool IsPlayer
          {
            get {
              return isPlayer;
            }
          }

          public int BaseAttackSkill
          {
            get {
              return attackSkill;
            }
          }

          public int BaseDefenseSkill
          {
            get {
              return defenseSkill;
            }
          }

          /// <summary>
          /// Returns the live array, not a copy, so writes through it change this unit's durations.
          /// </summary>
          public int[] UnitStatus
          {
            get {
              return unitStatus;
            }
          }

          /// <summary>
          /// Player skill is (base skill + level) scaled by the weapon and accessory accuracy, each
          /// treated as 1 when unequipped, then truncated: base 10 at level 1 with a 1.2 weapon
          /// gives 11 * 1.2 = 13.2, so 13. Other units just add level.
          /// </summary>
          public int AttackSkill
          {
            get {
              if(isPlayer) {
                InventoryItem weapon = GameController.instance.inventory.Weapon;
                InventoryItem accessory = GameController.instance.inventory.Accessory;

                float weaponAccuracy = weapon != null ? weapon.AccuracyFactor : 1f;
                float accessoryAccuracy = accessory != null ? accessory.AccuracyFactor : 1f;

                return (int)((attackSkill + level) * weaponAccuracy * accessoryAccuracy);
              }

              return attackSkill + level;
            }
          }

          /// <summary>
          /// Same shape as AttackSkill, but only the accessory's evasion factor applies: defense 5
          /// at level 1 with evasion 1.5 gives 6 * 1.5 = 9.
          /// </summary>
          public int DefenseSkill
          {
            get {
              if(isPlayer) {
                InventoryItem accessory = GameController.instance.inventory.Accessory;

                float evasion = accessory != null ? accessory.EvasionFactor : 1f;

                return (int)((defenseSkill + level) * evasion);
              }

              return defenseSkill + level;
            }
          }

          /// <summary>
          /// For the player this adds weapon value and weapon level to baseDMG plus 2, or gives
          /// baseDMG plus 2 with no weapon; other units return baseDMG unchanged.
          /// </summary>
          public int Accuracy
          {
            get {
              if(isPlayer) {
                InventoryItem weapon = GameController.instance.inventory.Weapon;

                return weapon != null ? (weapon.value + weapon.level + baseDMG + 2) : baseDMG + 2;
              }

              return baseDMG;
            }
          }

          /// <summary>
          /// True when the weapon carries the property matching the target's type; a null weapon or
          /// one with no properties never doubles. target.Stats is dereferenced, so it must be
          /// non-null.
          /// </summary>
          private bool DoubleDamage(Unit target, InventoryItem weapon) {
            if(weapon == null || weapon.itemProperties.Count <= 0) {
              return false;
            }

            if(target.Stats.Undead && weapon.ContainsProperty(ItemProperty.undead)) {
              return true;
            }

            if(target.Stats.Air && weapon.ContainsProperty(ItemProperty.antiAir)) {
              return true;
            }

            if(target.Stats.Bug && weapon.ContainsProperty(ItemProperty.bugKiller)) {
              return true;
            }

            if(target.Stats.Plant && weapon.ContainsProperty(ItemProperty.plantKiller)) {
              return true;
            }

            if(target.Stats.Human && weapon.ContainsProperty(ItemProperty.mankiller)) {
              return true;
            }

            return false;
          }

          /// <summary>
          /// Rolls damage between half and full base damage, widened by weapon value and level for
          /// the player and by level for others. For the player the crit argument is replaced by
          /// DoubleDamage, so it only matters for other units. Unity's integer Random.Range
          /// excludes the upper bound: base 3 with no weapon gives Range(1, 3), so 1 or 2.
          /// </summary>
          public int Damage(Unit target,bool crit = false) {
            // baseDMG / 2 is already integer division, so Floor leaves the value unchanged; base 3
            // gives 1.
            int min = (int)Mathf.Floor(baseDMG / 2);
            int max = baseDMG;

            bool criticalHit = crit;

            if(isPlayer) {
              InventoryItem weapon = GameController.instance.inventory.Weapon;

              criticalHit = DoubleDamage(target,weapon);

              // With a weapon of value 2 and level 1 and base 3, the bounds become 3 and 6, so
              // rolls of 3 to 5, or 6 to 11 when doubled.
              min = weapon != null ? weapon.value + min : min;
              max = weapon != null ? weapon.value + weapon.level + max : max;
            } else {
              max += level;
            }

            // A critical hit doubles both bounds rather than the rolled value.
            int damage = UnityEngine.Random.Range(criticalHit ? min * 2 : min, criticalHit ? max * 2 : max);

            // Raises any roll below 1 to 1, so a hit does at least 1 damage.
            return Mathf.Clamp(damage, 1, damage);
          }

          /// <summary>
          /// Sets HP to half of maximum HP, not of current HP, rounded up: max 15 gives 8. This
          /// raises HP when the unit was below half.
          /// </summary>
          public void HalveHP() {
            HP = Mathf.CeilToInt(baseHP / 2f);
          }

          /// <summary>
          /// Pushes back the next action; UseTurn counts this countdown down.
          /// </summary>
          public void DelayTurnsBy(int value) {
            currentTurnsUntilMove += value;
          }

          /// <summary>
          /// Each call replaces the duration instead of adding to it. Starting SLOW on an unslowed
          /// unit resets the action countdown to base + 1 at once; refreshing an active slow only
          /// changes its duration. MAX matches no branch and is ignored.
          /// </summary>
          public void AddStatus(UnitStatus status, int duration) {
            if(status == global::UnitStatus.HASTE) {
              HasteDuration = duration;
            } else if(status == global::UnitStatus.SLOW) {
              if(SlowDuration == 0) {
                currentTurnsUntilMove = BaseTurnsToMove + 1;
              }

              SlowDuration = duration;
            } else if(status == global::UnitStatus.BLIND) {
              BlindDuration = duration;
            } else if(status == global::UnitStatus.BIND) {
              BindDuration = duration;
            } else if(status == global::UnitStatus.CONFUSE) {
              ConfuseDuration = duration;
            } else if(status == global::UnitStatus.POISON) {
              PoisonDuration = duration;
            }
          }

          public bool IsBlind() {
            return BlindDuration > 0;
          }

          public bool IsBind() {
            return BindDuration > 0;
          }

          public bool IsConfused() {
            return ConfuseDuration > 0;
          }

          public bool IsPoisoned() {
            return PoisonDuration > 0;
          }

          /// <summary>
          /// Each duration property below maps to one slot of unitStatus by the enum's integer
          /// value.
          /// </summary>
          private int BlindDuration
          {
            get {
              return unitStatus[(int)global::UnitStatus.BLIND];
            }
            set {
              unitStatus[(int)global::UnitStatus.BLIND] = value;
            }
          }

          private int HasteDuration
          {
            get {
              return unitStatus[(int)global::UnitStatus.HASTE];
            }
            set {
              unitStatus[(int)global::UnitStatus.HASTE] = value;
            }
          }

          private int SlowDuration
          {
            get {
              return unitStatus[(int)global::UnitStatus.SLOW];
            }
            set {
              unitStatus[(int)global::UnitStatus.SLOW] = value;
            }
          }

          private int BindDuration
          {
            get {
              return unitStatus[(int)global::UnitStatus.BIND];
            }
            set {
              unitStatus[(int)global::UnitStatus.BIND] = value;
            }
          }

          private int ConfuseDuration
          {
            get {
              return unitStatus[(int)global::UnitStatus.CONFUSE];
            }
            set {
              unitStatus[(int)global::UnitStatus.CONFUSE] = value;
            }
          }

          private int PoisonDuration
          {
            get {
              return unitStatus[(int)global::UnitStatus.POISON];
            }
            set {
              unitStatus[(int)global::UnitStatus.POISON] = value;
            }
          }

          /// <summary>
          /// Counts the action countdown down and ticks each active duration except HASTE, which
          /// ConsumeMove handles; new durations are passed to statusController for the player only.
          /// Returns true when the unit acts. Slow is checked after its own decrement, so the last
          /// slowed tick already reloads at the normal interval. With baseTurnsToMove 1 and slow
          /// active, the countdown goes from 2 to 1 (false), then to 0 (true, reload to 2).
          /// </summary>
          public bool UseTurn() {
            currentTurnsUntilMove--;

            if(SlowDuration > 0) {
              SlowDuration--;

              if(isPlayer) {
                GameController.instance.statusController.UpdateStatus(global::UnitStatus.SLOW, SlowDuration);
              }
            }

            if(BlindDuration > 0) {
              BlindDuration--;

              if(isPlayer) {
                GameController.instance.statusController.UpdateStatus(global::UnitStatus.BLIND, BlindDuration);
              }
            }

            if(BindDuration > 0) {
              BindDuration--;

              if(isPlayer) {
                GameController.instance.statusController.UpdateStatus(global::UnitStatus.BIND, BindDuration);
              }
            }

            if(ConfuseDuration > 0) {
              ConfuseDuration--;

              if(isPlayer) {
                GameController.instance.statusController.UpdateStatus(global::UnitStatus.CONFUSE, ConfuseDuration);
              }
            }

            if(PoisonDuration > 0) {
              PoisonDuration--;

              if(isPlayer) {
                GameController.instance.statusController.UpdateStatus(global::UnitStatus.POISON, PoisonDuration);
              }
            }

            if(currentTurnsUntilMove <= 0) {
              currentTurnsUntilMove = baseTurnsToMove + (SlowDuration > 0 ? 1 : 0);
              return true;
            }

            return false;
          }

          /// <summary>
          /// Spends one move within an acting turn and one HASTE tick. Returns true while moves
          /// remain, with an active haste counting as one extra; otherwise it refills moves and
          /// returns false. With base 1 and haste 3, the first call leaves moves 0 and haste 2
          /// (true); the second leaves moves -1 and haste 1, a sum of 0 (false), and moves reset to
          /// 1.
          /// </summary>
          public bool ConsumeMove() {
            currentMovesPerTurn--;

            if(HasteDuration > 0) {
              HasteDuration--;

              if(isPlayer) {
                GameController.instance.statusController.UpdateStatus(global::UnitStatus.HASTE, HasteDuration);
              }
            }

            // currentMovesPerTurn can go negative under haste; the reset below restores it.
            if((currentMovesPerTurn + (HasteDuration > 0 ? 1 : 0)) > 0) {
              return true;
            } else {
              currentMovesPerTurn = baseMovesPerTurn;
              return false;
            }
          }

          /// <summary>
          /// Adds experience and levels up at most once per call, carrying the excess: level 1
          /// needs 10, so 8 + 5 becomes level 2 with 3 left. A large gain can leave exp above the
          /// new requirement until a later call. Each level raises max HP by 3 to 5, since the
          /// upper bound is exclusive, and fully heals.
          /// </summary>
          public bool AddExp(int exp) {
            this.exp += exp;

            if(this.exp >= MaxExp) {
              this.exp -= MaxExp;
              level++;
              baseHP += UnityEngine.Random.Range(3, 6);
              currentHP = baseHP;

              if(level < hpRegenSpeeds.Length) {
                hpRegenSpeed = hpRegenSpeeds[level];
              }

              return true; // Signify user Leveled UP!!!
            }

            return false;
          }

          /// <summary>
          /// Requirement to leave the current level, read from levelRequirement by level.
          /// </summary>
          public int MaxExp
          {
            get {
              return levelRequirement[level];
            }
          }

          public int MaxHP {
            get {
              return baseHP;
            }
          }

          /// <summary>
          /// Raises max HP and, only if the unit was at full HP, keeps it full; a wounded unit
          /// keeps its current HP.
          /// </summary>
          public void IncreaseMaxHP(int amount = 1) {
            bool wasAtFullHP = baseHP == HP;

            baseHP += amount;

            if(wasAtFullHP) {
              HP = baseHP;
            }
          }

          /// <summary>
          /// Applies a heal or, with a negative amount, damage, keeping HP between 0 and MaxHP: HP
          /// 12 of 15 plus 5 gives 15, and minus 20 gives 0.
          /// </summary>
          public void AddHP(int amount) {
            if((currentHP + amount) <= baseHP) {
              currentHP += amount;
            } else {
              currentHP = baseHP;
            }

            if(currentHP < 0) {
              currentHP = 0;
            }
          }

          public float HPRegenSpeed
          {
            get {
              return hpRegenSpeed;
            }
          }

          public void IncreaseStunRate() {

          }

          public int BaseDamage
          {
            get {
              return baseDMG;
            }
          }

          public int BaseMovesPerTurn
          {
            get {
              return baseMovesPerTurn;
            }
          }

          public int BaseTurnsToMove
          {
            get {
              return baseTurnsToMove;
            }
          }

          public int StunRate
          {
            get {
              return stunChance;
            }
          }

          public int KilledEXP
          {
            get {
              return killedExp;
            }
          }

          public int Exp
          {
            get {
              return exp;
            }
          }

          public int Level
          {
            get {
              return level;
            }
          }

          public bool CanThrowItem
          {
            get {
              return canThrowItem;
            }
          }

          public int HungerSpeed
          {
            get {
              return hungerSpeed;
            }
          }

          public int FoodFullness
          {
            get {
              return foodFullness;
            }
            // The stored value is clamped to 0..100, so 120 stores 100 and -5 stores 0.
            set {
              foodFullness = value;
              foodFullness = foodFullness < 0 ? 0 : foodFullness;
              foodFullness = foodFullness > 100 ? 100 : foodFullness;
            }
          }

          /// <summary>
          /// Zeroes only the base defense; DefenseSkill still adds level and, for the player,
          /// applies the evasion factor.
          /// </summary>
          public void Defenseless() {
            defenseSkill = 0;
          }

          /// <summary>
          /// Counts down one turn; when the timer reaches zero it adds the regen interval rather
          /// than resetting, so fractions carry over: 0.5 left with speed 5.75 becomes -0.5, then
          /// 5.25, returning true. Init and InitNpc leave this timer alone, so on a new instance it
          /// starts at 0 and the first call returns true.
          /// </summary>
          public bool RegenHP() {
            currentTurnsUntilHPRegen -= 1f;

            if(currentTurnsUntilHPRegen <= 0) {
              currentTurnsUntilHPRegen += HPRegenSpeed;
              return true;
            }
            return false;
          }

          /// <summary>
          /// Counts down the hunger timer and returns true when a hunger step is due; foodFullness
          /// itself is not changed here. The refill scales HungerSpeed by the equipped armor's
          /// modifier, truncated: speed 10 with modifier 1.5 adds 15 turns. The inventory armor is
          /// read even for non-player units.
          /// </summary>
          public bool HungerMeter() {
            currentTurnsUntilHungry--;

            if(currentTurnsUntilHungry <= 0) {
              InventoryItem armor = GameController.instance.inventory.Armor;

              float armorModifier = armor != null ? armor.HungerModifier : 1f;

              currentTurnsUntilHungry += (int)(HungerSpeed * armorModifier);
              return true;
            }

            return false;
          }

          public float TurnsUntilNextHPRegen
          {
            get {
              return currentTurnsUntilHPRegen;
            }
          }

          public int TurnsUntilNextHungryDrop
          {
            get {
              return currentTurnsUntilHungry;
            }
          }

          /// <summary>
          /// Lower bound of the armor reduction roll: the player's armor value, 1 when the player
          /// wears none, and 0 for other units.
          /// </summary>
          public int MinArmor {
            get {
              if(isPlayer) {
                InventoryItem armor = GameController.instance.inventory.Armor;

                if(armor != null) {
                  return armor.value;
                }

                return 1;
              }

              return 0;
            }
          }

          /// <summary>
          /// Exclusive upper bound for the same roll: value + level + 1 with armor, 2 without, and
          /// the unit's own armor + 1 for others, so a monster with armor 2 reduces damage by 0 to
          /// 2.
          /// </summary>
          public int MaxArmor {
            get {
              if(isPlayer) {
                InventoryItem armor = GameController.instance.inventory.Armor;

                if(armor != null) {
                  return armor.value + armor.level + 1;
                }

                return 2;
              }

              return this.armor + 1;
            }
          }

          /// <summary>
          /// Reduces incoming damage by a random armor roll from MinArmor up to but not including
          /// MaxArmor for the player, or 0 to armor for other units. Magic damage skips armor for
          /// other units, since Range(0, 0) returns 0, and for the player unless the equipped armor
          /// is a mirror. The result is at least 1: damage 6 against player armor of value 2 and
          /// level 1 subtracts 2 or 3.
          /// </summary>
          public int CalculateDamage(int damage, bool magic = false){
            int armCalMin = 0;
            int armCalMax = magic ? 0 : this.armor + 1;

            InventoryItem armor = GameController.instance.inventory.Armor;

            if (!magic || (armor != null && armor.IsMirror())) {
              if (isPlayer) {
                armCalMin = MinArmor;
                armCalMax = MaxArmor;
              }
            }

            int dmg = damage - UnityEngine.Random.Range(armCalMin, armCalMax);

            return Mathf.Clamp(dmg, 1, dmg);
          }
        }

        /// <summary>
        /// Each unit has one type; the Undead to Human checks compare against it for DoubleDamage,
        /// and InitNpc assigns NONE.
        /// </summary>
        public enum UnitType {
          NONE,
          HUMAN,
          UNDEAD,
          PLANT,
          BUG,
          AIR
        }

        /// <summary>
        /// The six durations index UnitStats' six-slot array (0..5); MAX is their count.
        /// </summary>
        public enum UnitStatus {
          BLIND,
          HASTE,
          SLOW,
          BIND,
          CONFUSE,
          POISON,
          /// <summary>
          /// AddStatus has no branch for MAX, so passing it changes nothing.
          /// </summary>
          MAX
        }
