// Stand-in of the Unity 4.6 engine: the runtime services Application, Resources, TextAsset, Time, Screen, Resolution,
// Debug, SystemInfo and their enums. State comes from UnityRuntime (set by the host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Runtime services read their clock, level and path state from UnityRuntime and send log,
    /// scene-load and quit requests back to it. Resources.Load maps a path to a file under
    /// ResourcesPath, matching folder and file names case-insensitively when the exact name is
    /// missing. It caches each result by type name and path, so repeated loads give the same object
    /// while it lives. Screen keeps its own size, which only SetResolution changes.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        XBOX360 = 10,
        PS3 = 9,
        Android = 11,
        LinuxPlayer = 13,
        WP8Player = 21,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public static void LoadLevel(string name) { UnityRuntime.RequestLoadScene(name); }

        /// <summary>
        /// Unity loads the scene at that build index; here the call only logs an error.
        /// </summary>
        public static void LoadLevel(int index) { UnityRuntime.Log("Error: Application.LoadLevel(" + index + "): scenes are loaded by name in the stand-in"); }

        public static AsyncOperation LoadLevelAsync(string name) { UnityRuntime.RequestLoadScene(name); return new AsyncOperation(); }

        public static string loadedLevelName { get { return UnityRuntime.s_LoadedLevelName; } }

        public static int loadedLevel { get { return UnityRuntime.s_LoadedLevel; } }

        public static bool isLoadingLevel { get { return false; } }

        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        public static bool isWebPlayer { get { return false; } }

        public static bool isMobilePlatform { get { return false; } }

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static string dataPath { get { return UnityRuntime.DataPath; } }

        public static string streamingAssetsPath { get { return UnityRuntime.DataPath + "/StreamingAssets"; } }

        /// <summary>
        /// Unity gives a per-user writable folder apart from dataPath; here it is the same path.
        /// </summary>
        public static string persistentDataPath { get { return UnityRuntime.DataPath; } }

        public static string temporaryCachePath { get { return UnityRuntime.DataPath + "/Temp"; } }

        public static string unityVersion { get { return "4.6.9f1"; } }

        public static string version { get { return "1.0"; } }

        public static bool runInBackground { get; set; } = true;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Fixed value; Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Chinese; } }

        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>
        /// Only logs; Unity opens the address in the system browser.
        /// </summary>
        public static void OpenURL(string url) { UnityRuntime.Log("OpenURL: " + url); }

        public static void Quit() { UnityRuntime.Log("Application.Quit"); UnityRuntime.RequestQuit(); }

        public static void ExternalCall(string functionName, params object[] args) { UnityRuntime.Log("ExternalCall: " + functionName); }
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, Unknown = 40, Hungarian = 18
    }

    /// <summary>A text file from the Resources folder.</summary>
    public class TextAsset : Object
    {
        internal byte[] m_Bytes = new byte[0];

        public TextAsset() { }

        internal TextAsset(string name, byte[] bytes) { m_Name = name; m_Bytes = bytes ?? new byte[0]; }

        public string text
        {
            get
            {
                byte[] b = m_Bytes;
                int start = (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) ? 3 : 0;
                return Encoding.UTF8.GetString(b, start, b.Length - start);
            }
        }

        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>A TextAsset from ResourcesPath (path without extension); a GameObject that isn't held is a placeholder prefab;
        /// other assets are blank placeholders named after the path.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            path = path.Replace('\\', '/').Trim('/');
            string key = type.FullName + "|" + path;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && !Object.IsNullOrDestroyed(cached)) return cached;

            Object result = null;
            string file = FindFile(path);
            // Unity returns null when nothing exists at the path. Here a GameObject or untyped
            // load with no file gives a placeholder prefab asset, and a concrete Object type gives
            // a blank instance named after the path.
            if (file != null && (type == typeof(Object) || type.IsAssignableFrom(typeof(TextAsset))))
            {
                result = new TextAsset(LastPart(path), File.ReadAllBytes(file));
            }
            else if (type == typeof(Object) || type == typeof(GameObject))
            {
                GameObject prefab = new GameObject(LastPart(path), false, true);
                prefab.m_IsAsset = true;
                prefab.m_IsPlaceholder = true;
                result = prefab;
            }
            else if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = new GameObject(LastPart(path), false, true);
                prefab.m_IsAsset = true;
                prefab.m_IsPlaceholder = true;
                result = prefab.GetComponent(type);
            }
            else if (type == typeof(TextAsset))
            {
                result = null;   // a text that isn't in src/Resources
            }
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
            {
                try
                {
                    result = (Object)Activator.CreateInstance(type, true);
                    result.name = path;
                }
                catch
                {
                    result = null;
                }
            }
            if (result == null)
            {
                UnityRuntime.Log("Resources.Load: nothing at '" + path + "' (" + type.Name + ")");
                return null;
            }
            s_Cache[key] = result;
            return result;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            string dir = FindDirectory((path ?? "").Replace('\\', '/').Trim('/'));
            if (dir == null) return list.ToArray();
            foreach (string f in Directory.GetFiles(dir))
            {
                string rel = Path.GetRelativePath(UnityRuntime.ResourcesPath, f).Replace('\\', '/');
                rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                Object o = Load(rel, systemTypeInstance);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T))) if (o is T) list.Add((T)o);
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        /// <summary>
        /// Empty body; Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        static string LastPart(string path)
        {
            int i = path.LastIndexOf('/');
            return i < 0 ? path : path.Substring(i + 1);
        }

        /// <summary>Walks the path under ResourcesPath, case-insensitively where the exact name is missing.</summary>
        static string FindDirectory(string relDir)
        {
            string cur = UnityRuntime.ResourcesPath;
            if (!Directory.Exists(cur)) return null;
            if (relDir.Length == 0) return cur;
            foreach (string part in relDir.Split('/'))
            {
                string next = Path.Combine(cur, part);
                if (!Directory.Exists(next))
                {
                    next = null;
                    foreach (string d in Directory.GetDirectories(cur))
                        if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) { next = d; break; }
                    if (next == null) return null;
                }
                cur = next;
            }
            return cur;
        }

        static string FindFile(string path)
        {
            int slash = path.LastIndexOf('/');
            string dir = FindDirectory(slash < 0 ? "" : path.Substring(0, slash));
            if (dir == null) return null;
            string name = slash < 0 ? path : path.Substring(slash + 1);
            string exact = null, loose = null;
            foreach (string f in Directory.GetFiles(dir))
            {
                string fn = Path.GetFileName(f);
                if (fn.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                string stem = Path.GetFileNameWithoutExtension(fn);
                if (stem == name) { exact = f; break; }
                if (loose == null && string.Equals(stem, name, StringComparison.OrdinalIgnoreCase)) loose = f;
            }
            return exact ?? loose;
        }
    }

    public static class Time
    {
        public static float time { get { return UnityRuntime.s_Time; } }
        public static float deltaTime { get { return UnityRuntime.s_DeltaTime * timeScale; } }
        public static float unscaledTime { get { return UnityRuntime.s_Time; } }
        public static float unscaledDeltaTime { get { return UnityRuntime.s_DeltaTime; } }
        public static float smoothDeltaTime { get { return UnityRuntime.s_SmoothDeltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float timeSinceLevelLoad { get { return UnityRuntime.s_Time - UnityRuntime.s_LevelLoadTime; } }
        public static int frameCount { get { return UnityRuntime.s_FrameCount; } }
        /// <summary>The real clock; never behind the frame clock (so frames run faster than real time, e.g. by a test, still advance it).</summary>
        public static float realtimeSinceStartup { get { return Math.Max((float)UnityRuntime.s_Clock.Elapsed.TotalSeconds, UnityRuntime.s_Time); } }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static int s_Width = 1280;
        static int s_Height = 720;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get; set; }
        public static bool showCursor { get; set; } = true;
        public static int sleepTimeout { get; set; }

        public static Resolution currentResolution
        {
            get { Resolution r = new Resolution(); r.width = s_Width; r.height = s_Height; r.refreshRate = 60; return r; }
        }

        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }

        /// <summary>
        /// preferredRefreshRate is ignored; Unity passes it on to the display.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { UnityRuntime.Log(Text(message)); }
        /// <summary>
        /// The context is dropped; Unity uses it to highlight the object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { UnityRuntime.Log("Warning: " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { UnityRuntime.Log("Error: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { UnityRuntime.LogException(exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        /// <summary>A stable id of this machine (hex SHA-1 of the machine and user names, the shape Unity gives on desktop).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] h = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(h).ToLowerInvariant();
            }
        }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        /// <summary>
        /// Fixed value; Unity reports the machine's memory in megabytes, and the real graphics
        /// device name and memory below.
        /// </summary>
        public static int systemMemorySize { get { return 4096; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static int graphicsMemorySize { get { return 0; } }
    }
}
