// Stand-in for Behavior Designer: the task base classes and their lifecycle (OnAwake, OnStart, OnUpdate, OnLateUpdate, OnEnd) with access to the owner's object.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; }
    }

    public abstract class Task
    {
        public Behavior Owner { get; internal set; }
        internal bool Awoken;
        public Transform transform => Owner != null ? Owner.transform : null;

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
        public virtual void OnLateUpdate() { }
        public virtual void OnEnd() { }

        public T GetComponent<T>() => Owner.GetComponent<T>();

        internal Task CloneFor(Behavior owner)
        {
            var copy = (Task)MemberwiseClone();
            copy.Owner = owner;
            copy.Awoken = false;
            return copy;
        }
    }

    public abstract class Action : Task
    {
    }
}
