// Stand-in for Unity's player loop (Unity engine), host-facing: scene registry, lifecycle messages, frames; plus Time and Input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The player loop Unity would run; host-facing, not Unity API.</summary>
    public static class EngineHost
    {
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour mb, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static int building;
        static bool nextPressed;
        static Vector3 nextMouse;

        /// <summary>Raised once per frame after Update, coroutines and invokes (tweens, frame delays hook here).</summary>
        public static event Action OnFrame;

        /// <summary>Raised by Reset, after the scene is gone (libraries clear their state here).</summary>
        public static event Action OnReset;

        /// <summary>Destroys every object, clears the scene, loaded assets, Time and Input; the layer table is kept.</summary>
        public static void Reset()
        {
            foreach (var t in components.OfType<Transform>().Where(t => t.parent is null).ToArray()) DestroyNow(t.gameObject);
            components.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            Physics.pairs.Clear();
            Resources.loaded.Clear();
            building = 0;
            Time.Reset();
            nextPressed = Input.pressed = Input.down = Input.up = false;
            nextMouse = Input.mousePosition = Vector3.zero;
            OnReset?.Invoke();
        }

        /// <summary>Objects made inside build wake as a loaded scene after it returns: Awake+OnEnable of each active component, in creation order.</summary>
        public static void BuildScene(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building == 0) foreach (var c in components.ToArray()) Refresh(c);
        }

        /// <summary>An asset root: it and what is parented under it never wake and are not found; Instantiate gives a live copy.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name) { asset = true };

        /// <summary>
        /// One frame: Time advances; Start of new components; fixed steps (FixedUpdate, physics, triggers); Start, Update;
        /// coroutines; Invoke timers; OnFrame; LateUpdate; end-of-frame Destroy; Time.frameCount++.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Begin(deltaTime);
            Input.down = nextPressed && !Input.pressed;
            Input.up = !nextPressed && Input.pressed;
            Input.pressed = nextPressed;
            Input.mousePosition = nextMouse;
            StartPass();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixed = true;
                try
                {
                    Pass("FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                }
                finally { Time.inFixed = false; }
            }
            StartPass();
            Pass("Update");
            foreach (var co in coroutines.ToArray()) if (!co.done && co.Ready) co.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (var inv in invokes.OrderBy(i => i.at).ToArray())
                if (inv.at <= Time.time && invokes.Remove(inv) && !inv.mb.destroyed) Send(inv.mb, inv.method);
            OnFrame?.Invoke();
            Pass("LateUpdate");
            foreach (var d in destroyQueue.ToArray())
                if (d.at <= Time.time && destroyQueue.Remove(d)) DestroyNow(d.obj);
            Time.frameCount++;
        }

        /// <summary>Frame() repeatedly for the given seconds.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (int i = (int)Math.Ceiling(seconds / deltaTime - 1e-3); i > 0; i--) Frame(deltaTime);
        }

        /// <summary>Input state from the next frame: GetMouseButton(0), its Down/Up edges and mousePosition.</summary>
        public static void SetMouse(bool pressed, Vector3 position)
        {
            nextPressed = pressed;
            nextMouse = position;
        }

        /// <summary>Sends OnApplicationPause(paused) to every live MonoBehaviour.</summary>
        public static void PauseApplication(bool paused)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour && c.awoken && !c.destroyed && c.gameObject.activeInHierarchy) Send(c, "OnApplicationPause", paused);
        }

        static void StartPass()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour && c.on && !c.started) { c.started = true; Send(c, "Start"); }
        }

        static void Pass(string message)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour && c.on && c.started && !c.destroyed) Send(c, message);
        }

        #region lifecycle

        /// <summary>Brings each component of go and its children up to date with its activation.</summary>
        internal static void Refresh(GameObject go)
        {
            if (building > 0 || go is null) return;
            foreach (var c in go.components.ToArray()) Refresh(c);
            foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        /// <summary>Awake the first time it is active in the hierarchy; OnEnable/OnDisable as that changes.</summary>
        internal static void Refresh(Component c)
        {
            if (building > 0 || c.destroyed) return;
            bool live = c.gameObject.activeInHierarchy;
            if (live && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
                live = !c.destroyed && c.gameObject.activeInHierarchy;
            }
            if (c is Behaviour b && live != b.on)
            {
                b.on = !b.on;
                Send(b, b.on ? "OnEnable" : "OnDisable");
            }
            // Going inactive stops coroutines.
            if (!live && c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                var all = go.GetComponentsInChildren<Component>(true);
                foreach (var c in all)
                    if (c is Behaviour b && b.on) { b.on = false; Send(b, "OnDisable"); }
                foreach (var c in all) if (c.awoken && c is MonoBehaviour) Send(c, "OnDestroy");
                go.transform.m_Parent?.children.Remove(go.transform);
                foreach (var c in all) Kill(c);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                if (c is Behaviour b && b.on) { b.on = false; Send(b, "OnDisable"); }
                if (c.awoken && c is MonoBehaviour) Send(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                Kill(c);
            }
            else
            {
                Send(o, "OnDestroy");
                o.destroyed = true;
            }
        }

        static void Kill(Component c)
        {
            // Removed before they turn fake-null: List.Remove compares with Object.Equals.
            components.Remove(c);
            c.destroyed = true;
            if (c is Transform) c.gameObject.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                invokes.RemoveAll(i => ReferenceEquals(i.mb, mb));
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Type[] bases = { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        /// <summary>Calls a message method by name (any access, declared on the type or a base); exceptions are logged, as Unity does.</summary>
        internal static void Send(Object target, string message, object arg = null)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, message), out var m))
            {
                for (var t = type; m is null && Array.IndexOf(bases, t) < 0; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(x => x.Name == message && !x.IsAbstract && !x.ContainsGenericParameters && x.GetParameters().Length <= 1);
                methods[(type, message)] = m;
            }
            if (m is null) return;
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        #endregion
    }

    public static class Time
    {
        internal static bool inFixed;
        static float m_DeltaTime, m_Time;

        /// <summary>The frame's step; inside a fixed step, fixedDeltaTime.</summary>
        public static float deltaTime => inFixed ? fixedDeltaTime : m_DeltaTime;
        public static float time => inFixed ? fixedTime : m_Time;
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Begin(float dt)
        {
            m_DeltaTime = dt;
            m_Time += m_DeltaTime;
        }

        internal static void Reset()
        {
            inFixed = false;
            m_DeltaTime = m_Time = fixedTime = 0;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    /// <summary>Mouse state, set by the host per frame (EngineHost.SetMouse); button 0 only.</summary>
    public static class Input
    {
        internal static bool pressed, down, up;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }
}
