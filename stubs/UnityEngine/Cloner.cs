/*
 * Stand-in for Unity's serialization as Instantiate and AddComponent use it: which fields are
 * serialized, the defaults Unity gives unset serialized fields (empty strings, lists and arrays,
 * new serializable objects), and the deep copy of a hierarchy with references inside it pointing
 * at the copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The serialized fields of a type: public or [SerializeField], not delegates.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (!cache.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Auto-property backing fields are skipped even when marked [field:
                        // SerializeField], which Unity does serialize.
                        if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.Name.Contains("k__BackingField"))
                        {
                            continue;
                        }
                        // Public fields are taken whatever their type, so a public field Unity
                        // cannot serialize, such as a Dictionary, is still copied by Instantiate
                        // here, where Unity leaves the copy with what its constructor set.
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == engine)
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = cache[type] = list.ToArray();
            }
            return fields;
        }

        /// <summary>Gives unset serialized fields of the game's own types Unity's defaults.</summary>
        internal static void InitDefaults(object target)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (f.DeclaringType.Assembly != engine && f.GetValue(target) == null)
                {
                    object value = DefaultFor(f.FieldType);
                    if (value != null)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        static object DefaultFor(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (Serializable(type))
            {
                return Activator.CreateInstance(type, true);
            }
            return null;
        }

        static bool Serializable(Type type)
        {
            return type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type)
                && (type.IsSerializable || typeof(UnityEventBase).IsAssignableFrom(type))
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        internal static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (var f in Fields(source.GetType()))
            {
                if (f.DeclaringType == typeof(Transform) || f.DeclaringType == typeof(RectTransform))
                {
                    continue;
                }
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
        }

        internal static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    // A null string, array, list or serializable-class field stays null in the
                    // copy, where Unity's copy would hold an empty or new value.
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case UnityEventBase e:
                    return e.CopyFor(map);
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return copy;
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                return value;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var newList = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    newList.Add(CopyValue(item, map));
                }
                return newList;
            }
            if (Serializable(type))
            {
                object clone = Activator.CreateInstance(type, true);
                CopyFields(value, clone, map);
                return clone;
            }
            return value;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            Engine.buildDepth++;
            try
            {
                copy = CloneTree(source, null, map);
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        Serialization.CopyFields(c, pair.Value, map);
                    }
                }
                copy.name = source.name + "(Clone)";
                if (parent != null)
                {
                    copy.transform.SetParent(parent, false);
                }
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                }
                if (rotation.HasValue)
                {
                    copy.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                Engine.buildDepth--;
            }
            Engine.Refresh(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.SetActiveQuiet(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            Transform from = source.transform, to = go.transform;
            to.localPos = from.localPos;
            to.localRot = from.localRot;
            to.scale = from.scale;
            ((RectTransform)to).size = ((RectTransform)from).size;
            if (parent != null)
            {
                to.parentTransform = parent;
                parent.children.Add(to);
            }
            foreach (var component in source.components)
            {
                if (component is Transform || component.destroyed)
                {
                    continue;
                }
                var c = (Component)Activator.CreateInstance(component.GetType(), true);
                c.Attach(go);
                map[component] = c;
                Engine.Added(c);
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, to, map);
            }
            return go;
        }
    }
}
