// Stand-in for the tween library's shortcut extension methods (DG.Tweening): the DO... calls the
// game's scripts make on transforms, UI graphics, sprites, line renderers and cameras, and
// DOPause/DOPlay/DOKill on a target's tweens.
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Seeded with 0, so the shake directions repeat the same way on every run, unlike DOTween,
        /// which draws them from Unity's random generator.
        /// </summary>
        static readonly System.Random shakeRandom = new System.Random(0);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, duration, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Float(target, duration, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Color from = target.color;
                return p => target.color = Mix(from, endValue, p);
            });
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Color from = target.color;
                return p => target.color = Mix(from, endValue, p);
            });
        }

        public static Tweener DOColor(this LineRenderer target, Color2 startValue, Color2 endValue, float duration)
        {
            return new Tweener(target, duration, () => p =>
            {
                target.startColor = Mix(startValue.ca, endValue.ca, p);
                target.endColor = Mix(startValue.cb, endValue.cb, p);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.localScale.x, x =>
            {
                Vector3 s = target.localScale;
                s.x = x;
                target.localScale = s;
            }, endValue);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.localScale.y, y =>
            {
                Vector3 s = target.localScale;
                s.y = y;
                target.localScale = s;
            }, endValue);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.position.x, x =>
            {
                Vector3 v = target.position;
                v.x = x;
                target.position = v;
            }, endValue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.localPosition.x, x =>
            {
                Vector3 v = target.localPosition;
                v.x = x;
                target.localPosition = v;
            }, endValue);
        }

        // Turns the euler angles to endValue; Fast takes the shorter way round on each axis.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.eulerAngles;
                Vector3 to = endValue;
                if (mode == RotateMode.Fast)
                {
                    to = new Vector3(from.x + Turn(from.x, endValue.x), from.y + Turn(from.y, endValue.y),
                        from.z + Turn(from.z, endValue.z));
                }
                return p => target.eulerAngles = p == 1f ? endValue : Mix(from, to, p);
            });
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato,
            float randomness, bool snapping, bool fadeOut = true)
        {
            return Shake(target, target, duration, strength, vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato,
            float randomness, bool fadeOut)
        {
            return Shake(target, target.transform, duration, strength, vibrato, randomness, false, fadeOut);
        }

        /// <summary>
        /// DOTween's DOPause and DOPlay return how many tweens they touched; these two return
        /// nothing, so no count can be read here.
        /// </summary>
        public static void DOPause(this Component target)
        {
            foreach (Tweener tween in Tweener.Of(target))
            {
                tween.paused = true;
            }
        }

        public static void DOPlay(this Component target)
        {
            foreach (Tweener tween in Tweener.Of(target))
            {
                tween.paused = false;
            }
        }

        // Drops the target's tweens without completing them.
        public static void DOKill(this Component target)
        {
            // DOTween's DOKill also takes a complete flag and returns the number of tweens killed.
            // This one has neither, so a kill here can never jump a tween to its end first.
            foreach (Tweener tween in Tweener.Of(target))
            {
                tween.killed = true;
            }
        }

        // Moves the local position by `strength` in a new direction `vibrato` times a second (each
        // direction roughly opposite the last, spread by `randomness` degrees), then puts it back.
        static Tweener Shake(Object target, Transform t, float duration, float strength, int vibrato,
            float randomness, bool snapping, bool fadeOut)
        {
            Tweener tween = new Tweener(target, duration, () =>
            {
                Vector3 start = t.localPosition;
                int shakes = Math.Max(1, (int)(vibrato * duration));
                int shake = -1;
                double angle = shakeRandom.NextDouble() * 360.0;
                return p =>
                {
                    if (p >= 1f)
                    {
                        t.localPosition = start;
                        return;
                    }
                    int now = (int)(p * shakes);
                    if (now != shake)
                    {
                        shake = now;
                        angle += 180.0 + (shakeRandom.NextDouble() * 2.0 - 1.0) * randomness;
                    }
                    float size = strength * (fadeOut ? 1f - p : 1f);
                    float x = size * (float)Math.Cos(angle * Math.PI / 180.0);
                    float y = size * (float)Math.Sin(angle * Math.PI / 180.0);
                    if (snapping)
                    {
                        x = (float)Math.Round(x);
                        y = (float)Math.Round(y);
                    }
                    t.localPosition = new Vector3(start.x + x, start.y + y, start.z);
                };
            });
            tween.SetLinear();
            return tween;
        }

        static Tweener Float(Object target, float duration, Func<float> get, Action<float> set, float end)
        {
            return new Tweener(target, duration, () =>
            {
                float from = get();
                return p => set(Mix(from, end, p));
            });
        }

        static Tweener Vector(Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = get();
                return p => set(Mix(from, end, p));
            });
        }

        // The signed shorter turn from one angle to another, in -180..180 degrees.
        static float Turn(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d < -180f)
            {
                d += 360f;
            }
            return d;
        }

        // Unclamped blend that lands exactly on b at p = 1 (eases may overshoot 0..1).
        static float Mix(float a, float b, float p)
        {
            return p == 1f ? b : a + (b - a) * p;
        }

        static Vector3 Mix(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(Mix(a.x, b.x, p), Mix(a.y, b.y, p), Mix(a.z, b.z, p));
        }

        static Color Mix(Color a, Color b, float p)
        {
            return new Color(Mix(a.r, b.r, p), Mix(a.g, b.g, p), Mix(a.b, b.b, p), Mix(a.a, b.a, p));
        }
    }
}
