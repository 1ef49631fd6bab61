using System;
using System.Reflection;
using UnityEngine;

namespace Utility.Attribute
{
    /// <summary>
    /// Marks a component field (or array of components) to be filled from the object's own
    /// components, its parents or its children. The editor fills the marked fields before a
    /// prefab or scene is saved; Fill does the same for objects built in code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class GetComponentAttribute : PropertyAttribute
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public SearchMode Mode { get; }

        public GetComponentAttribute(SearchMode mode = SearchMode.Self)
        {
            Mode = mode;
        }

        /// <summary>
        /// Fills the marked fields of every component on the object and its children, inactive
        /// ones included.
        /// </summary>
        public static void Fill(GameObject gameObject)
        {
            foreach (Component component in gameObject.GetComponentsInChildren<Component>(true))
            {
                Fill(component);
            }
        }

        /// <summary>
        /// Fills the component's marked fields, its base classes' included, that are still empty.
        /// Parent and Children searches start at the object itself, as GetComponentInParent and
        /// GetComponentInChildren do.
        /// </summary>
        public static void Fill(Component component)
        {
            if (!component)
            {
                return;
            }

            for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(FieldFlags))
                {
                    var attribute = field.GetCustomAttribute<GetComponentAttribute>();
                    if (attribute == null || !IsEmpty(field.GetValue(component)))
                    {
                        continue;
                    }

                    object value = field.FieldType.IsArray
                        ? FindAll(component, field.FieldType.GetElementType(), attribute.Mode)
                        : FindOne(component, field.FieldType, attribute.Mode);

                    if (value != null)
                    {
                        field.SetValue(component, value);
                    }
                }
            }
        }

        private static bool IsEmpty(object value)
        {
            switch (value)
            {
                case null:
                    return true;
                case Array array:
                    return array.Length == 0;
                case UnityEngine.Object unityObject:
                    // Unity's == also counts destroyed objects as null.
                    return unityObject == null;
                default:
                    return false;
            }
        }

        private static object FindOne(Component component, Type type, SearchMode mode)
        {
            Component found = mode switch
            {
                SearchMode.Parent => component.GetComponentInParent(type, true),
                SearchMode.Children => component.GetComponentInChildren(type, true),
                _ => component.GetComponent(type)
            };

            return found ? found : null;
        }

        private static Array FindAll(Component component, Type elementType, SearchMode mode)
        {
            Component[] found = mode switch
            {
                SearchMode.Parent => component.GetComponentsInParent(elementType, true),
                SearchMode.Children => component.GetComponentsInChildren(elementType, true),
                _ => component.GetComponents(elementType)
            };

            Array typed = Array.CreateInstance(elementType, found.Length);
            Array.Copy(found, typed, found.Length);
            return typed;
        }
    }
}
