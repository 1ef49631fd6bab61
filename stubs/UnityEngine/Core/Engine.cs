// Stand-in for the Unity engine: Engine, the stand-in-only player loop (Step/Run/Reset/Validate) and the registry of live objects and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        private static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
        private static long componentCounter;
        private static bool componentsDirty;
        private static bool gameObjectsDirty;
        private static Component[] sortedComponents = Array.Empty<Component>();
        private static string persistentDataPath;
        private static int bootStage;
        private static SceneData prefabStore;

        /// <summary>While above zero, new components get no Awake/OnEnable (a scene being populated).</summary>
        internal static int SuspendAwake;

        /// <summary>Raised by Reset so that other stand-in areas clear their statics.</summary>
        internal static event Action ResetHooks;

        // ---------------- Public stand-in API ----------------

        /// <summary>The folder behind Application.persistentDataPath; setting it creates it.</summary>
        public static string PersistentDataPath
        {
            get
            {
                if (persistentDataPath == null)
                {
                    string entry = Assembly.GetEntryAssembly()?.GetName().Name ?? "Game";
                    // The default folder is under the system temp path and named after the entry
                    // assembly, unlike Unity, which uses a per-platform folder named from the
                    // company and product.
                    PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", entry);
                }
                return persistentDataPath;
            }
            set
            {
                Directory.CreateDirectory(value);
                persistentDataPath = value;
                PlayerPrefs.Reset();
            }
        }

        /// <summary>Tells what a scene holds: LoadSceneAsync(sceneName) calls populate with the new scene as the target of new GameObjects.</summary>
        public static void RegisterScene(string sceneName, Action<Scene> populate) => SceneManager.Register(sceneName, populate);

        /// <summary>
        /// Stand-in only: an empty GameObject kept outside every scene, as a prefab asset is: its components get no
        /// messages and Find does not see it; Instantiate makes live clones of it. Build its children under it
        /// (create, then SetParent) and set its components' serialized fields before instantiating.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            prefabStore ??= new SceneData { handle = -1, name = "Prefabs", isLoaded = false };
            var go = new GameObject(name, false, typeof(Transform));
            PlaceRoot(go, prefabStore);
            return go;
        }

        /// <summary>Plays frames.</summary>
        public static void Run(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++)
            {
                Step(deltaTime);
            }
        }

        /// <summary>Plays one frame: Time, scene loads, Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end of frame, destroys.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            if (bootStage == 0)
            {
                RunInitializeMethods(false);
            }

            Time.frameCountValue++;
            Time.unscaledDeltaTimeValue = deltaTime;
            Time.unscaledTimeValue += deltaTime;
            // The real-time value also moves by the given step, so a stepped frame takes no clock
            // time; in Unity, real time follows the wall clock however long the frame takes.
            Time.realtimeValue += deltaTime;
            // deltaTime is not clamped here, unlike Unity, which limits it by
            // Time.maximumDeltaTime; so a 1 s step with a 0.02 s fixed step runs the loop below 50
            // times in one frame.
            Time.deltaTimeValue = deltaTime * Time.timeScale;
            Time.timeValue += Time.deltaTimeValue;

            SceneManager.ProcessPending();

            if (bootStage == 1)
            {
                RunInitializeMethods(true);
            }

            RunStarts();

            while (Time.fixedDeltaTime > 0f && Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue + 1e-6f)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    foreach (Component c in Snapshot())
                    {
                        if (c.messages.FixedUpdate != null && Runs(c))
                        {
                            Messages.Call(c.messages.FixedUpdate, c);
                        }
                    }
                    Physics.ProcessTriggers();
                    Coroutines.Run(Coroutines.Phase.FixedUpdate);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }

            RunStarts();

            foreach (Component c in Snapshot())
            {
                if (c.messages.Update != null && Runs(c))
                {
                    Messages.Call(c.messages.Update, c);
                }
            }

            Coroutines.Run(Coroutines.Phase.Update);
            Invokes.Run();

            foreach (Component c in Snapshot())
            {
                if (c.messages.LateUpdate != null && Runs(c))
                {
                    Messages.Call(c.messages.LateUpdate, c);
                }
            }

            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            ProcessDestroys();
        }

        /// <summary>Destroys every object (OnDisable/OnDestroy), empties the scenes and resets Time and the stand-in's statics.</summary>
        public static void Reset()
        {
            foreach (SceneData scene in SceneManager.AllScenes())
            {
                scene.roots.Clear();
            }
            prefabStore?.roots.Clear();
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transformComponent.parentTransform == null)
                {
                    go.sceneData = null;
                    DestroyNow(go);
                }
            }
            foreach (ScriptableObject so in scriptables.ToArray())
            {
                if (!Resources.IsAsset(so))
                {
                    DestroyNow(so);
                }
            }
            gameObjects.Clear();
            gameObjectsDirty = false;
            components.Clear();
            scriptables.RemoveAll(so => so.destroyed);
            pendingDestroys.Clear();
            sortedComponents = Array.Empty<Component>();
            componentsDirty = false;
            SuspendAwake = 0;
            Coroutines.Clear();
            Invokes.Clear();
            SceneManager.Reset();
            prefabStore = null;
            Time.Reset();
            Debug.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            ResetHooks?.Invoke();
            bootStage = 0;
            RunInitializeMethods(false);
        }

        /// <summary>The editor step: calls OnValidate on each component of the hierarchy, inactive ones included.</summary>
        public static void Validate(GameObject root)
        {
            // The editor validates outside play mode: Application.isPlaying is false meanwhile, and
            // the object being edited counts as active (the host keeps it inactive until its Awake).
            Validating = true;
            ValidatingRoot = root;
            foreach (GameObject go in Preorder(root).ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && c.messages?.OnValidate != null)
                    {
                        Messages.Call(c.messages.OnValidate, c);
                    }
                }
            }
            Validating = false;
            ValidatingRoot = null;
        }

        /// <summary>True during Validate (the editor step, outside play mode).</summary>
        internal static bool Validating { get; private set; }

        internal static GameObject ValidatingRoot { get; private set; }

        // ---------------- Registry ----------------

        internal static void RegisterGameObject(GameObject go) => gameObjects.Add(go);

        internal static void RegisterComponent(Component c)
        {
            c.creationIndex = componentCounter++;
            c.messages = Messages.For(c.GetType());
            components.Add(c);
            componentsDirty = true;
        }

        internal static void RegisterScriptable(ScriptableObject so) => scriptables.Add(so);

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            if (gameObjectsDirty)
            {
                gameObjects.RemoveAll(g => g.destroyed);
                gameObjectsDirty = false;
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && IsLoaded(go))
                {
                    yield return go;
                }
            }
        }

        private static bool IsLoaded(GameObject go)
        {
            SceneData scene = go.transformComponent.root.gameObject.sceneData;
            return scene != null && scene.isLoaded;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in LiveGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (ScriptableObject so in scriptables.ToArray())
                {
                    if (!so.destroyed && type.IsInstanceOfType(so))
                    {
                        yield return so;
                    }
                }
            }
        }

        internal static Object FindByInstanceId(int id)
        {
            foreach (GameObject go in gameObjects)
            {
                if (go.instanceId == id && !go.destroyed)
                {
                    return go;
                }
            }
            foreach (Component c in components)
            {
                if (c.instanceId == id && !c.destroyed)
                {
                    return c;
                }
            }
            return scriptables.FirstOrDefault(s => s.instanceId == id && !s.destroyed);
        }

        internal static IEnumerable<GameObject> Preorder(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transformComponent.children.ToArray())
            {
                foreach (GameObject go in Preorder(child.gameObject))
                {
                    yield return go;
                }
            }
        }

        internal static Type FindType(string fullName)
        {
            ScanAssemblies();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(fullName, false);
                if (t != null)
                {
                    return t;
                }
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t;
                try
                {
                    t = a.GetTypes().FirstOrDefault(x => x.Name == fullName);
                }
                catch (ReflectionTypeLoadException)
                {
                    continue;
                }
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        // ---------------- Scenes ----------------

        internal static SceneData TargetScene() => SceneManager.TargetScene();

        internal static void PlaceRoot(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            if (scene != null && !scene.roots.Contains(go))
            {
                scene.roots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go)
        {
            go.sceneData?.roots.Remove(go);
            go.sceneData = null;
        }

        // ---------------- Messages ----------------

        private static Component[] Snapshot()
        {
            if (componentsDirty)
            {
                components.RemoveAll(c => c.destroyed);
                // Within one execution order, components run in creation order here, while Unity
                // guarantees no order among them, so code that relies on this can behave
                // differently there.
                sortedComponents = components.OrderBy(c => c.messages.ExecutionOrder).ThenBy(c => c.creationIndex).ToArray();
                componentsDirty = false;
            }
            return sortedComponents;
        }

        private static bool Active(Component c) => !c.destroyed && c.gameObjectRef != null && !c.gameObjectRef.destroyed && c.EnabledSelf &&
                                                   c.gameObjectRef.activeInHierarchy && !IsPrefab(c.gameObjectRef);

        /// <summary>Whether the object lives in the prefab store (made by CreatePrefab): no messages run there.</summary>
        internal static bool IsPrefab(GameObject go) => prefabStore != null && ReferenceEquals(go.transformComponent.root.gameObject.sceneData, prefabStore);

        private static bool Runs(Component c) => c.started && Active(c);

        private static void RunStarts()
        {
            foreach (Component c in Snapshot())
            {
                if (!c.started && c.awoken && Active(c))
                {
                    c.started = true;
                    if (c.messages.Start != null)
                    {
                        object result = Messages.Call(c.messages.Start, c);
                        if (result is IEnumerator routine && c is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy)
                        {
                            Coroutines.Start(mb, routine, "Start");
                        }
                    }
                }
            }
        }

        /// <summary>Brings every component of the hierarchy in line with its active state: Awake once, OnEnable/OnDisable.</summary>
        internal static void SyncTree(GameObject root)
        {
            if (SuspendAwake > 0)
            {
                return;
            }
            foreach (GameObject go in Preorder(root).ToArray())
            {
                if (go.destroyed)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    SyncComponent(c);
                }
            }
        }

        /// <summary>Syncs every live object (after a scene populate, where changes were held back).</summary>
        internal static void SyncAll()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transformComponent.parentTransform == null)
                {
                    SyncTree(go);
                }
            }
        }

        internal static void SyncComponent(Component c)
        {
            if (SuspendAwake > 0 || c.destroyed || c.destroying || c is Transform || IsPrefab(c.gameObjectRef))
            {
                return;
            }
            GameObject go = c.gameObjectRef;
            if (go.activeInHierarchy)
            {
                if (!c.awoken)
                {
                    c.awoken = true;
                    Messages.Call(c.messages.Awake, c);
                    if (c.destroyed)
                    {
                        return;
                    }
                }
                if (go.activeInHierarchy && c.EnabledSelf && !c.enableSent)
                {
                    c.enableSent = true;
                    Messages.Call(c.messages.OnEnable, c);
                }
                else if (!c.EnabledSelf && c.enableSent)
                {
                    c.enableSent = false;
                    Messages.Call(c.messages.OnDisable, c);
                }
            }
            else
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
                if (c.enableSent)
                {
                    c.enableSent = false;
                    Messages.Call(c.messages.OnDisable, c);
                }
            }
        }

        internal static void AwakeScriptable(ScriptableObject so)
        {
            Messages m = Messages.For(so.GetType());
            so.awoken = true;
            Messages.Call(m.Awake, so);
            if (!so.destroyed)
            {
                so.enableSent = true;
                Messages.Call(m.OnEnable, so);
            }
        }

        // ---------------- Destroy ----------------

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add((obj, Time.time + Math.Max(0f, delay)));
        }

        /// <summary>
        /// Scheduled destroys run at the very end of the frame, after end-of-frame coroutines have
        /// resumed, so those coroutines still see objects destroyed this frame; Unity destroys
        /// objects before rendering, which comes before WaitForEndOfFrame resumes.
        /// </summary>
        private static void ProcessDestroys()
        {
            while (true)
            {
                int index = pendingDestroys.FindIndex(p => Time.timeValue >= p.due);
                if (index < 0)
                {
                    return;
                }
                Object obj = pendingDestroys[index].obj;
                pendingDestroys.RemoveAt(index);
                if (obj)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed || obj.destroying)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                case ScriptableObject so:
                    so.destroying = true;
                    Messages m = Messages.For(so.GetType());
                    if (so.enableSent)
                    {
                        so.enableSent = false;
                        Messages.Call(m.OnDisable, so);
                    }
                    if (so.awoken)
                    {
                        Messages.Call(m.OnDestroy, so);
                    }
                    so.destroyed = true;
                    scriptables.Remove(so);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            c.destroying = true;
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
            if (c.enableSent)
            {
                c.enableSent = false;
                Messages.Call(c.messages.OnDisable, c);
            }
            if (c.awoken)
            {
                Messages.Call(c.messages.OnDestroy, c);
            }
            c.destroyed = true;
            c.gameObjectRef?.components.Remove(c);
            componentsDirty = true;
        }

        private static void DestroyGameObject(GameObject root)
        {
            GameObject[] tree = Preorder(root).ToArray();
            foreach (GameObject go in tree)
            {
                go.destroying = true;
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    c.destroying = true;
                    if (c is MonoBehaviour mb)
                    {
                        Coroutines.StopAll(mb);
                        Invokes.Cancel(mb, null);
                    }
                    if (c.enableSent)
                    {
                        c.enableSent = false;
                        Messages.Call(c.messages.OnDisable, c);
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c.awoken)
                    {
                        Messages.Call(c.messages.OnDestroy, c);
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                go.destroyed = true;
            }
            gameObjectsDirty = true;
            componentsDirty = true;
            Transform t = root.transformComponent;
            if (t.parentTransform != null)
            {
                t.parentTransform.children.Remove(t);
            }
            else
            {
                RemoveRoot(root);
            }
        }

        // ---------------- RuntimeInitializeOnLoadMethod ----------------

        private static readonly HashSet<Assembly> scannedAssemblies = new HashSet<Assembly>();
        private static readonly List<(MethodInfo method, RuntimeInitializeLoadType type)> initializeMethods = new List<(MethodInfo, RuntimeInitializeLoadType)>();

        private static void ScanAssemblies()
        {
            string stubs = typeof(Engine).Assembly.GetName().Name;
            var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null)
            {
                pending.Enqueue(entry);
            }
            while (pending.Count > 0)
            {
                Assembly a = pending.Dequeue();
                if (a.IsDynamic || !scannedAssemblies.Add(a))
                {
                    continue;
                }
                if (IsFrameworkAssembly(a.GetName().Name))
                {
                    continue;
                }
                AssemblyName[] references = a.GetReferencedAssemblies();
                foreach (AssemblyName r in references)
                {
                    if (IsFrameworkAssembly(r.Name))
                    {
                        continue;
                    }
                    try
                    {
                        pending.Enqueue(Assembly.Load(r));
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!references.Any(r => r.Name == stubs))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attribute != null && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
                        {
                            initializeMethods.Add((m, attribute.loadType));
                        }
                    }
                }
            }
        }

        private static bool IsFrameworkAssembly(string name)
        {
            foreach (string prefix in new[] { "System", "Microsoft", "mscorlib", "netstandard", "xunit", "testhost", "NuGet", "Newtonsoft" })
            {
                if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private static void RunInitializeMethods(bool afterSceneLoad)
        {
            ScanAssemblies();
            RuntimeInitializeLoadType[] order = afterSceneLoad
                ? new[] { RuntimeInitializeLoadType.AfterSceneLoad }
                : new[]
                {
                    RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                    RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad
                };
            bootStage = afterSceneLoad ? 2 : 1;
            foreach (RuntimeInitializeLoadType type in order)
            {
                foreach ((MethodInfo method, RuntimeInitializeLoadType loadType) in initializeMethods.ToArray())
                {
                    if (loadType == type)
                    {
                        Messages.Call(method, null);
                    }
                }
            }
        }
    }
}
