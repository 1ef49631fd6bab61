/*
 * Gives each wrapped scene a singleton that loads the scene additively and then instantiates a
 * content prefab under a root transform. Load either starts an additive scene load, optionally
 * behind a fade and a loading bar, or, when the wrapper already exists, skips loading and only
 * re-creates the content. Both paths end in OnSceneReady, which sets the active scene, fades back,
 * builds content and fires the registered load callbacks. The static fields sit in a generic
 * class, so each wrapper type T has its own scene name and callback list.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

namespace SceneLogic
{
    public abstract class SceneLoadWrapper<T> : ProtectedSingletonBehavior<T> where T : SceneLoadWrapper<T>
    {
        /// <summary>
        /// Settings for one Load call; unset fields default to false or null, so giving only
        /// SceneName loads with no fade, keeps content hidden and leaves the active scene
        /// unchanged.
        /// </summary>
        public struct LoadOptions
        {
            public string SceneName;
            public bool ShowTransition;
            public bool StartActive;
            public bool SetAsActiveScene;
            public Action LoadStartCallback;
        }

        [SerializeField]
        private Transform sceneRoot;

        [SerializeField]
        private GameObject sceneContent;

        private GameObject contentInstance;

        /// <summary>
        /// Starts as an empty delegate, so it can be invoked without a null check even after every
        /// added callback is removed.
        /// </summary>
        private static Action loadCallback = delegate { };

        public static bool ContentActive => Exists && Instance.contentInstance != null && Instance.contentInstance.activeInHierarchy;

        public static void ActivateSceneContent(bool activate)
        {
            T t = FindObjectOfType<T>();
            if ((bool)t && (bool)t.contentInstance)
            {
                t.contentInstance.SetActive(activate);
            }
        }

        private static string mySceneName;

        protected override void ProcessAwake()
        {
            // Replaces the name set by Load with the scene this wrapper actually lives in, which
            // DoDestroyContent uses to find root objects.
            mySceneName = base.gameObject.scene.name;
        }

        protected static void Load(LoadOptions loadOptions)
        {
            AsyncOperation LoadSceneAsync()
            {
                AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(loadOptions.SceneName, LoadSceneMode.Additive);
                asyncOperation.completed += OnSceneReady;
                return asyncOperation;
            }

            void StartLoadAfterFade()
            {
                loadOptions.LoadStartCallback?.Invoke();
                LoadBar.FadeThenLoad(StartLoadWithBar);
            }

            void StartLoadWithBar()
            {
                LoadBar.SetAsyncOperation(LoadSceneAsync());
            }

            void ReloadExistingScene()
            {
                loadOptions.LoadStartCallback?.Invoke();
                // No scene load happens on this path, so OnSceneReady receives a null operation;
                // it never reads its argument.
                OnSceneReady(null);
            }

            void OnSceneReady(AsyncOperation sceneLoadOperation)
            {
                if (loadOptions.SetAsActiveScene)
                {
                    SceneManager.SetActiveScene(SceneManager.GetSceneByName(loadOptions.SceneName));
                }

                if (loadOptions.ShowTransition)
                {
                    SceneTransition.StartFadeOut(null);
                    Application.runInBackground = false;
                }

                InstantiateContent(loadOptions.StartActive);
                loadCallback();
            }

            if (loadOptions.ShowTransition)
            {
                // Keeps the player updating while the window is unfocused, until OnSceneReady
                // switches this back after the transition.
                Application.runInBackground = true;
            }

            // With no wrapper instance the scene is not loaded yet; the name is stored so
            // DoDestroyContent can work before Awake runs. Without a transition the load starts
            // directly, and LoadStartCallback is not invoked on that path.
            if (!Exists)
            {
                mySceneName = loadOptions.SceneName;
                if (loadOptions.ShowTransition)
                {
                    SceneTransition.StartFadeIn(StartLoadAfterFade);
                }
                else
                {
                    LoadSceneAsync();
                }
            }
            else if (loadOptions.ShowTransition)
            {
                SceneTransition.StartFadeIn(ReloadExistingScene);
            }
            else
            {
                ReloadExistingScene();
            }
        }

        public static void AddLoadCallback(Action callback)
        {
            loadCallback += callback;
        }

        public static void RemoveLoadCallback(Action callback)
        {
            loadCallback -= callback;
        }

        protected static void InstantiateContent(bool startActive)
        {
            if ((bool)Instance)
            {
                Instance.DoInstantiateContent(startActive);
            }
        }

        private void DoInstantiateContent(bool startActive)
        {
            // Clears the previous content first, so repeated loads never leave two copies.
            DestroyContent();
            contentInstance = UnityEngine.Object.Instantiate(sceneContent, sceneRoot);
            // The copy is forced active and the root's state then decides visibility, so
            // StartActive false keeps it built but hidden.
            contentInstance.gameObject.SetActive(true);
            ActivateSceneRoot(startActive);
            contentInstance.transform.localPosition = UnityEngine.Vector3.zero;
            contentInstance.transform.localRotation = UnityEngine.Quaternion.identity;
        }

        protected static void DestroyContent()
        {
            if ((bool)Instance)
            {
                Instance.DoDestroyContent();
            }
        }

        private void DoDestroyContent()
        {
            // There is nothing to clean until Load or Awake has recorded a scene name.
            if (string.IsNullOrEmpty(mySceneName))
            {
                return;
            }

            Scene sceneByName = SceneManager.GetSceneByName(mySceneName);
            GameObject[] rootGameObjects = sceneByName.GetRootGameObjects();
            foreach (GameObject gameObject in rootGameObjects)
            {
                // Keeps only the wrapper's own object and the root. Destroy is deferred to the end
                // of the frame, while the content below is removed immediately, so a following
                // Instantiate starts from an empty root.
                if (gameObject != base.gameObject && gameObject != sceneRoot.gameObject)
                {
                    UnityEngine.Object.Destroy(gameObject);
                }
            }

            if ((bool)contentInstance)
            {
                UnityEngine.Object.DestroyImmediate(contentInstance);
            }

            ActivateSceneRoot(true);
        }

        public static void ActivateSceneRoot(bool activate)
        {
            if ((bool)Instance)
            {
                Instance.sceneRoot.gameObject.SetActive(activate);
            }
        }
    }
}
