// A small working replacement for DOTween (DG.Tweening), not DOTween itself: tweens and sequences that really
// move values over the engine stand-in's frames, with only the members the game's scripts call.
// A tween starts playing in the frame after it is made, takes its start value when it begins, lands exactly on
// its end value and then calls OnComplete. Tweens whose target is destroyed are dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal float duration, elapsed;
        internal bool isIndependentUpdate, done;
        internal int bornFrame = Engine.frame;
        internal Object target;
        internal Action begin;
        internal Action<float> apply;
        TweenCallback onComplete;

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        // True: runs on unscaled time.
        public Tween SetUpdate(bool isIndependentUpdate)
        {
            this.isIndependentUpdate = isIndependentUpdate;
            return this;
        }

        internal virtual bool IsDead => target is not null && target == null;

        // Moves to a time from its own start; true once it has ended.
        internal virtual bool Goto(float time)
        {
            if (begin != null) { begin(); begin = null; }
            apply?.Invoke(duration > 0 ? Math.Min(time / duration, 1) : 1);
            if (time < duration) return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();

        // After all before it.
        public Sequence Append(Tween tween) => Insert(duration, tween);

        // Starting with the item before it.
        public Sequence Join(Tween tween) => Insert(items.Count > 0 ? items[^1].start : 0, tween);

        // At the current end.
        public Sequence AppendCallback(TweenCallback callback) => Append(new Tween().OnComplete(callback));

        Sequence Insert(float start, Tween tween)
        {
            DOTween.tweens.Remove(tween);
            items.Add((start, tween));
            duration = Math.Max(duration, start + tween.duration);
            return this;
        }

        internal override bool IsDead => items.Any(i => i.tween.IsDead);

        internal override bool Goto(float time)
        {
            foreach ((float start, Tween tween) in items)
                if (!tween.done && time >= start) tween.done = tween.Goto(time - start);
            return base.Goto(time);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() => Play(new Sequence());

        internal static T Play<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static void Step()
        {
            foreach (Tween tween in tweens.ToList())
            {
                if (tween.bornFrame == Engine.frame) continue;
                tween.elapsed += tween.isIndependentUpdate ? Engine.FrameTime : Time.deltaTime;
                if (tween.IsDead || tween.Goto(tween.elapsed)) tweens.Remove(tween);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Tween To(Object target, float duration, Action begin, Action<float> apply) =>
            DOTween.Play(new Tween { target = target, duration = duration, begin = begin, apply = apply });

        static float Lerp(float from, float to, float t) => t < 1 ? from + (to - from) * t : to;

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return To(target, duration, () => from = target.localScale,
                t => target.localScale = new Vector3(Lerp(from.x, endValue.x, t), Lerp(from.y, endValue.y, t), Lerp(from.z, endValue.z, t)));
        }

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            float from = 0;
            return To(target, duration, () => from = target.anchoredPosition.y,
                t => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Lerp(from, endValue, t)));
        }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0;
            return To(target, duration, () => from = target.alpha, t => target.alpha = Lerp(from, endValue, t));
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            float from = 0;
            return To(target, duration, () => from = target.color.a, t =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, Lerp(from, endValue, t));
            });
        }
    }
}
