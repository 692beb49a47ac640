// Small working replacement for DOTween (DG.Tweening), not DOTween itself: tweens run on frame time from
// their start value to their end value with their ease; sequences play their parts in turn.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, OutCubic, OutQuart }

    public abstract class Tween
    {
        internal object id;
        internal Object target;
        internal float duration, time;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart, onComplete;
        internal int createdFrame = Time.frameCount;
        bool _started;
        internal bool completed;

        /// <summary>Plays the tween to the given time from its start; returns true once it has ended.</summary>
        internal bool Goto(float t)
        {
            if (completed) return true;
            if (!_started)
            {
                _started = true;
                Begin();
                onStart?.Invoke();
            }
            time = Math.Min(t, duration);
            Apply(time);
            if (t < duration) return false;
            completed = true;
            onComplete?.Invoke();
            return true;
        }

        internal virtual void Begin() { }
        internal abstract void Apply(float t);
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> _begin;
        Action<float> _set;

        /// <param name="begin">Reads the start value and gives the setter of an eased share from 0 to 1.</param>
        internal Tweener(Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            _begin = begin;
            DOTween.Add(this);
        }

        internal override void Begin() => _set = _begin();

        internal override void Apply(float t)
        {
            var k = duration <= 0 ? 1 : t / duration;
            _set(ease == Ease.Linear ? k : ease == Ease.OutQuad ? 1 - (1 - k) * (1 - k)
                : ease == Ease.OutCubic ? 1 - (float) Math.Pow(1 - k, 3) : 1 - (float) Math.Pow(1 - k, 4));
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> _parts = new List<(float, Tween, TweenCallback)>();
        int _done;

        public Sequence Append(Tween tween)
        {
            DOTween.Tweens.Remove(tween);
            _parts.Add((duration, tween, null));
            duration += tween.duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _parts.Add((duration, null, callback));
            return this;
        }

        internal override void Apply(float t)
        {
            for (; _done < _parts.Count && _parts[_done].at <= t; _done++)
            {
                var (at, tween, callback) = _parts[_done];
                if (callback != null) callback();
                else if (!tween.Goto(t - at)) break;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Tweens = new List<Tween>();
        static GameObject _runner;

        internal static void Add(Tween tween)
        {
            if (_runner == null || _runner.destroyed)
            {
                Tweens.Clear();
                _runner = new GameObject("[DOTween]", typeof(Runner));
                Object.DontDestroyOnLoad(_runner);
            }
            Tweens.Add(tween);
        }

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(null, () => getter(), v => setter(v), endValue, duration);
        }

        /// <summary>Tweens one value of the target from what it is at the start to the end value.</summary>
        internal static Tweener To(Object target, Func<float> get, Action<float> set, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = get();
                return k => set(from + (endValue - from) * k);
            });
        }

        public static void Kill(object id)
        {
            foreach (var tween in Tweens.Where(t => Equals(t.id, id)).ToList())
            {
                tween.completed = true;
                Tweens.Remove(tween);
            }
        }

        /// <summary>Updates the tweens each frame from the kept "[DOTween]" object, as DOTween does.</summary>
        class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (var tween in Tweens.ToList())
                {
                    if (tween.createdFrame == Time.frameCount || !Tweens.Contains(tween)) continue;
                    if (tween.target is Component c && c.destroyed || tween.Goto(tween.time + Time.deltaTime))
                        Tweens.Remove(tween);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween => Set(tween, t => t.ease = ease);
        public static T SetId<T>(this T tween, object id) where T : Tween => Set(tween, t => t.id = id);
        public static T OnStart<T>(this T tween, TweenCallback action) where T : Tween => Set(tween, t => t.onStart = action);
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween => Set(tween, t => t.onComplete = action);

        static T Set<T>(T tween, Action<Tween> set) where T : Tween
        {
            set(tween);
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.position;
                return k => target.position = from + (endValue - from) * k;
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.position.y,
                y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.localPosition.x, x => target.localPosition.x = x, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                return k => target.localScale = from + (endValue - from) * k;
            });
        }

        /// <summary>Moves within the strength, less as it goes when fading out, and ends where it began.</summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            var random = new System.Random();
            return new Tweener(target, duration, () =>
            {
                var from = target.transform.position;
                return k =>
                {
                    var reach = k >= 1 ? 0 : strength * (fadeOut ? 1 - k : 1);
                    target.transform.position = from + new Vector3((float) (random.NextDouble() * 2 - 1) * reach, (float) (random.NextDouble() * 2 - 1) * reach);
                };
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.color.a, a => target.color.a = a, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.color.a, a => target.color.a = a, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }
    }
}
