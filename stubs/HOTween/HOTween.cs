// Stand-in for HOTween (namespace Holoville.HOTween): tweens that move a named field or property over the engine's frames.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    /// <summary>
    /// Only three ease types exist in this stub; HOTween's EaseType has many more, among them
    /// Linear and the In and InOut curves.
    /// </summary>
    public enum EaseType { EaseOutQuad, EaseOutQuart, EaseOutBack }

    public class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent e);
    }

    /// <summary>
    /// Only the callback parameters are carried here; HOTween's TweenEvent also gives the tween
    /// that fired the event.
    /// </summary>
    public class TweenEvent
    {
        public readonly object[] parms;
        internal TweenEvent(object[] p) { parms = p; }
    }

    static class Eases
    {
        // Each is an Out curve: the In curve of its family, run backwards.
        internal static Func<float, float> Get(EaseType t) => x => 1 - In(t, 1 - x);

        static float In(EaseType t, float x) =>
            t == EaseType.EaseOutBack ? x * x * (2.70158f * x - 1.70158f) : MathF.Pow(x, t == EaseType.EaseOutQuad ? 2 : 4);

        // Out-curve that overshoots and settles; a: amplitude (>= 1, in units of the change), p: period as a part of the duration.
        internal static float Elastic(float x, float a, float p) =>
            1 + a * MathF.Pow(2, -10 * x) * MathF.Sin((x - p / (2 * MathF.PI) * MathF.Asin(1 / a)) * 2 * MathF.PI / p);
    }

    /// <summary>
    /// Only Delay and OnComplete are kept in this stub; HOTween's parameters also set loops,
    /// auto-kill, update type and the OnStart and OnUpdate callbacks.
    /// </summary>
    public abstract class ABSTweenComponentParms<T> where T : ABSTweenComponentParms<T>
    {
        internal float delay;
        internal Action onComplete;

        public T Delay(float seconds) { delay = seconds; return (T)this; }
        // A callback without parameters comes in through HOTween's extension method, so that `delegate { }` picks it.
        public T OnComplete(TweenDelegate.TweenCallbackWParms f, params object[] parms) { onComplete = () => f(new TweenEvent(parms)); return (T)this; }
    }

    public class SequenceParms : ABSTweenComponentParms<SequenceParms> { }

    public class TweenParms : ABSTweenComponentParms<TweenParms>
    {
        internal readonly List<Slot> props = new List<Slot>();
        internal Func<float, float> ease = Eases.Get(EaseType.EaseOutQuad);

        public TweenParms Prop(string name, object value, bool relative = false) { props.Add(new Slot { name = name, value = value, rel = relative }); return this; }
        public TweenParms Ease(EaseType t) { ease = Eases.Get(t); return this; }
    }

    // One tweened member: found by name on the target, its value split into floats.
    class Slot
    {
        internal string name;
        internal object value;
        internal bool rel;
        MemberInfo m;
        Type ty;
        float[] a, b;

        internal Slot Bind(object t)
        {
            var tt = t?.GetType();
            var m = (MemberInfo)tt?.GetProperty(name) ?? tt?.GetField(name);
            if (m == null) { Debug.LogWarning("HOTween: no member " + name + " on " + tt); return null; }
            return new Slot { name = name, value = value, rel = rel, m = m, ty = m is PropertyInfo p ? p.PropertyType : ((FieldInfo)m).FieldType };
        }

        internal void Capture(object t, bool from)
        {
            float[] cur = Split(m is PropertyInfo p ? p.GetValue(t) : ((FieldInfo)m).GetValue(t)), v = Split(value);
            if (rel) for (int i = 0; i < v.Length; i++) v[i] += cur[i];
            a = from ? v : cur;
            b = from ? cur : v;
            // Euler angles turn the short way round.
            if (ty == typeof(Quaternion)) for (int i = 0; i < 3; i++) { float d = b[i] - a[i]; a[i] = b[i] - (d - 360 * MathF.Round(d / 360)); }
            if (from) Set(t, 0);
        }

        internal void Set(object t, float e)
        {
            var r = new float[a.Length];
            for (int i = 0; i < r.Length; i++) r[i] = a[i] + (b[i] - a[i]) * e;
            // Only Vector3, Color, Vector2, Quaternion and numeric members can be tweened here;
            // HOTween also has plugins for Vector4, Rect, String and other types.
            object o = ty == typeof(Vector3) ? new Vector3(r[0], r[1], r[2]) : ty == typeof(Color) ? new Color(r[0], r[1], r[2], r[3])
                : ty == typeof(Vector2) ? new Vector2(r[0], r[1]) : ty == typeof(Quaternion) ? Quaternion.Euler(r[0], r[1], r[2]) : Convert.ChangeType(r[0], ty);
            if (m is PropertyInfo p) p.SetValue(t, o); else ((FieldInfo)m).SetValue(t, o);
        }

        static float[] Split(object v) => v switch
        {
            Vector3 x => new[] { x.x, x.y, x.z },
            Vector2 x => new[] { x.x, x.y },
            Color x => new[] { x.r, x.g, x.b, x.a },
            Quaternion x => Split(x.eulerAngles),
            _ => new[] { Convert.ToSingle(v) }
        };
    }

    // What Sequence.Append/Insert take: a Tweener or a Sequence.
    public abstract class ABSTweenComponent
    {
        internal float delay, time;
        internal bool started, done, dead, owned;
        internal Action onComplete;

        internal abstract float Length { get; }
        internal float Total => delay + Length;
        internal virtual void Begin() { }
        // x: time since the delay ended; end: go to the very end. False when the target is gone.
        internal abstract bool Seek(float x, bool end);
        internal abstract int Finish(object target);

        internal void Use<T>(ABSTweenComponentParms<T> p) where T : ABSTweenComponentParms<T>
        {
            if (p == null) return;
            delay = p.delay;
            onComplete = p.onComplete;
        }

        internal void Goto(float t, bool force = false)
        {
            if (done || t < delay && !force) return;
            if (!started) { started = true; Begin(); }
            bool end = force || t - delay >= Length;
            if (!Seek(t - delay, end)) dead = done = true;
            else if (end) { done = true; onComplete?.Invoke(); }
        }

        /// <summary>
        /// Play is the only control offered here; HOTween's tweens and sequences also have Pause,
        /// Rewind, Restart, Complete and Kill.
        /// </summary>
        public void Play() => HOTween.Run(this);
    }

    public class Tweener : ABSTweenComponent
    {
        readonly object target;
        readonly float dur;
        readonly bool from;
        readonly List<Slot> props;
        readonly Func<float, float> ease;

        internal Tweener(object target, float duration, TweenParms p, bool from, Func<float, float> ease = null)
        {
            this.target = target;
            dur = duration;
            this.from = from;
            this.ease = ease ?? p.ease;
            Use(p);
            props = p.props.ConvertAll(s => s.Bind(target)).FindAll(s => s != null);
            // From: the start value is set at once, the tween runs back to the present one.
            if (from && !Dead) foreach (var s in props) s.Capture(target, true);
            HOTween.Run(this);
        }

        bool Dead => target is UnityEngine.Object o && !o;
        internal override float Length => dur <= 0 ? 0 : dur;

        internal override void Begin()
        {
            if (!from && !Dead) foreach (var s in props) s.Capture(target, false);
        }

        internal override bool Seek(float x, bool end)
        {
            if (Dead) return false;
            float p = end ? 1 : ease(x / dur);
            foreach (var s in props) s.Set(target, p);
            return true;
        }

        internal override int Finish(object t)
        {
            if (done || target != t) return 0;
            Goto(0, true);
            return 1;
        }
    }

    // A timeline of tweens and intervals; it owns what is put in it and runs once Play is called.
    public class Sequence : ABSTweenComponent
    {
        readonly List<KeyValuePair<float, ABSTweenComponent>> items = new List<KeyValuePair<float, ABSTweenComponent>>();
        float dur;

        public Sequence(SequenceParms p = null) { Use(p); }

        internal override float Length => dur;

        public float AppendInterval(float t) => dur += t;
        public float Append(ABSTweenComponent c) => Insert(dur, c);

        public float Insert(float at, ABSTweenComponent c)
        {
            HOTween.active.Remove(c);
            c.owned = true;
            items.Insert(items.FindLastIndex(e => e.Key <= at) + 1, new KeyValuePair<float, ABSTweenComponent>(at, c));
            return dur = MathF.Max(dur, at + c.Total);
        }

        internal override bool Seek(float x, bool end)
        {
            foreach (var e in items)
            {
                if (!end && x < e.Key) continue;
                e.Value.Goto(x - e.Key, end);
                if (e.Value.dead) return false;
            }
            return true;
        }

        internal override int Finish(object t)
        {
            int n = 0;
            foreach (var e in items) n += e.Value.Finish(t);
            return n;
        }
    }

    public static class HOTween
    {
        internal static readonly List<ABSTweenComponent> active = new List<ABSTweenComponent>();
        static readonly Action hook = Update;

        public static Tweener To(object target, float duration, string prop, object value) => To(target, duration, new TweenParms().Prop(prop, value));
        public static Tweener To(object target, float duration, TweenParms p) => new Tweener(target, duration, p, false);
        public static Tweener From(object target, float duration, string prop, object value) => From(target, duration, new TweenParms().Prop(prop, value));
        public static Tweener From(object target, float duration, TweenParms p) => new Tweener(target, duration, p, true);

        // Starts at value and shakes round the present one, ending on it; period in seconds (0: 0.3 of the duration).
        public static Tweener Shake(object target, float duration, string prop, object value, float amplitude = .1f, float period = 0) =>
            new Tweener(target, duration, new TweenParms().Prop(prop, value), true,
                x => Eases.Elastic(x, MathF.Max(1, amplitude), period > 0 ? period / duration : .3f));

        // Every tween on target (also inside sequences) jumps to its end and fires its OnComplete.
        public static int Complete(object target)
        {
            int n = 0;
            foreach (var c in active.ToArray()) n += c.Finish(target);
            return n;
        }

        public static T OnComplete<T>(this T p, TweenDelegate.TweenCallback f) where T : ABSTweenComponentParms<T> => p.OnComplete(e => f());

        internal static void Run(ABSTweenComponent c)
        {
            // A missing hook means a new engine (Engine.Reset): the old tweens go with it.
            if (!Engine.FrameHooks.Contains(hook)) { active.Clear(); Engine.FrameHooks.Add(hook); }
            if (!c.owned && !c.done && !active.Contains(c)) active.Add(c);
        }

        static void Update()
        {
            foreach (var c in active.ToArray())
            {
                try { c.Goto(c.time += Time.deltaTime); }
                catch (Exception e) { c.done = true; Debug.LogError("HOTween: " + e); }
                if (c.done) active.Remove(c);
            }
        }
    }
}
