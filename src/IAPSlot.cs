/*
 * Shows a store item's title, value and price in three text labels and keeps its product id, which
 * Purchase then passes to the game controller's purchase object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class IAPSlot : MonoBehaviour {

	public TextMeshProUGUI title;
	public TextMeshProUGUI value;
	public TextMeshProUGUI price;
	string productId;
	public void Setup (string title, string value, string price, string productId) {
	this.title.text 	= title;
	this.value.text 	= value;
	this.price.text 	= price;
	this.productId = productId;
	}


	/// <summary>
	/// Setup must run first; until then productId is null.
	/// </summary>
	public void Purchase () {
		GameController.instance.purchase.BuyProductID(productId);
	}
}
