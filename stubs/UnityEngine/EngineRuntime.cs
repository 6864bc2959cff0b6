// Part of the engine stand-in for Unity (UnityEngine): the player loop. This static class is the host's
// API (the host program and the tests drive the engine through it; the game never calls it):
//   Frame()                 runs one frame now (Start, fixed steps + physics, Start, Update, invokes, coroutines,
//                           engine components, OnUpdate hooks, LateUpdate, end-of-frame, destroys).
//   Step(n) / RunFor(secs) / RunUntil(cond, maxSecs)   run frames unpaced (Time still advances by the
//                           nominal frame delta 1/Application.targetFrameRate, scaled by Time.timeScale);
//                           while a WWW request is in flight these frames keep to real time.
//   Paced                   true: Run()/RunHost() wait real time between frames (default true).
//   Run(Func<bool> betweenFrames)   paced loop until Application.Quit() or the callback returns false.
//   RunHost(TextReader)     the host's command loop (see EngineHost.cs).
//   LoadFirstScene(name)    loads Scenes/<name>.json now.   Reset()   empties the world (tests).
//   OnUpdate                event raised once per frame after Update (for tween engines and the like).
//   Click/Type/Press/Mouse/Release/Show/FindPath: the host commands, see EngineHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static partial class EngineRuntime
    {
        internal static List<GameObject> s_roots = new List<GameObject>();
        static List<Coroutine> s_coroutines = new List<Coroutine>();
        class InvokeEntry { public MonoBehaviour mb; public string method; public double due; }
        static List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        class DestroyEntry { public Object obj; public double due; }
        static List<DestroyEntry> s_destroys = new List<DestroyEntry>();
        internal static HashSet<Component> s_ticking = new HashSet<Component>();
        internal static bool s_quit;
        static double s_fixedAccum;

        public static bool Paced = true;
        public static event Action OnUpdate;
        public static bool QuitRequested { get { return s_quit; } }

        // ---------------- components and activation ----------------
        internal static Component CreateComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.m_transform;
            if (type == typeof(RectTransform)) return UpgradeToRect(go);
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: " + type + " is not a component type");
            if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || type == typeof(Canvas)) UpgradeToRect(go);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_go = go;
            go.m_components.Add(c);
            return c;
        }

        internal static RectTransform UpgradeToRect(GameObject go)
        {
            if (go.m_transform is RectTransform rt) return rt;
            Transform old = go.m_transform;
            RectTransform r = new RectTransform();
            r.m_go = go;
            r.m_parent = old.m_parent; r.m_children = old.m_children;
            r.m_LocalPosition = old.m_LocalPosition; r.m_LocalRotation = old.m_LocalRotation; r.m_LocalScale = old.m_LocalScale;
            foreach (Transform c in r.m_children) c.m_parent = r;
            if (!(old.m_parent is null)) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = r;
            go.m_components[go.m_components.IndexOf(old)] = r;
            go.m_transform = r;
            r.m_awoken = old.m_awoken;
            old.m_destroyed = true;
            return r;
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.m_go;
            if (go.m_inScene && go.activeInHierarchy) AwakeAndEnable(c);
        }

        static void AwakeAndEnable(Component c)
        {
            if (c.m_destroyed) return;
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                Safe(c.EngineAwake);
                if (c is MonoBehaviour mb) CallMessage(mb, "Awake", null, true);
            }
            if (c.m_destroyed || !c.m_go.activeInHierarchy) return;
            bool enabled = !(c is Behaviour b) || b.m_Enabled;
            if (enabled && !c.m_enableCalled)
            {
                c.m_enableCalled = true;
                Safe(c.EngineEnable);
                if (c is MonoBehaviour mb) CallMessage(mb, "OnEnable", null, true);
            }
        }

        static void DisableComponent(Component c)
        {
            if (!c.m_enableCalled) return;
            c.m_enableCalled = false;
            Safe(c.EngineDisable);
            if (c is MonoBehaviour mb) CallMessage(mb, "OnDisable", null, true);
        }

        internal static void ActivationChanged(GameObject go, bool now)
        {
            if (!go.m_inScene) return;
            if (now) Activate(go); else Deactivate(go);
        }

        // Runs Awake/OnEnable for everything that is now active below go (idempotent).
        internal static void Activate(GameObject go)
        {
            if (!go.m_inScene || go.m_destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                AwakeAndEnable(c);
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray())
                if (ch.m_go.m_active) Activate(ch.m_go);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                DisableComponent(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray())
                if (ch.m_go.m_active) Deactivate(ch.m_go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_go is null || !b.m_go.m_inScene || !b.m_awoken || !b.m_go.activeInHierarchy) return;
            if (b.m_Enabled) AwakeAndEnable(b); else DisableComponent(b);
        }

        // ---------------- destruction ----------------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_destroys.Add(new DestroyEntry { obj = obj, due = Time.s_time + Math.Max(0, t) });
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_destroyed) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform t) DestroyGameObject(t.m_go);
            else if (obj is Component c)
            {
                DisableComponent(c);
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, x => true);
                    if (c.m_awoken) CallMessage(mb, "OnDestroy", null, true);
                }
                Safe(c.EngineDestroy);
                c.m_go.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else obj.m_destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed) return;
            if (go.m_inScene && go.activeInHierarchy) Deactivate(go);
            CallDestroy(go);
            Transform t = go.m_transform;
            if (t.m_parent is null) s_roots.Remove(go);
            else t.m_parent.m_children.Remove(t);
            t.m_parent = null;
        }

        static void CallDestroy(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, x => true);
                    if (c.m_awoken) CallMessage(mb, "OnDestroy", null, true);
                }
                Safe(c.EngineDestroy);
                c.m_destroyed = true;
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray()) CallDestroy(ch.m_go);
        }

        // ---------------- messages by name ----------------
        static Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo m)) return m;
            const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(F))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition)
                    {
                        if (m == null || mi.GetParameters().Length < m.GetParameters().Length) m = mi;
                    }
            }
            s_methods[(type, name)] = m;
            return m;
        }

        // Calls a method by name (any accessibility; with value if it takes one argument). A method returning
        // IEnumerator is started as a coroutine when startCoroutine is true. Exceptions are logged.
        internal static object CallMessage(MonoBehaviour mb, string name, object value, bool startCoroutine = true)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            object r;
            try { r = m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            catch (ArgumentException e) { Debug.LogException(e); return null; }
            if (startCoroutine && r is IEnumerator en && !mb.m_destroyed) return mb.StartCoroutine(en);
            return r;
        }

        internal static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_owner = owner, m_root = routine };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in s_coroutines)
                if (ReferenceEquals(c.m_owner, owner) && !c.m_done && which(c)) c.m_done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_done)
            {
                if (c.m_owner.m_destroyed) { c.m_done = true; return; }
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_done = true; return; }
                if (c.m_done) return;
                if (!more)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0) c.m_done = true;
                    continue;
                }
                object y = top.Current;
                c.m_frame = Time.s_frameCount;
                c.m_cond = null;
                switch (y)
                {
                    case null: c.m_kind = 0; return;
                    case WaitForSeconds w: c.m_kind = 1; c.m_until = Time.s_time + w.m_Seconds; return;
                    case WaitForFixedUpdate _: c.m_kind = 2; return;
                    case WaitForEndOfFrame _: c.m_kind = 3; return;
                    case Coroutine other: c.m_kind = 4; c.m_cond = () => other.m_done; return;
                    case AsyncOperation op: c.m_kind = 4; c.m_cond = () => op.isDone; return;
                    case WWW www: c.m_kind = 4; c.m_cond = () => www.isDone; return;
                    case IEnumerator nested: c.m_stack.Push(nested); continue;
                    default: c.m_kind = 0; return;
                }
            }
        }

        static void ResumeCoroutines(int kind)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_done) continue;
                if (c.m_owner.m_destroyed) { c.m_done = true; continue; }
                bool go;
                if (kind == 0)
                {
                    go = (c.m_kind == 0 && c.m_frame < Time.s_frameCount) || (c.m_kind == 1 && Time.s_time >= c.m_until - 1e-6)
                        || (c.m_kind == 4 && Cond(c));
                }
                else go = c.m_kind == kind;
                if (go) Advance(c);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        static bool Cond(Coroutine c)
        {
            try { return c.m_cond(); }
            catch (Exception e) { Debug.LogException(e); c.m_done = true; return false; }
        }

        // ---------------- Invoke ----------------
        internal static void AddInvoke(MonoBehaviour mb, string method, float time)
        {
            s_invokes.Add(new InvokeEntry { mb = mb, method = method, due = Time.s_time + Math.Max(0, time) });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            s_invokes.RemoveAll(e => ReferenceEquals(e.mb, mb) && e.method == method);
        }
        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return s_invokes.Exists(e => ReferenceEquals(e.mb, mb) && e.method == method);
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e)) continue;
                if (e.mb.m_destroyed) { s_invokes.Remove(e); continue; }
                if (Time.s_time < e.due - 1e-6) continue;
                s_invokes.Remove(e);
                CallMessage(e.mb, e.method, null, false);
            }
        }

        // ---------------- traversal ----------------
        static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> l = new List<MonoBehaviour>();
            foreach (GameObject g in s_roots.ToArray()) Collect(g, l);
            return l;
        }
        static void Collect(GameObject g, List<MonoBehaviour> l)
        {
            if (!g.m_active || g.m_destroyed) return;
            foreach (Component c in g.m_components) if (c is MonoBehaviour mb && mb.m_Enabled) l.Add(mb);
            foreach (Transform t in g.m_transform.m_children) Collect(t.m_go, l);
        }

        internal static IEnumerable<Object> AllSceneObjects(Type type, bool includeInactive)
        {
            List<Object> l = new List<Object>();
            Stack<GameObject> st = new Stack<GameObject>();
            for (int i = s_roots.Count - 1; i >= 0; i--) st.Push(s_roots[i]);
            while (st.Count > 0)
            {
                GameObject g = st.Pop();
                if (g.m_destroyed || (!includeInactive && !g.m_active)) continue;
                if (type.IsInstanceOfType(g)) l.Add(g);
                foreach (Component c in g.m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) l.Add(c);
                for (int i = g.m_transform.m_children.Count - 1; i >= 0; i--) st.Push(g.m_transform.m_children[i].m_go);
            }
            return l;
        }

        // GameObject.Find: "name" anywhere, "a/b" = b under a parent named a anywhere, "/a/b" from a root.
        internal static GameObject FindObject(string path, bool activeOnly)
        {
            if (string.IsNullOrEmpty(path)) return null;
            bool rooted = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (Object o in AllSceneObjects(typeof(GameObject), !activeOnly))
            {
                GameObject g = (GameObject)o;
                if (activeOnly && !g.activeInHierarchy) continue;
                Transform t = g.m_transform;
                bool ok = true;
                for (int i = parts.Length - 1; i >= 0; i--)
                {
                    if (t is null || t.m_go.m_name != parts[i]) { ok = false; break; }
                    if (i > 0) t = t.m_parent;
                }
                if (ok && rooted && !(t.m_parent is null)) ok = false;
                if (ok) return g;
            }
            return null;
        }

        // ---------------- the frame ----------------
        public static void Frame()
        {
            SceneManagement.SceneManager.ProcessPending();
            float dt = FrameDelta;
            Time.s_frameCount++;
            Time.s_unscaledDelta = dt;
            Time.s_unscaledTime += dt;
            Time.s_delta = dt * Time.s_timeScale;
            Time.s_time += Time.s_delta;
            s_fixedAccum += Time.s_delta;
            // As in Unity, Start comes before the first FixedUpdate and physics step (and, for objects made
            // during those, before Update).
            RunStarts();
            float fdt = Time.fixedDeltaTime;
            // Unlike Unity, nothing like Time.maximumDeltaTime caps the fixed steps in one frame.
            // With targetFrameRate 30, timeScale 10 and fixedDeltaTime 0.02, one frame adds about
            // 0.333 s, which gives 16 fixed steps here and carries about 0.013 s to the next
            // frame.
            while (s_fixedAccum >= fdt - 1e-6 && fdt > 0)
            {
                s_fixedAccum -= fdt;
                Time.s_inFixed = true;
                Time.s_fixedTime += fdt;
                foreach (MonoBehaviour mb in ActiveBehaviours())
                    if (mb.m_started && !mb.m_destroyed && mb.m_Enabled) CallMessage(mb, "FixedUpdate", null, false);
                Physics2D.Step(fdt);
                Time.s_inFixed = false;
                ResumeCoroutines(2);
            }
            RunStarts();
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (mb.m_started && !mb.m_destroyed && mb.m_Enabled && mb.m_go.activeInHierarchy) CallMessage(mb, "Update", null, false);
            RunInvokes();
            ResumeCoroutines(0);
            foreach (Component c in new List<Component>(s_ticking))
                if (!c.m_destroyed) Safe(() => ((ITicking)c).Tick(Time.s_delta, Time.s_unscaledDelta));
            if (OnUpdate != null) Safe(OnUpdate);
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (mb.m_started && !mb.m_destroyed && mb.m_Enabled && mb.m_go.activeInHierarchy) CallMessage(mb, "LateUpdate", null, false);
            ResumeCoroutines(3);
            foreach (DestroyEntry d in s_destroys.ToArray())
                if (Time.s_time >= d.due - 1e-6) { s_destroys.Remove(d); DestroyNow(d.obj); }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (!mb.m_started && mb.m_enableCalled && !mb.m_destroyed && mb.m_Enabled && mb.m_go.activeInHierarchy)
                {
                    mb.m_started = true;
                    CallMessage(mb, "Start", null, true);
                }
        }

        static float FrameDelta
        {
            // Unlike Unity, whose deltaTime measures the real time between frames, each frame here
            // counts the nominal 1/targetFrameRate, paced or not. A rate of 0 or less counts as
            // 30, so one frame adds about 0.0333 s.
            get { int r = Application.targetFrameRate; return 1f / (r > 0 ? r : 30); }
        }

        public static void Step(int frames) { for (int i = 0; i < frames && !s_quit; i++) UnpacedFrame(); }
        // While a WWW request is in flight, frames keep to real time even unpaced, so that replies arrive
        // after as many frames as they would on a device.
        static void UnpacedFrame()
        {
            if (WWW.s_pending > 0) Thread.Sleep(TimeSpan.FromSeconds(FrameDelta));
            Frame();
        }
        public static void RunFor(float seconds) { Step(Math.Max(1, (int)Math.Round(seconds / FrameDelta))); }
        // Runs frames until cond() holds (true) or maxSeconds of nominal frame time have passed (false).
        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            int n = (int)Math.Ceiling(maxSeconds / FrameDelta);
            for (int i = 0; i < n && !s_quit; i++)
            {
                if (cond()) return true;
                UnpacedFrame();
            }
            return cond();
        }

        // Runs the paced player loop; betweenFrames is called before each frame and may return false to stop.
        public static void Run(Func<bool> betweenFrames)
        {
            Stopwatch sw = Stopwatch.StartNew();
            double next = 0;
            while (!s_quit)
            {
                if (betweenFrames != null && !betweenFrames()) break;
                Frame();
                next += FrameDelta;
                if (Paced)
                {
                    double wait = next - sw.Elapsed.TotalSeconds;
                    if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                    else if (wait < -1) next = sw.Elapsed.TotalSeconds;
                }
            }
        }

        // Empties the world: destroys every object (kept ones too), stops coroutines/invokes, resets time and input.
        public static void Reset()
        {
            // An OnDestroy may make a new singleton object (GsHome.OnDestroy reaches GsGameData): destroy those too.
            for (int pass = 0; pass < 4 && s_roots.Count > 0; pass++)
                foreach (GameObject g in s_roots.ToArray()) DestroyNow(g);
            s_roots.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroys.Clear(); s_ticking.Clear();
            s_fixedAccum = 0; s_quit = false;
            Time.ResetClock();
            Input.Reset();
            Physics2D.Reset();
            SceneManagement.SceneManager.Reset();
            Resources.Refresh();
            s_pressed = null; s_mouseTarget = null; s_dragging = false;
        }

        public static void LoadFirstScene(string name) { SceneManagement.SceneManager.LoadNow(name); }
    }

    // Engine components that advance every frame (animations, cross-fades) while enabled.
    internal interface ITicking { void Tick(float dt, float unscaledDt); }
}
