// Stand-in for the Unity engine: Instantiate, cloning a hierarchy (new objects, serialized fields copied, references into the hierarchy remapped) and other objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            switch (original)
            {
                case GameObject go:
                    return CloneHierarchy(go, parent, worldPositionStays, hasPose, position, rotation, map);
                case Component c:
                    CloneHierarchy(c.gameObject, parent, worldPositionStays, hasPose, position, rotation, map);
                    return (Object)map[c];
                case ScriptableObject so:
                    return CloneScriptable(so, map);
                default:
                    return CloneOther(original);
            }
        }

        private static GameObject CloneHierarchy(GameObject original, Transform parent, bool worldPositionStays, bool hasPose,
            Vector3 position, Quaternion rotation, Dictionary<object, object> map)
        {
            var pairs = new List<(Component source, Component copy)>();
            GameObject clone = Shell(original, map, pairs);
            clone.name = original.name + "(Clone)";
            foreach ((Component source, Component copy) in pairs)
            {
                if (source is Behaviour b)
                {
                    ((Behaviour)copy).SetEnabledRaw(b.enabled);
                }
                CopyFields(source, copy, source.GetType(), map);
            }

            Transform t = clone.transformComponent;
            Transform o = original.transformComponent;
            if (parent != null)
            {
                t.SetParentRaw(parent);
            }
            else
            {
                Engine.PlaceRoot(clone, Engine.TargetScene());
            }
            if (hasPose)
            {
                t.rotation = rotation;
                t.position = position;
            }
            else if (parent == null || worldPositionStays)
            {
                t.rotation = o.rotation;
                t.position = o.position;
            }
            Engine.SyncTree(clone);
            return clone;
        }

        private static GameObject Shell(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name, false, source.transformComponent.GetType());
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.isStatic = source.isStatic;
            copy.hideFlags = source.hideFlags;
            copy.SetActiveRaw(source.activeSelf);
            copy.transformComponent.CopyFrom(source.transformComponent);
            map[source] = copy;
            map[source.transformComponent] = copy.transformComponent;
            foreach (Component c in source.components.ToArray())
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component nc = copy.AddComponentRaw(c.GetType());
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (Transform child in source.transformComponent.children.ToArray())
            {
                if (child.destroyed)
                {
                    continue;
                }
                GameObject childCopy = Shell(child.gameObject, map, pairs);
                childCopy.transformComponent.parentTransform = copy.transformComponent;
                copy.transformComponent.children.Add(childCopy.transformComponent);
            }
            return copy;
        }

        private static ScriptableObject CloneScriptable(ScriptableObject original, Dictionary<object, object> map)
        {
            ScriptableObject copy = ScriptableObject.CreateRaw(original.GetType());
            map[original] = copy;
            CopyFields(original, copy, original.GetType(), map);
            copy.name = original.name + "(Clone)";
            Engine.AwakeScriptable(copy);
            return copy;
        }

        /// <summary>
        /// Unity duplicates the whole data of such an object; this MemberwiseClone copies only the
        /// top level, so reference-type fields other than arrays and System.Collections.Generic
        /// collections stay shared with the original.
        /// </summary>
        private static Object CloneOther(Object original)
        {
            MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            var copy = (Object)memberwise.Invoke(original, null);
            copy.AssignNewInstanceId();
            copy.destroyed = false;
            copy.destroying = false;
            for (Type k = original.GetType(); k != null && k != typeof(Object); k = k.BaseType)
            {
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(copy);
                    if (value is Array array)
                    {
                        // Array.Clone is shallow, so the new array still holds the same element
                        // objects.
                        f.SetValue(copy, array.Clone());
                    }
                    else if (value != null && value.GetType().IsGenericType && value is IEnumerable &&
                             value.GetType().Namespace == "System.Collections.Generic")
                    {
                        // If the collection type has no constructor taking the old collection, the
                        // exception is swallowed and the field keeps sharing the original's
                        // collection.
                        try
                        {
                            f.SetValue(copy, Activator.CreateInstance(value.GetType(), value));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>Copies the serialized fields of source into target, deep-copying values and remapping references through map.</summary>
        internal static void CopyFields(object source, object target, Type type, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields.Fields(type))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (SerializedFields.IsListType(t))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (t.IsValueType)
            {
                CopyFields(value, value, t, map);
                return value;
            }
            // A plain object reached twice maps to one copy, so shared references and cycles are
            // kept; Unity's by-value serialization gives each field its own copy unless it is
            // marked SerializeReference.
            if (map.TryGetValue(value, out object existing))
            {
                return existing;
            }
            object instance = SerializedFields.CreateInstance(t);
            map[value] = instance;
            CopyFields(value, instance, t, map);
            return instance;
        }
    }
}
