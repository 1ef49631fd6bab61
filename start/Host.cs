using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using Utility.Attribute;

/// <summary>
/// The host's part (the start and the tests): what the Unity editor and a saved scene or prefab
/// would give the game's objects, since no scene or prefab file is written.
/// </summary>
public static class Host
{
    private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Starts play on a fresh engine whose persistent data lives in the given folder (or the default one).
    /// </summary>
    public static void Begin(string dataFolder = null)
    {
        if (dataFolder != null)
        {
            Engine.PersistentDataPath = dataFolder;
        }
        Engine.Reset();
    }

    /// <summary>
    /// The game's InputActionAsset, from its JSON under src/Resources.
    /// </summary>
    public static InputActionAsset GameInput()
    {
        return InputActionAsset.FromJson(File.ReadAllText(Path.Combine(Resources.RootFolder, "Input", "GameInput.inputactions.json")));
    }

    /// <summary>
    /// An object as a saved scene holds it: made inactive, set up, its [GetComponent] fields
    /// filled, OnValidate run and its [StartDisabled] components disabled; then activated, so
    /// Awake and OnEnable run as when the scene loads.
    /// </summary>
    public static GameObject Build(string name, Action<GameObject> setup, Transform parent = null, bool active = true)
    {
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        if (parent != null)
        {
            gameObject.transform.SetParent(parent, false);
        }
        setup?.Invoke(gameObject);
        Prepare(gameObject);
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// A prefab asset: kept outside the scenes until Object.Instantiate clones it.
    /// </summary>
    public static GameObject Prefab(string name, Action<GameObject> setup)
    {
        GameObject prefab = Engine.CreatePrefab(name);
        setup?.Invoke(prefab);
        Prepare(prefab);
        return prefab;
    }

    /// <summary>
    /// A child object of an object being built, with the given components.
    /// </summary>
    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        foreach (Type type in components)
        {
            child.AddComponent(type);
        }
        return child;
    }

    /// <summary>
    /// The editor's part before a scene or prefab is saved.
    /// </summary>
    public static void Prepare(GameObject root)
    {
        GetComponentAttribute.Fill(root);
        Engine.Validate(root);
        foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (behaviour.GetType().IsDefined(typeof(StartDisabledAttribute), true))
            {
                behaviour.enabled = false;
            }
        }
    }

    /// <summary>
    /// Adds a component and sets its serialized fields, given as name and value pairs.
    /// </summary>
    public static T Add<T>(GameObject gameObject, params (string field, object value)[] fields) where T : Component
    {
        T component = gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
        foreach ((string field, object value) in fields)
        {
            Set(component, field, value);
        }
        return component;
    }

    /// <summary>
    /// Sets a field (serialized, private or inherited) as the inspector would.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        Field(target.GetType(), field).SetValue(target, value);
    }

    public static T Get<T>(object target, string field)
    {
        return (T)Field(target.GetType(), field).GetValue(target);
    }

    /// <summary>
    /// Plays frames until the condition holds; false when it never does.
    /// </summary>
    public static bool StepUntil(Func<bool> condition, int maxFrames = 1200)
    {
        for (int i = 0; i < maxFrames && !condition(); i++)
        {
            Engine.Step();
        }
        return condition();
    }

    private static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, FieldFlags | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return field;
            }
        }
        throw new MissingFieldException(type.Name, name);
    }
}
