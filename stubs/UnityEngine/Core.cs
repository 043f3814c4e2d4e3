// Stand-in for the Unity engine core (Object, GameObject, Component, Transform, MonoBehaviour, coroutines) and its frame loop, run headless by Engine
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName;

        public virtual string name { get => objName; set => objName = value; }

        internal Object Copy() => (Object)MemberwiseClone();

        // A destroyed object compares equal to null, as in Unity.
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x && this == x;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, default);
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        // Levels load additively here (Scene removes the old one itself), so every object outlives a load.
        public static void DontDestroyOnLoad(Object obj)
        {
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, asset, dying;

        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            asset = Engine.assetDepth > 0;
            transform = new Transform { go = this };
            comps.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !dying && !destroyed && !asset && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        public Collider collider => GetComponent<Collider>();

        public T GetComponent<T>()
        {
            foreach (var c in comps)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool inactive, List<T> list)
        {
            if (!inactive && !g.activeInHierarchy) return;
            list.AddRange(g.comps.OfType<T>());
            foreach (var c in g.transform.children.ToArray())
                Collect(c.gameObject, inactive, list);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.Add(this, type);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            Engine.Send(this, methodName, value, options);

        /// <summary>
        /// An active object by name, or by hierarchy path when the name holds '/'.
        /// </summary>
        public static GameObject Find(string name)
        {
            if (!name.Contains('/'))
                return Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
            var parts = name.TrimStart('/').Split('/', 2);
            foreach (var root in Engine.RootObjects.Where(g => g.name == parts[0]))
            {
                var t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                if (t && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool dying;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set => go.name = value; }
        public Collider collider => GetComponent<Collider>();

        public T GetComponent<T>() => go.GetComponent<T>();

        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour b) Engine.Wake(b);
            }
        }
    }

    /// <summary>
    /// World position and scale compose the parents' (rotation is not composed into position);
    /// world Euler angles add up the parents'.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform up;
        Vector3 localEuler;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles
        {
            get => localEuler;
            set => localEuler = Quaternion.Euler(value).eulerAngles;
        }
        public Vector3 eulerAngles
        {
            get => up is null ? localEuler : Quaternion.Euler(up.eulerAngles + localEuler).eulerAngles;
            set => localEulerAngles = up is null ? value : value - up.eulerAngles;
        }
        public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }

        public Vector3 lossyScale => up is null ? localScale : Vector3.Scale(up.lossyScale, localScale);

        public Vector3 position
        {
            get => up is null ? localPosition : up.position + Vector3.Scale(up.lossyScale, localPosition);
            set
            {
                if (up is null) { localPosition = value; return; }
                Vector3 d = value - up.position, s = up.lossyScale;
                localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        /// <summary>
        /// Setting the parent keeps the local values (SetParent keeps the world ones by default).
        /// </summary>
        public Transform parent
        {
            get => up;
            // Unity's parent setter keeps the world position, rotation and scale, just as
            // SetParent(p) does. This one passes false, so the local values stay and the world
            // ones move with the new parent.
            set => SetParent(value, false);
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale, euler = eulerAngles;
            Link(p);
            if (worldPositionStays)
            {
                localScale = up is null ? scale : Vector3.Scale(scale, new Vector3(Div(1, up.lossyScale.x), Div(1, up.lossyScale.y), Div(1, up.lossyScale.z)));
                position = pos;
                eulerAngles = euler;
            }
            Engine.Refresh(go);
        }

        internal void Link(Transform p)
        {
            up?.children.RemoveAll(c => ReferenceEquals(c, this));
            up = p;
            p?.children.Add(this);
        }

        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// A child by name, or a descendant by a path such as "a/b"; inactive ones are found too.
        /// </summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Call(this, methodName, time, -1));
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Call(this, methodName, time, repeatRate));
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.target == (object)this && i.method == methodName);

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.Methods(GetType(), methodName).FirstOrDefault(x => typeof(IEnumerator).IsAssignableFrom(x.ReturnType));
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var args = m.GetParameters().Length == 0 ? null : new object[1];
            return StartCoroutine((IEnumerator)m.Invoke(this, args), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine, method = methodName };
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        public void StopCoroutine(string methodName) => Stop(c => c.method == methodName);
        public void StopAllCoroutines() => Stop(c => true);

        void Stop(Func<Coroutine, bool> which)
        {
            foreach (var c in Engine.coroutines.Where(c => c.owner == (object)this && which(c)).ToArray())
                c.Stop();
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal Coroutine wait, child;
        internal int resumeFrame;
        internal double wake;
        internal bool done;

        internal void Stop()
        {
            done = true;
            child?.Stop();
        }
    }

    /// <summary>
    /// The host's hold on the engine: it builds scenes, steps frames and reads what happened.
    /// </summary>
    public static class Engine
    {
        public static float Aspect = 9f / 16f;
        public static float FrameDelta = 1f / 30;
        public static string PrefsPath;
        public static bool QuitRequested, LogToConsole;
        public static readonly List<string> OpenedUrls = new List<string>(), Log = new List<string>();
        public static readonly List<Action> FrameHooks = new List<Action>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Call> invokes = new List<Call>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysNext = new HashSet<KeyCode>();
        internal static int frame, deferDepth, assetDepth;
        internal static double clock, realClock;

        internal class Call
        {
            internal readonly MonoBehaviour target;
            internal readonly string method;
            internal double due;
            internal readonly float rate;

            internal Call(MonoBehaviour target, string method, float time, float rate)
            {
                this.target = target;
                this.method = method;
                due = clock + time;
                this.rate = rate;
            }
        }

        public static List<GameObject> RootObjects => objects.Where(g => !g.asset && !g.destroyed && g.transform.parent is null).ToList();

        public static void Reset()
        {
            foreach (var g in objects)
                Kill(g, false);
            objects.Clear();
            behaviours.Clear();
            invokes.Clear();
            coroutines.Clear();
            prefabs.Clear();
            levels.Clear();
            doomed.Clear();
            FrameHooks.Clear();
            Log.Clear();
            OpenedUrls.Clear();
            keysDown.Clear();
            keysNext.Clear();
            QuitRequested = false;
            frame = deferDepth = assetDepth = 0;
            clock = realClock = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
            AudioListener.volume = 1;
            Resources.clips.Clear();
            PlayerPrefs.Drop();
        }

        public static void RegisterPrefab(string path, GameObject asset) => prefabs[path] = asset;
        public static void RegisterLevel(string name, Action build) => levels[name] = build;
        public static void PressKey(KeyCode key) => keysNext.Add(key);

        /// <summary>
        /// Runs action once, frames frames from now: how the plugin stand-ins answer later, as a device does.
        /// </summary>
        public static void Later(int frames, Action action)
        {
            Action hook = null;
            hook = () =>
            {
                if (--frames > 0) return;
                FrameHooks.Remove(hook);
                action();
            };
            FrameHooks.Add(hook);
        }

        /// <summary>
        /// Objects made inside get Awake and OnEnable after build returns, so their fields can be wired first.
        /// </summary>
        public static void Build(Action build)
        {
            deferDepth++;
            try
            {
                build();
            }
            finally
            {
                if (--deferDepth == 0)
                    foreach (var b in behaviours.ToArray())
                        Wake(b);
            }
        }

        /// <summary>
        /// Builds a prefab: it stays out of the scene, gets no messages and is only cloned by Instantiate.
        /// </summary>
        public static GameObject Asset(Func<GameObject> build)
        {
            assetDepth++;
            try
            {
                var g = build();
                foreach (var t in g.GetComponentsInChildren<Transform>(true))
                    t.gameObject.asset = true;
                return g;
            }
            finally
            {
                assetDepth--;
            }
        }

        internal static void LoadLevel(string name)
        {
            if (!levels.TryGetValue(name, out var build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Build(build);
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / FrameDelta - 1e-4); n > 0; n--)
                Step(FrameDelta);
        }

        public static void Step(float dt = 1f / 30)
        {
            frame++;
            Time.deltaTime = dt * Time.timeScale;
            clock += Time.deltaTime;
            realClock += dt;
            keysDown = keysNext;
            keysNext = new HashSet<KeyCode>();

            var all = behaviours.ToArray();
            foreach (var b in all)
                if (!b.started && b.awoken && Live(b))
                {
                    b.started = true;
                    Send(b, "Start", null, true);
                }
            foreach (var b in all)
                if (b.started && Live(b))
                    Send(b, "Update", null, true);

            foreach (var i in invokes.OrderBy(i => i.due).ToArray())
            {
                if (!invokes.Contains(i) || i.due > clock) continue;
                if (i.target.destroyed || i.rate <= 0) invokes.Remove(i);
                else i.due += i.rate;
                if (!i.target.destroyed && !Send(i.target, i.method, null, true))
                    Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
            }

            foreach (var c in coroutines.ToArray())
            {
                if (c.owner.destroyed) c.done = true;
                if (!c.done && frame >= c.resumeFrame && clock >= c.wake && (c.wait == null || c.wait.done))
                    Advance(c);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (var hook in FrameHooks.ToArray())
                if (FrameHooks.Contains(hook))
                    Guard(hook);

            foreach (var d in doomed.ToArray())
                if (d.due <= clock)
                {
                    doomed.Remove(d);
                    DestroyNow(d.obj);
                }
            keysDown.Clear();
        }

        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        static void Broadcast(string method, object arg)
        {
            foreach (var b in behaviours.ToArray())
                if (b.awoken && !b.destroyed && b.go.activeInHierarchy)
                    Send(b, method, arg, arg == null);
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static bool Up(MonoBehaviour b) => !b.destroyed && !b.dying && b.go != null && b.go.activeInHierarchy;
        static bool Live(MonoBehaviour b) => Up(b) && b.enabled;

        // Brings one behaviour's Awake/OnEnable/OnDisable up to date with its object's state.
        internal static void Wake(MonoBehaviour b)
        {
            bool on = Up(b);
            if (on && !b.awoken && deferDepth == 0)
            {
                b.awoken = true;
                Send(b, "Awake", null, true);
            }
            on = Up(b);
            if (on && b.awoken && b.enabled && !b.onEnabled)
            {
                b.onEnabled = true;
                Send(b, "OnEnable", null, true);
            }
            else if (b.onEnabled && !(on && b.enabled))
            {
                b.onEnabled = false;
                Send(b, "OnDisable", null, true);
            }
            if (!on) b.StopAllCoroutines();
        }

        internal static void Refresh(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour b) Wake(b);
            foreach (var t in g.transform.children.ToArray())
                Refresh(t.gameObject);
        }

        internal static Component Add(GameObject g, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.comps.Add(c);
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
                Wake(b);
            }
            return c;
        }

        internal static void Advance(Coroutine c)
        {
            object y;
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
                y = c.routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
                return;
            }
            c.resumeFrame = frame + 1;
            c.wake = clock;
            c.wait = c.child = null;
            if (y is WaitForSeconds w) c.wake += w.seconds;
            else if (y is Coroutine co) c.wait = co;
            else if (y is IEnumerator e) c.wait = c.child = c.owner.StartCoroutine(e);
        }

        // Method lookup by name (public or private, declared in the class or its bases), 0 or 1 parameter.
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Methods(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1));
                methods[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        // Calls a message on one behaviour: with the argument when the method takes one. False when none is found.
        internal static bool Send(MonoBehaviour b, string name, object arg = null, bool noArgs = false)
        {
            var ms = Methods(b.GetType(), name);
            var m = (arg == null ? null : ms.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? (noArgs ? null : ms.FirstOrDefault());
            if (m == null) return false;
            try
            {
                var r = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
                if (r is IEnumerator e) b.StartCoroutine(e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static void Send(GameObject g, string name, object arg, SendMessageOptions options)
        {
            bool found = false;
            if (g.activeInHierarchy)
                foreach (var c in g.comps.ToArray())
                    if (c is MonoBehaviour b && !b.destroyed)
                        found |= Send(b, name, arg);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Destroy(Object o)
        {
            // Here only game objects and components wait for the end of the frame; any other
            // Object counts as destroyed at once. Unity delays every Destroy until after the
            // current Update loop.
            if (o is GameObject || o is Component) doomed.Add((o, clock));
            else if (!(o is null)) o.destroyed = true;
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (o is Component c)
            {
                c.dying = true;
                if (c is MonoBehaviour b)
                {
                    Wake(b);
                    if (b.awoken) Send(b, "OnDestroy", null, true);
                }
                c.go.comps.RemoveAll(x => ReferenceEquals(x, c));
                behaviours.RemoveAll(x => ReferenceEquals(x, c));
                c.destroyed = true;
                return;
            }
            if (!(o is GameObject g))
            {
                o.destroyed = true;
                return;
            }
            g.dying = true;
            Refresh(g);
            foreach (var b in g.GetComponentsInChildren<MonoBehaviour>(true))
                if (b.awoken) Send(b, "OnDestroy", null, true);
            g.transform.Link(null);
            Kill(g, true);
            invokes.RemoveAll(i => i.target.destroyed);
        }

        static void Kill(GameObject g, bool unlist)
        {
            g.destroyed = true;
            foreach (var c in g.comps)
            {
                c.destroyed = true;
                if (unlist && c is MonoBehaviour) behaviours.RemoveAll(x => ReferenceEquals(x, c));
            }
            if (unlist) objects.RemoveAll(x => ReferenceEquals(x, g));
            foreach (var t in g.transform.children)
                Kill(t.gameObject, unlist);
        }

        /// <summary>
        /// Deep-clones a hierarchy; references into the source hierarchy are pointed at the clone.
        /// </summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                var copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var made = new List<Component>();
            var root = CloneTree(src, null, map, made);
            root.name = src.name + "(Clone)";
            root.transform.localPosition = position ?? src.transform.position;
            root.transform.eulerAngles = position.HasValue ? rotation.eulerAngles : src.transform.eulerAngles;
            foreach (var c in made)
            {
                Fields(c, map);
                c.destroyed = c.dying = false;
                if (c is MonoBehaviour b)
                {
                    b.awoken = b.started = b.onEnabled = false;
                    behaviours.Add(b);
                }
            }
            Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, object> map, List<Component> made)
        {
            var g = new GameObject(s.name) { active = s.active };
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.localPosition = s.transform.localPosition;
            g.transform.localEulerAngles = s.transform.localEulerAngles;
            g.transform.localScale = s.transform.localScale;
            g.transform.Link(parent);
            foreach (var c in s.comps.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, private unserialised ones included, and
                // Fields then remaps them all. Unity's Instantiate copies only serialised fields
                // into the clone.
                var n = (Component)c.Copy();
                n.go = g;
                map[c] = n;
                g.comps.Add(n);
                made.Add(n);
            }
            foreach (var t in s.transform.children.ToArray())
                CloneTree(t.gameObject, g.transform, map, made);
            return g;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static void Fields(object o, Dictionary<object, object> map)
        {
            for (var t = o.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(o);
                    var n = Remap(v, map);
                    if (!ReferenceEquals(v, n)) f.SetValue(o, n);
                }
        }

        // Arrays, lists and [Serializable] classes are copied (as Unity's serialisation does); objects in the map are swapped.
        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Delegate) return v;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            if (v is Array a && t.GetArrayRank() == 1)
            {
                var n = (Array)a.Clone();
                map[v] = n;
                for (int i = 0; i < n.Length; i++)
                    n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                map[v] = n;
                foreach (var x in (IList)v)
                    n.Add(Remap(x, map));
                return n;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                var n = memberwise.Invoke(v, null);
                if (!t.IsValueType) map[v] = n;
                Fields(n, map);
                return n;
            }
            return v;
        }
    }
}
