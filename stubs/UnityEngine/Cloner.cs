// Stand-in for Unity's Instantiate copying: clones a hierarchy, copies serialized fields, remaps inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly object Skip = new object();

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject cloneRoot = CloneObject(srcRoot, null, map, pairs);
            cloneRoot.name = srcRoot.name + "(Clone)";
            foreach ((Component src, Component dst) in pairs)
            {
                CopyFields(src.GetType(), src, dst, map, 0);
            }
            Transform rt = cloneRoot.transform;
            rt.localPosition = position ?? srcRoot.transform.position;
            rt.localRotation = rotation ?? srcRoot.transform.rotation;
            rt.localScale = srcRoot.transform.localScale;
            Engine.ActivateNew(cloneRoot);
            return (Object)map[original];
        }

        private static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject dst = new GameObject(src.name);
            dst.SetActiveSilently(src.activeSelf);
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            if (parent != null)
            {
                parent.AttachChildUnchecked(dst.transform);
            }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.children)
            {
                CloneObject(child.gameObject, dst.transform, map, pairs);
            }
            return dst;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        private static void CopyFields(Type type, object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f))
                    {
                        continue;
                    }
                    object value = Copy(f.GetValue(src), f.FieldType, map, depth);
                    if (!ReferenceEquals(value, Skip))
                    {
                        f.SetValue(dst, value);
                    }
                }
            }
        }

        /// <summary>
        /// Only arrays of rank 1 and List&lt;T&gt; are copied deeply, to depth 10. Any other class
        /// value, such as a [Serializable] class that Unity would copy, gives Skip. The clone then
        /// keeps the value its constructor set, and inside an array or list it becomes null.
        /// </summary>
        private static object Copy(object value, Type declared, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out object mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            // Structs are returned as a boxed copy, not walked field by field. Reference fields
            // inside a struct still point at the original's objects, where Unity would remap them.
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
            {
                return value;
            }
            if (depth >= 10)
            {
                return Skip;
            }
            if (value is Array array)
            {
                Type elementType = type.GetElementType();
                if (array.Rank != 1)
                {
                    return Skip;
                }
                Array copy = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item = Copy(array.GetValue(i), elementType, map, depth + 1);
                    copy.SetValue(ReferenceEquals(item, Skip) ? null : item, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = type.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object c = Copy(item, elementType, map, depth + 1);
                    copy.Add(ReferenceEquals(c, Skip) ? null : c);
                }
                return copy;
            }
            return Skip;
        }
    }
}
