// Stand-in for DOTween: the tweens the game starts, advanced in game time by the stand-in player
// loop (UnityEngine.Time.Advance).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only two eases, where DOTween offers many.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutBack
    }

    public class Tweener
    {
        static List<Tweener> running = new List<Tweener>();
        float from;
        float to;
        float duration;
        float elapsed;
        Action<float> setter;
        /// <summary>
        /// Tweens here start Linear, while DOTween's own default ease is OutQuad.
        /// </summary>
        Ease ease = Ease.Linear;
        Action onUpdate;

        internal Tweener(float from, float to, float duration, Action<float> setter)
        {
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.setter = setter;
            running.Add(this);
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tweener OnUpdate(Action action)
        {
            onUpdate = action;
            return this;
        }

        internal static void TickAll(float deltaTime)
        {
            foreach (Tweener tweener in running.ToArray())
            {
                tweener.elapsed += deltaTime;
                float t = Math.Min(tweener.elapsed / tweener.duration, 1);
                if (tweener.ease == Ease.OutBack)
                {
                    t = 1 + 2.70158f * (t - 1) * (t - 1) * (t - 1) + 1.70158f * (t - 1) * (t - 1);
                }
                tweener.setter(tweener.from + (tweener.to - tweener.from) * t);
                tweener.onUpdate?.Invoke();
                if (tweener.elapsed >= tweener.duration)
                {
                    running.Remove(tweener);
                }
            }
        }
    }

    public static class DOTween
    {
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new Tweener(getter(), endValue, duration, setter);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener(target.localScale.x, endValue, duration, v => target.localScale = new Vector3(v, v, v));
        }

        /// <summary>
        /// Moves the target by random offsets of up to strength, shrinking with fadeOut, then puts it
        /// back. vibrato, randomness and snapping shape a shake that nothing here draws.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato,
            float randomness, bool snapping, bool fadeOut)
        {
            Vector3 origin = target.position;
            return new Tweener(0, 1, duration, t =>
            {
                float amount = t < 1 ? strength * (fadeOut ? 1 - t : 1) : 0;
                target.position = new Vector3(origin.x + UnityEngine.Random.Range(-amount, amount),
                    origin.y + UnityEngine.Random.Range(-amount, amount), origin.z);
            });
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }
}
