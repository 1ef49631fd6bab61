// Stand-in for the Unity engine: ScriptableObject (CreateInstance with Awake/OnEnable) and TextAsset.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool awoken;
        internal bool enableSent;

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = CreateRaw(type);
            if (instance != null)
            {
                Engine.AwakeScriptable(instance);
            }
            return instance;
        }

        /// <summary>Creates the instance (field initializers and constructor run) without Awake/OnEnable.</summary>
        internal static ScriptableObject CreateRaw(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("ScriptableObject.CreateInstance: cannot create an instance of " + type);
                return null;
            }
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.FillDefaults(instance);
            Engine.RegisterScriptable(instance);
            return instance;
        }
    }

    /// <summary>
    /// Unlike Unity's TextAsset, which has text and bytes properties, this stub exposes its content
    /// only through ToString.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly string textValue;
        private readonly byte[] bytesValue;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            textValue = text ?? "";
            bytesValue = System.Text.Encoding.UTF8.GetBytes(textValue);
        }

        internal TextAsset(byte[] bytes)
        {
            bytesValue = bytes;
            textValue = System.Text.Encoding.UTF8.GetString(bytes);
        }

        public override string ToString() => textValue;
    }
}
