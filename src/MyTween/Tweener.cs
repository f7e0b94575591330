using System;
using UnityEngine;

namespace MyTween {
	/// <summary>
	/// Moves its object from one point to another over a duration, then calls back. One move per
	/// object: MoveTo adds the component on first use, and a new MoveTo replaces the running one.
	/// </summary>
	public class Tweener : MonoBehaviour {
		public enum TweenerEaseType {
			Linear,
			EaseInOutSine
		}

		Vector3 from;
		Vector3 to;
		float duration;
		float elapsed;
		TweenerEaseType ease;
		Action callback;
		bool moving;

		public static void MoveTo(GameObject obj, Vector3 from, Vector3 to, float duration, float delay,
			TweenerEaseType ease = TweenerEaseType.Linear, Action callback = null) {
			Tweener tweener = obj.GetComponent<Tweener>();
			if (tweener == null) {
				tweener = obj.AddComponent<Tweener>();
			}
			tweener.from = from;
			tweener.to = to;
			tweener.duration = duration;
			// Counts up through the delay before the move starts.
			tweener.elapsed = -delay;
			tweener.ease = ease;
			tweener.callback = callback;
			tweener.moving = true;
		}

		/// <summary>
		/// Halts the object where it is; its callback is dropped.
		/// </summary>
		public static void Stop(GameObject obj) {
			Tweener tweener = obj.GetComponent<Tweener>();
			if (tweener != null) {
				tweener.moving = false;
				tweener.callback = null;
			}
		}

		void Update() {
			if (!moving) {
				return;
			}
			elapsed += Time.deltaTime;
			if (elapsed < 0f) {
				return;
			}
			float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
			if (ease == TweenerEaseType.EaseInOutSine) {
				t = (1f - Mathf.Cos(Mathf.PI * t)) / 2f;
			}
			transform.position = Vector3.LerpUnclamped(from, to, t);
			if (elapsed >= duration) {
				moving = false;
				// Cleared first: the callback may start a new move on this object.
				Action done = callback;
				callback = null;
				if (done != null) {
					done();
				}
			}
		}
	}
}
