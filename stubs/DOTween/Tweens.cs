// Stand-in for DOTween's core (DG.Tweening.DOTween, Tween, Tweener, Sequence): tweens run on the Unity
// stand-in's player loop after the scripts' Update, on scaled time or on unscaled time with
// SetUpdate(true). A tween starts on the frame after it is made, takes its start values when it
// starts, eases by OutQuad (DOTween's default) and is killed when it completes; a tween whose
// target was destroyed stops. A Sequence plays its tweens and callbacks at their places in its time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public static class DOTween
    {
        private static readonly List<Tween> running = new List<Tween>();

        static DOTween()
        {
            Engine.Updated += Update;
            Engine.Resetting += () =>
            {
                foreach (Tween t in running) t.active = false;
                running.Clear();
            };
        }

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween t) => running.Add(t);

        /// <summary>The live tweens that are not inside a sequence.</summary>
        internal static List<Tween> Running() => running.Where(t => t.active && t.parent == null).ToList();

        private static void Update()
        {
            foreach (Tween t in Running())
            {
                if (!t.active || t.createdFrame == Time.frameCount) continue;
                try
                {
                    if (t.TargetLost) { t.Stop(false); continue; }
                    t.Goto(t.position + (t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime));
                    if (t.complete) t.Stop(false);
                }
                catch (Exception e) { Engine.Report(e); t.Stop(false); }
            }
            running.RemoveAll(t => !t.active || t.parent != null);
        }
    }

    public abstract class Tween
    {
        internal readonly object target;
        /// <summary>Frame steps are summed in double and a place within this of the end is the end.</summary>
        internal const double Epsilon = 1e-5;
        internal float duration;
        internal double position;
        internal bool active = true, started, complete, unscaled;
        internal readonly int createdFrame = Time.frameCount;
        internal Sequence parent;
        internal TweenCallback onComplete;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = Math.Max(0, duration);
            DOTween.Add(this);
        }

        internal bool TargetLost => target is UnityEngine.Object o && !o;
        internal virtual void Startup() { }
        /// <summary>Sets the target for a place in the tween's time (0 to duration).</summary>
        internal abstract void Apply(double at);

        internal void Goto(double to)
        {
            if (!started) { started = true; Startup(); }
            position = to >= duration - Epsilon ? duration : Math.Max(0, to);
            Apply(position);
            if (!active || complete || position < duration) return;
            complete = true;
            Call(onComplete);
        }

        /// <summary>Kills the tween, first sending it to its end (with its callbacks) if asked.</summary>
        internal virtual void Stop(bool toEnd)
        {
            if (toEnd && active && !complete) Goto(duration);
            active = false;
        }

        internal static void Call(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Engine.Report(e); }
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<Action<float>> startup;
        private Action<float> set;
        internal Func<float, float> ease = OutQuad;

        /// <summary>startup takes the start values and gives what sets the target for an eased 0..1.</summary>
        internal Tweener(object target, float duration, Func<Action<float>> startup) : base(target, duration) { this.startup = startup; }

        internal override void Startup() => set = startup();
        internal override void Apply(double at) => set(ease(duration > 0 ? (float)(at / duration) : 1f));

        private static float OutQuad(float t) => t * (2f - t);

        internal static Tweener Of(object target, float duration, Func<float> get, Action<float> set, float end) =>
            new Tweener(target, duration, () => { float from = get(); return f => set(from + (end - from) * f); });

        internal static Tweener Of(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end) =>
            new Tweener(target, duration, () => { Vector3 from = get(); return f => set(Vector3.LerpUnclamped(from, end, f)); });
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Item> items = new List<Item>();
        internal float lastInsert;

        internal Sequence() : base(null, 0) { }

        /// <summary>Places a tween or a callback at a time; items stay in order of time, then of insertion.</summary>
        internal Sequence Insert(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                tween.parent = this;
                lastInsert = at;
                duration = Math.Max(duration, at + tween.duration);
            }
            items.Insert(items.FindLastIndex(i => i.at <= at) + 1, new Item { at = at, tween = tween, callback = callback });
            return this;
        }

        internal bool Holds(object target) =>
            items.Any(i => i.tween != null && (ReferenceEquals(i.tween.target, target) || i.tween is Sequence s && s.Holds(target)));

        internal override void Apply(double at)
        {
            foreach (Item item in items)
            {
                if (!active) return;
                if (item.done || at < item.at - Epsilon) continue;
                if (item.tween == null) { item.done = true; Call(item.callback); continue; }
                if (!item.tween.active) { item.done = true; continue; }
                if (item.tween.TargetLost) { Stop(false); return; }
                item.tween.Goto(at - item.at);
                item.done = item.tween.complete;
            }
        }

        internal override void Stop(bool toEnd)
        {
            base.Stop(toEnd);
            foreach (Item item in items) if (item.tween != null) item.tween.active = false;
        }
    }

    /// <summary>The yield instruction of WaitForCompletion.</summary>
    internal sealed class TweenCompletion : CustomYieldInstruction
    {
        private readonly Tween tween;
        internal TweenCompletion(Tween tween) { this.tween = tween; }
        public override bool keepWaiting => tween.active && !tween.complete;
    }
}
