// Stand-in for the Unity engine's player loop and scene system: the host (the example or a test) calls
// Engine.Frame() to run one frame, registers a builder per scene index and prefabs per Resources path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<(Object obj, float at)> _pendingDestroy = new List<(Object, float)>();
        private static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        private static int? _pendingScene;
        internal static int ActiveScene = -1;
        /// <summary>Set while a prefab is being built, so it stays out of the scene.</summary>
        private static bool _buildingPrefab;

        /// <summary>Seconds of game time one frame advances.</summary>
        public static float FrameStep = 1f / 30f;

        public static void RegisterScene(int index, Action builder) => _scenes[index] = builder;

        /// <summary>Builds a prefab object that lives outside every scene, for Resources.Load and Instantiate.</summary>
        public static GameObject RegisterPrefab(string path, Action<GameObject> build)
        {
            _buildingPrefab = true;
            try
            {
                var go = new GameObject(path.Split('/').Last());
                build?.Invoke(go);
                Prefabs[path] = go;
                return go;
            }
            finally { _buildingPrefab = false; }
        }

        /// <summary>Drops every object, prefab, scene and pending call: a fresh engine for the next test.</summary>
        public static void Reset()
        {
            var throwErrors = ThrowErrors;
            ThrowErrors = false;
            foreach (var go in _objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            ThrowErrors = throwErrors;
            _objects.Clear();
            _pendingDestroy.Clear();
            _scenes.Clear();
            Prefabs.Clear();
            _pendingScene = null;
            ActiveScene = -1;
            Time.Reset();
            Input.Reset();
            GUI.Reset();
        }

        internal static void Register(GameObject go)
        {
            if (!_buildingPrefab) _objects.Add(go);
        }
        internal static IEnumerable<GameObject> AllObjects() => _objects.Where(g => !g._destroyed);

        internal static void RequestScene(int index) => _pendingScene = index;

        public static void LoadSceneNow(int index)
        {
            _pendingScene = null;
            foreach (var go in AllObjects().Where(g => g.transform.parent == null && !g._keep).ToList()) DestroyNow(go);
            ActiveScene = index;
            Time.LevelLoaded();
            // A scene index with no registered builder still destroys the old scene's objects and
            // leaves an empty scene. Unity refuses to load an index missing from the build
            // settings and keeps the current scene.
            if (_scenes.TryGetValue(index, out var builder)) builder();
        }

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame work.</summary>
        public static void Frame()
        {
            // Each frame advances game time by exactly FrameStep, whatever the wall-clock time, so
            // a test's timing is repeatable; Unity instead sets deltaTime from the real time
            // elapsed.
            Time.Advance(FrameStep);
            Input.BeginFrame();
            foreach (var b in Live()) if (!b._started) { b._started = true; Call(b, "Start"); }
            foreach (var b in Live()) if (b._started) Call(b, "Update");
            StepCoroutines(false);
            foreach (var b in Live()) if (b._started) Call(b, "LateUpdate");
            GUI.BeginFrame();
            // Scripts in front (lower GUI.depth at their last draw) take the input first, as in Unity.
            foreach (var b in Live().OrderBy(b => b._guiDepth)) if (b._started) { GUI.BeginScript(); Call(b, "OnGUI"); b._guiDepth = GUI.depth; }
            GUI.EndFrame();
            StepCoroutines(true);
            foreach (var (obj, at) in _pendingDestroy.Where(p => p.at <= Time.time).ToList())
            {
                _pendingDestroy.Remove((obj, at));
                DestroyNow(obj);
            }
            // As with Unity's LoadScene, a scene change requested during a frame happens only
            // after that frame's destroys. LoadSceneNow, by contrast, swaps the scene at once.
            if (_pendingScene is int scene) LoadSceneNow(scene);
        }

        public static void Frames(int count) { for (var i = 0; i < count; i++) Frame(); }

        /// <summary>Runs frames until the condition holds or the limit passes; returns the condition.</summary>
        public static bool FramesUntil(Func<bool> condition, int limit = 2000, int sleepMs = 0)
        {
            for (var i = 0; i < limit && !condition(); i++)
            {
                Frame();
                if (sleepMs > 0) System.Threading.Thread.Sleep(sleepMs);
            }
            return condition();
        }

        private static List<MonoBehaviour> Live() =>
            AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<MonoBehaviour>()
                .Where(b => !b._destroyed && b.enabled && b._awoken).ToList();

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (var b in AllObjects().SelectMany(g => g.Components).OfType<MonoBehaviour>().ToList())
            {
                b._coroutines.RemoveAll(c => c.Done);
                foreach (var c in b._coroutines.ToList())
                    if (!c.Done && c.Ready(endOfFrame)) c.Step();
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return _methods[(type, name)] = m;
        }

        /// <summary>Calls a lifecycle or message method by name, at any access level, as Unity does.</summary>
        internal static void Call(MonoBehaviour b, string name, object arg = null)
        {
            var m = Find(b.GetType(), name);
            if (m == null) return;
            try
            {
                var result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
                // An IEnumerator returned by OnEnable is started as a coroutine here, unlike
                // Unity, where OnEnable cannot be a coroutine. Start is run as one, as in Unity.
                if (result is IEnumerator routine && (name == "Start" || name == "OnEnable")) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                if (e.InnerException is ExitGUIException) return;
                Debug.LogException(e.InnerException);
                // With ThrowErrors set, an exception in a script fails the whole frame and skips
                // the remaining scripts. Unity only logs it and goes on.
                if (ThrowErrors) throw new Exception($"{b.GetType().Name}.{name}: {e.InnerException.Message}", e.InnerException);
            }
        }

        /// <summary>When set (tests set it), an exception in a script method fails the frame instead of only being logged.</summary>
        public static bool ThrowErrors = false;

        internal static void Awaken(Component c)
        {
            if (c is MonoBehaviour b && !b._awoken)
            {
                b._awoken = true;
                Call(b, "Awake");
                if (b.enabled && !b._destroyed) Call(b, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (var t in go.transform.SelfAndDescendants().ToList())
            {
                if (t != go.transform && !t.gameObject.activeSelf) continue;
                foreach (var c in t.gameObject.Components.ToList())
                {
                    if (c is not MonoBehaviour b) continue;
                    if (active && !b._awoken) Awaken(b);
                    else if (b.enabled) Call(b, active ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null) return;
            _pendingDestroy.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj._destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.Components.ToList()) DestroyNow(c);
                go.transform.parent?.RemoveChild(go.transform);
                go._destroyed = true;
                _objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b && b._awoken)
                {
                    if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
                c._destroyed = true;
                if (c is not Transform) c.gameObject.Components.Remove(c);
            }
            else obj._destroyed = true;
        }

        /// <summary>Clones an object tree with its components and their field values; references inside the tree point at the clones.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) return CloneAsset(original);
            var map = new Dictionary<object, object>();
            var copy = CloneTree(go, map);
            var pending = new List<(Component from, Component to)>();
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && pair.Key is not Transform) pending.Add((from, (Component)pair.Value));
            foreach (var (from, to) in pending) CopyFields(from, to, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (copy.activeInHierarchy)
                foreach (var c in copy.GetComponentsInChildren<Component>(true).ToList())
                    if (c.gameObject.activeInHierarchy) Awaken(c);
            return original is Component oc ? (Object)map[oc] : copy;
        }

        private static GameObject CloneTree(GameObject go, Dictionary<object, object> map)
        {
            var copy = new GameObject(go.name + (go.transform.parent == null ? "(Clone)" : "")) { tag = go.tag, layer = go.layer };
            copy.SetActive(go.activeSelf);
            map[go] = copy;
            map[go.transform] = copy.transform;
            copy.transform.localPosition = go.transform.localPosition;
            copy.transform.localRotation = go.transform.localRotation;
            copy.transform.localScale = go.transform.localScale;
            foreach (var c in go.Components.Where(c => c is not Transform))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(copy);
                copy.Components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in go.transform) CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // As Unity, a script's serialized fields are copied (public or [SerializeField], of a serializable
                    // type); the engine's own components copy all they hold.
                    if (t.Assembly != typeof(Object).Assembly
                        && (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.IsInitOnly || !Serializable(f.FieldType))) continue;
                    var v = f.GetValue(from);
                    if (v != null && map.TryGetValue(v, out var mapped)) v = mapped;
                    f.SetValue(to, v);
                }
            if (from is Behaviour bf) ((Behaviour)to).enabled = bf.enabled;
        }

        private static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static Object CloneAsset(Object original)
        {
            var m = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            var copy = (Object)m.Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }

    public sealed class ExitGUIException : Exception { }
}
