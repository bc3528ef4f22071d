// Stand-in of the Unity 4.6 engine: what Unity's serialisation does for the stand-in: Instantiate's clone of an object
// graph (serialised fields copied, references inside the graph remapped) and the defaults a loaded component gets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Clones object graphs for Instantiate and fills in defaults for loaded components, all by
    /// reflection. Cloner.Instantiate builds the GameObject tree with CloneTree, recording each
    /// source object's copy in a map keyed by reference and each component pair in a list. It then
    /// copies transform values, enabled state and serialised fields through Serializer.CopyFields,
    /// which passes Object references through that map, so references inside the cloned tree point
    /// to the copies and others stay as they were. Awake runs only after the whole tree is copied
    /// and added as a root. ApplyDefaults walks a project component's serialised fields and fills
    /// null strings, arrays, lists and serialisable classes with empty values, down to a nesting of
    /// 7.
    /// </summary>
    internal static class Serializer
    {
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        static readonly object Skip = new object();
        const int MaxPlaceholderDepth = 3;

        static bool IsEngineType(Type t) { return t.Assembly == s_EngineAssembly; }

        static bool IsBaseEngineClass(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);
        }

        /// <summary>The fields Unity would serialise: for project types public or [SerializeField], not static/readonly/[NonSerialized];
        /// for engine types every instance field that isn't [NonSerialized] or readonly.</summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && !IsBaseEngineClass(t); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute(typeof(SerializeField), true) == null) continue;
                    if (!engine && f.GetCustomAttribute(typeof(CompilerGeneratedAttribute)) != null) continue;
                    yield return f;
                }
            }
        }

        static bool IsSerializableClass(Type t)
        {
            if (t.IsAbstract || t.IsInterface || t.IsArray || t.IsPrimitive || t == typeof(string)) return false;
            if (typeof(Object).IsAssignableFrom(t)) return false;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (IsEngineType(t)) return true;
            if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t)) return true;
            return t.IsSerializable && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System.");
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static object NewInstance(Type t)
        {
            try
            {
                if (t.IsValueType) return Activator.CreateInstance(t);
                ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ci != null) return ci.Invoke(null);
                return RuntimeHelpers.GetUninitializedObject(t);
            }
            catch
            {
                return null;
            }
        }

        // ================================================================ clone

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                object v = CloneValue(f.GetValue(src), f.FieldType, map, depth);
                if (v == Skip) continue;
                try { f.SetValue(dst, v); } catch { }
            }
        }

        static object CloneValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the clone, whereas Unity's serialisation round trip gives
            // a null field of a serialisable class a new instance.
            if (v == null) return null;
            Type t = v.GetType();
            Object uo = v as Object;
            if (!ReferenceEquals(uo, null))
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            if (v is string || t.IsPrimitive || t.IsEnum) return v;
            if (v is Delegate) return Skip;
            if (t.IsValueType)
            {
                if (t.IsPrimitive || IsEngineType(t) || depth > 7) return v;
                object copy = v;   // boxed copy; remap Object references inside project structs
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            if (t.IsArray)
            {
                Array a = (Array)v;
                Type et = t.GetElementType();
                if (typeof(Delegate).IsAssignableFrom(et) || a.Rank != 1) return Skip;
                Array r = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CloneValue(a.GetValue(i), et, map, depth + 1);
                    if (e != Skip) r.SetValue(e, i);
                }
                return r;
            }
            if (IsList(t))
            {
                Type et = t.GetGenericArguments()[0];
                IList list = (IList)NewInstance(t);
                if (list == null) return Skip;
                if (typeof(Delegate).IsAssignableFrom(et)) return list;
                foreach (object e in (IList)v)
                {
                    object c = CloneValue(e, et, map, depth + 1);
                    list.Add(c == Skip ? null : c);
                }
                return list;
            }
            if (depth <= 7 && IsSerializableClass(t))
            {
                // The copy is made from the value's runtime type, whereas Unity 4.6 serialises a
                // custom class as the field's declared type. A subclass held in a base-class field
                // keeps its subclass here but is cut down to the base in Unity.
                object copy = NewInstance(t);
                if (copy == null) return Skip;
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return Skip;
        }

        // ================================================================ defaults of a loaded component

        internal static void ApplyDefaults(Component c, int depth)
        {
            if (IsEngineType(c.GetType())) return;
            ApplyDefaultsTo(c, c.gameObject, depth, 0, "");
        }

        /// <param name="prefix">for a field inside a [Serializable] class: "outerField." so the blank children have distinct names</param>
        static void ApplyDefaultsTo(object target, GameObject owner, int depth, int nesting, string prefix)
        {
            if (nesting > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (IsEngineType(f.DeclaringType)) continue;
                object v;
                try { v = f.GetValue(target); } catch { continue; }
                Type ft = f.FieldType;
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    // Unity leaves a missing Object reference null on load. Here a null GameObject
                    // or Component field gets a blank placeholder child under the owner, or a
                    // placeholder prefab when the field name contains "prefab". A concrete engine
                    // asset field gets a blank asset named after the field. Both happen only below
                    // MaxPlaceholderDepth.
                    if (!Object.IsNullOrDestroyed((Object)v) || owner == null) continue;
                    Object blank = BlankFor(ft, prefix + f.Name, owner, depth);
                    if (!ReferenceEquals(blank, null)) f.SetValue(target, blank);
                    continue;
                }
                if (v != null)
                {
                    if (!ft.IsValueType && IsSerializableClass(v.GetType()) && !IsEngineType(v.GetType())) ApplyDefaultsTo(v, owner, depth, nesting + 1, prefix + f.Name + ".");
                    continue;
                }
                if (ft == typeof(string)) { f.SetValue(target, ""); continue; }
                if (ft.IsArray && ft.GetArrayRank() == 1) { f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
                if (IsList(ft)) { object l = NewInstance(ft); if (l != null) f.SetValue(target, l); continue; }
                if (!ft.IsValueType && IsSerializableClass(ft))
                {
                    object o = NewInstance(ft);
                    if (o == null) continue;
                    f.SetValue(target, o);
                    if (!IsEngineType(ft)) ApplyDefaultsTo(o, owner, depth, nesting + 1, prefix + f.Name + ".");
                }
            }
        }

        /// <summary>What a scene would have wired into an Object field: a blank child (GameObject/Component) or a placeholder asset.</summary>
        static Object BlankFor(Type ft, string fieldName, GameObject owner, int depth)
        {
            if (ft == typeof(GameObject))
            {
                if (depth >= MaxPlaceholderDepth) return null;
                if (fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // a prefab reference: a placeholder prefab asset (not in the scene), as Resources.Load gives
                    GameObject prefab = new GameObject(fieldName, false, true);
                    prefab.m_IsAsset = true;
                    prefab.m_IsPlaceholder = true;
                    return prefab;
                }
                return BlankChild(fieldName, owner);
            }
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (depth >= MaxPlaceholderDepth) return null;
                if (ft == typeof(Transform)) return BlankChild(fieldName, owner).transform;
                if (ft == typeof(RectTransform)) { GameObject g = BlankChild(fieldName, owner); g.UpgradeToRectTransform(); return g.transform; }
                if (!UnityRuntime.CanPlaceholderAdd(ft)) return null;
                GameObject child = BlankChild(fieldName, owner);
                return UnityRuntime.AddDeserializedComponent(child, ft, depth + 1);
            }
            if (ft.IsAbstract || ft == typeof(Object)) return null;
            if (!IsEngineType(ft)) return null;
            Object asset = NewInstance(ft) as Object;
            if (!ReferenceEquals(asset, null)) asset.name = fieldName;
            return asset;
        }

        static GameObject BlankChild(string name, GameObject owner)
        {
            GameObject g = new GameObject(name, false, owner.transform is RectTransform);
            g.m_IsPlaceholder = true;
            g.transform.m_Parent = owner.transform;
            owner.transform.m_Children.Add(g.transform);
            return g;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNullOrDestroyed(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject src = go ?? comp.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(src, null, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                if (p.Key is Transform)
                {
                    Transform s = (Transform)p.Key, d = (Transform)p.Value;
                    d.m_LocalPosition = s.m_LocalPosition;
                    d.m_LocalRotation = s.m_LocalRotation;
                    d.m_LocalScale = s.m_LocalScale;
                }
                if (p.Key is Behaviour) ((Behaviour)p.Value).m_Enabled = ((Behaviour)p.Key).m_Enabled;
                Serializer.CopyFields(p.Key, p.Value, map, 0);
            }
            clone.m_Name = src.name + "(Clone)";
            if (position.HasValue) clone.transform.m_LocalPosition = position.Value;
            if (rotation.HasValue) clone.transform.m_LocalRotation = rotation.Value;
            UnityRuntime.AddRoot(clone);
            if (clone.activeInHierarchy)
            {
                foreach (Transform t in clone.transform.AllDescendants())
                {
                    if (!t.m_GameObject.activeInHierarchy) continue;
                    foreach (Component c in t.m_GameObject.m_Components.ToArray()) UnityRuntime.RunAwakeIfActive(c);
                }
            }
            if (comp != null)
            {
                Object mapped;
                return map.TryGetValue(comp, out mapped) ? mapped : clone;
            }
            return clone;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(src.name, false, src.transform is RectTransform);
            g.m_ActiveSelf = src.m_ActiveSelf;
            g.m_Layer = src.m_Layer;
            g.m_Tag = src.m_Tag;
            g.m_IsPlaceholder = src.m_IsPlaceholder;
            g.isStatic = src.isStatic;
            map[src] = g;
            map[src.transform] = g.transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform, g.transform));
            if (parent != null)
            {
                g.transform.m_Parent = parent;
                parent.m_Children.Add(g.transform);
            }
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                GameObject prev = GameObject.s_Constructing;
                GameObject.s_Constructing = g;
                Component nc;
                try { nc = (Component)Activator.CreateInstance(c.GetType(), true); }
                finally { GameObject.s_Constructing = prev; }
                nc.m_GameObject = g;
                g.m_Components.Add(nc);
                if (nc is MonoBehaviour) UnityRuntime.RegisterBehaviour((MonoBehaviour)nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform ch in src.transform.m_Children.ToArray())
                if (!ch.m_Destroyed) CloneTree(ch.m_GameObject, g.transform, map, pairs);
            return g;
        }
    }
}
