// Stand-in for the Unity engine: GameObject, a named holder of components with tag, layer, active state and scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal SceneData sceneData;
        private bool activeSelfValue = true;
        private string goName = "New Game Object";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true, typeof(Transform))
        {
        }

        internal GameObject(string name, bool placeInScene, Type transformType)
        {
            goName = name ?? "";
            AddComponentRaw(transformType);
            Engine.RegisterGameObject(this);
            if (placeInScene)
            {
                Engine.PlaceRoot(this, Engine.TargetScene());
            }
        }

        internal override string GetObjectName() => goName;

        internal override void SetObjectName(string value) => goName = value ?? "";

        public Transform transform => transformComponent;

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// This stub stores any integer as the layer, unlike Unity, which logs an error for a layer
        /// outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        /// <summary>
        /// This stub compares the strings directly, unlike Unity, which reports an error when the
        /// tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfValue && Engine.ValidatingRoot != this)
                {
                    return false;
                }
                Transform parent = transformComponent?.parentTransform;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed)
            {
                return;
            }
            activeSelfValue = value;
            Engine.SyncTree(this);
        }

        internal void SetActiveRaw(bool value) => activeSelfValue = value;

        public Scene scene
        {
            get
            {
                SceneData data = transformComponent.root.gameObject.sceneData;
                return data == null ? default : new Scene(data.handle);
            }
        }

        // ---- Components ----

        internal Component AddComponentRaw(Type type)
        {
            Component.pendingOwner = this;
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                Component.pendingOwner = null;
            }
            component.gameObjectRef = this;
            SerializedFields.FillDefaults(component);
            if (component is Transform t)
            {
                transformComponent = t;
                components.Insert(0, t);
            }
            else
            {
                components.Add(component);
            }
            Engine.RegisterComponent(component);
            return component;
        }

        internal void ReplaceTransform(Type transformType)
        {
            Transform old = transformComponent;
            if (old.GetType() == transformType)
            {
                return;
            }
            components.Remove(old);
            Transform fresh = (Transform)AddComponentRaw(transformType);
            fresh.CopyFrom(old);
            fresh.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
            {
                List<Transform> siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = fresh;
            }
            foreach (Transform child in old.children)
            {
                child.parentTransform = fresh;
                fresh.children.Add(child);
            }
            old.children.Clear();
            old.destroyed = true;
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add component of type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform))
                {
                    ReplaceTransform(componentType);
                }
                return transformComponent;
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added");
                return null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            Component component = AddComponentRaw(componentType);
            Engine.SyncComponent(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        internal IEnumerable<Component> EnumerateInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            foreach (Component c in components.ToArray())
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    yield return c;
                }
            }
            foreach (Transform child in transformComponent.children.ToArray())
            {
                foreach (Component c in child.gameObject.EnumerateInChildren(type, includeInactive))
                {
                    yield return c;
                }
            }
        }

        internal IEnumerable<Component> EnumerateInParent(Type type, bool includeInactive)
        {
            for (Transform t = transformComponent; t != null; t = t.parentTransform)
            {
                GameObject go = t.gameObject;
                if (!includeInactive && !go.activeInHierarchy)
                {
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
        }

        public Component GetComponentInChildren(Type type, bool includeInactive) => EnumerateInChildren(type, includeInactive).FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => EnumerateInChildren(type, includeInactive).ToArray();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => EnumerateInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public Component GetComponentInParent(Type type, bool includeInactive) => EnumerateInParent(type, includeInactive).FirstOrDefault();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);

        public Component[] GetComponentsInParent(Type type, bool includeInactive) => EnumerateInParent(type, includeInactive).ToArray();

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---- Finding ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool rooted = name.StartsWith("/");
            string path = name.TrimStart('/');
            string[] parts = path.Split('/');
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
                {
                    continue;
                }
                if (MatchesPath(go.transformComponent, parts, rooted))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool MatchesPath(Transform t, string[] parts, bool rooted)
        {
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
                t = t.parentTransform;
            }
            return !rooted || t == null;
        }

        /// <summary>
        /// In this stub the primitive gets no mesh or material, and any component type this
        /// assembly lacks is skipped. Unity gives the MeshFilter the built-in primitive mesh and
        /// the MeshRenderer a default material.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            string collider = type switch
            {
                PrimitiveType.Sphere => "SphereCollider",
                PrimitiveType.Capsule => "CapsuleCollider",
                PrimitiveType.Cylinder => "CapsuleCollider",
                PrimitiveType.Cube => "BoxCollider",
                _ => "MeshCollider"
            };
            foreach (string typeName in new[] { "MeshFilter", "MeshRenderer", collider })
            {
                Type componentType = typeof(GameObject).Assembly.GetType("UnityEngine." + typeName);
                if (componentType != null)
                {
                    go.AddComponent(componentType);
                }
            }
            return go;
        }
    }
}
