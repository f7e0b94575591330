/*
 * Shows one gem-priced shop entry. Setup rolls the category list entry at id, clears its curse,
 * sets fixed values for money and eggs, and fills the UI text. Buy opens a confirm box that calls
 * back ConfirmBuy, which spends gems only after the inventory accepts the item.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IAPItemSlot : MonoBehaviour {

	public Image image;
	public TextMeshProUGUI title;
	public TextMeshProUGUI desc;
	public TextMeshProUGUI costt;

	private ItemCategory itemCat;
	private int itemId;
	private int cost;
	private InventoryItem item;

	public void Setup(ItemCategory cat, int id, int cost) {
		this.itemCat = cat;
		this.itemId = id;
		this.cost = cost;

		item = InventoryItem.GetList(cat)[id];
		image.sprite = item.itemIcon;
		item.RollItem (true);
		item.cursed = false;

		if (item.IsMoney ()) {
			// Money entries always offer 1000 coins, whatever the roll produced.
			item.value = 1000;
		}

		if (item.IsEgg ()) {
			switch (item.value) {
			case 0:
				item.title = "Bug Egg";
				break;
			case 1:
				item.title = "Bat Egg";
				break;
			case 2:
				item.title = "Dragon Egg";
				break;
			}
		}

		title.text = item.Title;
		desc.text = item.Description;
		costt.text = cost.ToString ();
	}

	public void Buy() {
		GameController.instance.hud.ItemInfoBox.ShowGemItem (item, ConfirmBuy, cost);

	}

	void ConfirmBuy () {
		// Gems are removed only when AddItem returns true, so a full inventory costs nothing.
		if (GameController.instance.iapContent.Gems >= cost) {
			if (GameController.instance.inventory.AddItem (item)) {
				GameController.instance.iapContent.RemoveGems (cost);
			}
		} else {
			GameController.instance.hud.AddToLog ("Need more gems!");
			Debug.Log ("NEED MORE GEMS");
			transform.parent.parent.parent.GetChild (0).GetComponent<Button> ().onClick.Invoke ();
		}
	}
}
