/*
 * Keeps run statistics in a seven-slot int array saved through the Savable path and exposes each
 * slot through a property. Score is computed from steps, loot, levels and kills plus the prices of
 * equipped items. ShowStats updates the high score, animates the counters and then resets the run
 * counters. Save also resets them when the game is over, while coins and high score carry over.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreController : Savable
{
    [SerializeField] private TextMeshProUGUI enemies, items, levels, score, steps, highscore, level, weapon, armor, accessory;

    /// <summary>
    /// Slot layout: 0 score setter, 1 high score, 2 steps, 3 kills, 4 loot, 5 levels, 6 coins.
    /// </summary>
    private const int STATS = 7;

    private int[] stats;

    public int Coins { get {return stats[6];} }
    public int Kills { get { return stats[3]; } set { stats[3] = value; } }
    public int Levels { get { return stats[5]; } set { stats[5] = value; } }
    public int Loot { get { return stats[4]; } set { stats[4] = value; } }
    public int Score
    {
        get
        {
            // Example: 100 steps, 3 loot, 2 levels and 10 kills give 500 + 30 + 2000 + 250 = 2780
            // before item prices.
            int totalScore = Steps * 5 + Loot * 10 + Levels * 1000 + Kills * 25;
            totalScore += GameController.instance.inventory.Weapon != null ? GameController.instance.inventory.Weapon.Price : 0;
            totalScore += GameController.instance.inventory.Armor != null ? GameController.instance.inventory.Armor.Price : 0;
            totalScore += GameController.instance.inventory.Accessory != null ? GameController.instance.inventory.Accessory.Price : 0;

            return totalScore;
        }
        set
        {
            // Writes slot 0, which the getter never reads; Reset uses this to zero that slot.
            stats[0] = value;
        }
    }

    public int Steps { get { return stats[2]; } set { stats[2] = value; } }
    public int HighScore { get { return stats[1]; } set { stats[1] = value; } }

    private void Awake()
    {
        stats = new int[STATS];

        // The tag is set before the save path is built, so the path carries "score".
        tag = "score";
        mySavePath = "save.es?encrypt=true&password=savable&tag=" + tag;
        Load();

    }

    public void AddCoin(int value=1)
    {
        stats[6] += value;
        GameController.instance.hud.SetCoinText(stats[6].ToString());
    }

    public void Reset()
    {
        Levels = 0;
        Kills = 0;
        Loot = 0;
        Score = 0;
        Steps = 0;
    }

    public void ShowStats()
    {
        // Compared against the computed Score before Reset zeroes the run counters.
        if (Score > HighScore)
        {
            HighScore = Score;
        }

        // Zeroed first so each scramble tween counts up from 0.
        enemies.text = "0";
        items.text = "0";
        levels.text = "0";
        score.text = "0";
        steps.text = "0";

        level.text = GameController.instance.player.Stats.Level.ToString();
        weapon.text = GameController.instance.inventory.Weapon == null ? "None" : GameController.instance.inventory.Weapon.CTitle;
        armor.text = GameController.instance.inventory.Armor == null ? "None" : GameController.instance.inventory.Armor.CTitle;
        accessory.text = GameController.instance.inventory.Accessory == null ? "None" : GameController.instance.inventory.Accessory.CTitle;

        enemies.DOText(Kills.ToString(), 1f, true, ScrambleMode.Numerals);
        items.DOText(Loot.ToString(), 2f, true, ScrambleMode.Numerals);
        levels.DOText(Levels.ToString(), 2f, true, ScrambleMode.Numerals);
        steps.DOText(Steps.ToString(), 2f, true, ScrambleMode.Numerals);
        score.DOText(Score.ToString(), 2f, true, ScrambleMode.Numerals);
        highscore.DOText(HighScore.ToString(), 2f, true, ScrambleMode.Numerals);
        // The tweens already hold their target strings, so they still show the pre-reset values.
        Reset();
    }


    protected override void Load()
    {
        base.Load();
        if (ES2.Exists(mySavePath))
        {
            // Replaces the array made in Awake; its length comes from the saved data.
            stats = ES2.LoadArray<int>(mySavePath);
        }
        else
        {
            for (int i = 0; i < stats.Length; i++)
            {
                stats[i] = 0;
            }
        }       
    }

    public override void Save()
    {
        base.Save();

        if (GameController.instance.IsGameOver())
        {
            // On game over the run counters are zeroed before writing, keeping HighScore and
            // Coins.
            Reset();
        }
        ES2.Save<int>(stats, mySavePath);       
    }
}
