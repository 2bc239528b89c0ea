// Stand-in for DOTween (DG.Tweening), written for this project: tweens, sequences and the shortcuts the
// scripts call, run by the engine's frame loop on unscaled time with linear easing.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public abstract class Tween
    {
        // Steps of 0.02 s in float add up to a hair under a whole duration.
        const float Eps = 0.0001f;

        internal object id;
        internal float duration, elapsed;
        internal bool active = true, complete;

        // Puts the tween at a position in seconds from its start (0..duration).
        internal abstract void Goto(float position);

        // Goes to a position and tells whether the tween has reached its end.
        internal bool Step(float position)
        {
            bool done = position >= duration - Eps;
            Goto(done ? duration : position);
            return done;
        }

        internal void Stop()
        {
            active = false;
            DOTween.tweens.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Action startup;
        readonly Action<float> apply;
        bool started;

        // startup reads the start value when the tween first runs; apply sets the value at progress 0..1.
        Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            if (duration > 0) {
                DOTween.tweens.Add(this);
            }
            else {
                Goto(0);
                complete = true;
                active = false;
            }
        }

        internal override void Goto(float position)
        {
            // A destroyed target compares equal to null; its tween stops.
            if (target is not null && target == null) {
                Stop();
                return;
            }
            if (!started) {
                started = true;
                startup();
            }
            // Progress is applied as it is. DOTween's default ease is OutQuad, so values there
            // move faster at first than in this stub.
            apply(duration > 0 ? Math.Min(position / duration, 1) : 1);
        }

        internal static Tweener Float(UnityEngine.Object target, DOGetter<float> get, DOSetter<float> set, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = get(), p => set(from + (endValue - from) * p));
        }

        internal static Tweener Vec2(UnityEngine.Object target, DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 endValue, float duration)
        {
            Vector2 from = new Vector2(0, 0);
            return new Tweener(target, duration, () => from = get(),
                p => set(new Vector2(from.x + (endValue.x - from.x) * p, from.y + (endValue.y - from.y) * p)));
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        readonly List<float> starts = new List<float>();
        float lastStart;

        internal Sequence()
        {
            DOTween.tweens.Add(this);
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastStart, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            // The sequence runs the tween from now on.
            DOTween.tweens.Remove(t);
            items.Add(t);
            starts.Add(atPosition);
            lastStart = atPosition;
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        internal override void Goto(float position)
        {
            for (int i = 0; i < items.Count; i++) {
                Tween t = items[i];
                if (t.active && !t.complete && position >= starts[i] && t.Step(position - starts[i])) {
                    t.complete = true;
                }
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Float(null, getter, setter, endValue, duration);
        }

        /// <summary>
        /// Only the id given by SetId is compared. DOTween's Kill also matches tweens by their
        /// target, which this stub never checks.
        /// </summary>
        public static int Kill(object targetOrId)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray()) {
                if (Equals(t.id, targetOrId)) {
                    t.Stop();
                    n++;
                }
            }
            return n;
        }

        public static int KillAll()
        {
            int n = tweens.Count;
            foreach (Tween t in tweens.ToArray()) {
                t.Stop();
            }
            return n;
        }

        // Called by the frame loop once a frame; tweens run on unscaled time.
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            // Every live tween advances here. In DOTween, ManualUpdate only advances tweens set to
            // UpdateType.Manual, and the others run on Unity's own update.
            foreach (Tween t in tweens.ToArray()) {
                if (!t.active) {
                    continue;
                }
                // DOTween tweens follow Time.timeScale by default unless SetUpdate(true) is
                // called. A time scale of 0 would freeze them there, but not here.
                t.elapsed += unscaledDeltaTime;
                if (t.Step(t.elapsed) && t.active) {
                    t.complete = true;
                    t.Stop();
                }
            }
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t)
        {
            if (t != null) {
                t.Stop();
            }
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null) {
                t.id = id;
            }
            return t;
        }

        // Tweens play from their creation, so there is nothing to start.
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenWait(t);
        }

        class TweenWait : CustomYieldInstruction
        {
            readonly Tween t;

            public TweenWait(Tween t)
            {
                this.t = t;
            }

            public override bool keepWaiting {
                get { return t.active && !t.complete; }
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Color Alpha(Color c, float a)
        {
            return new Color(c.r, c.g, c.b, a);
        }

        static float Snap(float v, bool snapping)
        {
            return snapping ? (float)Math.Round(v) : v;
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }

        public static Tweener DOFade(this UnityEngine.UI.Image target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.color.a, x => target.color = Alpha(target.color, x), endValue, duration);
        }

        public static Tweener DOFade(this UnityEngine.UI.Text target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.color.a, x => target.color = Alpha(target.color, x), endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.color.a, x => target.color = Alpha(target.color, x), endValue, duration);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.volume, x => target.volume = x, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Float(target, () => target.position.x,
                x => target.position = new Vector3(Snap(x, snapping), target.position.y, target.position.z), endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Float(target, () => target.position.y,
                y => target.position = new Vector3(target.position.x, Snap(y, snapping), target.position.z), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Float(target, () => target.localPosition.x,
                x => target.localPosition = new Vector3(Snap(x, snapping), target.localPosition.y, target.localPosition.z), endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Float(target, () => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, Snap(y, snapping), target.localPosition.z), endValue, duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.localScale.x,
                x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, duration);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration);
        }

        public static Tweener DOTiling(this Material target, Vector2 endValue, float duration)
        {
            return Tweener.Vec2(target, () => target.mainTextureScale, v => target.mainTextureScale = v, endValue, duration);
        }

        public static Tweener DOOffset(this Material target, Vector2 endValue, float duration)
        {
            return Tweener.Vec2(target, () => target.mainTextureOffset, v => target.mainTextureOffset = v, endValue, duration);
        }
    }
}
