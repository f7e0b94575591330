// Stand-in for Demigiant's DOTween (DG.Tweening) (not its code): the tween shortcuts the scripts call. Tweens advance
// in simulated time (Time.deltaTime), driven by a hidden runner object made on demand. DOText types the text over its
// duration (scramble modes are accepted, shown as plain typing); DOJump and DOShakePosition add their offset on top
// of any other movement and end where they started the offset.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public enum ScrambleMode { None, Numerals }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float elapsed;
        internal bool done;
        internal Action<float> apply;   // applies progress 0..1

        internal void Advance(float dt)
        {
            elapsed += dt;
            // Progress is linear here, while real DOTween eases every tween with its default ease,
            // OutQuad, unless another ease is set.
            float t = duration <= 0f ? 1f : Math.Min(1f, elapsed / duration);
            apply(t);
            if (t >= 1f)
                done = true;
        }

        internal void Complete()
        {
            if (done)
                return;
            apply(1f);
            done = true;
        }
    }

    public class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
    }

    // The hidden object whose Update advances every tween.
    internal class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Step(Time.deltaTime);
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenRunner runner;

        static TweenManager()
        {
            Host.Unloading += () => { tweens.Clear(); runner = null; };
        }

        internal static T Start<T>(T tween, object target, float duration, Action<float> apply) where T : Tween
        {
            if (runner == null)
                runner = new GameObject("DOTween").AddComponent<DOTweenRunner>();
            tween.target = target;
            tween.duration = duration;
            tween.apply = apply;
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float dt)
        {
            foreach (Tween tw in tweens.ToArray())
            {
                if (tw.done)
                    continue;
                if (tw.target is UnityEngine.Object o && o == null)
                    tw.done = true;
                else
                    tw.Advance(dt);
            }
            tweens.RemoveAll(tw => tw.done);
        }

        internal static int Complete(object target)
        {
            int n = 0;
            foreach (Tween tw in tweens.ToArray())
            {
                if (tw.done || tw.target != target)
                    continue;
                tw.Complete();
                n++;
            }
            tweens.RemoveAll(tw => tw.done);
            return n;
        }

        // A movement that adds offset(t) to the transform, keeping whatever else moved it meanwhile.
        internal static Action<float> AddOffset(Transform target, Func<float, Vector3> offset)
        {
            Vector3 last = Vector3.zero;
            return t =>
            {
                Vector3 now = offset(t);
                target.position = target.position + (now - last);
                last = now;
            };
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOText(this TMP_Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None)
        {
            endValue = endValue ?? "";
            return TweenManager.Start(new Tweener(), target, duration, t =>
            {
                // The richTextEnabled argument is ignored, so rich-text tags are typed out
                // character by character, whereas DOTween, when it is true, skips over tags while
                // typing.
                target.text = endValue.Substring(0, t >= 1f ? endValue.Length : (int)(endValue.Length * t));
            });
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float from = target.color.a;
            return TweenManager.Start(new Tweener(), target, duration, t =>
            {
                Color c = target.color;
                c.a = from + (endValue - from) * t;
                target.color = c;
            });
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 start = target.position;
            int jumps = Math.Max(1, numJumps);
            return TweenManager.Start(new Sequence(), target, duration, TweenManager.AddOffset(target, t =>
            {
                float f = t * jumps % 1f;
                float arc = t >= 1f ? 0f : 4f * jumpPower * f * (1f - f);
                return (endValue - start) * t + Vector3.up * arc;
            }));
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10)
        {
            return TweenManager.Start(new Tweener(), target, duration, TweenManager.AddOffset(target, t =>
            {
                if (t >= 1f)
                    return Vector3.zero;
                // The shake here is a fixed pair of sine waves that fade linearly to zero, unlike
                // DOTween's shake, which picks random directions through a randomness argument
                // this stub lacks.
                float s = strength * (1f - t);
                float a = 2f * (float)Math.PI * vibrato * t;
                return new Vector3((float)Math.Sin(a) * s, (float)Math.Sin(a * 1.3f) * s, 0f);
            }));
        }

        // Finishes at once every tween on this target; returns how many.
        public static int DOComplete(this Component target)
        {
            return TweenManager.Complete(target);
        }
    }
}
