// Stand-in for Behavior Designer: the tree component; keeps its variables and enabled state, and runs the tasks it is given in turn on each Update.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class Behavior : MonoBehaviour
    {
        /// <summary>
        /// Stand-in only: the tasks the tree runs, in order. The running task gets OnUpdate each Update and
        /// OnLateUpdate each LateUpdate; when it returns Success or Failure it ends and the next one starts,
        /// wrapping round to the first. Disabling the tree ends the running task; the tree then starts over.
        /// </summary>
        [SerializeReference]
        public List<Task> Tasks = new List<Task>();
        private int taskIndex;
        private Task runningTask;

        private void Update()
        {
            if (Tasks.Count == 0)
            {
                return;
            }

            if (runningTask == null)
            {
                taskIndex %= Tasks.Count;
                runningTask = Prepare(taskIndex);
                runningTask.OnStart();
            }

            TaskStatus status = runningTask.OnUpdate();
            if (status == TaskStatus.Success || status == TaskStatus.Failure)
            {
                runningTask.OnEnd();
                runningTask = null;
                taskIndex++;
            }
        }

        private void LateUpdate()
        {
            runningTask?.OnLateUpdate();
        }

        private void OnDisable()
        {
            runningTask?.OnEnd();
            runningTask = null;
            taskIndex = 0;
        }

        /// <summary>Binds the task to this tree (a copy when another tree already owns it, as a cloned prefab shares its list) and wakes it once.</summary>
        private Task Prepare(int index)
        {
            Task task = Tasks[index];
            if (task.Owner != null && task.Owner != this)
            {
                task = task.CloneFor(this);
                Tasks[index] = task;
            }

            task.Owner = this;
            if (!task.Awoken)
            {
                task.Awoken = true;
                task.OnAwake();
            }

            return task;
        }
    }

    public class BehaviorTree : Behavior
    {
    }
}
