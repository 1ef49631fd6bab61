// Stand-in for the Unity engine: which fields Unity serializes (public or [SerializeField], of serializable types), shared by Instantiate and JsonUtility.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        /// <summary>Types defined by the stand-ins: their state is engine state, so all their fields count as serialized.</summary>
        public static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

        private static bool IsEngineBase(Type t) =>
            t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) ||
            t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) ||
            t == typeof(GameObject);

        private static bool IsFramework(Type t)
        {
            string name = t.Assembly.GetName().Name ?? "";
            return t.Assembly == typeof(object).Assembly || name.StartsWith("System", StringComparison.Ordinal) ||
                   name.StartsWith("Microsoft", StringComparison.Ordinal) || name == "netstandard";
        }

        /// <summary>The serialized fields of a type, base type fields first.</summary>
        public static FieldInfo[] Fields(Type type)
        {
            return fieldCache.GetOrAdd(type, t =>
            {
                var chain = new List<Type>();
                for (Type k = t; k != null && !IsEngineBase(k); k = k.BaseType)
                {
                    chain.Add(k);
                }
                chain.Reverse();
                var result = new List<FieldInfo>();
                foreach (Type k in chain)
                {
                    foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            continue;
                        }
                        bool declared = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(SerializeReference), false);
                        if (!declared && !IsStandIn(k))
                        {
                            continue;
                        }
                        // [SerializeReference] keeps polymorphic values (abstract or interface element types).
                        if (IsSerializableType(f.FieldType) || f.IsDefined(typeof(SerializeReference), false) && !f.FieldType.IsValueType)
                        {
                            result.Add(f);
                        }
                    }
                }
                return result.ToArray();
            });
        }

        public static bool IsListType(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        public static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        public static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive)
            {
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            }
            if (t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                return t.GetArrayRank() == 1 && !e.IsArray && !IsListType(e) && IsSerializableType(e);
            }
            if (IsListType(t))
            {
                Type e = t.GetGenericArguments()[0];
                return !e.IsArray && !IsListType(e) && IsSerializableType(e);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer || t.ContainsGenericParameters || IsFramework(t))
            {
                return false;
            }
            return IsStandIn(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>
        /// As Unity's serializer does, a game type's serialized field of a string, array, list or
        /// [Serializable] class is never null: null ones get an empty value (nested up to Unity's depth limit).
        /// </summary>
        public static void FillDefaults(object target, int depth = 0)
        {
            if (target == null || depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                // Fields marked [SerializeReference] are filled in as well, unlike Unity, which
                // lets such fields stay null.
                if (IsStandIn(f.DeclaringType) || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType)
                {
                    continue;
                }
                if (t == typeof(string))
                {
                    f.SetValue(target, "");
                }
                else if (t.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                }
                else
                {
                    object value = CreateInstance(t);
                    f.SetValue(target, value);
                    if (!IsListType(t))
                    {
                        FillDefaults(value, depth + 1);
                    }
                }
            }
        }

        public static object CreateInstance(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
