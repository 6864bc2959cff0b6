// Stand-in for the DOTween tweening library (DG.Tweening): only the members the game's scripts
// call. Tweens are real: a hidden object kept across scenes advances every running tween by
// Time.deltaTime in its Update (local move, local move on x, local rotation, linear paths,
// sequences, yoyo loops, ease, OnComplete). A tween whose target transform is destroyed is
// killed. Written from the callers in src, not from the library's source.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // OutQuad is what a tweener runs with when no SetEase is called; sequences run linear.
    public enum Ease
    {
        Linear = 1,
        OutQuad = 6,
        InOutQuad = 7
    }

    public enum LoopType
    {
        Yoyo = 1
    }

    public enum RotateMode
    {
        Fast = 0
    }

    public enum PathMode
    {
        Sidescroller2D = 3
    }

    public enum PathType
    {
        Linear = 0
    }

    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool killed;
        internal bool nested;
        private float elapsed;
        private int loop;

        internal abstract bool TargetAlive();

        /// <summary>Puts the tween at position p (0..duration) of one loop, ease applied.</summary>
        internal abstract void Goto(float p);

        /// <summary>Puts the tween at time t of its whole run (all loops); a yoyo loop runs back.</summary>
        internal void GotoTotal(float t)
        {
            int target = duration > 0 ? (int)(t / duration) : loops;
            if (loops > 0 && target >= loops)
            {
                target = loops - 1;
                t = loops * duration;
            }
            // Ends each loop crossed since the last step before entering the next one.
            while (loop < target)
            {
                Goto(loop % 2 == 0 ? duration : 0);
                loop++;
            }
            float inLoop = t - loop * duration;
            Goto(loop % 2 == 0 ? inLoop : duration - inLoop);
        }

        internal float TotalDuration()
        {
            return loops < 0 ? float.MaxValue : duration * loops;
        }

        /// <summary>Advances a running tween; true once it has finished or been killed.</summary>
        internal bool Advance(float dt)
        {
            if (killed)
            {
                return true;
            }
            if (!TargetAlive())
            {
                killed = true;
                return true;
            }
            elapsed += dt;
            GotoTotal(elapsed);
            if (loops > 0 && elapsed >= TotalDuration())
            {
                killed = true;
                if (onComplete != null)
                {
                    onComplete();
                }
                return true;
            }
            return false;
        }

        internal float Eased(float p)
        {
            float f = duration > 0 ? Mathf.Clamp01(p / duration) : 1f;
            switch (ease)
            {
                case Ease.OutQuad:
                    return 1f - (1f - f) * (1f - f);
                case Ease.InOutQuad:
                    return f < 0.5f ? 2f * f * f : 1f - 2f * (1f - f) * (1f - f);
                default:
                    return f;
            }
        }
    }

    /// <summary>A tween of one transform value; the start value is read when the tween first runs.</summary>
    public class Tweener : Tween
    {
        private readonly Transform target;
        private readonly Action start;
        private readonly Action<float> apply;
        private bool started;

        internal Tweener(Transform target, float duration, Action start, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.start = start;
            this.apply = apply;
            DOTween.Add(this);
        }

        internal override bool TargetAlive()
        {
            return target;
        }

        internal override void Goto(float p)
        {
            if (!started)
            {
                started = true;
                start();
            }
            apply(Eased(p));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> tweens = new List<Tween>();
        private readonly List<float> starts = new List<float>();
        private float position;

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Add(this);
        }

        internal void Add(float at, Tween t)
        {
            t.nested = true;
            tweens.Add(t);
            starts.Add(at);
            duration = Math.Max(duration, at + t.TotalDuration());
        }

        internal override bool TargetAlive()
        {
            foreach (Tween t in tweens)
            {
                if (!t.TargetAlive())
                {
                    return false;
                }
            }
            return true;
        }

        internal override void Goto(float p)
        {
            float to = Eased(p) * duration;
            float from = position;
            position = to;
            // Forward, the nested tweens run in order; backward (yoyo), in reverse order. Each one
            // whose span the step touches is put at its own time.
            if (to >= from)
            {
                for (int i = 0; i < tweens.Count; i++)
                {
                    if (starts[i] <= to && starts[i] + tweens[i].TotalDuration() >= from)
                    {
                        tweens[i].GotoTotal(to - starts[i]);
                    }
                }
            }
            else
            {
                for (int i = tweens.Count - 1; i >= 0; i--)
                {
                    if (starts[i] <= from && starts[i] + tweens[i].TotalDuration() >= to)
                    {
                        tweens[i].Goto(Mathf.Clamp(to - starts[i], 0, tweens[i].duration));
                    }
                }
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> running = new List<Tween>();
        private static DOTweenComponent component;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Kills every tween; with destroy, also the object that runs them.</summary>
        public static void Clear(bool destroy = false)
        {
            foreach (Tween t in running)
            {
                t.killed = true;
            }
            running.Clear();
            if (destroy && component)
            {
                UnityEngine.Object.Destroy(component.gameObject);
                component = null;
            }
        }

        internal static void Add(Tween t)
        {
            if (!component)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                component = go.AddComponent<DOTweenComponent>();
            }
            running.Add(t);
        }

        internal static void Update(float dt)
        {
            // A callback may start or clear tweens, so the step runs over a copy.
            foreach (Tween t in running.ToArray())
            {
                if (t.nested || t.Advance(dt))
                {
                    running.Remove(t);
                }
            }
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localPosition,
                f => target.localPosition = Snap(from + (endValue - from) * f, snapping));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.localPosition.x, f =>
            {
                Vector3 v = target.localPosition;
                v.x = from + (endValue - from) * f;
                target.localPosition = Snap(v, snapping);
            });
        }

        /// <summary>Turns each axis the short way round to endValue.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = Vector3.zero;
            Vector3 turn = Vector3.zero;
            return new Tweener(target, duration, () =>
            {
                from = target.localEulerAngles;
                turn = new Vector3(ShortTurn(from.x, endValue.x), ShortTurn(from.y, endValue.y), ShortTurn(from.z, endValue.z));
            }, f => target.localEulerAngles = from + turn * f);
        }

        /// <summary>Moves along straight lines from the current position through each point, at
        /// even speed over the whole length. Path type, mode and resolution change nothing here.</summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
        {
            Vector3[] points = new Vector3[path.Length + 1];
            Array.Copy(path, 0, points, 1, path.Length);
            return new Tweener(target, duration, () => points[0] = target.localPosition, f =>
            {
                float length = 0;
                for (int i = 1; i < points.Length; i++)
                {
                    length += (points[i] - points[i - 1]).magnitude;
                }
                float left = length * f;
                for (int i = 1; i < points.Length; i++)
                {
                    float seg = (points[i] - points[i - 1]).magnitude;
                    if (left <= seg || i == points.Length - 1)
                    {
                        target.localPosition = Vector3.Lerp(points[i - 1], points[i], seg > 0 ? left / seg : 1f);
                        return;
                    }
                    left -= seg;
                }
            });
        }

        private static float ShortTurn(float from, float to)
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

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops -1 repeats for ever. Yoyo, the only loop type, runs every second loop
        /// backwards.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.duration, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t);
            return s;
        }
    }
}
