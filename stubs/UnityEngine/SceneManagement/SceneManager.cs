// Stand-in for the Unity engine: scenes (Scene, SceneManager, LoadSceneMode); a load makes the scene, fills it through the host's registered populate callback and completes on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        public int handle;
        public string name;
        public int buildIndex = -1;
        public bool isLoaded;
        public bool removed;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int handleValue;

        internal Scene(int handle)
        {
            handleValue = handle;
        }

        internal SceneData Data => SceneManager.Lookup(handleValue);

        public string name => Data?.name;

        public bool isLoaded => Data != null && Data.isLoaded;

        public GameObject[] GetRootGameObjects() => Data?.roots.Where(g => !g.destroyed).ToArray() ?? Array.Empty<GameObject>();

        public bool Equals(Scene other) => handleValue == other.handleValue;

        public override bool Equals(object obj) => obj is Scene s && Equals(s);

        public override int GetHashCode() => handleValue;

        public override string ToString() => name ?? "(invalid scene)";

        public static bool operator ==(Scene a, Scene b) => a.handleValue == b.handleValue;

        public static bool operator !=(Scene a, Scene b) => a.handleValue != b.handleValue;
    }

    public static class SceneManager
    {
        private sealed class PendingOperation
        {
            public AsyncOperation operation;
            public SceneData scene;
            public LoadSceneMode mode;
            public bool unload;
            public int frame;
        }

        private static readonly List<SceneData> scenes = new List<SceneData>();
        private static readonly List<(string name, Action<Scene> populate)> registered = new List<(string, Action<Scene>)>();
        private static readonly List<PendingOperation> pending = new List<PendingOperation>();
        private static SceneData dontDestroyOnLoad;
        private static SceneData active;
        private static SceneData loading;
        private static int nextHandle = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void Reset()
        {
            foreach (SceneData s in scenes)
            {
                s.isLoaded = false;
                s.removed = true;
                s.roots.Clear();
            }
            scenes.Clear();
            registered.Clear();
            pending.Clear();
            dontDestroyOnLoad = null;
            active = null;
            loading = null;
        }

        internal static IEnumerable<SceneData> AllScenes()
        {
            foreach (SceneData s in scenes)
            {
                yield return s;
            }
            if (dontDestroyOnLoad != null)
            {
                yield return dontDestroyOnLoad;
            }
        }

        internal static void Register(string sceneName, Action<Scene> populate)
        {
            registered.RemoveAll(r => r.name == sceneName);
            registered.Add((sceneName, populate));
        }

        internal static SceneData Lookup(int handle)
        {
            if (handle == 0)
            {
                return null;
            }
            if (dontDestroyOnLoad != null && dontDestroyOnLoad.handle == handle)
            {
                return dontDestroyOnLoad;
            }
            return scenes.FirstOrDefault(s => s.handle == handle);
        }

        private static SceneData NewScene(string name, bool isLoaded)
        {
            int index = registered.FindIndex(r => r.name == name);
            // The build index here is the scene's position in the registered list, or -1 when its
            // name was never registered, not its place in Unity's build settings.
            return new SceneData { handle = nextHandle++, name = name, buildIndex = index, isLoaded = isLoaded };
        }

        /// <summary>Where new GameObjects go: the scene being populated, else the active scene, else a new default scene.</summary>
        internal static SceneData TargetScene()
        {
            if (loading != null)
            {
                return loading;
            }
            if (active == null)
            {
                SceneData s = NewScene("Default", true);
                scenes.Add(s);
                active = s;
            }
            return active;
        }

        public static Scene GetActiveScene()
        {
            // With no scene at all, this call makes a loaded scene named Default and makes it
            // active; in Unity a scene always exists from startup.
            if (active == null && scenes.Count == 0)
            {
                TargetScene();
            }
            return active == null ? default : new Scene(active.handle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = scene.Data;
            if (data == null || !data.isLoaded || data == dontDestroyOnLoad)
            {
                return false;
            }
            SetActive(data);
            return true;
        }

        private static void SetActive(SceneData data)
        {
            if (data == active)
            {
                return;
            }
            Scene previous = active == null ? default : new Scene(active.handle);
            active = data;
            activeSceneChanged?.Invoke(previous, data == null ? default : new Scene(data.handle));
        }

        public static Scene GetSceneByName(string name)
        {
            SceneData s = scenes.FirstOrDefault(x => x.name == name || x.name == System.IO.Path.GetFileNameWithoutExtension(name ?? ""));
            return s == null ? default : new Scene(s.handle);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Any name is accepted: an unregistered one yields an empty scene with build index -1
            // and no error, whereas Unity logs an error and returns null for a scene missing from
            // the build settings.
            SceneData scene = NewScene(System.IO.Path.GetFileNameWithoutExtension(sceneName ?? ""), false);
            scenes.Add(scene);
            // Progress reports 0.9 from the start, and the load finishes on the first later frame
            // that finds allowSceneActivation true; nothing loads in between.
            var op = new AsyncOperation { progressValue = 0.9f };
            pending.Add(new PendingOperation { operation = op, scene = scene, mode = mode, frame = Time.frameCount });
            return op;
        }

        /// <summary>Completes the operations asked for before this frame (called by Engine.Step).</summary>
        internal static void ProcessPending()
        {
            foreach (PendingOperation p in pending.ToArray())
            {
                if (p.frame >= Time.frameCount || !pending.Contains(p))
                {
                    continue;
                }
                if (p.unload)
                {
                    pending.Remove(p);
                    Unload(p.scene);
                    p.operation.Complete();
                    continue;
                }
                if (!p.operation.allowSceneActivation)
                {
                    continue;
                }
                pending.Remove(p);
                Load(p.scene, p.mode);
                p.operation.Complete();
            }
        }

        private static void Load(SceneData scene, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData other in scenes.ToArray())
                {
                    if (other != scene)
                    {
                        Unload(other);
                    }
                }
            }
            Action<Scene> populate = registered.FirstOrDefault(r => r.name == scene.name).populate;
            SceneData previousLoading = loading;
            loading = scene;
            Engine.SuspendAwake++;
            try
            {
                populate?.Invoke(new Scene(scene.handle));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Engine.SuspendAwake--;
                loading = previousLoading;
            }
            scene.isLoaded = true;
            if (mode == LoadSceneMode.Single || active == null)
            {
                SetActive(scene);
                Time.levelLoadTime = Time.timeValue;
            }
            foreach (GameObject root in scene.roots.ToArray())
            {
                Engine.SyncTree(root);
            }
            Engine.SyncAll();
            sceneLoaded?.Invoke(new Scene(scene.handle), mode);
        }

        private static void Unload(SceneData scene)
        {
            foreach (GameObject root in scene.roots.ToArray())
            {
                if (root)
                {
                    Engine.DestroyNow(root);
                }
            }
            scene.roots.Clear();
            scenes.Remove(scene);
            bool wasLoaded = scene.isLoaded;
            scene.isLoaded = false;
            scene.removed = true;
            if (scene == active)
            {
                SetActive(scenes.FirstOrDefault(s => s.isLoaded));
            }
            if (wasLoaded)
            {
                sceneUnloaded?.Invoke(new Scene(scene.handle));
            }
        }
    }
}
