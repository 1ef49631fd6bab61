// Stand-in for the Unity engine: finds the messages (Awake, Update, ...) a script declares, by name and by reflection, and calls them.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<Type, Messages> cache = new ConcurrentDictionary<Type, Messages>();

        public MethodInfo Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnDestroy, OnValidate, OnApplicationQuit;
        public int ExecutionOrder;

        public static Messages For(Type type)
        {
            return cache.GetOrAdd(type, t => new Messages
            {
                Awake = Find(t, "Awake"),
                OnEnable = Find(t, "OnEnable"),
                OnDisable = Find(t, "OnDisable"),
                Start = Find(t, "Start"),
                FixedUpdate = Find(t, "FixedUpdate"),
                Update = Find(t, "Update"),
                LateUpdate = Find(t, "LateUpdate"),
                OnDestroy = Find(t, "OnDestroy"),
                OnValidate = Find(t, "OnValidate"),
                OnApplicationQuit = Find(t, "OnApplicationQuit"),
                ExecutionOrder = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0
            });
        }

        private static bool IsEngineBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) ||
            t == typeof(ScriptableObject) || t == typeof(object);

        /// <summary>The parameterless instance method of that name, most derived first, private included.</summary>
        public static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (m != null && !m.IsGenericMethodDefinition)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>A method of that name taking no argument or one argument that fits the value.</summary>
        public static MethodInfo FindMethod(Type type, string name, object value)
        {
            return methodCache.GetOrAdd((type, name, value?.GetType()), key => FindMethodUncached(type, name, value));
        }

        private static readonly ConcurrentDictionary<(Type, string, Type), MethodInfo> methodCache =
            new ConcurrentDictionary<(Type, string, Type), MethodInfo>();

        private static MethodInfo FindMethodUncached(Type type, string name, object value)
        {
            MethodInfo fallback = null;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        return m;
                    }
                    if (ps.Length == 0 && fallback == null)
                    {
                        fallback = m;
                    }
                }
                if (fallback != null)
                {
                    return fallback;
                }
            }
            return fallback;
        }

        /// <summary>Calls a message; an exception is logged as Unity does, and the loop goes on.</summary>
        public static object Call(MethodInfo method, object target, object[] args = null)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as Object);
                return null;
            }
        }

        /// <summary>Calls methodName on every component of the object that declares it (SendMessage).</summary>
        public static bool Send(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed)
                {
                    continue;
                }
                MethodInfo m = FindMethod(c.GetType(), methodName, value);
                if (m == null)
                {
                    continue;
                }
                received = true;
                object result = Call(m, c, m.GetParameters().Length == 1 ? new[] { value } : null);
                if (result is IEnumerator routine && c is MonoBehaviour mb && go.activeInHierarchy)
                {
                    mb.StartCoroutine(routine);
                }
            }
            return received;
        }
    }
}
