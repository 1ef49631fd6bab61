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

        public Component GetComponent(string type) => gameObjectRef.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => gameObjectRef.TryGetComponent(out component);

        public bool TryGetComponent(Type type, out Component component) => gameObjectRef.TryGetComponent(type, out component);

        public Component[] GetComponents(Type type) => gameObjectRef.GetComponents(type);

        public T[] GetComponents<T>() => gameObjectRef.GetComponents<T>();

        public void GetComponents(Type type, List<Component> results) => gameObjectRef.GetComponents(type, results);

        public void GetComponents<T>(List<T> results) => gameObjectRef.GetComponents(results);

        public Component GetComponentInChildren(Type t) => gameObjectRef.GetComponentInChildren(t);

        public Component GetComponentInChildren(Type t, bool includeInactive) => gameObjectRef.GetComponentInChildren(t, includeInactive);

        public T GetComponentInChildren<T>() => gameObjectRef.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentInChildren<T>(includeInactive);

        public Component[] GetComponentsInChildren(Type t) => gameObjectRef.GetComponentsInChildren(t);

        public Component[] GetComponentsInChildren(Type t, bool includeInactive) => gameObjectRef.GetComponentsInChildren(t, includeInactive);

        public T[] GetComponentsInChildren<T>() => gameObjectRef.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(List<T> results) => gameObjectRef.GetComponentsInChildren(results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => gameObjectRef.GetComponentsInChildren(includeInactive, results);

        public Component GetComponentInParent(Type t) => gameObjectRef.GetComponentInParent(t);

        public Component GetComponentInParent(Type t, bool includeInactive) => gameObjectRef.GetComponentInParent(t, includeInactive);

        public T GetComponentInParent<T>() => gameObjectRef.GetComponentInParent<T>();

        public T GetComponentInParent<T>(bool includeInactive) => gameObjectRef.GetComponentInParent<T>(includeInactive);

        public Component[] GetComponentsInParent(Type t) => gameObjectRef.GetComponentsInParent(t);

        public Component[] GetComponentsInParent(Type t, bool includeInactive) => gameObjectRef.GetComponentsInParent(t, includeInactive);

        public T[] GetComponentsInParent<T>() => gameObjectRef.GetComponentsInParent<T>();

        public T[] GetComponentsInParent<T>(bool includeInactive) => gameObjectRef.GetComponentsInParent<T>(includeInactive);

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) => gameObjectRef.GetComponentsInParent(includeInactive, results);

        public void SendMessage(string methodName) => gameObjectRef.SendMessage(methodName);

        public void SendMessage(string methodName, object value) => gameObjectRef.SendMessage(methodName, value);

        public void SendMessage(string methodName, SendMessageOptions options) => gameObjectRef.SendMessage(methodName, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObjectRef.SendMessage(methodName, value, options);

        public void BroadcastMessage(string methodName) => gameObjectRef.BroadcastMessage(methodName);

        public void BroadcastMessage(string methodName, object parameter) => gameObjectRef.BroadcastMessage(methodName, parameter);

        public void BroadcastMessage(string methodName, SendMessageOptions options) => gameObjectRef.BroadcastMessage(methodName, options);

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) =>
            gameObjectRef.BroadcastMessage(methodName, parameter, options);

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            gameObjectRef.SendMessageUpwards(methodName, value, options);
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
        public bool useGUILayout { get; set; } = true;

        public static void print(object message) => Debug.Log(message);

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

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Messages.FindMethod(GetType(), methodName, value);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            if (!(method.Invoke(this, args) is IEnumerator routine))
            {
                return null;
            }
            if (gameObjectRef == null || destroyed || !gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);

        public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Invokes.Add(this, methodName, time, repeatRate);

        public void CancelInvoke() => Invokes.Cancel(this, null);

        public void CancelInvoke(string methodName) => Invokes.Cancel(this, methodName);

        public bool IsInvoking() => Invokes.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => Invokes.IsInvoking(this, methodName);
    }
}
