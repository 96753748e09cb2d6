/*
 * Queues tasks per JigsawBehaviour in one shared instance reached through Current, keyed by the
 * behaviour's hash code. Register appends tasks and RunOnce starts the queued list as a coroutine
 * on that behaviour, then drops the list. Unregister drops the list without running it. With one
 * parallel slot the tasks run one after another. With more slots they run in batches, and each
 * batch must finish before the next starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.scripts.Kernel.Common;
using UnityEngine;

namespace Assets.scripts.Kernel.Tasks
{
    public class CoroutineTasksManager
    {
        private static CoroutineTasksManager _current;

        private readonly IDictionary<int, List<ITask>> _tasks
            = new Dictionary<int, List<ITask>>();

        private CoroutineTasksManager()
        {
        }

        public static CoroutineTasksManager Current
        {
            get
            {
                // The instance is created on first access; the constructor is private, so this is
                // the only instance.
                return _current ??
                    (_current = new CoroutineTasksManager());
            }
        }

        public void Register(JigsawBehaviour behaviour, ITask task)
        {
            List<ITask> list;
            int id = behaviour.GetHashCode();
            if (_tasks.TryGetValue(id, out list))
            {
                list.Add(task);
            }
            else
            {
                list = new List<ITask> { task };
                _tasks.Add(id, list);
            }
        }

        public void Register(JigsawBehaviour behaviour, ITask[] tasks)
        {
            foreach (ITask task in tasks)
            {
                Register(behaviour, task);
            }
        }

        public void RunOnce(JigsawBehaviour behaviour, int parallelTasks = 1)
        {
            if (parallelTasks < 1)
            {
                throw new ArgumentException("The number of parallel running" +
                    " tasks must be given at least as 1.", "parallelTasks");
            }

            List<ITask> list;
            int id = behaviour.GetHashCode();
            if (_tasks.TryGetValue(id, out list))
            {
                if (list.Any())
                {
                    behaviour.StartCoroutine(
                        Run(behaviour, list, parallelTasks));
                }
                // The list is removed even when it is empty, and the started coroutine keeps its
                // own reference, so tasks registered later form a new queue that needs another
                // RunOnce.
                _tasks.Remove(id);
            }
        }

        public void Unregister(JigsawBehaviour behaviour)
        {
            List<ITask> list;
            int id = behaviour.GetHashCode();
            if (_tasks.TryGetValue(id, out list))
            {
                _tasks.Remove(id);
            }
        }

        private static IEnumerator Run(JigsawBehaviour behaviour,
            List<ITask> tasks, int parallelTasks)
        {
            if (parallelTasks == 1)
            {
                // With one slot, each task's coroutine is awaited before the next task starts.
                foreach (var task in tasks)
                {
                    yield return task.ExecuteCoroutine(behaviour);
                }
            }
            else
            {
                var enumerator = tasks.GetEnumerator();
                var canNext = true;
                while (canNext)
                {
                    var concurrence = new List<Coroutine>();
                    // Up to parallelTasks tasks start in this loop; with 3 slots and 7 tasks the
                    // batches hold 3, 3 and 1, and a null entry still uses up a slot.
                    for (int i = 1; i <= parallelTasks; i += 1)
                    {
                        if (!(canNext = enumerator.MoveNext()))
                        {
                            break;
                        }
                        var task = enumerator.Current;
                        if (task != null)
                        {
                            var coroutine = task.ExecuteCoroutine(behaviour);
                            concurrence.Add(coroutine);
                        }
                    }
                    // Yielding each started coroutine in turn waits until every task of the batch
                    // is done before the outer loop starts the next batch.
                    foreach (var coroutine in concurrence)
                    {
                        yield return coroutine;
                    }
                }
            }
        }
    }
}
