// The host example standing in for Unity's player: the typed commands (the screen, clicks, typing, Inspector-wired calls, keys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityHost
{
    public class Commands
    {
        public static readonly string[] Help =
        {
            "show [path]             the active hierarchy (path [components] texts, input text, button/toggle state, a turned object's local rotation), the GUI of the last OnGUI, the log since the last show",
            "click <path|label>      presses the UI object at path (Button onClick, Toggle flip, pointer click); with no such object, the next GUI.Button/Toggle with that text",
            "type <path|n> <text>    sets the InputField at path; with a number, GUI.TextField number n (screen order in a frame)",
            "call <Type>.<Method> [args]  a public method on the live component of that type, or a static one (args: \"quoted\" for spaces, a,b for arrays, null)",
            "add <Type>              a new GameObject carrying that component, with the scene's deserialisation defaults",
            "drag <path> <target path> | drag <path> <dx> <dy>   drags the object (a hand card) onto another or by screen pixels",
            "hover <path>            the pointer moves over the object (at its screen point; pointer exit, OnMouseExit from the last one; pointer enter, OnMouseEnter: hints)",
            "key <KeyCode>           the key down for a frame, then up",
            "wait <seconds>          runs frames for that long before the next command",
            "quit                    OnApplicationQuit, then exit",
            "paths: Root/Child/Grandchild by GameObject names as show prints them (siblings sharing a name: name, name#1, name#2 ...);",
            "       quote a path with spaces in type and drag (\"A/New Game Object/B\")",
        };

        KeyCode? m_KeyToRelease;
        int m_KeyFrames;

        /// <summary>Returns false when the host must stop.</summary>
        public bool Execute(string line, out float wait)
        {
            wait = 0;
            line = (line ?? string.Empty).Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return true;
            }
            Console.WriteLine("> " + line);
            int sp = line.IndexOf(' ');
            string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
            string rest = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
            try
            {
                switch (cmd)
                {
                    case "show": Show(rest); break;
                    case "click": Click(rest); break;
                    case "type": TypeText(rest); break;
                    case "call": Call(rest); break;
                    case "add": Add(rest); break;
                    case "key": Key(rest); break;
                    case "drag": Drag(rest); break;
                    case "hover": Hover(rest); break;
                    case "wait":
                        if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out wait) || wait < 0)
                        {
                            Console.WriteLine("error: wait <seconds>");
                            wait = 0;
                        }
                        break;
                    case "quit":
                    case "exit":
                        return false;
                    case "help":
                        foreach (string h in Help) Console.WriteLine("  " + h);
                        break;
                    default:
                        Console.WriteLine("error: unknown command '" + cmd + "' (help lists them)");
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            return true;
        }

        public void AfterFrame()
        {
            if (m_KeyToRelease.HasValue && --m_KeyFrames <= 0)
            {
                UnityRuntime.SetKey(m_KeyToRelease.Value, false);
                m_KeyToRelease = null;
            }
        }

        // ---------------------------------------------------------------- show

        void Show(string path)
        {
            path = Unquote(path.Trim());
            var sb = new StringBuilder();
            if (path.Length > 0)
            {
                GameObject go = Find(path);
                if (go == null)
                {
                    Console.WriteLine("error: no object " + path);
                    return;
                }
                ShowObject(sb, go, PathOf(go));
            }
            else
            {
                foreach (GameObject root in UnityRuntime.RootObjects.ToList())
                {
                    if (root == null || root.name == HostDriver.ObjectName || !root.activeInHierarchy)
                    {
                        continue;
                    }
                    ShowObject(sb, root, root.name);
                }
            }
            List<string> gui = UnityRuntime.GuiLines;
            if (gui != null && gui.Count > 0)
            {
                sb.AppendLine("GUI:");
                foreach (string g in gui)
                {
                    sb.AppendLine("  " + g);
                }
            }
            List<string> log = UnityRuntime.TakeLog();
            if (log.Count > 0)
            {
                sb.AppendLine("log:");
                foreach (string l in log)
                {
                    sb.AppendLine("  " + l);
                }
            }
            Console.Write(sb.ToString());
        }

        static void ShowObject(StringBuilder sb, GameObject go, string path)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            sb.Append(path);
            var names = new List<string>();
            string animator = string.Empty;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c == null || c is Transform)
                {
                    continue;
                }
                names.Add(c.GetType().Name);
                string value = ScriptValue(c);
                if (value != null)
                {
                    animator += " " + c.GetType().Name + ".Value=" + value;
                }
                if (c is Animator an)
                {
                    string p = AnimatorParams(an);
                    if (p.Length > 0) animator += " Animator{" + p + "}";
                }
                // an avatar's combined parts: a material per part (Materials/<prefab>/<mesh>/<material>)
                if (c is SkinnedMeshRenderer smr && smr.sharedMaterials.Length > 0)
                {
                    animator += " parts{" + string.Join(",", smr.sharedMaterials.Select(m => m == null ? "null" : m.name)) + "}";
                }
            }
            if (names.Count > 0)
            {
                sb.Append(" [").Append(string.Join(", ", names)).Append(']');
            }
            string ui = UnityUI.Describe(go);
            if (!string.IsNullOrEmpty(ui))
            {
                sb.Append("  ").Append(ui);
            }
            sb.Append(animator);
            Vector3 turn = go.transform.localEulerAngles;
            if (Turned(turn.x) || Turned(turn.y) || Turned(turn.z))
            {
                sb.Append(" rotation (" + string.Join(", ", new[] { turn.x, turn.y, turn.z }.Select(a => (int)Math.Round(a))) + ")");
            }
            sb.AppendLine();
            Transform tr = go.transform;
            for (int i = 0; i < tr.childCount; ++i)
            {
                GameObject child = tr.GetChild(i).gameObject;
                ShowObject(sb, child, path + "/" + Segment(child));
            }
        }

        static bool Turned(float degrees)
        {
            return Math.Abs(Math.IEEERemainder(degrees, 360)) > 0.5;
        }

        /// <summary>A project script's public Value (a card's number, a digit sprite's amount), which its look stands for.</summary>
        static string ScriptValue(Component c)
        {
            if (c.GetType().Assembly != SceneTable.GameAssembly)
            {
                return null;
            }
            PropertyInfo p = c.GetType().GetProperty("Value", BindingFlags.Public | BindingFlags.Instance);
            if (p == null || !p.CanRead || p.GetIndexParameters().Length > 0 || !(p.PropertyType.IsPrimitive || p.PropertyType.IsEnum))
            {
                return null;
            }
            try
            {
                return System.Convert.ToString(p.GetValue(c), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The parameters the scripts set on an Animator (e.g. Visible=true): the stand-in holds them, nothing draws them.</summary>
        static string AnimatorParams(Animator an)
        {
            var parts = new List<string>();
            foreach (string field in new[] { "m_Bools", "m_Ints", "m_Floats" })
            {
                FieldInfo f = typeof(Animator).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null && f.GetValue(an) is IDictionary d)
                {
                    foreach (DictionaryEntry e in d)
                    {
                        parts.Add(e.Key + "=" + System.Convert.ToString(e.Value, CultureInfo.InvariantCulture).ToLowerInvariant());
                    }
                }
            }
            return string.Join(",", parts);
        }

        static string Quote(string s)
        {
            if (s == null)
            {
                return "null";
            }
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "") + "\"";
        }

        // ---------------------------------------------------------------- paths

        /// <summary>"Root/Child/Grandchild" by GameObject names; active objects are preferred over inactive ones.</summary>
        public static GameObject Find(string path)
        {
            path = path.Trim().Trim('/');
            if (path.Length == 0)
            {
                return null;
            }
            int slash = path.IndexOf('/');
            string rootName = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            GameObject found = null;
            foreach (GameObject root in UnityRuntime.RootObjects.ToList())
            {
                if (root == null || root.name != rootName)
                {
                    continue;
                }
                GameObject hit = rest == null ? root : FindChild(root.transform, rest.Split('/'), 0);
                if (hit != null)
                {
                    if (hit.activeInHierarchy)
                    {
                        return hit;
                    }
                    if (found == null)
                    {
                        found = hit;
                    }
                }
            }
            return found;
        }

        static GameObject FindChild(Transform parent, string[] parts, int index)
        {
            GameObject inactive = null;
            string name = parts[index];
            int wanted = -1, seen = -1;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out wanted) && !HasChild(parent, name))
            {
                name = name.Substring(0, hash);
            }
            else
            {
                wanted = -1;
            }
            for (int i = 0; i < parent.childCount; ++i)
            {
                Transform c = parent.GetChild(i);
                if (c.gameObject.name != name)
                {
                    continue;
                }
                if (wanted >= 0 && ++seen != wanted)
                {
                    continue;
                }
                GameObject hit = index == parts.Length - 1 ? c.gameObject : FindChild(c, parts, index + 1);
                if (hit != null)
                {
                    if (hit.activeInHierarchy)
                    {
                        return hit;
                    }
                    if (inactive == null)
                    {
                        inactive = hit;
                    }
                }
            }
            return inactive;
        }

        static bool HasChild(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; ++i)
            {
                if (parent.GetChild(i).gameObject.name == name)
                {
                    return true;
                }
            }
            return false;
        }

        public static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                parts.Insert(0, t.parent == null ? t.gameObject.name : Segment(t.gameObject));
            }
            return string.Join("/", parts);
        }

        /// <summary>A child's name in a path; where siblings share the name, the second and later are "name#1", "name#2" ...</summary>
        static string Segment(GameObject go)
        {
            Transform parent = go.transform.parent;
            if (parent == null)
            {
                return go.name;
            }
            int k = 0;
            for (int i = 0; i < parent.childCount; ++i)
            {
                Transform c = parent.GetChild(i);
                if (c == go.transform)
                {
                    break;
                }
                if (c.gameObject.name == go.name)
                {
                    ++k;
                }
            }
            return k == 0 ? go.name : go.name + "#" + k;
        }

        // ---------------------------------------------------------------- click / type / key

        void Click(string target)
        {
            target = Unquote(target.Trim());
            if (target.Length == 0)
            {
                Console.WriteLine("error: click <path|label>");
                return;
            }
            GameObject go = Find(target);
            if (go == null)
            {
                UnityRuntime.ClickGui(target);
                Console.WriteLine("GUI click queued: " + target);
                return;
            }
            if (!go.activeInHierarchy)
            {
                Console.WriteLine("error: " + target + " is not active");
                return;
            }
            HostDriver.Post(() => Press(go));
        }

        /// <summary>What a mouse press and release on the object does: the EventSystem's pointer enter, down, up and click,
        /// each to the object or its nearest parent that handles it (Button onClick, Toggle flip, EventTrigger, card click).</summary>
        static void Press(GameObject go)
        {
            if (go == null)
            {
                Console.WriteLine("error: the object is gone");
                return;
            }
            string path = PathOf(go);
            // Unity sends OnMouseDown, OnMouseUp and OnMouseUpAsButton only to an object whose
            // Collider is under the pointer, and sends OnMouseUpAsButton only when the release
            // comes over the collider that took the press. Here the object is chosen by path with
            // no Collider check. This branch is taken when no object on the chain up to the root
            // has a pointer click, down or up handler and one of the object's MonoBehaviours
            // declares one of these parameterless methods. All three messages are then sent back
            // to back in a single posted call.
            if (!HasPointerHandler(go) && HasMessage(go, "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton"))
            {
                // a 3D object with a collider (the chest): Unity sends it the mouse messages
                go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
                Console.WriteLine("clicked " + path + " (mouse messages)");
                return;
            }
            Console.WriteLine(UnityUI.Click(go) ? "clicked " + path : "click not taken by " + path + " (the log says why)");
        }

        /// <summary>The object the pointer was last moved over.</summary>
        static GameObject s_Hovered;

        void Hover(string target)
        {
            target = Unquote(target.Trim());
            GameObject go = Find(target);
            if (go == null)
            {
                Console.WriteLine("error: no object " + target);
                return;
            }
            HostDriver.Post(() =>
            {
                if (s_Hovered != null && s_Hovered != go)
                {
                    UnityUI.Exit(s_Hovered);
                    s_Hovered.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
                }
                s_Hovered = go;
                Camera cam = Camera.main;
                UnityRuntime.SetMouse(cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position, false);
                bool ui = UnityUI.Enter(go);
                // Unity sends OnMouseEnter to a collider hit by a raycast from the pointer, and
                // only once until OnMouseExit. Here it goes straight to the named object with no
                // collider check. Hovering the same object twice sends OnMouseEnter again without
                // an exit in between, because the exit step above is skipped when the stored
                // object is the same one.
                go.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
                Console.WriteLine("pointer over " + PathOf(go) + (ui || HasMessage(go, "OnMouseEnter") ? string.Empty : " (nothing there reacts)"));
            });
        }

        static bool HasPointerHandler(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    if (c is IPointerClickHandler || c is IPointerDownHandler || c is IPointerUpHandler)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        static bool HasMessage(GameObject go, params string[] names)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is MonoBehaviour))
                {
                    continue;
                }
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (string n in names)
                    {
                        if (t.GetMethod(n, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        void Drag(string rest)
        {
            List<string> args = SplitArgs(rest);
            GameObject go = args.Count > 0 ? Find(args[0]) : null;
            if (go == null || (args.Count != 2 && args.Count != 3))
            {
                Console.WriteLine("error: drag <path> <target path> | drag <path> <dx> <dy>");
                return;
            }
            if (args.Count == 2)
            {
                GameObject target = Find(args[1]);
                if (target == null)
                {
                    Console.WriteLine("error: no object " + args[1]);
                    return;
                }
                HostDriver.Post(() => Console.WriteLine(UnityUI.DragTo(go, target) ? "dragged " + PathOf(go) + " onto " + PathOf(target) : "drag not taken (the log says why)"));
                return;
            }
            float dx = float.Parse(args[1], CultureInfo.InvariantCulture);
            float dy = float.Parse(args[2], CultureInfo.InvariantCulture);
            HostDriver.Post(() => Console.WriteLine(UnityUI.Drag(go, new Vector2(dx, dy)) ? "dragged " + PathOf(go) : "drag not taken (the log says why)"));
        }

        void TypeText(string rest)
        {
            string target, text;
            SplitFirst(rest, out target, out text);
            if (target.Length == 0)
            {
                Console.WriteLine("error: type <path|n> <text>");
                return;
            }
            text = Unquote(text);
            GameObject go = Find(target);
            if (go == null)
            {
                int index;
                if (int.TryParse(target, out index))
                {
                    UnityRuntime.TypeGui(index, text);
                    Console.WriteLine("GUI.TextField " + index + " queued: " + text);
                }
                else
                {
                    Console.WriteLine("error: no object " + target);
                }
                return;
            }
            if (go.GetComponent<InputField>() == null)
            {
                Console.WriteLine("error: no InputField at " + target);
                return;
            }
            HostDriver.Post(() =>
            {
                Console.WriteLine(UnityUI.Type(go, text) ? "typed into " + PathOf(go) + ": " + text : "typing not taken by " + PathOf(go) + " (the log says why)");
            });
        }

        void Key(string name)
        {
            KeyCode key;
            if (!Enum.TryParse(name.Trim(), true, out key))
            {
                Console.WriteLine("error: unknown KeyCode " + name);
                return;
            }
            if (m_KeyToRelease.HasValue)
            {
                UnityRuntime.SetKey(m_KeyToRelease.Value, false);
            }
            UnityRuntime.SetKey(key, true);
            m_KeyToRelease = key;
            m_KeyFrames = 1;
        }

        // ---------------------------------------------------------------- call / add

        void Call(string rest)
        {
            string target, argText;
            SplitFirst(rest, out target, out argText);
            int dot = target.LastIndexOf('.');
            if (dot <= 0)
            {
                Console.WriteLine("error: call <Type>.<Method> [args]");
                return;
            }
            Type type = SceneTable.FindType(target.Substring(0, dot), true);
            string methodName = target.Substring(dot + 1);
            if (type == null)
            {
                Console.WriteLine("error: no type " + target.Substring(0, dot));
                return;
            }
            List<string> args = SplitArgs(argText);
            MethodInfo[] candidates = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(m => m.Name == methodName && !m.ContainsGenericParameters)
                .Where(m => m.GetParameters().Length >= args.Count && m.GetParameters().Count(p => !p.IsOptional) <= args.Count)
                .OrderBy(m => m.GetParameters().Length)
                .ToArray();
            if (candidates.Length == 0)
            {
                Console.WriteLine("error: no public " + type.Name + "." + methodName + " taking " + args.Count + " argument(s)");
                return;
            }
            MethodInfo method = null;
            object[] values = null;
            string why = null;
            foreach (MethodInfo m in candidates)
            {
                try
                {
                    values = Convert(m.GetParameters(), args);
                    method = m;
                    break;
                }
                catch (Exception e)
                {
                    why = e.Message;
                }
            }
            if (method == null)
            {
                Console.WriteLine("error: arguments don't fit " + type.Name + "." + methodName + ": " + why);
                return;
            }
            HostDriver.Post(() =>
            {
                object instance = null;
                if (!method.IsStatic)
                {
                    if (!typeof(Component).IsAssignableFrom(type))
                    {
                        Console.WriteLine("error: " + type.Name + " is not a component; only its static methods can be called");
                        return;
                    }
                    instance = UnityEngine.Object.FindObjectOfType(type);
                    if (instance == null || (instance is UnityEngine.Object uo && uo == null))
                    {
                        Console.WriteLine("error: no live " + type.Name);
                        return;
                    }
                }
                object result = method.Invoke(instance, values);
                if (result is IEnumerator routine && instance is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                    Console.WriteLine("called " + type.Name + "." + methodName + " (coroutine started)");
                }
                else if (method.ReturnType == typeof(void))
                {
                    Console.WriteLine("called " + type.Name + "." + methodName);
                }
                else
                {
                    Console.WriteLine("called " + type.Name + "." + methodName + " = " + Describe(result));
                }
            });
        }

        void Add(string typeName)
        {
            Type type = SceneTable.FindType(typeName.Trim(), true);
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Console.WriteLine("error: no component type " + typeName);
                return;
            }
            HostDriver.Post(() =>
            {
                GameObject go = SceneTable.Place(type);
                Console.WriteLine(go == null ? "nothing added: " + type.Name + " (the log says why)" : "added " + PathOf(go) + " [" + type.Name + "]");
            });
        }

        static string Describe(object o)
        {
            if (o == null) return "null";
            if (o is string s) return Quote(s);
            if (o is UnityEngine.Object uo) return uo == null ? "null (destroyed)" : uo.GetType().Name + " " + uo.name;
            if (o is IEnumerable e && !(o is string))
            {
                var items = new List<string>();
                foreach (object x in e) items.Add(Describe(x));
                return "[" + string.Join(", ", items) + "]";
            }
            return System.Convert.ToString(o, CultureInfo.InvariantCulture);
        }

        static object[] Convert(ParameterInfo[] ps, List<string> args)
        {
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; ++i)
            {
                if (i < args.Count)
                {
                    values[i] = ConvertArg(args[i], ps[i].ParameterType);
                }
                else
                {
                    values[i] = ps[i].DefaultValue;
                }
            }
            return values;
        }

        static object ConvertArg(string text, Type type)
        {
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            if (text == "null" && (!type.IsValueType || Nullable.GetUnderlyingType(type) != null))
            {
                return null;
            }
            Type under = Nullable.GetUnderlyingType(type);
            if (under != null)
            {
                type = under;
            }
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(bool))
            {
                if (text == "1") return true;
                if (text == "0") return false;
                return bool.Parse(text);
            }
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                string[] parts = text.Length == 0 ? new string[0] : text.Split(',');
                Array arr = Array.CreateInstance(et, parts.Length);
                for (int i = 0; i < parts.Length; ++i)
                {
                    arr.SetValue(ConvertArg(parts[i].Trim(), et), i);
                }
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (string p in text.Length == 0 ? new string[0] : text.Split(','))
                {
                    list.Add(ConvertArg(p.Trim(), et));
                }
                return list;
            }
            if (typeof(GameObject) == type)
            {
                GameObject go = Find(text);
                if (go == null) throw new ArgumentException("no object " + text);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Find(text);
                Component c = go != null ? go.GetComponent(type) : null;
                if (c == null) throw new ArgumentException("no " + type.Name + " at " + text);
                return c;
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            throw new ArgumentException("can't make a " + type.Name + " from text");
        }

        static void SplitFirst(string s, out string first, out string rest)
        {
            s = s.Trim();
            if (s.StartsWith("\""))
            {
                int end = s.IndexOf('"', 1);
                if (end > 0)
                {
                    first = s.Substring(1, end - 1);
                    rest = s.Substring(end + 1).Trim();
                    return;
                }
            }
            int sp = s.IndexOf(' ');
            first = sp < 0 ? s : s.Substring(0, sp);
            rest = sp < 0 ? string.Empty : s.Substring(sp + 1);
        }

        static string Unquote(string s)
        {
            if (s.Length >= 2 && s.StartsWith("\"") && s.EndsWith("\""))
            {
                return s.Substring(1, s.Length - 2);
            }
            return s;
        }

        static List<string> SplitArgs(string s)
        {
            var args = new List<string>();
            int i = 0;
            while (i < s.Length)
            {
                while (i < s.Length && s[i] == ' ') ++i;
                if (i >= s.Length) break;
                if (s[i] == '"')
                {
                    int end = s.IndexOf('"', i + 1);
                    if (end < 0) end = s.Length;
                    args.Add(s.Substring(i + 1, end - i - 1));
                    i = end + 1;
                }
                else
                {
                    int end = s.IndexOf(' ', i);
                    if (end < 0) end = s.Length;
                    args.Add(s.Substring(i, end - i));
                    i = end;
                }
            }
            return args;
        }
    }
}
