// Stand-in for Unity (the player loop and the host's side of it): the object registry, the lifecycle
// messages in Unity's order, coroutines, Instantiate and Destroy, scene loading and frames. The host
// (example/ and the tests) registers the scenes, starts one, runs frames and reads the objects back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame here lasts exactly 1/60 s of game time, times timeScale, unlike Unity, where
        /// deltaTime is the measured length of the last frame. With the 0.02 s fixed step,
        /// FixedUpdate runs on five of every six frames, 50 times per second.
        /// </summary>
        private const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static bool loading;
        private static bool initialized;
        private static int pendingScene = -1;
        private static int frameCount;
        private static float fixedAccumulator;

        /// <summary>
        /// Set by Application.Quit; the host's loop ends on it.
        /// </summary>
        public static bool quit { get; private set; }

        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        /// <summary>
        /// Runs the [RuntimeInitializeOnLoadMethod] methods once, then loads the scene at once.
        /// </summary>
        public static void Start(int scene)
        {
            if (!initialized)
            {
                initialized = true;
                foreach (MethodInfo m in GameAssemblies().SelectMany(a => a.GetTypes())
                             .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                             .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
                {
                    m.Invoke(null, null);
                }
            }
            LoadNow(scene);
            EndOfFrame();
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames && !quit; i++) Frame();
        }

        /// <summary>
        /// Every live object of the running scenes, those kept across loads included.
        /// </summary>
        public static List<GameObject> Live() => objects.Where(g => !g.destroyed).ToList();

        /// <summary>
        /// Takes an object built by the host out of the scene: it becomes a prefab, never updated
        /// or found, that Instantiate copies.
        /// </summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (Transform t in Walk(go.transform))
            {
                t.gameObject.asset = true;
                objects.Remove(t.gameObject);
            }
            return go;
        }

        /// <summary>
        /// Forgets every object, scene and timer, as a fresh start of the program.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            objects.Clear();
            scenes.Clear();
            starts.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pendingScene = -1;
            fixedAccumulator = 0f;
            quit = false;
            Time.time = 0f;
            Time.timeScale = 1f;
            Physics.Reset();
        }

        internal static void Quit()
        {
            if (quit) return;
            quit = true;
            foreach (MonoBehaviour mb in Behaviours().Where(b => b.awoken)) Send(mb, "OnApplicationQuit");
        }

        internal static void LoadScene(int index) { pendingScene = index; }

        private static IEnumerable<Assembly> GameAssemblies()
        {
            Assembly engine = typeof(Engine).Assembly;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().ToList())
            {
                foreach (AssemblyName r in a.GetReferencedAssemblies())
                {
                    try { Assembly.Load(r); } catch (Exception) { }
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name));
        }

        private static void LoadNow(int index)
        {
            foreach (GameObject root in objects.Where(g => g.transform.parent == null && !g.dontDestroy).ToList())
            {
                DoDestroy(root);
            }
            coroutines.RemoveAll(c => c.owner.destroyed);
            loading = true;
            try
            {
                scenes[index]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject root in objects.Where(g => g.transform.parent == null).ToList()) Refresh(root);
        }

        private static void Frame()
        {
            frameCount++;
            float dt = FrameTime * Time.timeScale;
            Time.deltaTime = dt;
            Time.time += dt;
            RunStarts();
            fixedAccumulator += dt;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.deltaTime = dt;
                RunStarts();
            }
            Broadcast("Update");
            StepCoroutines();
            Broadcast("LateUpdate");
            Broadcast("OnRenderObject");
            EndOfFrame();
        }

        private static void EndOfFrame()
        {
            while (pendingDestroy.Count > 0)
            {
                List<Object> batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                batch.ForEach(DoDestroy);
            }
            if (pendingScene >= 0)
            {
                int scene = pendingScene;
                pendingScene = -1;
                LoadNow(scene);
                EndOfFrame();
            }
        }

        private static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.ToList().Where(g => !g.destroyed).SelectMany(g => g.components.ToList()).OfType<MonoBehaviour>();

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Behaviours().ToList())
            {
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, message);
            }
        }

        private static void RunStarts()
        {
            while (starts.Count > 0)
            {
                List<MonoBehaviour> batch = starts.ToList();
                starts.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        /// <summary>
        /// Finds the message on the most derived class that declares one, private ones included.
        /// </summary>
        private static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
                if (found != null) break;
            }
            messages[(type, name)] = found;
            return found;
        }

        private static void Send(Component target, string name, params object[] args)
        {
            MethodInfo m = Message(target.GetType(), name);
            if (m == null) return;
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + " in " + target.GetType().Name + "." + name + ": " + e.InnerException.Message);
            }
        }

        /// <summary>
        /// Hands a message to the scripts on an active object, as SendMessage does; trigger messages
        /// reach disabled scripts too.
        /// </summary>
        internal static void SendMessage(GameObject target, string name, object arg, bool toDisabled = false)
        {
            foreach (MonoBehaviour mb in target.components.OfType<MonoBehaviour>().ToList())
            {
                if (!mb.destroyed && target.activeInHierarchy && (toDisabled || mb.enabled)) Send(mb, name, arg);
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb) RefreshBehaviour(mb, c.gameObject.activeInHierarchy);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb) RefreshBehaviour(mb, b.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Sends Awake, OnEnable and OnDisable to the scripts under go whose active state changed,
        /// and stops the coroutines of those that went inactive.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour mb) RefreshBehaviour(mb, active);
            }
            foreach (Transform child in go.transform) Refresh(child.gameObject);
        }

        private static void RefreshBehaviour(MonoBehaviour mb, bool active)
        {
            if (loading || mb.gameObject.asset || mb.destroyed) return;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            bool on = active && mb.enabled && !mb.destroyed;
            if (on && !mb.onEnabled)
            {
                mb.onEnabled = true;
                if (!mb.started) starts.Add(mb);
                Send(mb, "OnEnable");
            }
            else if (!on && mb.onEnabled)
            {
                mb.onEnabled = false;
                Send(mb, "OnDisable");
            }
            if (!active) StopCoroutines(mb);
        }

        private static IEnumerable<Transform> Walk(Transform t) => new[] { t }.Concat(t.children.ToList().SelectMany(Walk));

        internal static T Instantiate<T>(T original, Vector3? position = null, Quaternion? rotation = null) where T : Object
        {
            GameObject source = original is GameObject g ? g : (original as Component)?.gameObject;
            if (source is null) return (T)original.CloneAsset();

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneObject(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            foreach ((Component from, Component to) in pairs) CopyFields(from, to, map);
            root.transform.localPosition = position ?? root.transform.localPosition;
            root.transform.localRotation = rotation ?? root.transform.localRotation;
            foreach (Transform t in Walk(root.transform)) objects.Add(t.gameObject);
            Refresh(root);
            return (T)map[original];
        }

        private static GameObject CloneObject(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name, true) { tag = source.tag, layer = source.layer };
            go.SetActiveRaw(source.activeSelf);
            map[source] = go;
            foreach (Component c in source.components.Where(c => !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            if (parent != null) go.transform.SetParentRaw(parent);
            foreach (Transform child in source.transform.children) CloneObject(child.gameObject, go.transform, map, pairs);
            return go;
        }

        private static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        /// <summary>
        /// References into the copied hierarchy point at the copy's own parts; lists, arrays and
        /// serializable classes and structs are copied; everything else is kept.
        /// </summary>
        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null value stays null in the copy, whereas Unity's serializer replaces a null
                // field of a serializable class with a new instance.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            Type type = value.GetType();
            // A serialized field whose class lacks [Serializable] keeps pointing at the original's
            // object, so original and clone share it. Unity does not serialize such a field, so
            // there the clone keeps its own initial value.
            if (type.IsPrimitive || type.IsEnum || type.Namespace == "UnityEngine" || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            object copy = type.IsValueType ? RuntimeHelpers.GetObjectValue(value) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map);
            return copy;
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (!obj) return;
            if (immediate) DoDestroy(obj);
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        private static void DoDestroy(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    // Destroying a prefab is skipped silently in this stub, whereas Unity refuses
                    // to destroy assets and logs an error.
                    if (go.asset) return;
                    foreach (Transform t in Walk(go.transform).Reverse())
                    {
                        t.gameObject.components.ToList().ForEach(DoDestroy);
                        t.gameObject.destroyed = true;
                        objects.Remove(t.gameObject);
                    }
                    go.transform.parent?.children.Remove(go.transform);
                    break;
                case Component c:
                    if (c.gameObject.asset) return;
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.onEnabled)
                        {
                            mb.onEnabled = false;
                            Send(mb, "OnDisable");
                        }
                        StopCoroutines(mb);
                        if (mb.awoken) Send(mb, "OnDestroy");
                    }
                    c.destroyed = true;
                    if (!(c is Transform)) c.gameObject.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // Starts and runs to its first yield even on an inactive object, unlike Unity, which
            // refuses with an error. Such a coroutine is dropped at the next StepCoroutines.
            var co = new Coroutine { owner = owner, routine = routine, frame = frameCount };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner).ToList()) StopCoroutine(co);
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.routine = null;
            coroutines.Remove(co);
        }

        private static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e.GetType().Name + " in coroutine of " + co.owner.GetType().Name + ": " + e.Message);
                more = false;
            }
            if (co.routine == null) return;
            if (!more)
            {
                co.routine = null;
                coroutines.Remove(co);
                return;
            }
            co.wait = co.routine.Current;
            if (co.wait is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.routine == null || co.frame == frameCount) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.routine = null;
                    coroutines.Remove(co);
                    continue;
                }
                bool ready = co.wait switch
                {
                    WaitForSeconds _ => Time.time >= co.resumeAt - 1e-5f,
                    WaitUntil u => u.predicate(),
                    _ => true
                };
                if (ready) Step(co);
            }
        }
    }
}
