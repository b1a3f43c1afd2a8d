/*
 * Stand-in for DOTween (DG.Tweening): DOMove, DORotate, DOScale and DOShakeScale on a Transform,
 * with SetDelay and OnComplete. Each tween runs on frame time: its delay, then a linear
 * interpolation over its duration from the value it finds when it begins, then the end value and
 * OnComplete. A hidden kept object's Update drives them; a tween whose target is destroyed stops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public class Tween
    {
        internal Transform target;
        internal float delay;
        internal float duration;
        internal float elapsed;
        internal bool started;
        internal Action begin;
        internal Action<float> apply;
        internal TweenCallback onComplete;
    }

    public sealed class Tweener : Tween
    {
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // The snapping argument is ignored here; DOTween with snapping true rounds the moved
            // values to whole numbers.
            Vector3 from = Vector3.zero;
            return DOTween.Add(target, duration, () => from = target.position, t => target.position = Vector3.LerpUnclamped(from, endValue, t));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The mode is ignored: Euler angles are interpolated axis by axis, so 350 to 10
            // degrees turns 340 degrees back, where DOTween's Fast mode takes the shortest way.
            Vector3 from = Vector3.zero;
            return DOTween.Add(target, duration, () => from = target.eulerAngles, t => target.rotation = Quaternion.Euler(Vector3.LerpUnclamped(from, endValue, t)));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(target, duration, () => from = target.localScale, t => target.localScale = Vector3.LerpUnclamped(from, endValue, t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, Vector3.one * endValue, duration);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            // Randomness is ignored and one sine offset goes to all three axes, where DOTween
            // shakes each axis in a random direction.
            Vector3 from = Vector3.one;
            return DOTween.Add(target, duration, () => from = target.localScale, t =>
            {
                float amount = t >= 1 ? 0 : strength * (fadeOut ? 1 - t : 1) * (float)Math.Sin(t * vibrato * 2 * Math.PI);
                target.localScale = from + Vector3.one * amount;
            });
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static GameObject runner;

        internal static Tweener Add(Transform target, float duration, Action begin, Action<float> apply)
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]");
                runner.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(runner);
            }
            var tween = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float deltaTime)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.target == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                float dt = deltaTime;
                if (tween.delay > 0)
                {
                    tween.delay -= dt;
                    if (tween.delay > 0)
                    {
                        continue;
                    }
                    dt = -tween.delay;
                    tween.delay = 0;
                }
                if (!tween.started)
                {
                    tween.started = true;
                    tween.begin();
                }
                tween.elapsed += dt;
                // Progress is linear here, while DOTween's default ease is OutQuad, so values
                // midway differ.
                float t = tween.duration <= 0 ? 1 : Math.Min(1, tween.elapsed / tween.duration);
                tween.apply(t);
                if (t >= 1)
                {
                    tweens.Remove(tween);
                    if (tween.onComplete != null)
                    {
                        try
                        {
                            tween.onComplete();
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
            }
        }

        internal static void Reset()
        {
            tweens.Clear();
            runner = null;
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }
}
