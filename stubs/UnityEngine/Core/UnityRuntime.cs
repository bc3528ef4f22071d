// Stand-in of the Unity 4.6 engine: UnityRuntime is the host-facing part (not Unity API): the frame loop, the
// MonoBehaviour messages (found by name by reflection), coroutines, Invoke, Destroy at end of frame, scenes, the log,
// and the hooks that GUI/Input use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class UnityRuntime
    {
        // ================================================================ settings (set by the host)

        static string s_DataPath;
        static string s_ResourcesPath;

        /// <summary>Application.dataPath: a writable folder (created on set).</summary>
        public static string DataPath
        {
            get
            {
                if (s_DataPath == null) DataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
                return s_DataPath;
            }
            set
            {
                s_DataPath = value == null ? null : System.IO.Path.GetFullPath(value).Replace('\\', '/').TrimEnd('/');
                if (s_DataPath != null) System.IO.Directory.CreateDirectory(s_DataPath);
            }
        }

        /// <summary>The folder holding the TextAssets (src/Resources copied beside Game.dll); default: "Resources" beside the program.</summary>
        public static string ResourcesPath
        {
            get { return s_ResourcesPath ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { s_ResourcesPath = value; }
        }

        /// <summary>Builds the named scene's GameObjects (new GameObject + AddComponent / AddSceneComponent); false if the scene is unknown.</summary>
        public static Func<string, bool> SceneBuilder { get; set; }

        /// <summary>Called with every log line as it is written (optional, e.g. to echo to a console).</summary>
        public static Action<string> LogListener { get; set; }

        /// <summary>Length of one frame that Wait runs (seconds).</summary>
        public static float FrameTime { get; set; } = 1f / 30f;

        /// <summary>When true (default) Wait paces frames to the real clock, so Time.time and Time.realtimeSinceStartup agree.</summary>
        public static bool RealTimeWait { get; set; } = true;

        // ================================================================ state

        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> s_DelayedDestroys = new List<KeyValuePair<float, Object>>();
        static readonly object s_LogLock = new object();
        static List<string> s_Log = new List<string>();
        static bool s_InFrame;
        static bool s_LoadingScene;
        static string s_PendingScene;
        static bool s_QuitRequested;
        static bool s_Quitted;

        internal static int s_FrameCount;
        internal static float s_Time;
        internal static float s_DeltaTime;
        internal static float s_SmoothDeltaTime = 1f / 30f;
        internal static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        internal static float s_LevelLoadTime;
        internal static string s_LoadedLevelName = "";
        internal static int s_LoadedLevel = -1;

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        // ================================================================ host API

        /// <summary>What Application.LoadLevel does: destroy the roots that are not DontDestroyOnLoad, then SceneBuilder(name).
        /// Deferred to the end of the current frame when called inside a frame.</summary>
        public static void LoadScene(string name)
        {
            if (s_InFrame || s_LoadingScene) { s_PendingScene = name; return; }
            DoLoadScene(name);
        }

        /// <summary>One frame: pending Start, Update, Invoke, coroutines, LateUpdate, OnGUI (recorded), end-of-frame coroutines, destroys, a pending LoadLevel.</summary>
        public static void Step(float deltaSeconds)
        {
            if (s_InFrame) throw new InvalidOperationException("UnityRuntime.Step called inside a frame");
            s_InFrame = true;
            try
            {
                s_FrameCount++;
                s_DeltaTime = Math.Max(0f, deltaSeconds);
                s_Time += s_DeltaTime;
                s_SmoothDeltaTime += (s_DeltaTime - s_SmoothDeltaTime) * 0.2f;
                Input.BeginFrame();

                for (int i = s_DelayedDestroys.Count - 1; i >= 0; i--)
                {
                    if (s_DelayedDestroys[i].Key <= s_Time)
                    {
                        Object o = s_DelayedDestroys[i].Value;
                        s_DelayedDestroys.RemoveAt(i);
                        if (!Object.IsNullOrDestroyed(o) && !s_DestroyQueue.Contains(o)) s_DestroyQueue.Add(o);
                    }
                }

                SendMouseEvents();

                MonoBehaviour[] behaviours = s_Behaviours.ToArray();
                foreach (MonoBehaviour b in behaviours)
                {
                    if (!b.m_Started && ShouldRun(b))
                    {
                        b.m_Started = true;
                        CallMessage(b, "Start");
                    }
                }
                foreach (MonoBehaviour b in behaviours)
                    if (b.m_Started && ShouldRun(b)) CallMessage(b, "Update");

                RunInvokes();
                StepCoroutines(false);

                foreach (MonoBehaviour b in behaviours)
                    if (b.m_Started && ShouldRun(b)) CallMessage(b, "LateUpdate");

                s_GuiCurrent = new List<string>();
                s_GuiTextFieldIndex = 0;
                s_InGui = true;
                foreach (MonoBehaviour b in behaviours)
                    if (b.m_Started && ShouldRun(b)) CallMessage(b, "OnGUI");
                s_InGui = false;
                s_GuiLines = s_GuiCurrent;

                StepCoroutines(true);
                ProcessDestroyQueue();
            }
            finally
            {
                s_InFrame = false;
                Input.EndFrame();
            }
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                DoLoadScene(scene);
            }
        }

        /// <summary>Runs frames of FrameTime until that much time has passed (paced to the real clock when RealTimeWait).</summary>
        public static void Wait(float seconds)
        {
            float dt = FrameTime > 0f ? FrameTime : 1f / 30f;
            double start = s_Clock.Elapsed.TotalSeconds;
            float elapsed = 0f;
            while (elapsed < seconds && !s_QuitRequested)
            {
                float step = Math.Min(dt, seconds - elapsed);
                if (step <= 0f) break;
                if (RealTimeWait)
                {
                    double due = start + elapsed + step;
                    double now = s_Clock.Elapsed.TotalSeconds;
                    if (due > now) Thread.Sleep(TimeSpan.FromSeconds(due - now));
                }
                Step(step);
                elapsed += step;
            }
        }

        /// <summary>Application.LoadLevel: always deferred, as in Unity: the scene is switched at the end of the current frame (or of the next one when called outside a frame).</summary>
        internal static void RequestLoadScene(string name) { s_PendingScene = name; }

        /// <summary>The scene that a LoadLevel asked for and that the next frame end will load (null if none).</summary>
        public static string PendingScene { get { return s_PendingScene; } }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get { return s_QuitRequested; } }

        internal static void RequestQuit() { s_QuitRequested = true; }

        /// <summary>OnApplicationQuit on every live MonoBehaviour, then every object is destroyed (OnDisable, OnDestroy), as Unity does on quit.</summary>
        public static void Quit()
        {
            if (s_Quitted) return;
            s_Quitted = true;
            s_QuitRequested = true;
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Awoken) CallMessage(b, "OnApplicationQuit");
            foreach (GameObject root in s_Roots.ToArray()) DestroyNow(root);
        }

        /// <summary>Live root GameObjects (scene + DontDestroyOnLoad), in creation order.</summary>
        public static IEnumerable<GameObject> RootObjects
        {
            get
            {
                List<GameObject> list = new List<GameObject>();
                foreach (GameObject g in s_Roots) if (!g.m_Destroyed) list.Add(g);
                return list;
            }
        }

        /// <summary>Appends a line to the log (Debug.Log, OpenURL, GA events, audio plays...). Thread-safe.</summary>
        public static void Log(string line)
        {
            line = line ?? "";
            lock (s_LogLock) s_Log.Add(line);
            Action<string> l = LogListener;
            if (l != null) l(line);
        }

        /// <summary>The log lines written since the last call.</summary>
        public static List<string> TakeLog()
        {
            lock (s_LogLock)
            {
                List<string> r = s_Log;
                s_Log = new List<string>();
                return r;
            }
        }

        // ---------------------------------------------------------------- GUI recording

        static List<string> s_GuiLines = new List<string>();
        static List<string> s_GuiCurrent = new List<string>();
        static readonly List<string> s_GuiClicks = new List<string>();
        static readonly Dictionary<int, string> s_GuiTyped = new Dictionary<int, string>();
        static int s_GuiTextFieldIndex;
        static bool s_InGui;

        /// <summary>What OnGUI drew in the last frame: "Label: text", "Button: text", "TextField[i]: text", "Toggle: text = on" ...</summary>
        public static List<string> GuiLines { get { return s_GuiLines; } }

        /// <summary>The next GUI.Button / GUI.Toggle with this text answers true / flips.</summary>
        public static void ClickGui(string label) { s_GuiClicks.Add(label ?? ""); }

        /// <summary>GUI.TextField number index (order on screen within a frame) returns this text once.</summary>
        public static void TypeGui(int index, string text) { s_GuiTyped[index] = text ?? ""; }

        /// <summary>For GUI: records one drawn line ("Button: OK").</summary>
        public static void GuiRecord(string line) { s_GuiCurrent.Add(line ?? ""); }

        /// <summary>For GUI.Button/Toggle: true once if the host clicked this label (ClickGui).</summary>
        public static bool GuiConsumeClick(string label)
        {
            int i = s_GuiClicks.IndexOf(label ?? "");
            if (i < 0) return false;
            s_GuiClicks.RemoveAt(i);
            return true;
        }

        /// <summary>For GUI.TextField: gives the field its index in this frame and returns the typed text (once) or the current text.
        /// The index is returned in <paramref name="index"/> for recording "TextField[i]: text".</summary>
        public static string GuiTextField(string current, out int index)
        {
            index = s_GuiTextFieldIndex++;
            string typed;
            if (s_GuiTyped.TryGetValue(index, out typed)) { s_GuiTyped.Remove(index); return typed; }
            return current;
        }

        /// <summary>True while OnGUI runs.</summary>
        public static bool InGui { get { return s_InGui; } }

        // ---------------------------------------------------------------- input

        /// <summary>Input.GetKey/GetKeyDown/GetKeyUp: a key put down is "Down" for the next frame, held until up.</summary>
        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }

        /// <summary>Mouse position (pixels, origin bottom-left) and left button state (Down/Up for the next frame).</summary>
        public static void SetMouse(Vector3 position, bool down) { Input.SetMouse(position, down); }

        // ---------------------------------------------------------------- scene building helpers

        /// <summary>Gives a component Unity's deserialisation defaults (strings "", arrays and lists empty, [Serializable]
        /// classes new, UnityEvent fields new, null Component/GameObject fields a blank placeholder child named after the field
        /// (a field named like "...prefab..." a placeholder prefab asset); depth-capped at 3). Call it before the object is active.</summary>
        public static void Deserialize(Component component)
        {
            if (Object.IsNullOrDestroyed(component)) return;
            Serializer.ApplyDefaults(component, 0);
        }

        /// <summary>What a scene holds whose content src/ doesn't give: marks the GameObject a placeholder (it answers GetComponent
        /// for concrete component types by adding them), adds the component, gives it the deserialisation defaults and only then
        /// runs Awake/OnEnable (if the object is active).</summary>
        public static Component AddSceneComponent(GameObject gameObject, Type type)
        {
            gameObject.m_IsPlaceholder = true;
            return AddDeserializedComponent(gameObject, type, 0);
        }

        public static T AddSceneComponent<T>(GameObject gameObject) where T : Component
        {
            return (T)AddSceneComponent(gameObject, typeof(T));
        }

        /// <summary>A persistent listener of a scene or prefab file (Instantiate copies it); false when no method fits.</summary>
        public static bool AddPersistentListener(UnityEngine.Events.UnityEventBase ev, Object target, string methodName)
        {
            return ev.AddPersistentListener(target, methodName);
        }

        /// <summary>Marks a GameObject (and what is cloned from it) as a placeholder for content src/ doesn't hold.</summary>
        public static void MarkPlaceholder(GameObject gameObject) { gameObject.m_IsPlaceholder = true; }

        /// <summary>The path of a GameObject from its root ("Canvas/Panel/OK").</summary>
        public static string PathOf(GameObject gameObject) { return gameObject.transform.Path(); }

        /// <summary>Frames run so far.</summary>
        public static int FrameCount { get { return s_FrameCount; } }

        // ================================================================ internals: roots

        internal static void AddRoot(GameObject go)
        {
            if (!s_Roots.Contains(go)) s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }

        internal static int RootIndex(GameObject go) { return s_Roots.IndexOf(go); }

        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!s_Roots.Remove(go)) return;
            if (index < 0) index = 0;
            if (index > s_Roots.Count) index = s_Roots.Count;
            s_Roots.Insert(index, go);
        }

        internal static IEnumerable<Object> FindLiveObjects(Type type, bool includeInactive)
        {
            foreach (GameObject root in s_Roots.ToArray())
            {
                if (root.m_Destroyed || root.m_IsAsset) continue;
                foreach (Transform t in root.transform.AllDescendants())
                {
                    GameObject g = t.m_GameObject;
                    if (!includeInactive && !g.activeInHierarchy) continue;
                    if (type.IsInstanceOfType(g)) { yield return g; continue; }
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c.m_Destroyed || !type.IsInstanceOfType(c)) continue;
                        yield return c;
                    }
                }
            }
        }

        // ================================================================ internals: lifecycle

        internal static void RegisterBehaviour(MonoBehaviour b)
        {
            if (b.m_Registered) return;
            b.m_Registered = true;
            s_Behaviours.Add(b);
        }

        static bool ShouldRun(MonoBehaviour b)
        {
            return !b.m_Destroyed && b.m_Awoken && b.m_Enabled && b.m_GameObject != null && b.m_GameObject.activeInHierarchy;
        }

        /// <summary>Awake (and OnEnable if enabled) for a component just added to an object active in the hierarchy.</summary>
        internal static void RunAwakeIfActive(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || b.m_Destroyed) return;
            if (!b.m_GameObject.activeInHierarchy) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                CallMessage(b, "Awake");
            }
            if (b.m_Enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                CallMessage(b, "OnEnable");
            }
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now)
            {
                foreach (Transform t in go.transform.AllDescendants())
                {
                    GameObject g = t.m_GameObject;
                    if (!g.activeInHierarchy) continue;
                    foreach (Component c in g.m_Components.ToArray()) RunAwakeIfActive(c);
                }
            }
            else
            {
                foreach (Transform t in go.transform.AllDescendants())
                    foreach (Component c in t.m_GameObject.m_Components.ToArray())
                    {
                        MonoBehaviour b = c as MonoBehaviour;
                        if (b == null) continue;
                        StopCoroutines(b, x => true);
                        if (b.m_OnEnableCalled)
                        {
                            b.m_OnEnableCalled = false;
                            CallMessage(b, "OnDisable");
                        }
                    }
            }
        }

        internal static void OnBehaviourEnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b == null || b.m_Destroyed || b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled)
            {
                RunAwakeIfActive(b);
            }
            else if (b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                CallMessage(b, "OnDisable");
            }
        }

        // ---------------------------------------------------------------- messages by name

        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_MessageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_MessageCache.TryGetValue(type, out byName)) s_MessageCache[type] = byName = new Dictionary<string, MethodInfo>();
            string key = name + "/" + argCount;
            MethodInfo mi;
            if (byName.TryGetValue(key, out mi)) return mi;
            mi = null;
            for (Type t = type; t != null && mi == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (argCount < 0 ? n <= 1 : n == argCount) { mi = m; break; }
                }
            }
            byName[key] = mi;
            return mi;
        }

        /// <summary>Calls a parameterless message; an IEnumerator result (e.g. IEnumerator Start) runs as a coroutine.</summary>
        internal static void CallMessage(MonoBehaviour b, string name)
        {
            MethodInfo mi = FindMethod(b.GetType(), name, 0);
            if (mi == null) return;
            try
            {
                object r = mi.Invoke(b, null);
                IEnumerator e = r as IEnumerator;
                if (e != null && b.m_GameObject != null && b.m_GameObject.activeInHierarchy && !b.m_Destroyed) StartCoroutine(b, e, name);
            }
            catch (TargetInvocationException ex)
            {
                LogException(ex.InnerException ?? ex);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        internal static bool SendMessageTo(MonoBehaviour b, string name, object value)
        {
            MethodInfo mi = FindMethod(b.GetType(), name, value == null ? -1 : 1);
            if (mi == null) return false;
            try
            {
                ParameterInfo[] ps = mi.GetParameters();
                object r = mi.Invoke(b, ps.Length == 0 ? null : new object[] { value });
                IEnumerator e = r as IEnumerator;
                if (e != null) StartCoroutine(b, e, name);
            }
            catch (TargetInvocationException ex)
            {
                LogException(ex.InnerException ?? ex);
            }
            return true;
        }

        /// <summary>Logs an exception as Unity does ("Type: message" and the first project frame); the loop goes on.</summary>
        public static void LogException(Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            string where = "";
            try
            {
                StackTrace st = new StackTrace(ex, true);
                foreach (StackFrame f in st.GetFrames() ?? new StackFrame[0])
                {
                    MethodBase m = f.GetMethod();
                    if (m == null || m.DeclaringType == null) continue;
                    Assembly asm = m.DeclaringType.Assembly;
                    if (asm == typeof(UnityRuntime).Assembly) continue;
                    string an = asm.GetName().Name ?? "";
                    if (an.StartsWith("System") || an == "mscorlib" || an == "netstandard" || an.StartsWith("Microsoft")) continue;
                    Type dt = m.DeclaringType;
                    string mname = m.Name;
                    if (dt.Name.StartsWith("<") && dt.DeclaringType != null)
                    {
                        // iterator / async state machine: "<Method>d__4" -> Owner.Method
                        int close = dt.Name.IndexOf('>');
                        mname = close > 1 ? dt.Name.Substring(1, close - 1) : mname;
                        dt = dt.DeclaringType;
                    }
                    else if (mname.StartsWith("<"))
                    {
                        int close = mname.IndexOf('>');
                        if (close > 1) mname = mname.Substring(1, close - 1);
                    }
                    where = " at " + dt.FullName + "." + mname;
                    string file = f.GetFileName();
                    if (file != null) where += " (" + System.IO.Path.GetFileName(file) + ":" + f.GetFileLineNumber() + ")";
                    break;
                }
            }
            catch { }
            Log("Exception: " + ex.GetType().Name + ": " + ex.Message + where);
        }

        // ================================================================ coroutines

        internal static IEnumerator InvokeCoroutineMethod(MonoBehaviour b, string methodName, object value)
        {
            MethodInfo mi = FindMethod(b.GetType(), methodName, value == null ? -1 : 1);
            if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            try
            {
                ParameterInfo[] ps = mi.GetParameters();
                object[] args = ps.Length == 0 ? null : new object[] { value };
                return (IEnumerator)mi.Invoke(b, args);
            }
            catch (TargetInvocationException ex)
            {
                LogException(ex.InnerException ?? ex);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Routine = routine;
            c.m_MethodName = methodName;
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner && !c.m_Done && match(c)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            s_Coroutines.Remove(c);
        }

        /// <summary>Runs the coroutine until it yields something to wait on, or ends.</summary>
        static void Advance(Coroutine c)
        {
            c.m_LastStepFrame = s_FrameCount;
            while (true)
            {
                if (c.m_Done) return;
                if (c.m_Owner.m_Destroyed) { Finish(c); return; }
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return;   // stopped from inside
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object cur = top.Current;
                IEnumerator nested = cur as IEnumerator;
                if (nested != null && !(cur is WWW))
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Waiting = cur;
                WaitForSeconds w = cur as WaitForSeconds;
                if (w != null) c.m_ResumeTime = s_Time + w.m_Seconds;
                return;
            }
        }

        static bool IsReady(Coroutine c, bool endOfFrame)
        {
            object w = c.m_Waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is Coroutine) return ((Coroutine)w).m_Done;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (c.m_LastStepFrame >= s_FrameCount) return false;
            if (w is WaitForSeconds) return s_Time >= c.m_ResumeTime;
            return true;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed || c.m_Owner.m_GameObject == null || !c.m_Owner.m_GameObject.activeInHierarchy) { Finish(c); continue; }
                if (IsReady(c, endOfFrame)) Advance(c);
            }
        }

        // ================================================================ mouse messages (OnMouseEnter/Exit/Over/Down/Drag/Up/UpAsButton)

        static GameObject s_MouseOver;
        static GameObject s_MouseDown;

        static void SendMouseToObject(GameObject go, string message)
        {
            if (Object.IsNullOrDestroyed(go) || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && ShouldRun(b) && FindMethod(b.GetType(), message, 0) != null) CallMessage(b, message);
            }
        }

        /// <summary>As Unity: a ray from Camera.main through the mouse position picks the collider under the mouse.</summary>
        static void SendMouseEvents()
        {
            GameObject target = null;
            try
            {
                Camera cam = Camera.main;
                if (cam != null)
                {
                    RaycastHit hit;
                    if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, cam.farClipPlane, Physics.DefaultRaycastLayers))
                        target = hit.collider.gameObject;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                return;
            }
            if (Object.IsNullOrDestroyed(s_MouseOver)) s_MouseOver = null;
            if (target != s_MouseOver)
            {
                if (s_MouseOver != null) SendMouseToObject(s_MouseOver, "OnMouseExit");
                s_MouseOver = target;
                if (target != null) SendMouseToObject(target, "OnMouseEnter");
            }
            else if (target != null)
            {
                SendMouseToObject(target, "OnMouseOver");
            }
            if (Input.GetMouseButtonDown(0) && target != null)
            {
                s_MouseDown = target;
                SendMouseToObject(target, "OnMouseDown");
            }
            else if (Input.GetMouseButton(0) && s_MouseDown != null)
            {
                SendMouseToObject(s_MouseDown, "OnMouseDrag");
            }
            if (Input.GetMouseButtonUp(0) && s_MouseDown != null)
            {
                GameObject down = s_MouseDown;
                s_MouseDown = null;
                SendMouseToObject(down, "OnMouseUp");
                if (down == target) SendMouseToObject(down, "OnMouseUpAsButton");
            }
        }

        // ================================================================ Invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = s_Time + Math.Max(0f, time), repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e)) continue;
                if (e.owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (e.time > s_Time) continue;
                if (e.repeat > 0f) e.time += e.repeat; else s_Invokes.Remove(e);
                if (!e.owner.m_GameObject.activeInHierarchy) continue;
                MethodInfo mi = FindMethod(e.owner.GetType(), e.method, 0);
                if (mi == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called."); continue; }
                CallMessage(e.owner, e.method);
            }
        }

        // ================================================================ destroy

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) { s_DelayedDestroys.Add(new KeyValuePair<float, Object>(s_Time + t, obj)); return; }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            bool inScene = (go != null && !go.IsAssetHierarchy) || (comp != null && comp.m_GameObject != null && !comp.m_GameObject.IsAssetHierarchy);
            if (!inScene || !s_InFrame)
            {
                // assets, and calls from outside a frame, go at once (Destroy of a scene object outside a frame is queued to the next frame's end)
                if (!inScene) { DestroyNow(obj); return; }
            }
            if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        static void ProcessDestroyQueue()
        {
            int guard = 0;
            while (s_DestroyQueue.Count > 0 && guard++ < 100)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch) if (!o.m_Destroyed) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed: destroy the GameObject instead."); return; }
                DestroyComponent(comp);
                comp.m_GameObject.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            bool wasActive = go.activeInHierarchy;
            List<Transform> all = new List<Transform>(go.transform.AllDescendants());
            if (wasActive)
            {
                foreach (Transform t in all)
                    foreach (Component c in t.m_GameObject.m_Components.ToArray())
                    {
                        MonoBehaviour b = c as MonoBehaviour;
                        if (b != null && b.m_OnEnableCalled)
                        {
                            b.m_OnEnableCalled = false;
                            CallMessage(b, "OnDisable");
                        }
                    }
            }
            foreach (Transform t in all)
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                    if (!(c is Transform)) DestroyComponent(c);
            Transform tr = go.transform;
            if (tr.m_Parent != null) tr.m_Parent.m_Children.Remove(tr);
            else s_Roots.Remove(go);
            foreach (Transform t in all)
            {
                t.m_Destroyed = true;
                t.m_GameObject.m_Destroyed = true;
                if (t.m_Parent == null) s_Roots.Remove(t.m_GameObject);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                StopCoroutines(b, x => true);
                CancelInvoke(b, null);
                if (b.m_OnEnableCalled)
                {
                    b.m_OnEnableCalled = false;
                    CallMessage(b, "OnDisable");
                }
                if (b.m_Awoken) CallMessage(b, "OnDestroy");
                s_Behaviours.Remove(b);
            }
            c.m_Destroyed = true;
        }

        // ================================================================ scenes

        static void DoLoadScene(string name)
        {
            foreach (GameObject root in s_Roots.ToArray())
                if (!root.m_DontDestroyOnLoad && !root.m_IsAsset) DestroyNow(root);
            s_DestroyQueue.RemoveAll(o => o.m_Destroyed);
            bool ok = false;
            Func<string, bool> builder = SceneBuilder;
            if (builder != null)
            {
                // a LoadLevel made while the scene is built runs at the end of the next frame, as in Unity
                s_LoadingScene = true;
                try { ok = builder(name); }
                catch (Exception ex) { LogException(ex); ok = true; }
                finally { s_LoadingScene = false; }
            }
            if (!ok)
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_LoadedLevelName = name;
            s_LoadedLevel++;
            s_LevelLoadTime = s_Time;
        }

        // ================================================================ placeholders

        /// <summary>Can a placeholder answer GetComponent(type) by adding it?</summary>
        internal static bool CanPlaceholderAdd(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return false;
            if (typeof(Transform).IsAssignableFrom(type)) return false;
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        /// <summary>Adds a component as the engine does when it loads it: defaults first, then Awake/OnEnable.</summary>
        internal static Component AddDeserializedComponent(GameObject go, Type type, int depth)
        {
            Component c = go.AddComponentRaw(type);
            Serializer.ApplyDefaults(c, depth);
            RunAwakeIfActive(c);
            return c;
        }
    }
}
