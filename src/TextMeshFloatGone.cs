using TMPro;
using UnityEngine;

/// <summary>
/// SetText: pooled damage text that rises and then goes back to its pool. HideIn: a unit's emoji
/// text shown for some seconds, then hidden.
/// </summary>
public class TextMeshFloatGone : MonoBehaviour {
	const float kFloatTime = 0.8f;
	const float kRiseSpeed = 1f;

	TextMeshPro textMesh;
	float timeLeft;
	bool pooled;

	void Awake() {
		textMesh = GetComponent<TextMeshPro>();
	}

	public void SetText(string text, Vector3 pos) {
		textMesh.text = text;
		transform.position = pos;
		timeLeft = kFloatTime;
		pooled = true;
	}

	public void HideIn(string text, float seconds) {
		// Activated first, so a never-active emoji gets its Awake before the text is set.
		gameObject.SetActive(true);
		textMesh.text = text;
		timeLeft = seconds;
		pooled = false;
	}

	void Update() {
		if (timeLeft <= 0f) {
			return;
		}
		timeLeft -= Time.deltaTime;
		if (pooled) {
			transform.position += Vector3.up * kRiseSpeed * Time.deltaTime;
		}
		if (timeLeft <= 0f) {
			if (pooled) {
				FastPoolManager.GetPool(Definitions.kDamageTextPoolId).FastDestroy(gameObject);
			} else {
				gameObject.SetActive(false);
			}
		}
	}
}
