// The host example standing in for Unity's player: builds a scene of the table as Unity loads a scene file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityHost
{
    /// <summary>A GameObject of a scene: its name, the scripts on it (type names, in Awake order), its children,
    /// and the list fields the scene file fills (arrays and List&lt;&gt; of objects, assets or strings).</summary>
    public sealed class Node
    {
        public readonly string Name;
        public readonly string[] Scripts;
        public readonly List<Node> Children = new List<Node>();
        public readonly List<ListFill> Lists = new List<ListFill>();
        public bool Active = true;
        /// <summary>Set for a prefab the scene file points at: the object is Resources' placeholder asset of that path, not a scene object.</summary>
        public string PrefabPath;

        public Node(string name, params string[] scripts)
        {
            Name = name;
            Scripts = scripts;
        }

        public Node Add(params Node[] children)
        {
            Children.AddRange(children);
            return this;
        }

        /// <summary>Field <paramref name="field"/> of a script on this object holds these child objects, in order
        /// (element type GameObject, Transform or a component found on each).</summary>
        public Node List(string field, IEnumerable<Node> items)
        {
            Lists.Add(new ListFill { Field = field, Items = items.ToList() });
            return this;
        }

        /// <summary>Field holds assets (prefabs, clips ...) that Resources stands in for by placeholders.</summary>
        public Node Assets(string field, IEnumerable<string> paths)
        {
            Lists.Add(new ListFill { Field = field, AssetPaths = paths.ToList() });
            return this;
        }

        /// <summary>A single asset field (a prefab or clip the scene file points at).</summary>
        public Node Asset(string field, string path)
        {
            Lists.Add(new ListFill { Field = field, AssetPaths = new List<string> { path }, Single = true });
            return this;
        }

        public Node Strings(string field, IEnumerable<string> values)
        {
            Lists.Add(new ListFill { Field = field, Values = values.ToList() });
            return this;
        }

        public Node Inactive()
        {
            Active = false;
            return this;
        }

        /// <summary>A prefab asset (Resources' placeholder of that path) holding these scripts; refer to it as "@path".</summary>
        public static Node Prefab(string path, params string[] scripts)
        {
            return new Node(path, scripts) { PrefabPath = path };
        }
    }

    public sealed class ListFill
    {
        public string Field;
        public List<Node> Items;
        public List<string> AssetPaths;
        public List<string> Values;
        public bool Single;
    }

    /// <summary>A scene: root objects in load (Awake) order, the references its file sets between objects that
    /// name matching doesn't find, and the persistent listeners its file holds (Inspector-wired events).</summary>
    public sealed class SceneDef
    {
        public readonly string Name;
        public readonly List<Node> Roots = new List<Node>();
        readonly List<string[]> m_Wires = new List<string[]>();
        readonly List<string[]> m_Events = new List<string[]>();
        readonly List<Node> m_Prefabs = new List<Node>();
        readonly List<KeyValuePair<string, Func<Type, object>>> m_Defaults = new List<KeyValuePair<string, Func<Type, object>>>();

        public SceneDef(string name, params Node[] roots)
        {
            Name = name;
            Roots.AddRange(roots);
        }

        /// <summary>"Type.field" of the component at ownerPath refers to the object at targetPath (the component of the field's type there).</summary>
        public SceneDef Wire(string ownerPath, string typeDotField, string targetPath)
        {
            m_Wires.Add(new[] { ownerPath, typeDotField, targetPath });
            return this;
        }

        /// <summary>The event "Type.member" (field or property, e.g. Button.onClick) at sourcePath calls "Type.Method" at targetPath: a
        /// persistent listener, which Instantiate copies ("@prefab/..." paths are inside a prefab).</summary>
        public SceneDef On(string sourcePath, string typeDotMember, string targetPath, string typeDotMethod)
        {
            m_Events.Add(new[] { sourcePath, typeDotMember, targetPath, typeDotMethod });
            return this;
        }

        /// <summary>A prefab asset the scene's fields point at (see Node.Prefab); its path in Wire is "@" + path.</summary>
        public SceneDef Prefab(Node prefab)
        {
            m_Prefabs.Add(prefab);
            return this;
        }

        /// <summary>An Inspector value the scene's (and its prefabs') objects of that type hold where the script's own
        /// default is empty (0, null, an empty array or list): "Type.field" (or a settable property) and a maker given its type.</summary>
        public SceneDef Default(string typeDotField, Func<Type, object> make)
        {
            m_Defaults.Add(new KeyValuePair<string, Func<Type, object>>(typeDotField, make));
            return this;
        }

        // ------------------------------------------------------------------ building

        sealed class Placed
        {
            public Node Node;
            public GameObject Go;
            public string Path;
            public List<Component> Components = new List<Component>();
        }

        List<Placed> m_Placed;
        List<GameObject> m_RootObjects;

        public void Build()
        {
            m_Placed = new List<Placed>();
            m_RootObjects = new List<GameObject>();

            // 1. the objects and their scripts, roots inactive so that nothing awakes before the file is read in
            foreach (Node root in Roots)
            {
                GameObject go = new GameObject(root.Name);
                go.SetActive(false);
                m_RootObjects.Add(go);
                Create(root, go, root.Name);
            }
            foreach (Node prefab in m_Prefabs)
            {
                var asset = Resources.Load(prefab.PrefabPath, typeof(GameObject)) as GameObject;
                if (asset == null)
                {
                    Warn("no prefab " + prefab.PrefabPath);
                    continue;
                }
                Create(prefab, asset, "@" + prefab.PrefabPath);
            }
            // 2. the list fields
            foreach (Placed p in m_Placed.ToList())
            {
                foreach (ListFill fill in p.Node.Lists)
                {
                    FillList(p, fill);
                }
            }
            // 3. references between the scene's objects
            foreach (string[] w in m_Wires)
            {
                WireExplicit(w[0], w[1], w[2]);
            }
            foreach (Placed p in m_Placed)
            {
                foreach (Component c in p.Components)
                {
                    WireByName(p, c);
                }
            }
            // 4. the rest of the file: Unity's deserialisation defaults
            foreach (Placed p in m_Placed)
            {
                foreach (Component c in p.Components)
                {
                    UnityRuntime.Deserialize(c);
                    NewEvents(c);
                }
            }
            // 5. persistent listeners, and the Inspector values the script defaults leave empty
            foreach (string[] e in m_Events)
            {
                AddListener(e[0], e[1], e[2], e[3]);
            }
            ApplyDefaults();
            // 6. load: activate the roots in order (Awake, OnEnable)
            for (int i = 0; i < Roots.Count; ++i)
            {
                GameObject go = m_RootObjects[i];
                if (go == null)
                {
                    continue;   // a scene load from an Awake already dropped it
                }
                go.SetActive(Roots[i].Active);
            }
            m_Placed = null;
            m_RootObjects = null;
        }

        void Create(Node node, GameObject go, string path)
        {
            var placed = new Placed { Node = node, Go = go, Path = path };
            m_Placed.Add(placed);
            foreach (string script in node.Scripts)
            {
                Type t = SceneTable.FindType(script, false);
                if (t == null)
                {
                    Warn("no script " + script + " for " + path);
                    continue;
                }
                Component c = go.GetComponent(t);
                if (c == null || c.GetType() != t)
                {
                    c = go.AddComponent(t);
                }
                if (c != null)
                {
                    placed.Components.Add(c);
                }
            }
            foreach (Node child in node.Children)
            {
                CreateChild(child, go, path);
            }
            foreach (ListFill fill in node.Lists)
            {
                if (fill.Items != null)
                {
                    foreach (Node item in fill.Items)
                    {
                        CreateChild(item, go, path);
                    }
                }
            }
        }

        void ApplyDefaults()
        {
            var objects = m_RootObjects.Where(g => g != null).Concat(m_Placed.Where(p => p.Node.PrefabPath != null).Select(p => p.Go)).ToList();
            foreach (var d in m_Defaults)
            {
                int dot = d.Key.LastIndexOf('.');
                Type t = SceneTable.FindType(d.Key.Substring(0, dot), false);
                if (t == null)
                {
                    Warn("no script " + d.Key.Substring(0, dot));
                    continue;
                }
                foreach (GameObject go in objects)
                {
                    foreach (Component c in go.GetComponentsInChildren(t, true))
                    {
                        string member = d.Key.Substring(dot + 1);
                        FieldInfo f = FieldOf(c.GetType(), member);
                        PropertyInfo pi = f != null ? null : c.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
                        if (f == null && (pi == null || !pi.CanRead || !pi.CanWrite))
                        {
                            continue;
                        }
                        Type mt = f != null ? f.FieldType : pi.PropertyType;
                        object v = f != null ? f.GetValue(c) : pi.GetValue(c);
                        bool empty = v == null || (v is ICollection col && col.Count == 0)
                            || (mt.IsValueType && v.Equals(Activator.CreateInstance(mt)));
                        if (empty)
                        {
                            if (f != null) f.SetValue(c, d.Value(mt));
                            else pi.SetValue(c, d.Value(mt));
                        }
                    }
                }
            }
        }

        /// <summary>Placeholder assets for an array or List&lt;&gt; field of asset type (materials, meshes, clips).</summary>
        public static object AssetList(Type fieldType, IEnumerable<string> paths)
        {
            Type et = fieldType.IsArray ? fieldType.GetElementType() : fieldType.GetGenericArguments()[0];
            List<object> values = paths.Select(p => (object)Resources.Load(p, et)).ToList();
            if (fieldType.IsArray)
            {
                Array arr = Array.CreateInstance(et, values.Count);
                for (int i = 0; i < values.Count; ++i) arr.SetValue(values[i], i);
                return arr;
            }
            var list = (IList)Activator.CreateInstance(fieldType);
            foreach (object v in values) list.Add(v);
            return list;
        }

        void CreateChild(Node child, GameObject parent, string path)
        {
            GameObject cgo = new GameObject(child.Name);
            cgo.transform.SetParent(parent.transform, false);
            if (!child.Active)
            {
                cgo.SetActive(false);
            }
            Create(child, cgo, path + "/" + child.Name);
        }

        void FillList(Placed p, ListFill fill)
        {
            FieldInfo f = null;
            Component owner = null;
            foreach (Component c in p.Components)
            {
                f = FieldOf(c.GetType(), fill.Field);
                if (f != null)
                {
                    owner = c;
                    break;
                }
            }
            if (f == null)
            {
                Warn("no field " + fill.Field + " on " + p.Path);
                return;
            }
            Type ft = f.FieldType;
            Type et = ft.IsArray ? ft.GetElementType()
                : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0]
                : ft;
            var values = new List<object>();
            if (fill.Items != null)
            {
                foreach (Node item in fill.Items)
                {
                    GameObject go = m_Placed.First(x => x.Node == item).Go;
                    values.Add(ElementOf(go, et));
                }
            }
            else if (fill.AssetPaths != null)
            {
                foreach (string path in fill.AssetPaths)
                {
                    values.Add(Resources.Load(path, et));
                }
            }
            else
            {
                values.AddRange(fill.Values.Cast<object>());
            }

            object value;
            if (ft.IsArray)
            {
                Array arr = Array.CreateInstance(et, values.Count);
                for (int i = 0; i < values.Count; ++i) arr.SetValue(values[i], i);
                value = arr;
            }
            else if (ft != et)
            {
                var list = (IList)Activator.CreateInstance(ft);
                foreach (object v in values) list.Add(v);
                value = list;
            }
            else
            {
                value = values.FirstOrDefault();
            }
            f.SetValue(owner, value);
        }

        static object ElementOf(GameObject go, Type t)
        {
            if (t == typeof(GameObject)) return go;
            if (t == typeof(Transform)) return go.transform;
            if (typeof(Component).IsAssignableFrom(t)) return go.GetComponent(t);
            return null;
        }

        Placed At(string path)
        {
            return m_Placed.FirstOrDefault(p => p.Path == path);
        }

        void WireExplicit(string ownerPath, string typeDotField, string targetPath)
        {
            int dot = typeDotField.LastIndexOf('.');
            Placed owner = At(ownerPath);
            Placed target = At(targetPath);
            if (owner == null || target == null)
            {
                Warn("wire " + ownerPath + " " + typeDotField + " -> " + targetPath + ": no such object");
                return;
            }
            Type ot = SceneTable.FindType(typeDotField.Substring(0, dot), false);
            Component c = ot == null ? null : owner.Go.GetComponent(ot);
            FieldInfo f = c == null ? null : FieldOf(c.GetType(), typeDotField.Substring(dot + 1));
            if (f == null)
            {
                Warn("wire " + ownerPath + " " + typeDotField + ": no such field");
                return;
            }
            object v = ElementOf(target.Go, f.FieldType);
            if (v == null)
            {
                Warn("wire " + typeDotField + " -> " + targetPath + ": no " + f.FieldType.Name + " there");
                return;
            }
            f.SetValue(c, v);
        }

        /// <summary>A null reference field of a script refers, for a project script's type, to that script on the same object;
        /// else to the scene object named like the field (without m_, any case) that carries the field's type: the object's
        /// own descendant of that name, or the only one in the scene.</summary>
        void WireByName(Placed owner, Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type ft = f.FieldType;
                if (!(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)))
                {
                    continue;
                }
                object cur = f.GetValue(c);
                if (cur != null && !(cur is UnityEngine.Object uo && uo == null))
                {
                    continue;
                }
                object value = null;
                if (ft != typeof(GameObject) && ft.Assembly == SceneTable.GameAssembly)
                {
                    Component sibling = owner.Components.FirstOrDefault(x => x != c && ft.IsInstanceOfType(x));
                    if (sibling != null)
                    {
                        value = sibling;
                    }
                }
                if (value == null)
                {
                    string want = f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name;
                    var named = m_Placed.Where(p => string.Equals(p.Node.Name, want, StringComparison.OrdinalIgnoreCase) && p.Go != owner.Go
                        && ElementOf(p.Go, ft) != null).ToList();
                    // the object's own child of that name first, else the one object of that name in the scene
                    var own = named.Where(p => p.Path.StartsWith(owner.Path + "/")).ToList();
                    if (own.Count == 1)
                    {
                        value = ElementOf(own[0].Go, ft);
                    }
                    else if (named.Count == 1)
                    {
                        value = ElementOf(named[0].Go, ft);
                    }
                }
                if (value != null)
                {
                    f.SetValue(c, value);
                }
            }
        }

        /// <summary>Unity always reads a serialised UnityEvent field in; a script's field left null by its class gets one.</summary>
        static void NewEvents(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract
                    && f.GetValue(c) == null && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
        }

        void AddListener(string sourcePath, string typeDotMember, string targetPath, string typeDotMethod)
        {
            string what = sourcePath + " " + typeDotMember + " -> " + targetPath + " " + typeDotMethod;
            GameObject src = FindIn(sourcePath);
            GameObject dst = FindIn(targetPath);
            if (src == null || dst == null)
            {
                Warn("listener " + what + ": no such object");
                return;
            }
            int d1 = typeDotMember.LastIndexOf('.');
            int d2 = typeDotMethod.LastIndexOf('.');
            Type st = SceneTable.FindType(typeDotMember.Substring(0, d1), false);
            Type tt = SceneTable.FindType(typeDotMethod.Substring(0, d2), false);
            Component sc = st == null ? null : src.GetComponent(st);
            Component tc = tt == null ? null : dst.GetComponent(tt);
            if (sc == null || tc == null)
            {
                Warn("listener " + what + ": no such component");
                return;
            }
            string member = typeDotMember.Substring(d1 + 1);
            object ev = null;
            FieldInfo fi = FieldOf(sc.GetType(), member);
            if (fi != null)
            {
                ev = fi.GetValue(sc);
                if (ev == null && !fi.FieldType.IsAbstract && fi.FieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    ev = Activator.CreateInstance(fi.FieldType);
                    fi.SetValue(sc, ev);
                }
            }
            else
            {
                PropertyInfo pi = sc.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                ev = pi == null ? null : pi.GetValue(sc);
            }
            var unityEvent = ev as UnityEngine.Events.UnityEventBase;
            if (unityEvent == null)
            {
                Warn("listener " + what + ": no event there");
                return;
            }
            if (!UnityRuntime.AddPersistentListener(unityEvent, tc, typeDotMethod.Substring(d2 + 1)))
            {
                Warn("listener " + what + ": no method that fits");
            }
        }

        /// <summary>A scene-relative path ("@prefab/..." inside a prefab); objects that deserialisation made are found too.</summary>
        GameObject FindIn(string path)
        {
            Placed prefab = m_Placed.FirstOrDefault(p => p.Node.PrefabPath != null && (path == p.Path || path.StartsWith(p.Path + "/")));
            if (prefab != null)
            {
                return Walk(prefab.Go.transform, path.Substring(prefab.Path.Length).Split('/', StringSplitOptions.RemoveEmptyEntries), 0);
            }
            string[] parts = path.Split('/');
            foreach (GameObject root in m_RootObjects)
            {
                if (root == null || root.name != parts[0])
                {
                    continue;
                }
                GameObject found = Walk(root.transform, parts, 1);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        static GameObject Walk(Transform t, string[] parts, int from)
        {
            for (int i = from; i < parts.Length && t != null; ++i)
            {
                Transform next = null;
                for (int k = 0; k < t.childCount; ++k)
                {
                    if (t.GetChild(k).gameObject.name == parts[i])
                    {
                        next = t.GetChild(k);
                        break;
                    }
                }
                t = next;
            }
            return t == null ? null : t.gameObject;
        }

        // ------------------------------------------------------------------ reflection helpers

        internal static FieldInfo FieldOf(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>The fields Unity serialises: public or [SerializeField], not static, const, readonly or [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                    {
                        yield return f;
                    }
                }
            }
        }

        void Warn(string what)
        {
            UnityRuntime.Log("UnityHost: scene " + Name + ": " + what);
        }
    }
}
