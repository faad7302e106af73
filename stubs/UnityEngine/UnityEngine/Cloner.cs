// Stand-in for Unity's serialization as Instantiate uses it: copies the serialized fields (public or
// [SerializeField], of serializable types) and remaps references into the copied hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object Skip = new object();

        /// <summary>
        /// Built inactive, placed under parent, then given the original's active state, so Awake and
        /// OnEnable run once the copy is whole.
        /// </summary>
        public static Object Clone(Object original, Transform parent)
        {
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(src, null, map);
            copy.name = src.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.transform.SetParent(parent, false);
            copy.SetActive(src.activeSelf);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { active = false };
            go.transform.SetParent(parent, false);
            go.active = parent != null && src.activeSelf;
            map[src] = go;
            foreach (var c in src.components)
            {
                map[c] = go.Add(c.GetType());
            }
            var t = go.transform;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            foreach (var child in src.transform.children)
            {
                CopyTree(child.gameObject, t, map);
            }
            return go;
        }

        internal static bool Serialized(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized
            && !typeof(Delegate).IsAssignableFrom(f.FieldType);

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var type = src.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(Fields))
                {
                    object v = Serialized(f) ? Copy(f.GetValue(src), map) : Skip;
                    if (v != Skip)
                    {
                        f.SetValue(dst, v);
                    }
                }
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null:
                case string _:
                    return v;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case UnityEventBase e:
                    var ev = (UnityEventBase)Activator.CreateInstance(e.GetType());
                    foreach (var d in e.persistent)
                    {
                        ev.persistent.Add(d.Target is Object t && map.TryGetValue(t, out var to)
                            ? Delegate.CreateDelegate(d.GetType(), to, d.Method) : d);
                    }
                    return ev;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(Copy(a.GetValue(i), map), i);
                    }
                    return array;
            }
            var type = v.GetType();
            // A struct is returned as it is, so any list or object inside it stays shared with the
            // original, unlike Unity's serialization, which copies a serializable struct's fields
            // one by one.
            if (type.IsValueType)
            {
                return v;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                {
                    list.Add(Copy(item, map));
                }
                return list;
            }
            if (!type.IsSerializable || type.IsGenericType || type.Assembly == typeof(string).Assembly)
            {
                return Skip;
            }
            var copy = FormatterServices.GetUninitializedObject(type);
            CopyFields(v, copy, map);
            return copy;
        }

        /// <summary>
        /// Serialized strings, arrays, lists and UnityEvents left null are made empty, as Unity's
        /// deserialization does.
        /// </summary>
        internal static void FillDefaults(object o)
        {
            for (var type = o.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(Fields))
                {
                    var t = f.FieldType;
                    // A null field of a custom serializable class stays null here, while Unity's
                    // deserialization gives such a field a new instance.
                    if (!Serialized(f) || f.GetValue(o) != null)
                    {
                        continue;
                    }
                    if (t == typeof(string))
                    {
                        f.SetValue(o, "");
                    }
                    else if (t.IsArray)
                    {
                        f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                    }
                    else if (typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract
                        || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(o, Activator.CreateInstance(t));
                    }
                }
            }
        }
    }
}
