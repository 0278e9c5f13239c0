// Stand-in for Unity's runtime services: Time, Input (the device, fed by the host), Debug, Application,
// PlayerPrefs (a file), JsonUtility (real JSON), Resources (the game's Resources folder), Screen, Cursor,
// SystemInfo, QualitySettings, RenderSettings and the scene manager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - _levelLoad;
        private static float _levelLoad;
        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
            // Advanced by the step the host passes, not by the wall clock as in Unity.
            realtimeSinceStartup += step;
        }
        internal static void LevelLoaded() => _levelLoad = time;
        internal static void Reset() { time = unscaledTime = realtimeSinceStartup = deltaTime = _levelLoad = 0; frameCount = 0; timeScale = 1; }
    }

    public enum KeyCode
    {
        Tab = 9, Return = 13, Escape = 27, Space = 32, BackQuote = 96,
        Alpha1 = 49, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8,
        A = 97, B, C, D, E, F, G, I = 105, K = 107, L, M, N, O, P, Q, R, S, T, U, V, W, X, Z = 122,
        F1 = 282, F4 = 285, F12 = 293,
        RightShift = 303, LeftShift, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>The device: the host sets keys, mouse and typed text; a frame reads them.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _pressNext = new HashSet<KeyCode>(), _releaseNext = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        internal static readonly List<KeyCode> FrameKeys = new List<KeyCode>();
        private static string _typed = "", _typeNext = "";
        /// <summary>Screen position of the host's click in GUI coordinates (top-left origin), for this frame.</summary>
        internal static Vector2? Click;
        private static Vector2? _clickNext;
        /// <summary>The host's mouse wheel turn for this frame (IMGUI delta: positive scrolls down).</summary>
        internal static float Scroll;
        private static float _scrollNext;

        public static Vector3 mousePosition { get; set; }
        public static string inputString => _typed;
        public static bool anyKey => _held.Count > 0;

        public static bool GetKey(KeyCode k) => _held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => _down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => _up.Contains(k);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        /// <summary>An axis the host set, else the keys of Unity's default input settings: W/S and A/D.</summary>
        public static float GetAxis(string name)
        {
            if (_axes.TryGetValue(name, out var v)) return v;
            // The value jumps straight to -1, 0 or 1 here; Unity's default axes move gradually by
            // their sensitivity and gravity.
            if (name == "Horizontal") return (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0);
            if (name == "Vertical") return (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0);
            return 0;
        }

        /// <summary>Host: the key goes down in the next frame and up in the one after.</summary>
        public static void Press(KeyCode k) { _pressNext.Add(k); _releaseNext.Add(k); }
        public static void Hold(KeyCode k, bool held) { if (held) _pressNext.Add(k); else _releaseNext.Add(k); }
        public static void SetAxis(string name, float value) => _axes[name] = value;
        public static void Type(string text) => _typeNext += text;
        public static void ScrollBy(float dy) => _scrollNext += dy;
        /// <summary>Host: a left click at a GUI point (top-left origin): the button goes down in the next frame, up in the one after.</summary>
        public static void ClickAt(Vector2 guiPoint)
        {
            _clickNext = guiPoint;
            mousePosition = new Vector3(guiPoint.x, Screen.height - guiPoint.y, 0);
            Press(KeyCode.Mouse0);
        }

        private static readonly HashSet<KeyCode> _releaseAfter = new HashSet<KeyCode>();
        internal static void BeginFrame()
        {
            _down.Clear(); _up.Clear(); FrameKeys.Clear();
            foreach (var k in _releaseAfter) { _held.Remove(k); _up.Add(k); }
            _releaseAfter.Clear();
            foreach (var k in _pressNext) { if (_held.Add(k)) _down.Add(k); FrameKeys.Add(k); if (_releaseNext.Remove(k)) _releaseAfter.Add(k); }
            foreach (var k in _releaseNext) if (_held.Remove(k)) _up.Add(k);
            _pressNext.Clear(); _releaseNext.Clear();
            _typed = _typeNext; _typeNext = "";
            Click = _clickNext; _clickNext = null;
            Scroll = _scrollNext; _scrollNext = 0;
        }
        internal static void Reset()
        {
            _held.Clear(); _down.Clear(); _up.Clear(); _pressNext.Clear(); _releaseNext.Clear(); _releaseAfter.Clear(); _axes.Clear();
            _typed = _typeNext = ""; Click = _clickNext = null; Scroll = _scrollNext = 0; mousePosition = Vector3.zero;
        }
    }

    public enum LogType { Error, Warning = 2, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(Str(message), LogType.Log);
        public static void LogWarning(object message) => Application.Log(Str(message), LogType.Warning);
        public static void LogError(object message) => Application.Log(Str(message), LogType.Error);
        public static void LogException(Exception e) => Application.Log(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace);
        private static string Str(object o) => o == null ? "Null" : Convert.ToString(o, CultureInfo.InvariantCulture);
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum SystemLanguage { Russian = 30 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>Set to echo every log line to the console (the example does).</summary>
        public static Action<string, LogType> LogSink;
        /// <summary>
        /// Settable here, and LinuxPlayer unless the host changes it; in Unity it is read-only and
        /// reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        public static string unityVersion => "2019.4.0f1";
        public static string productName { get; set; } = "Game";
        /// <summary>
        /// Fixed here; Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.Russian;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>The game's data folder; the host points it where it likes (tests use a temp folder).</summary>
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        /// <summary>Calls the hosting web page made; no page answers here.</summary>
        public static readonly List<string> ExternalCalls = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();

        internal static void Log(string message, LogType type, string stack = null)
        {
            stack ??= Environment.StackTrace;
            LogSink?.Invoke(message, type);
            logMessageReceived?.Invoke(message, stack, type);
        }
        public static void ExternalCall(string functionName, params object[] args)
        {
            ExternalCalls.Add(functionName + "(" + string.Join(", ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
            Debug.Log("Application.ExternalCall: " + ExternalCalls.Last());
        }
        public static void ExternalEval(string script) { ExternalCalls.Add(script); Debug.Log("Application.ExternalEval: " + script); }
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }
    }

    /// <summary>Kept in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                    _values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return _values;
            }
        }
        /// <summary>Forgets what was read, so the next call reads the file again (a new process).</summary>
        public static void Reload() => _values = null;
        /// <summary>
        /// Every value is kept as text, so GetString also returns a value stored with SetInt; Unity
        /// keeps the types apart and returns the default then.
        /// </summary>
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out var v) ? v : def;
        public static int GetInt(string key, int def = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : def;
        public static float GetFloat(string key, float def = 0) => Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : def;
        /// <summary>
        /// Each Set writes the file at once; Unity writes preferences to disk only on Save or when
        /// the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Real JSON of [Serializable] fields: public ones and [SerializeField] ones; enums as numbers.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var node = JsonNode.Parse(json);
            if (node is not JsonObject) throw new ArgumentException("JSON must represent an object type.");
            return Read(node, type, null);
        }

        private static IEnumerable<FieldInfo> Fields(Type t)
        {
            var list = new List<FieldInfo>();
            for (; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly));
            return list;
        }

        private static JsonNode Write(object v, Type t)
        {
            if (v == null) return t == typeof(string) ? JsonValue.Create("") : IsList(t) ? new JsonArray() : t.IsClass ? new JsonObject() : null;
            switch (v)
            {
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case IConvertible c when t.IsPrimitive: return JsonValue.Create(Convert.ToDecimal(c));
                case IList list:
                    var arr = new JsonArray();
                    var et = ElementType(t);
                    foreach (var item in list) arr.Add(Write(item, et));
                    return arr;
            }
            var obj = new JsonObject();
            foreach (var f in Fields(v.GetType())) obj[f.Name] = Write(f.GetValue(v), f.FieldType);
            return obj;
        }

        private static bool IsList(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        private static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        private static object Read(JsonNode n, Type t, object target)
        {
            if (t == typeof(string)) return n is JsonValue sv && sv.TryGetValue<string>(out var s) ? s : n?.ToJsonString();
            if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsEnum) return Enum.ToObject(t, n.GetValue<JsonElement>().ValueKind == JsonValueKind.String ? Enum.Parse(t, n.GetValue<string>()) : n.GetValue<long>());
            if (t == typeof(bool)) return n.GetValue<JsonElement>().ValueKind == JsonValueKind.True;
            if (t.IsPrimitive || t == typeof(decimal))
            {
                var e = n.GetValue<JsonElement>();
                var d = e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
                return Convert.ChangeType(t == typeof(float) || t == typeof(double) ? d : Math.Truncate(d), t, CultureInfo.InvariantCulture);
            }
            if (IsList(t))
            {
                var et = ElementType(t);
                var items = n is JsonArray a ? a.Select(x => Read(x, et, null)).ToList() : new List<object>();
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(et, items.Count);
                    for (var i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var i in items) list.Add(i);
                return list;
            }
            if (n is not JsonObject o) return t.IsValueType ? Activator.CreateInstance(t) : null;
            target ??= Activator.CreateInstance(t, true);
            foreach (var f in Fields(t))
                if (o.TryGetPropertyValue(f.Name, out var fv)) f.SetValue(target, Read(fv, f.FieldType, null));
            return target;
        }
    }

    /// <summary>The game's Resources folder: text assets from files; art as blank placeholders; prefabs the host registered.</summary>
    public static class Resources
    {
        /// <summary>Where the game's Resources folder lies; the build copies it beside the program.</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string name) where T : Object => Load(name, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                if (Engine.Prefabs.TryGetValue(path, out var prefab)) return prefab;
                if (type == typeof(GameObject)) return null;
            }
            if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object))
            {
                var dir = Path.GetDirectoryName(Path.Combine(Root, path));
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(Object)) type = typeof(Texture2D);
            if (type.IsAbstract) type = type == typeof(Texture) ? typeof(Texture2D) : type;
            if (typeof(Component).IsAssignableFrom(type)) return null;
            // Any path not handled above gets a new blank asset of the requested type instead of
            // null, where Unity returns null when no asset exists at that path.
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = path;
            return asset;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] data) { bytes = data; }
        public override string ToString() => text;
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// The width and height are ignored and only fullScreen changes, so Screen.width and height
        /// stay 1280 and 720; Unity switches to the requested resolution.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { fullScreen = full; }
    }

    public enum CursorLockMode { None, Locked }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "PC";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType =>
            (File.Exists("/proc/cpuinfo") ? File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name"))?.Split(':', 2)[1].Trim() : null)
            ?? System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Fixed numbers in this stub, not measured from the machine as Unity does; only
        /// deviceName, operatingSystem, processorType, processorCount and systemMemorySize read the
        /// host.
        /// </summary>
        public static int processorFrequency => 2000;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceName => "Null Device";
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static int graphicsShaderLevel => 50;
        public static int maxTextureSize => 8192;
        public static bool supportsShadows => false;
        public static bool supportsInstancing => false;
        public static bool supportsImageEffects => false;
        public static bool supports3DRenderTextures => false;
    }

    public static class QualitySettings
    {
        private static int _level = 2;
        public static int GetQualityLevel() => _level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => _level = index;
    }
    public static class RenderSettings
    {
        public static Color fogColor { get; set; }
        public static Color ambientLight { get; set; }
        public static float flareStrength { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4 }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }
    public enum LoadSceneMode { Single }
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.ActiveScene };
        /// <summary>As in Unity, the scene changes at the end of the current frame.</summary>
        public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single) => Engine.RequestScene(index);
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.RequestScene(index);
            var op = new AsyncOperation();
            // Returned already complete here, though the scene still changes at the end of the
            // frame; Unity's operation completes only as loading progresses.
            op.Complete();
            return op;
        }
    }
}
