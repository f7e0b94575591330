/*
 * Runs a slot-machine style starting bonus. Roll hides the buttons and starts RollIt, which
 * flickers random items from random categories with slowing delays and then shows an item rolled
 * at the start. Take adds that item to the inventory, and RerollForSouls charges coins before
 * rolling again. The spinning flag blocks a second roll and taking during a spin.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StartingBonusController : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI title, desc;
    [SerializeField] private GameObject takeButton, paidSpin, adSpin, doneButton;
    [SerializeField] private TextMeshProUGUI takeText;
    
    private InventoryItem item;
    private bool spinning = false;    

    private Sprite defaultIcon;
    private void Awake()
    {
        defaultIcon = icon.sprite;
        // The cost label is built once, from the constant gamble cost.
        paidSpin.GetComponentInChildren<TextMeshProUGUI>().text = "SPIN - " + Definitions.CoinText(Definitions.kGambleCost.ToString());
    }

    public void Roll()
    {
        if (!spinning)
        {
            takeButton.SetActive(false);
            spinning = true;
            paidSpin.SetActive(false);
            doneButton.SetActive(false);
            // Stopping by name first leaves at most one RollIt running.
            StopCoroutine("RollIt");
            StartCoroutine("RollIt");
            MyAnalytics.LogClick("Spinning");
        }
    }

    void SpinItem(InventoryItem item, bool final=false)
    {
        icon.sprite = item.itemIcon;
        title.text = item.Title;  
    }

    IEnumerator RollIt()
    {
        List<InventoryItem> items = InventoryItem.GetList((ItemCategory)UnityEngine.Random.Range(1, 6));
        // The prize is decided before the animation; the flickering items are only visual.
        item = new InventoryItem(GameController.instance.board.RollItem());
        item.RollItem(true);
        int spin = 45;

        gameObject.transform.DOShakePosition(2, 10, 50);
        GameController.instance.soundController.PlaySfx(SFX.rolling);

        while (spin > 0)
        {
            
            items = InventoryItem.GetList((ItemCategory)UnityEngine.Random.Range(1, 6));
            spin--;
            // spin is decremented first, so indices run from 44 down to 0; for example spin 44
            // with 10 items shows index 4.
            SpinItem(items[spin % items.Count]);

            // Delays: 0.02 s for spin 44 to 5 (40 steps), 0.1 s for 4 and 3, 0.15 s for 2 and 1,
            // and 0.25 s for 0, about 1.55 s in all against the 2 s shake.
            if (spin < 1)
            {
                yield return new WaitForSeconds(0.25f);
            }
            else if (spin < 3)
            {
                yield return new WaitForSeconds(0.15f);
            }
            else if (spin < 5)
            {
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return new WaitForSeconds(0.02f);
            }
            
        }
        yield return null;
        
        SpinItem(item, true);
        GameController.instance.soundController.PlaySfx(SFX.rollDone);

        spinning = false;
        takeButton.SetActive(true);
        paidSpin.SetActive(true);
        doneButton.SetActive(true);
    }

    public void RerollForSouls()
    {     
        GameController.instance.soundController.PlaySfx(SFX.click);
        // Money is checked and deducted here; Roll itself does no cost check.
        if (GameController.instance.inventory.Money >= Definitions.kGambleCost)
        {
            MyAnalytics.LogClick("Paid Spin");
            GameController.instance.inventory.AddMoney(-Definitions.kGambleCost);
            Roll();
        }
        else
        {
            GameController.instance.hud.AddToLog("I must hunt for more coins.");
        }
    }

    public void Take()
    {
        GameController.instance.soundController.PlaySfx(SFX.click);
        if (spinning)
        {
            return;
        }

        // Only a successful add clears the item and hides Take; a failed add keeps it so it can be
        // taken later.
        if (GameController.instance.inventory.AddItem(item))
        {
            title.text = "SPIN TO WIN! NO SPIN NO WIN!";
            item = null;
            icon.sprite = defaultIcon;
            takeButton.SetActive(false);
        }
    }

    public void Show()
    {
        GameController.instance.hud.ShowStartingBonus(true);
        paidSpin.SetActive(true);
        doneButton.SetActive(true);
        // Take stays hidden when nothing has been rolled; an unclaimed item stays takeable.
        if (item == null)
        {
            takeButton.SetActive(false);
        }
    }
}
