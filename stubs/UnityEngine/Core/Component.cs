// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (enabled state, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic]
        internal static GameObject pendingOwner;

        internal GameObject gameObjectRef;
        internal bool awoken;
        internal bool enableSent;
        internal bool started;
        internal long creationIndex;
        internal Messages messages;

        /// <summary>
        /// Nothing here warns when a component is made with new, unlike Unity, which logs a warning
        /// for a MonoBehaviour created that way; the component just takes whatever pendingOwner
        /// holds on this thread, which may be null.
        /// </summary>
        public Component()
        {
            gameObjectRef = pendingOwner;
        }

        internal virtual bool EnabledSelf => true;

        internal override string GetObjectName() => gameObjectRef != null ? gameObjectRef.name : base.GetObjectName();

        internal override void SetObjectName(string value)
        {
            if (gameObjectRef != null)
            {
                gameObjectRef.name = value;
            }
            else
            {
                base.SetObjectName(value);
            }
        }

        public GameObject gameObject => gameObjectRef;

        public Transform transform => gameObjectRef?.transformComponent;

        public string tag
        {
            get => gameObjectRef.tag;
            set => gameObjectRef.tag = value;
        }

        public bool CompareTag(string tag) => gameObjectRef.CompareTag(tag);

        public Component GetComponent(Type type) => gameObjectRef.GetComponent(type);

        public T GetComponent<T>() => gameObjectRef.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => gameObjectRef.TryGetComponent(out component);

        public Component[] GetComponents(Type type) => gameObjectRef.GetComponents(type);

        public T[] GetComponents<T>() => gameObjectRef.GetComponents<T>();

        public Component GetComponentInChildren(Type t, bool includeInactive) => gameObjectRef.GetComponentInChildren(t, includeInactive);

        public T GetComponentInChildren<T>() => gameObjectRef.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentInChildren<T>(includeInactive);

        public Component[] GetComponentsInChildren(Type t, bool includeInactive) => gameObjectRef.GetComponentsInChildren(t, includeInactive);

        public T[] GetComponentsInChildren<T>() => gameObjectRef.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentsInChildren<T>(includeInactive);

        public Component GetComponentInParent(Type t, bool includeInactive) => gameObjectRef.GetComponentInParent(t, includeInactive);

        public T GetComponentInParent<T>() => gameObjectRef.GetComponentInParent<T>();

        public T GetComponentInParent<T>(bool includeInactive) => gameObjectRef.GetComponentInParent<T>(includeInactive);

        public Component[] GetComponentsInParent(Type t, bool includeInactive) => gameObjectRef.GetComponentsInParent(t, includeInactive);
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        internal override bool EnabledSelf => enabledValue;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                if (gameObjectRef != null && !destroyed)
                {
                    Engine.SyncComponent(this);
                }
            }
        }

        internal void SetEnabledRaw(bool value) => enabledValue = value;

        public bool isActiveAndEnabled => enabledValue && gameObjectRef != null && gameObjectRef.activeInHierarchy && enableSent;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (gameObjectRef == null || destroyed || !gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Invokes.Add(this, methodName, time, repeatRate);
    }
}
