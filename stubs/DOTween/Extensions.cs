// Stand-in for DOTween's extension methods: settings and sequence building (TweenSettingsExtensions),
// control (TweenExtensions) and the Transform shortcuts (ShortcutExtensions).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only two rotate modes exist here, while DOTween also has WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) => s.Insert(s.duration, t, null);
        /// <summary>At the place of the last tween appended or joined.</summary>
        public static Sequence Join(this Sequence s, Tween t) => s.Insert(s.lastInsert, t, null);
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += Math.Max(0, interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.Insert(s.duration, null, callback);
        public static Sequence JoinCallback(this Sequence s, TweenCallback callback) => s.Insert(s.lastInsert, null, callback);
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { if (t.parent == null) t.Stop(complete); }
        public static bool IsPlaying(this Tween t) => t.active && !t.complete;
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenCompletion(t);
    }

    public static partial class ShortcutExtensions
    {
        /// <summary>
        /// Unlike DOTween's, these move shortcuts take no snapping argument.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Of(target, duration, () => target.position, v => target.position = v, endValue);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Of(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Tweener.Of(target, duration, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Tweener.Of(target, duration, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration) =>
            Tweener.Of(target, duration, () => target.localPosition.z, z => { Vector3 p = target.localPosition; p.z = z; target.localPosition = p; }, endValue);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Of(target, duration, () => target.localScale, v => target.localScale = v, endValue);

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Euler(target, duration, () => target.eulerAngles, q => target.rotation = q, endValue, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Euler(target, duration, () => target.localEulerAngles, q => target.localRotation = q, endValue, mode);

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                Quaternion from = target.localRotation;
                return f => target.localRotation = Quaternion.Slerp(from, endValue, f);
            });

        /// <summary>Euler angles from the start by the change: Fast takes the shortest way on each
        /// axis, FastBeyond360 the whole difference (full turns included).</summary>
        private static Tweener Euler(Transform target, float duration, Func<Vector3> get, Action<Quaternion> set, Vector3 end, RotateMode mode) =>
            new Tweener(target, duration, () =>
            {
                Vector3 from = get(), change = end - from;
                if (mode == RotateMode.Fast) change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
                return f => set(Quaternion.Euler(from + change * f));
            });

        private static float Shortest(float angle)
        {
            angle %= 360f;
            return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
        }

        /// <summary>Shakes the local position through vibrato × duration random points, each turned
        /// back from the last by up to randomness degrees, fading to the start position.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90)
        {
            // Always fades out and never snaps, as DOTween's shake does by default; DOTween's
            // version also takes snapping and fadeOut arguments and has an overload with a float
            // strength.
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                int count = Math.Max(2, (int)(vibrato * duration));
                var points = new Vector3[count + 1];
                Vector3 dir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
                if (dir == Vector3.zero) dir = Vector3.right;
                for (int i = 1; i < count; i++)
                {
                    dir = Quaternion.Euler(UnityEngine.Random.Range(-randomness, randomness), UnityEngine.Random.Range(-randomness, randomness), 0) * -dir;
                    points[i] = Vector3.Scale(dir, strength) * (1f - (float)i / count);
                }
                return f =>
                {
                    float p = f * count;
                    int i = Math.Min((int)p, count - 1);
                    target.localPosition = from + Vector3.LerpUnclamped(points[i], points[i + 1], p - i);
                };
            }) { ease = f => f };
        }

        /// <summary>Kills the tweens on the target, and the sequences that hold one; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            List<Tween> hit = DOTween.Running().FindAll(t => ReferenceEquals(t.target, target) || t is Sequence s && s.Holds(target));
            foreach (Tween t in hit) t.Stop(complete);
            return hit.Count;
        }
    }
}
