// Stand-in for the engine's serializer (the engine is not rebuilt here): default values of script fields on
// AddComponent, and the field copy of Instantiate with references remapped into the cloned hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> all = new Dictionary<Type, FieldInfo[]>();

        static bool IsCoreBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        static FieldInfo[] Fields(Type type, bool serializedOnly)
        {
            Dictionary<Type, FieldInfo[]> cache = serializedOnly ? serialized : all;
            FieldInfo[] result;
            if (cache.TryGetValue(type, out result))
            {
                return result;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; !IsCoreBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!serializedOnly || IsSerialized(f))
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            cache[type] = result;
            return result;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            }
            if (IsList(t))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.Namespace == "UnityEngine")
            {
                return t.IsValueType;
            }
            return IsCustom(t);
        }

        // A [Serializable] class or struct of the game (not an engine object, not a BCL type).
        static bool IsCustom(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && !t.IsAbstract && !t.IsGenericType
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System") && t.Namespace != "UnityEngine";
        }

        static object Create(Type t)
        {
            return t.GetConstructor(Declared, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // Null serialized arrays, lists and strings become empty; [Serializable] classes get an instance.
        internal static void SetDefaults(object target, int depth = 0)
        {
            foreach (FieldInfo f in Fields(target.GetType(), true))
            {
                if (f.GetValue(target) != null)
                {
                    continue;
                }
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string))
                {
                    value = "";
                }
                else if (t.IsArray)
                {
                    value = Array.CreateInstance(t.GetElementType(), 0);
                }
                else if (IsList(t))
                {
                    value = Activator.CreateInstance(t);
                }
                else if (IsCustom(t) && !t.IsValueType && depth < 7)
                {
                    value = Create(t);
                    SetDefaults(value, depth + 1);
                }
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }

        internal static T Clone<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root = CloneTree(source, null, map, sources);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            foreach (Component from in sources)
            {
                Component to = (Component)map[from];
                bool script = from is MonoBehaviour;
                foreach (FieldInfo f in Fields(from.GetType(), script))
                {
                    f.SetValue(to, Remap(f.GetValue(from), map, 0));
                }
                if (from is Behaviour b)
                {
                    ((Behaviour)to).enabledField = b.enabledField;
                }
            }
            Engine.RefreshTree(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject go = new GameObject(source.name);
            go.activeSelfField = source.activeSelfField;
            go.layer = source.layer;
            go.tag = source.tag;
            Transform from = source.transform;
            Transform to = go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (parent != null)
            {
                to.parentField = parent;
                parent.children.Add(to);
            }
            map[source] = go;
            map[from] = to;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in from.children)
            {
                CloneTree(child.gameObject, to, map, sources);
            }
            return go;
        }

        static object Remap(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                object copy;
                return map.TryGetValue(o, out copy) ? copy : o;
            }
            Type t = value.GetType();
            if (value is Array array)
            {
                Type element = t.GetElementType();
                if (element.IsValueType && !IsCustom(element))
                {
                    return array.Clone();
                }
                Array result = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(Remap(array.GetValue(i), map, depth), i);
                }
                return result;
            }
            if (IsList(t))
            {
                IList result = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    result.Add(Remap(item, map, depth));
                }
                return result;
            }
            if (value is IDictionary dictionary && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary result = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dictionary)
                {
                    result[Remap(e.Key, map, depth)] = Remap(e.Value, map, depth);
                }
                return result;
            }
            if (IsCustom(t) && depth < 7)
            {
                object copy = t.IsValueType ? value : Create(t);
                foreach (FieldInfo f in Fields(t, true))
                {
                    f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
                }
                return copy;
            }
            return value;
        }
    }
}
