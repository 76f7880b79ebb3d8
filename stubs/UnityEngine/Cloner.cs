// Stand-in for Unity's Instantiate: a deep copy of the object tree with its components. As Unity
// does, it copies the serialized fields (public or [SerializeField], of serializable types) and
// points references inside the copied tree at the copy; other fields keep their initial values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Instantiate(Object original)
        {
            // An original that is neither a GameObject nor a Component, such as a ScriptableObject
            // or a Material, fails this cast with an InvalidCastException, whereas Unity's
            // Instantiate copies it.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = cloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopySerializedFields(pair.Key, pair.Value, map);
                }
            }
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = source.transform.position;
            clone.transform.localRotation = source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Value is Component c)
                {
                    EngineLoop.Adopt(c);
                }
            }
            if (clone.activeInHierarchy)
            {
                EngineLoop.ActivationChanged(clone, true);
            }
            return map[original];
        }

        static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform);
            go.tag = source.tag;
            go.activeSelfFlag = source.activeSelfFlag;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform sourceRect)
            {
                RectTransform rect = (RectTransform)go.transform;
                rect.anchoredPosition = sourceRect.anchoredPosition;
                rect.anchorMin = sourceRect.anchorMin;
                rect.anchorMax = sourceRect.anchorMax;
                rect.sizeDelta = sourceRect.sizeDelta;
            }
            foreach (Component c in source.LiveComponents())
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour behaviour)
                {
                    ((Behaviour)copy).enabledFlag = behaviour.enabledFlag;
                }
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children.ToList())
            {
                GameObject childCopy = cloneTree(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// <summary>
        /// Copies the fields that Unity serializes, from the most derived type down to the
        /// engine's own base classes.
        /// </summary>
        internal static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object) && !isEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(target, cloneValue(field.GetValue(source), map));
                    }
                }
            }
        }

        static bool isEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
            {
                return false;
            }
            if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
            {
                return false;
            }
            return IsSerializableType(field.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                // Jagged arrays pass this test, as lists of lists do below, whereas Unity's
                // serializer skips such nested containers.
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            return t.GetCustomAttribute<SerializableAttribute>() != null;
        }

        static object cloneValue(object value, Dictionary<Object, Object> map)
        {
            // Null stays null here, also in a field of a [Serializable] class, whereas Unity's
            // serializer fills such a field with a new instance in the copy.
            if (value == null)
            {
                return null;
            }
            if (value is Object unityObject)
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
            }
            Type t = value.GetType();
            // A struct comes back as one whole copy, so its unserialized fields are kept and any
            // references inside it to the copied tree are not remapped, unlike Unity.
            if (t.IsValueType || t == typeof(string))
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(cloneValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(cloneValue(item, map));
                }
                return copy;
            }
            object instance = Activator.CreateInstance(t, true);
            CopySerializedFields(value, instance, map);
            return instance;
        }
    }
}
