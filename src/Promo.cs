/*
 * Downloads a comma-separated promo record on Awake and keeps its id, store link and image link.
 * It then downloads the image into the Image component. GoPromo logs the click with the promo id
 * and opens a store page chosen by platform.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class Promo : MonoBehaviour {

	[SerializeField]
	private Image image;

	private string promoimageurl;
	public string url = "http://www.talvoria.com/app/promo.php?a=rogue";
	private string promourl = "market://details?id=com.talvoria.puzzlecastle";
	private string iospromourl = "https://itunes.apple.com/us/app/puzzle-castles/id1078131316?ls=1&mt=8";
	private string promoid = "0";

	void Awake () {
		StartCoroutine(LoadPromo ());
	}

	IEnumerator LoadPromo() {
		WWW hs_get = new WWW(url);
		yield return hs_get;
		if (hs_get.error != null) {
        }
		else {
			if(hs_get.text.Length > 0 && hs_get.text != string.Empty){
				// Expected order is id, then store link, then image link.
				string[] rows = hs_get.text.Split(new char[] {','});
				promoid = rows[0];
				promourl = rows[1];
				promoimageurl = rows[2];	
				StartCoroutine ("LoadImg");
			}
			else{
				yield return null;
			}
		}
	}

	IEnumerator LoadImg()
	{
        // The texture starts at the Image rect's size; LoadImageIntoTexture then replaces its
        // contents and size with the downloaded image.
        Texture2D texture = new Texture2D((int)image.GetComponent<RectTransform>().rect.width, (int)image.GetComponent<RectTransform>().rect.height);
        WWW www = new WWW(promoimageurl);
		yield return www;
        www.LoadImageIntoTexture(texture);
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
		image.sprite = sprite;
	}

	public void GoPromo()
	{
		MyAnalytics.LogClick ("Promo click"+promoid);
		// Only Android uses the downloaded link, or the default when the download failed; every
		// other platform opens the fixed iOS link.
		if (Application.platform == RuntimePlatform.Android) {
			Application.OpenURL(promourl);
		}
		else
		{
			Application.OpenURL(iospromourl);
		}
	}
}
