// A small working replacement for DOTween (DG.Tweening), the tweening library the game uses, which
// no registry here serves: a tween moves its value to the end value over its time in game time,
// every frame of the Engine loop, and calls OnComplete once when done.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public class Tween
    {
        internal Action<float> apply;
        internal float duration;
        internal float elapsed;
        TweenCallback onComplete;

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        // Moves on by dt; true once done.
        internal bool Advance(float dt)
        {
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            apply(t);
            if (t < 1)
                return false;
            if (onComplete != null)
                onComplete();
            return true;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { }

        public static Tween To(Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            Color start = getter();
            return Add(t => setter(Color.Lerp(start, endValue, t)), duration);
        }

        internal static Tween Add(Action<float> apply, float duration)
        {
            Tween tween = new Tween { apply = apply, duration = duration };
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float dt)
        {
            foreach (Tween tween in tweens.ToList())
                if (tween.Advance(dt))
                    tweens.Remove(tween);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localPosition;
            return DOTween.Add(t => target.localPosition = Vector3.Lerp(start, endValue, t), duration);
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return DOTween.Add(t => target.localScale = Vector3.Lerp(start, endValue, t), duration);
        }
    }
}
