// Stand-in for DOTween (DG.Tweening), the tween engine: the scale, local move and colour tweens the
// game's scripts start. Tweens advance on Unity's frame loop, interpolate linearly for every Ease and
// reach their end value once their duration has passed.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        OutBack,
    }

    public static class DOTween
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();
        private static DOTweenRunner runner;

        /// <summary>
        /// This stub takes no settings and returns nothing, unlike DOTween.Init, which accepts
        /// recycling, safe-mode and log options and returns a settings object.
        /// </summary>
        public static void Init()
        {
            Debug.Log("DOTween.Init : tween engine ready");
            EnsureRunner();
        }

        internal static void Add(Tweener tween)
        {
            EnsureRunner();
            tweens.Add(tween);
        }

        /// <summary>
        /// Advances every live tween. Tweens created during this pass start on the next one.
        /// </summary>
        internal static void Advance(float deltaTime)
        {
            int count = tweens.Count;
            for (int i = 0; i < count; i++)
            {
                if (tweens[i].Target != null)
                {
                    tweens[i].Advance(deltaTime);
                }
            }
            tweens.RemoveAll(t => t.Target == null || t.IsComplete);
        }

        private static void EnsureRunner()
        {
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
        }
    }

    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Advance(Time.deltaTime);
        }
    }

    public abstract class Tweener
    {
        internal readonly Object Target;
        private readonly float duration;
        private float elapsed;

        protected Tweener(Object target, float duration)
        {
            Target = target;
            this.duration = duration;
            DOTween.Add(this);
        }

        public Ease EaseType { get; private set; } = Ease.OutQuad;

        public bool IsComplete { get; private set; }

        public Tweener SetEase(Ease ease)
        {
            EaseType = ease;
            return this;
        }

        /// <summary>
        /// The given end value becomes the start: the target jumps there now and tweens back to the
        /// value it had.
        /// </summary>
        public Tweener From()
        {
            SwapEnds();
            Apply(0f);
            return this;
        }

        internal void Advance(float deltaTime)
        {
            elapsed += deltaTime;
            float t = duration > 0f ? Math.Min(elapsed / duration, 1f) : 1f;
            Apply(t);
            IsComplete = t >= 1f;
        }

        protected abstract void SwapEnds();

        protected abstract void Apply(float t);
    }

    internal sealed class Tweener<T> : Tweener
    {
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private T start;
        private T end;

        public Tweener(Object target, T start, T end, float duration, Action<T> setter, Func<T, T, float, T> lerp)
            : base(target, duration)
        {
            this.start = start;
            this.end = end;
            this.setter = setter;
            this.lerp = lerp;
        }

        protected override void SwapEnds()
        {
            T oldStart = start;
            start = end;
            end = oldStart;
        }

        protected override void Apply(float t)
        {
            setter(t >= 1f ? end : lerp(start, end, t));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener<Vector3>(target, target.localScale, new Vector3(endValue, endValue, endValue), duration,
                v => target.localScale = v, LerpVector);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener<Vector3>(target, target.localPosition, endValue, duration,
                v => target.localPosition = v, LerpVector);
        }

        public static Tweener DOColor(this tk2dBaseSprite target, Color endValue, float duration)
        {
            return new Tweener<Color>(target, target.color, endValue, duration, c => target.color = c, LerpColor);
        }

        public static Tweener DOColor(this tk2dTextMesh target, Color endValue, float duration)
        {
            return new Tweener<Color>(target, target.color, endValue, duration, c => target.color = c, LerpColor);
        }

        private static Vector3 LerpVector(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        private static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }
}
