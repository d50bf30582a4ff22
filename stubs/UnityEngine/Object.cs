// Stand-in for the Unity engine's Object: names, destruction (a destroyed object equals null and is
// false, as in Unity), Instantiate (a deep copy of serialized fields), DontDestroyOnLoad and the Find
// calls over the live objects.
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
        [NonSerialized] private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Destroyed at the end of the first frame whose game time is t seconds from now.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj == null) return;
            Engine.ScheduleDestroy(obj, t);
        }

        /// <summary>The stand-in's scene loading unloads nothing, so every object already lives on.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            // This stub returns only components; Unity's FindObjectOfType also finds other loaded
            // objects of the type, such as ScriptableObject instances.
            foreach (Component c in Engine.ActiveComponents(type)) return c;
            return null;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Clone(original, t => t.SetParent(parent, false));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            return Clone(original, t =>
            {
                t.SetParent(parent, false);
                t.position = position;
                t.rotation = rotation;
            });
        }

        private static GameObject GameObjectOf(Object o)
        {
            return o as GameObject ?? ((Component)o).gameObject;
        }

        /// <summary>
        /// Copies the original's GameObject tree (or the asset), places the copy, then wakes it: Awake and
        /// OnEnable run once the whole copy is placed and its references point inside it.
        /// </summary>
        private static Object Clone(Object original, Action<Transform> place)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var asset = (Object)Engine.CreateRaw(original.GetType());
                CopyFields(original, asset, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
                asset.name = original.name + "(Clone)";
                if (asset is ScriptableObject so) ScriptableObject.Wake(so);
                return asset;
            }

            GameObject root = GameObjectOf(original);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(root, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
            }
            copy.name = root.name + "(Clone)";
            place(copy.transform);
            Engine.RefreshTree(copy);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var transform = (Transform)Engine.CreateRaw(source.transform.GetType());
            transform.CopyLocal(source.transform);
            var copy = new GameObject(source.name, transform);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Engine.CreateRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).enabledField = b.enabled;
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParentRaw(transform);
            }
            return copy;
        }

        /// <summary>
        /// The project's types copy as Unity serializes them: public or [SerializeField] fields of
        /// serializable types. The stand-ins' own types copy their fields (their state stands in for the
        /// engine's native data) except [NonSerialized] ones, delegates and plain runtime objects.
        /// </summary>
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); !Engine.IsEngineBase(t); t = t.BaseType)
            {
                bool all = IsStandIn(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (all ? !IsStandInState(f.FieldType) : !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null reference stays null in the copy here; Unity's serializer gives a null
                // field of a [Serializable] class a new, empty instance in the clone.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                case Delegate _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map, depth));
                    return newList;
                case IDictionary dictionary:
                    var newDictionary = (IDictionary)Activator.CreateInstance(dictionary.GetType());
                    foreach (DictionaryEntry e in dictionary) newDictionary[e.Key] = e.Value;
                    return newDictionary;
            }
            Type type = value.GetType();
            // Past ten nested levels, the copy shares the original's object here; Unity's
            // serializer stops at its depth limit of 10 and does not share the object.
            if (type.IsValueType || !IsPlainSerializable(type) || depth >= 10) return value;
            object copy = Engine.CreateRaw(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }

        private static bool IsStandIn(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        private static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        /// <summary>A stand-in's field copies unless it holds delegates or a plain runtime object that is not
        /// [Serializable]: those keep what the copy's constructor made.</summary>
        private static bool IsStandInState(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            return !t.IsClass || t == typeof(string) || t == typeof(object) || t.IsArray || typeof(Object).IsAssignableFrom(t)
                || typeof(IList).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t) || IsPlainSerializable(t);
        }

        /// <summary>What Unity's serializer keeps: primitives, enums, strings, structs, engine objects,
        /// [Serializable] classes, and arrays or Lists of those.</summary>
        private static bool IsSerializable(Type t)
        {
            // Arrays and Lists nest here, so fields such as int[][] or List<List<int>> copy;
            // Unity's serializer does not keep nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            // Every struct counts as serializable here; Unity keeps a project's own struct only
            // when it is marked [Serializable].
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainSerializable(t);
        }
    }
}
