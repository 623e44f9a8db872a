// Stand-in for UnityEngine.Object (Unity's null rule, deferred Destroy, Instantiate cloning a hierarchy, Find*).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";
        [NonSerialized] HideFlags flags;
        /// <summary>
        /// IDs here count up from 1, so all are positive; Unity gives objects created at runtime
        /// negative IDs.
        /// </summary>
        [NonSerialized] readonly int instanceId = ++lastId;
        static int lastId;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public HideFlags hideFlags
        {
            get { return flags; }
            set { flags = value; }
        }

        public int GetInstanceID() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return false;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
                return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Any GameObject gets the flag here, child or root; Unity applies it only to root
            // objects and logs a warning otherwise.
            if (go != null)
                go.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Live(typeof(T)))
                list.Add((T)o);
            return list.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Live(type))
                return o;
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> list = new List<Object>(Live(type));
            Array result = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++)
                result.SetValue(list[i], i);
            return (Object[])result;
        }

        // Live GameObjects or components of that type on objects active in the scene.
        static IEnumerable<Object> Live(Type type)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                        yield return c;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, position, rotation);
        }

        // ---- cloning ----

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, original.GetType(), map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = Skeleton(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs)
                CopyFields(p.Key, p.Value, p.Key.GetType(), map);
            Transform t = root.transform;
            t.position = source.transform.position;
            t.rotation = source.transform.rotation;
            if (parent != null)
                t.SetParentSilently(parent, worldStays);
            if (position.HasValue)
                t.position = position.Value;
            if (rotation.HasValue)
                t.rotation = rotation.Value;
            if (root.activeInHierarchy)
                Engine.Activate(root);
            return (Object)map[original];
        }

        static GameObject Skeleton(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(source.name, false);
            map[source] = go;
            go.SetActiveSilently(source.activeSelf);
            go.tag = source.tag;
            go.layer = source.layer;
            foreach (Component c in source.components)
            {
                Component copy = (Component)Create(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                if (copy is Transform tr)
                    go.transform = tr;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = Skeleton(child.gameObject, map, pairs);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static object Create(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> deepCache = new Dictionary<Type, bool>();

        static FieldInfo[] Fields(Type t)
        {
            FieldInfo[] fields;
            if (!fieldCache.TryGetValue(t, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                // Every instance field not marked NonSerialized is kept, private ones too, so
                // CopyFields copies private fields that Unity's serializer skips unless they carry
                // SerializeField.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsLiteral)
                        list.Add(f);
                fieldCache[t] = fields = list.ToArray();
            }
            return fields;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in Fields(t))
                {
                    object value = f.GetValue(src), copy = CopyValue(value, map);
                    // A plain class Unity doesn't serialize is not copied: the clone keeps its own new value.
                    if (copy != null && copy == value && !(value is Object) && !(value is string) && !value.GetType().IsValueType)
                        continue;
                    f.SetValue(dst, copy);
                }
        }

        // Value types holding references (other than strings) need a field-by-field copy.
        static bool NeedsDeep(Type t)
        {
            bool deep;
            if (deepCache.TryGetValue(t, out deep))
                return deep;
            deepCache[t] = false;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string))
                    continue;
                if (!ft.IsValueType || NeedsDeep(ft))
                    deep = true;
            }
            deepCache[t] = deep;
            return deep;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(Object).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        // As Unity's serializer does for a new component: null serialized strings, arrays, lists and [Serializable] classes get empty values.
        internal static void FillSerializedDefaults(object obj, int depth = 0)
        {
            if (depth > 7)
                return;
            for (Type t = obj.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in Fields(t))
                {
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(obj) != null)
                        continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string))
                        value = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1)
                        value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        value = Activator.CreateInstance(ft);
                    else if (IsSerializableClass(ft))
                    {
                        value = Create(ft);
                        FillSerializedDefaults(value, depth + 1);
                    }
                    if (value != null)
                        f.SetValue(obj, value);
                }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            object mapped;
            if (value is Object)
                return map.TryGetValue(value, out mapped) ? mapped : value;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
                return value;
            if (t.IsValueType)
            {
                // Every struct is copied here, [Serializable] or not; Unity's serializer skips a
                // field of a custom struct type without that attribute, so there the clone keeps
                // its own value.
                if (!NeedsDeep(t))
                    return value;
                CopyFields(value, value, t, map);
                return value;
            }
            // A listener set in the inspector on an object of the copied hierarchy calls that object's copy.
            if (value is Delegate call)
                return call.Target is Object && map.TryGetValue(call.Target, out mapped) ? Delegate.CreateDelegate(t, mapped, call.Method) : value;
            if (map.TryGetValue(value, out mapped))
                return mapped;
            if (value is Array array)
            {
                // Unity does not serialize multidimensional arrays, so there the clone keeps its
                // own value; here such an array is cloned shallowly and its elements are shared.
                if (array.Rank != 1)
                    return array.Clone();
                Array copy = (Array)array.Clone();
                map[value] = copy;
                Type et = t.GetElementType();
                if (!et.IsPrimitive && !et.IsEnum && et != typeof(string))
                    for (int i = 0; i < copy.Length; i++)
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (object item in (IList)value)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            if (IsSerializableClass(t))
            {
                object copy = Create(t);
                // Through the map, one instance referenced from several fields becomes one shared
                // copy in the clone; Unity's serializer, without SerializeReference, gives each
                // field a separate copy.
                map[value] = copy;
                CopyFields(value, copy, t, map);
                return copy;
            }
            return value;
        }
    }
}
