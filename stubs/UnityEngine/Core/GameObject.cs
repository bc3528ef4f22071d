// Stand-in of the Unity 4.6 engine: GameObject (components by type incl. base classes and interfaces, active state,
// Find, AddComponent with the Awake/OnEnable messages, placeholder prefabs that answer GetComponent).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        [ThreadStatic] internal static GameObject s_Constructing;

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;             // a prefab/asset (from Resources): not in the scene, never active
        internal bool m_IsPlaceholder;       // stands for prefab/scene content that src/ doesn't hold
        internal bool m_DontDestroyOnLoad;   // meaningful on a root
        internal int m_Layer;
        internal string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true, false) { }

        public GameObject(string name, params Type[] components) : this(name, true, components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            if (components == null) return;
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool registerRoot, bool rectTransform)
        {
            m_Name = name;
            m_Transform = (Transform)CreateComponentInstance(rectTransform ? typeof(RectTransform) : typeof(Transform));
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (registerRoot) UnityRuntime.AddRoot(this);
        }

        public override string name { get { return m_Name ?? ""; } set { m_Name = value; } }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return m_Transform; } }

        public int layer { get { return m_Layer; } set { m_Layer = value; } }

        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }

        public bool isStatic { get; set; }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        // ---------------------------------------------------------------- active state

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                Transform t = m_Transform;
                GameObject last = this;
                while (t != null)
                {
                    GameObject g = t.m_GameObject;
                    if (!g.m_ActiveSelf) return false;
                    last = g;
                    t = t.m_Parent;
                }
                return !last.m_IsAsset;
            }
        }

        [Obsolete("use activeSelf / activeInHierarchy / SetActive")]
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            UnityRuntime.OnHierarchyActiveChanged(this, was);
        }

        [Obsolete("use SetActive")]
        public void SetActiveRecursively(bool state)
        {
            foreach (Transform t in m_Transform.AllDescendants()) if (t.m_GameObject != this) t.m_GameObject.SetActive(state);
            SetActive(state);
        }

        internal bool IsAssetHierarchy
        {
            get
            {
                Transform t = m_Transform;
                while (t.m_Parent != null) t = t.m_Parent;
                return t.m_GameObject.m_IsAsset;
            }
        }

        // ---------------------------------------------------------------- components

        internal static Component CreateComponentInstance(Type type)
        {
            GameObject prev = s_Constructing;
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException ?? ex;
            }
            finally
            {
                s_Constructing = prev;
            }
        }

        /// <summary>Adds the component without any message (used by clone, placeholders and the deserializer).</summary>
        internal Component AddComponentRaw(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform))
            {
                if (!(m_Transform is RectTransform)) UpgradeToRectTransform();
                return m_Transform;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponentNoPlaceholder(req) == null) AddComponent(req);
            }
            GameObject prev = s_Constructing;
            s_Constructing = this;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(componentType, true);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException ?? ex;
            }
            finally
            {
                s_Constructing = prev;
            }
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour) UnityRuntime.RegisterBehaviour((MonoBehaviour)c);
            return c;
        }

        internal void UpgradeToRectTransform()
        {
            Transform old = m_Transform;
            RectTransform rt = (RectTransform)CreateComponentInstance(typeof(RectTransform));
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform ch in rt.m_Children) ch.m_Parent = rt;
            if (old.m_Parent != null)
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                if (i >= 0) old.m_Parent.m_Children[i] = rt;
            }
            old.m_Children.Clear();
            m_Transform = rt;
            m_Components[0] = rt;
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException("componentType");
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType.Name);
                return null;
            }
            if (componentType == typeof(Transform) || componentType == typeof(RectTransform)) return AddComponentRaw(componentType);
            Component c = AddComponentRaw(componentType);
            UnityRuntime.RunAwakeIfActive(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component GetComponentNoPlaceholder(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>A placeholder answers GetComponent for a concrete component type by adding it (what the prefab holds).</summary>
        internal Component PlaceholderComponent(Type type)
        {
            if (!m_IsPlaceholder || m_Destroyed) return null;
            if (!UnityRuntime.CanPlaceholderAdd(type)) return null;
            return UnityRuntime.AddDeserializedComponent(this, type, 0);
        }

        /// <summary>
        /// On a placeholder object, asking for a component type it does not yet have can create and
        /// attach one through UnityRuntime.AddDeserializedComponent instead of returning null.
        /// Unity returns null for any component the object does not have. A missing RectTransform
        /// on a placeholder also replaces the object's Transform.
        /// </summary>
        public Component GetComponent(Type type)
        {
            if (type == null) return null;
            Component c = GetComponentNoPlaceholder(type);
            if (c != null) return c;
            if (type == typeof(RectTransform) && m_IsPlaceholder) { UpgradeToRectTransform(); return m_Transform; }
            return PlaceholderComponent(type);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c.GetType().Name == type) return c;
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public Component GetComponentInChildren(Type type)
        {
            foreach (Transform t in m_Transform.AllDescendants())
            {
                if (!t.m_GameObject.activeInHierarchy && t != m_Transform) continue;
                Component c = t.m_GameObject.GetComponentNoPlaceholder(type);
                if (c != null) return c;
            }
            // When no descendant has the type, a placeholder object can still answer by creating
            // the component on itself. Unity returns null in that case.
            return PlaceholderComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T));
        }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            foreach (Transform t in m_Transform.AllDescendants())
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy && !IsAssetHierarchy) continue;
                foreach (Component c in t.m_GameObject.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            Component[] found = GetComponentsInChildren(typeof(T), includeInactive);
            T[] result = new T[found.Length];
            for (int i = 0; i < found.Length; i++) result[i] = (T)(object)found[i];
            return result;
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                Component c = t.m_GameObject.GetComponentNoPlaceholder(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        /// <summary>
        /// In this stub, includeInactive is ignored, so components on inactive objects up the
        /// parent chain are always returned. Unity leaves them out unless includeInactive is true.
        /// </summary>
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                foreach (Component c in t.m_GameObject.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            Component[] found = GetComponentsInParent(typeof(T), includeInactive);
            T[] result = new T[found.Length];
            for (int i = 0; i < found.Length; i++) result[i] = (T)(object)found[i];
            return result;
        }

        // ---------------------------------------------------------------- messages

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour && !c.m_Destroyed)
                    received |= UnityRuntime.SendMessageTo((MonoBehaviour)c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (Transform t in m_Transform.AllDescendants())
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                    if (c is MonoBehaviour && !c.m_Destroyed)
                        received |= UnityRuntime.SendMessageTo((MonoBehaviour)c, methodName, parameter);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                    if (c is MonoBehaviour && !c.m_Destroyed)
                        received |= UnityRuntime.SendMessageTo((MonoBehaviour)c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
        }

        // ---------------------------------------------------------------- find

        /// <summary>An active GameObject by name, or by path "a/b/c" (a leading "/" means from a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? null : path.Substring(slash + 1);
                foreach (GameObject root in UnityRuntime.RootObjects)
                {
                    if (!root.activeInHierarchy || root.name != first) continue;
                    if (rest == null) return root;
                    Transform t = root.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                if (name.StartsWith("/")) return null;
                foreach (GameObject root in UnityRuntime.RootObjects)
                    foreach (Transform t in root.transform.AllDescendants())
                    {
                        if (!t.m_GameObject.activeInHierarchy) continue;
                        Transform f = t.Find(path);
                        if (f != null && f.gameObject.activeInHierarchy) return f.gameObject;
                    }
                return null;
            }
            foreach (GameObject root in UnityRuntime.RootObjects)
                foreach (Transform t in root.transform.AllDescendants())
                    if (t.m_GameObject.name == name && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that is not defined simply matches nothing here, giving an empty array (and null
        /// from FindWithTag and FindGameObjectWithTag). Unity throws a UnityException for a tag
        /// that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in UnityRuntime.RootObjects)
                foreach (Transform t in root.transform.AllDescendants())
                    if (t.m_GameObject.m_Tag == tag && t.m_GameObject.activeInHierarchy) list.Add(t.m_GameObject);
            return list.ToArray();
        }
    }
}
