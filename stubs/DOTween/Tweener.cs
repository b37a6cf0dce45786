// Stand-in for the tween library's Tweener: one running tween with its settings (SetUpdate,
// SetEase, SetLoops, SetDelay, OnComplete, OnStepComplete), and the list of live tweens that the
// engine stand-in's frame loop (Engine.Updated) advances.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public class Tweener
    {
        static readonly List<Tweener> live = new List<Tweener>();

        internal readonly Object target;
        internal bool paused;
        readonly float duration;
        readonly Func<Action<float>> begin; // reads the start value, returns the setter for progress
        Action<float> apply;
        Func<float, float> ease = t => 1f - (1f - t) * (1f - t); // default: out-quad
        bool unscaled;
        float delay;
        int loops = 1;
        bool yoyo;
        int stepsDone;
        float elapsed;
        internal bool killed;
        Action onComplete;
        Action onStepComplete;

        internal Tweener(Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            live.Add(this);
            // Re-subscribing each time keeps the hook even if the engine clears its event.
            Engine.Updated -= UpdateAll;
            Engine.Updated += UpdateAll;
        }

        public Tweener SetUpdate(bool isIndependentUpdate)
        {
            unscaled = isIndependentUpdate;
            return this;
        }

        public Tweener SetEase(Ease easeType)
        {
            ease = Curve(easeType);
            return this;
        }

        public Tweener SetEase(AnimationCurve curve)
        {
            ease = curve.Evaluate;
            return this;
        }

        public Tweener SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            yoyo = loopType == LoopType.Yoyo;
            return this;
        }

        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        public Tweener OnStepComplete(Action action)
        {
            onStepComplete = action;
            return this;
        }

        internal void SetLinear()
        {
            ease = t => t;
        }

        internal static IEnumerable<Tweener> Of(Object target)
        {
            return live.FindAll(t => ReferenceEquals(t.target, target));
        }

        static Func<float, float> Curve(Ease easeType)
        {
            switch (easeType)
            {
                case Ease.InOutBack:
                    return t =>
                    {
                        const float s = 1.70158f * 1.525f;
                        if (t < 0.5f)
                        {
                            float u = 2f * t;
                            return 0.5f * u * u * ((s + 1f) * u - s);
                        }
                        float v = 2f * t - 2f;
                        return 0.5f * (v * v * ((s + 1f) * v + s) + 2f);
                    };
                default:
                    return t => t;
            }
        }

        // Advances every live tween by one frame; tweens made during this pass start next frame.
        static void UpdateAll()
        {
            float scaled = Time.deltaTime * DOTween.timeScale;
            float real = Time.unscaledDeltaTime;
            foreach (Tweener tween in live.ToArray())
            {
                if (tween.killed)
                {
                    continue;
                }
                try
                {
                    tween.Advance(tween.unscaled ? real : scaled);
                }
                catch (Exception e)
                {
                    // A failing callback is logged like any script error; the other tweens go on.
                    tween.killed = true;
                    Engine.Exceptions.Add(e);
                    Debug.LogException(e);
                }
            }
            live.RemoveAll(t => t.killed);
        }

        void Advance(float dt)
        {
            // The gameObject test also catches a Transform, which the engine stand-in leaves
            // unmarked when its object is destroyed.
            if (target == null || target is Component c && c.gameObject == null)
            {
                killed = true; // target destroyed: drop without calling back
                return;
            }
            if (paused)
            {
                return;
            }
            elapsed += dt;
            if (elapsed < delay)
            {
                return;
            }
            if (apply == null)
            {
                apply = begin();
            }
            float pos = elapsed - delay;
            int reached = duration > 0f ? (int)Math.Floor(pos / duration) : int.MaxValue;
            if (loops >= 0 && reached >= Math.Max(loops, 1))
            {
                int last = Math.Max(loops, 1) - 1;
                apply(yoyo && last % 2 == 1 ? 0f : 1f);
                killed = true;
                for (; stepsDone <= last; stepsDone++)
                {
                    onStepComplete?.Invoke();
                }
                onComplete?.Invoke();
                return;
            }
            if (duration <= 0f)
            {
                apply(1f); // endless loops of no length: hold the end value
                return;
            }
            float local = pos / duration - reached;
            apply(ease(yoyo && reached % 2 == 1 ? 1f - local : local));
            for (; stepsDone < reached; stepsDone++)
            {
                onStepComplete?.Invoke();
            }
        }
    }
}
