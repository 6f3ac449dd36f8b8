// Stands in for the engine's player loop internals: lifecycle calls by reflection, activation, destroy, scenes, the frame.
using System.Collections;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public string name; public int buildIndex; public bool building, loaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    internal static class Engine
    {
        internal static readonly List<(string name, Action build)> registered = new List<(string, Action)>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();   // loaded, in load order; the kept scene not among them
        internal static SceneData kept, active, building;
        internal static int prefabMode;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        internal static readonly List<Object> made = new List<Object>();           // every GameObject and asset since the last reset
        internal static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        static float s_fixedAccum;

        internal static void Reset()
        {
            foreach (var o in made)
            {
                o._destroyed = true;
                if (o is GameObject g) foreach (var c in g._components) c._destroyed = true;
            }
            made.Clear(); registered.Clear(); scenes.Clear(); behaviours.Clear(); toStart.Clear(); destroys.Clear(); pendingOps.Clear();
            kept = active = building = null; prefabMode = 0; s_fixedAccum = 0f;
            Coroutines.Reset();
        }

        internal static SceneData SceneForNewObject()
        {
            if (prefabMode > 0) return null;
            if (building != null) return building;
            if (active == null)
            {
                active = new SceneData { name = "", buildIndex = -1, loaded = true };
                scenes.Add(active);
            }
            return active;
        }

        // ---- reflection ----
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// The message method of that name a script declares (private too), searched from its class up to the engine's base.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
            return s_methods[(type, name)] = m;
        }

        internal static object Call(object target, string name, object arg = null) => Call(target, FindMethod(target.GetType(), name), arg);
        internal static object Call(object target, MethodInfo m, object arg)
        {
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) });
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            catch (ArgumentException e) { Debug.LogError(e); }
            return null;
        }

        /// A message reaches the scripts of an active object only.
        internal static bool SendTo(GameObject go, string method, object value)
        {
            bool any = false;
            if (!go.activeInHierarchy) return false;
            foreach (var c in go._components.ToArray())
            {
                if (c is not MonoBehaviour || c._destroyed) continue;
                var m = FindMethod(c.GetType(), method);
                if (m == null) continue;
                any = true;
                Call(c, m, value);
            }
            return any;
        }

        // ---- lifecycle ----
        internal static void Wake(Component c)
        {
            if (c._destroyed) return;
            if (!c._awoken)
            {
                c._awoken = true;
                c.OnStandInAwake();
                if (c is MonoBehaviour mb) { behaviours.Add(mb); Call(mb, "Awake"); }
            }
            if (c is Behaviour b && b._enabled && !b._onEnableCalled && !c._destroyed && c._gameObject.activeInHierarchy) EnableBehaviour(b);
        }

        internal static void EnableBehaviour(Behaviour b)
        {
            if (b._onEnableCalled) return;
            b._onEnableCalled = true;
            if (b is MonoBehaviour mb)
            {
                if (!mb._started && !toStart.Contains(mb)) toStart.Add(mb);
                Call(mb, "OnEnable");
            }
        }

        internal static void DisableBehaviour(Behaviour b)
        {
            if (!b._onEnableCalled) return;
            b._onEnableCalled = false;
            if (b is MonoBehaviour mb) Call(mb, "OnDisable");
        }

        /// The object has just become active in a live hierarchy: wake its components and its active children.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (!go.Live || !go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (var ch in go._transform._children.ToArray())
                if (ch._gameObject._activeSelf && go.Live && go.activeInHierarchy) Activate(ch._gameObject);
        }

        /// The object has just left the active hierarchy: OnDisable, and its coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is Behaviour b) DisableBehaviour(b);
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            foreach (var ch in go._transform._children.ToArray())
                if (ch._gameObject._activeSelf) Deactivate(ch._gameObject);
        }

        internal static void Reparent(Transform t, Transform p)
        {
            var go = t._gameObject;
            bool was = go.Live && go.activeInHierarchy;
            var oldScene = go.Root._scene;
            if (t._parent != null) t._parent._children.Remove(t); else oldScene?.roots.Remove(go);
            t._parent = p;
            if (p != null) { p._children.Add(t); go._scene = null; }
            else { go._scene = oldScene; oldScene?.roots.Add(go); }
            bool now = go.Live && go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static void MakeRectTransform(GameObject go)
        {
            var old = go._transform;
            if (old is RectTransform) return;
            var rt = new RectTransform { _gameObject = go, _lp = old._lp, _lr = old._lr, _ls = old._ls, _parent = old._parent, _awoken = old._awoken };
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            foreach (var ch in old._children) { ch._parent = rt; rt._children.Add(ch); }
            go._components[go._components.IndexOf(old)] = rt;
            go._transform = rt;
            old._destroyed = true;
        }

        // ---- destroy ----
        internal static void DeferDestroy(Object obj, float t) => destroys.Add((obj, Time._time + Math.Max(0f, t)));

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case Transform tr: Debug.LogError("Destroying the transform component of " + tr.name + " is not permitted; destroy the GameObject."); return;
                case GameObject go:
                    if (go.Live && go.activeInHierarchy) Deactivate(go);
                    DestroyTree(go);
                    if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
                    else go._scene?.roots.Remove(go);
                    return;
                case Component c:
                    if (c is Behaviour b) DisableBehaviour(b);
                    DestroyComponent(c);
                    c._gameObject._components.Remove(c);
                    return;
                case ScriptableObject so:
                    Call(so, "OnDisable"); Call(so, "OnDestroy");
                    so._destroyed = true;
                    return;
                default: obj._destroyed = true; return;
            }
        }

        static void DestroyTree(GameObject go)
        {
            go._destroyed = true;
            foreach (var ch in go._transform._children.ToArray()) DestroyTree(ch._gameObject);
            foreach (var c in go._components.ToArray()) DestroyComponent(c);
        }

        static void DestroyComponent(Component c)
        {
            if (c._destroyed && c is not Transform) return;
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                if (mb._awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb); toStart.Remove(mb);
            }
            c.OnStandInDestroy();
            c._destroyed = true;
        }

        internal static void KeepAcrossLoads(Object target)
        {
            var go = target as GameObject ?? (target as Component)?._gameObject;
            if (go == null || go._destroyed) return;
            // Unity reports this case as a warning, but this stub writes it through Debug.Log, so
            // it shows up as a plain log line.
            if (go._transform._parent != null) { Debug.Log("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            if (go._scene == null) return;   // prefabs and assets are kept anyway
            kept ??= new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
            MoveToScene(go, kept);
        }

        internal static void MoveToScene(GameObject go, SceneData s)
        {
            if (go._scene == s || s == null) return;
            go._scene?.roots.Remove(go);
            go._scene = s;
            s.roots.Add(go);
        }

        // ---- scenes ----
        internal static SceneData Build(int index, bool single)
        {
            if (single) foreach (var s in scenes.ToArray()) Unload(s, true);
            var (name, build) = registered[index];
            var sd = new SceneData { name = name, buildIndex = index, building = true };
            scenes.Add(sd);
            var prev = building;
            building = sd;
            try { build?.Invoke(); }
            catch (Exception e) { Debug.LogError(e); }
            finally { building = prev; sd.building = false; sd.loaded = true; }
            if (single || active == null) active = sd;
            foreach (var root in sd.roots.ToArray())
                if (root._activeSelf && root.Live) Activate(root);
            return sd;
        }

        internal static bool Unload(SceneData s, bool force = false)
        {
            if (!scenes.Contains(s)) return false;
            if (!force && scenes.Count(x => x.loaded) <= 1) { Debug.LogError("Unloading the last loaded scene is not supported."); return false; }
            foreach (var root in s.roots.ToArray()) if (!root._destroyed) DestroyNow(root);
            s.loaded = false;
            scenes.Remove(s);
            if (active == s) active = scenes.FirstOrDefault();
            return true;
        }

        internal static int IndexOf(string name)
        {
            int i = registered.FindIndex(r => r.name == name);
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
            return i;
        }

        /// At the start of a frame: loads asked for in the previous frame complete, unloads take effect.
        static void ProcessSceneOps()
        {
            bool blocked = false;
            foreach (var op in pendingOps.ToArray())
            {
                if (op._unload != null) { Unload(op._unload); op.Finish(); pendingOps.Remove(op); continue; }
                if (op._async)
                {
                    // Each load reaches 0.9 on its own; they activate in the order they were asked for.
                    if (Time._frameCount >= op._readyFrame) op._progress = 0.9f;
                    if (blocked || op._progress < 0.9f || !op.allowSceneActivation || op._allowedFrame >= Time._frameCount) { blocked = true; continue; }
                }
                pendingOps.Remove(op);
                Build(op._index, op._single);
                op.Finish();
            }
        }

        // ---- the frame ----
        static void ForEachLive(string method, bool needStarted = true)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb._destroyed || !mb._onEnableCalled || (needStarted && !mb._started)) continue;
                var m = FindMethod(mb.GetType(), method);
                if (m != null) Call(mb, m, null);
            }
        }

        static void RunStarts()
        {
            while (toStart.Count > 0)
            {
                var batch = toStart.ToArray();
                toStart.Clear();
                foreach (var mb in batch)
                {
                    if (mb._destroyed || mb._started || !mb._onEnableCalled) continue;
                    mb._started = true;
                    if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
            }
        }

        internal static IEnumerable<GameObject> AllLoadedRoots()
        {
            foreach (var s in scenes) foreach (var r in s.roots) yield return r;
            if (kept != null) foreach (var r in kept.roots) yield return r;
        }

        static void RenderCameras()
        {
            // Cameras are taken in scene and hierarchy order, not sorted by Camera.depth as Unity
            // renders them, and nothing is drawn. Each enabled camera's enabled scripts get only
            // OnPreRender and OnPostRender, while Unity also sends render messages such as
            // OnWillRenderObject, OnRenderObject and OnRenderImage.
            var cams = AllLoadedRoots().ToArray().SelectMany(r => r.GetComponentsInChildren<Camera>(false)).Where(c => c.enabled).ToArray();
            foreach (var cam in cams)
            {
                if (cam._destroyed) continue;
                foreach (var c in cam._gameObject._components.ToArray())
                    if (c is MonoBehaviour mb && mb._onEnableCalled) Call(mb, "OnPreRender");
                foreach (var c in cam._gameObject._components.ToArray())
                    if (c is MonoBehaviour mb && mb._onEnableCalled) Call(mb, "OnPostRender");
            }
        }

        static void ProcessDestroys()
        {
            var due = destroys.Where(d => d.at <= Time._time).ToList();
            destroys.RemoveAll(d => d.at <= Time._time);
            foreach (var (obj, _) in due) if (!obj._destroyed) DestroyNow(obj);
        }

        internal static void RunFrame(float dt)
        {
            Time._frameCount++;
            Time._unscaledDeltaTime = dt;
            Time._unscaledTime += dt;
            Time._deltaTime = dt * Time._timeScale;
            Time._time += Time._deltaTime;
            Input.BeginFrame();
            ProcessSceneOps();
            RunStarts();
            s_fixedAccum += Time._deltaTime;
            // Fixed steps repeat until the accumulated scaled time is spent, however many that
            // takes. Unity caps the time one long frame can add with Time.maximumDeltaTime, but
            // this stub has no such cap, on the step loop or on deltaTime, so a large dt runs
            // every step it owes.
            while (s_fixedAccum >= Time._fixedDeltaTime * 0.9999f)
            {
                s_fixedAccum -= Time._fixedDeltaTime;
                Time._inFixedStep = true;
                try { ForEachLive("FixedUpdate"); Physics.StandInStep(Time._fixedDeltaTime); StandIn.Host.EndFixedStep(); }
                finally { Time._inFixedStep = false; }
            }
            Physics.StandInDispatchMouse();
            ForEachLive("Update");
            Coroutines.RunFrame();
            ForEachLive("LateUpdate");
            Canvas.LayOut();
            RenderCameras();
            ForEachLive("OnGUI");
            Coroutines.RunEndOfFrame();
            // Objects due for destruction are removed only here, after camera callbacks, OnGUI and
            // end-of-frame coroutines. Unity destroys them before rendering, so in this stub an
            // object destroyed during Update still gets OnPreRender, OnPostRender and OnGUI in
            // that frame.
            ProcessDestroys();
        }

        internal static void SendToAll(string method, object arg)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb._destroyed && mb._gameObject.activeInHierarchy) { var m = FindMethod(mb.GetType(), method); if (m != null) Call(mb, m, arg); }
        }

        // ---- assets ----
        internal static ScriptableObject CreateAsset(Type type, Action<object> set)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Serializer.ApplyDefaults(so);
            made.Add(so);
            set?.Invoke(so);
            Call(so, "Awake");
            Call(so, "OnEnable");
            return so;
        }
    }
}
