/*
 * Runs initialization tasks on Unity coroutines in dependency order and reports each task's
 * outcome and the queue's outcome through events. Callers add tasks, link them with SetDependency,
 * then call Start once, after which the graph is frozen. Start launches the tasks with no
 * prerequisites. Each completion marks a task done and launches dependents whose prerequisites are
 * all done, until QueueCompleted fires. A task failure fires TaskFailed and QueueFailed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utils.Task
{
    public sealed class DependencyQueue<TError>
    {
        /// <summary>
        /// Empty delegates let these be invoked without a null check.
        /// </summary>
        public event Action<DependencyQueue<TError>> QueueCompleted = delegate { };
        public event Action<DependencyQueue<TError>> QueueFailed    = delegate { };

        public event Action<IInitializeTask<TError>> BeforeTaskStarted = delegate { };
        public event Action<IInitializeTask<TError>> TaskCompleted     = delegate { };
        public event Action<IInitializeTask<TError>> TaskFailed       = delegate { };

        /// <summary>
        /// Each task's prerequisites; the keys also form the set of all queued tasks, and a null
        /// value means none.
        /// </summary>
        private Dictionary<IInitializeTask<TError>, List<IInitializeTask<TError>>> _forwardDeps;
        /// <summary>
        /// Reverse edges, used to find which tasks may start once a given task completes.
        /// </summary>
        private Dictionary<IInitializeTask<TError>, List<IInitializeTask<TError>>> _backwardDeps;
        /// <summary>
        /// Used as a set of finished tasks; the bool is never read.
        /// </summary>
        private Dictionary<IInitializeTask<TError>, bool> _completedTasks;

        private bool _started;
        private DefaultMonoBehaviour _coroutineHolder;
        /// <summary>
        /// Grows by 0.1 s per launch and is never reset: three roots start after 0, 0.1 and 0.2 s,
        /// and the next launch waits 0.3 s.
        /// </summary>
        private float _delay;
        
        public DependencyQueue()
        {
            // Creates a scene object only to host coroutines, so the queue must be built on
            // Unity's main thread.
            _coroutineHolder = new GameObject().AddComponent<DefaultMonoBehaviour>();
            _started         = false;
            _forwardDeps     = new Dictionary<IInitializeTask<TError>, List<IInitializeTask<TError>>>();
            _backwardDeps    = new Dictionary<IInitializeTask<TError>, List<IInitializeTask<TError>>>();
            _completedTasks  = new Dictionary<IInitializeTask<TError>, bool>();
        }

        /**
         * Add task to queue
         * @param task Task to add
         * @returns queued task
         * @throws Exception if queue has been already started
         * @throws ArgumentNullException if task is not set
         * @throws ArgumentException if task has been already added
         */
        public IInitializeTask<TError> AddTask(IInitializeTask<TError> task)
        {
            AssertNotStarted();

            if (task == null)
                throw new ArgumentNullException("task must be not null!");

            if (_forwardDeps.ContainsKey(task))
                throw new ArgumentException("task has already been added!");

            // A null list means no prerequisites, so a new task counts as a root until a
            // dependency is set.
            _forwardDeps[task]  = null;
            _backwardDeps[task] = null;

            return task;
        }

        /**
         * Add dependency between tasks.
         * For example, it means that "task" can't be started until "initial" is completed
         * @param task Task
         * @param initial Depended task
         * @throws Exception if queue has been already started
         * @throws ArgumentNullException if any task is not set
         * @throws ArgumentException if any task is not present in the queue
         */
        public void SetDependency(IInitializeTask<TError> task, IInitializeTask<TError> initial)
        {
            AssertNotStarted();

            if (task == null)
                throw new ArgumentNullException("task must be not null!");

            if (!_forwardDeps.ContainsKey(task))
                throw new ArgumentException("task is not present in the queue!");

            if (initial == null)
                throw new ArgumentNullException("initial must be not null!");

            if (!_forwardDeps.ContainsKey(initial))
                throw new ArgumentException("initial is not present in the queue!");

            // Both edge lists are created lazily and skip duplicates, so repeating a call changes
            // nothing.
            var list = _forwardDeps[task];
            if (list == null)
            {
                list             = new List<IInitializeTask<TError>>();
                _forwardDeps[task] = list;
            }
            if (!list.Contains(initial))
                list.Add(initial);

            list = _backwardDeps[initial];
            if (list == null)
            {
                list                  = new List<IInitializeTask<TError>>();
                _backwardDeps[initial] = list;
            }
            if (!list.Contains(task))
                list.Add(task);

            // Any new cycle must pass through this edge, so checking from task suffices: with A
            // waiting on B and B on C, making C wait on A walks C, A, B and finds C.
            AssertNoCircularDependencies(task);
        }

	    public void SetDependencies(IInitializeTask<TError> task, List<IInitializeTask<TError>> dependencies)
	    {
		    // A null list throws here; an empty one does nothing.
		    foreach (IInitializeTask<TError> t in dependencies)
		    {
			    SetDependency(task,t);
		    }
	    }
        /**
         * Start the queue.
         * If the queue processing is successfully completed, 
         * then "complete" event is sent. Otherwise, "fail" event would be sent.
         * @throws Exception if queue has been already started.
         */
        public void Start()
        {
            AssertNotStarted();
            _started = true;

            var roots = GetRoots();

            // Since cycles are rejected, any non-empty queue has a root; the else branch runs only
            // for an empty queue and completes synchronously.
            if (roots.Count > 0)
            {
                foreach (var r in roots)
                    StartTask(r);
            }
            else
            {
                QueueCompleted(this);
            }
        }

        private IEnumerator DelayStart(float time, IInitializeTask<TError> task)
        {
            yield return new WaitForSeconds(time);
            
            BeforeTaskStarted(task);
            
            // Handlers are attached before Start so a task finishing inside Start is still
            // observed.
            task.Completed += OnTaskCompleted;
            task.Failed    += OnTaskFailed;
           
            task.Start();
        }

        private void StartTask(IInitializeTask<TError> task)
        {
           _coroutineHolder.StartCoroutine(DelayStart(_delay, task));
           _delay += 0.1f;
        }

        private void StartDependantTasks(IInitializeTask<TError> completedTask)
        {
            var component = _backwardDeps[completedTask];
            if (component == null || component.Count == 0)
                return;

            // A dependent launches only when all its prerequisites are done, which happens once,
            // at its last prerequisite's completion.
            foreach (var t in component)
            {
                List<IInitializeTask<TError>> tList;
                _forwardDeps.TryGetValue(t, out tList);
                var start = true;

                if (tList != null && tList.Count > 0)
                {
                    foreach (var u in tList)
                    {
                        if (!_completedTasks.ContainsKey(u))
                        {
                            start = false;
                            break;
                        }
                    }
                }

                if (start)
                    StartTask(t);
            }
        }

        private void OnTaskCompleted(IInitializeTask<TError> completedTask)
        {
            completedTask.Completed -= OnTaskCompleted;
            completedTask.Failed    -= OnTaskFailed;
            FinishTask(completedTask);
        }

        /// <summary>
        /// Running tasks keep going, but tasks waiting on the failed one never start, so
        /// QueueCompleted cannot fire afterwards.
        /// </summary>
        private void OnTaskFailed(IInitializeTask<TError> cancelledTask)
        {
            cancelledTask.Completed -= OnTaskCompleted;
            cancelledTask.Failed    -= OnTaskFailed;

            TaskFailed(cancelledTask);
            QueueFailed(this);
        }

        private void FinishTask(IInitializeTask<TError> task)
        {
            // Marking first lets this task count toward the all-done scan; once all are done no
            // dependents remain to start.
            _completedTasks[task] = true;

            TaskCompleted(task);

            bool allTasksCompleted = true;

            foreach (var t in _forwardDeps.Keys)
            {
                if (!_completedTasks.ContainsKey(t))
                {
                    allTasksCompleted = false;
                    break;
                }
            }

            if (allTasksCompleted)
                QueueCompleted(this);
            else
                StartDependantTasks(task);
        }

        private void AssertNotStarted()
        {
            if (_started)
                throw new Exception("Queue has already been started!");
        }

        private void AssertNoCircularDependencies(IInitializeTask<TError> task)
        {
            if (DependsOn(task, task))
                throw new ArgumentException("Circular initial found!");
        }

        private bool DependsOn(IInitializeTask<TError> task1, IInitializeTask<TError> task2)
        {
            List<IInitializeTask<TError>> tList = _forwardDeps[task1];
            if (tList == null || tList.Count == 0)
                return false;

            if (tList.Contains(task2))
                return true;

            foreach (var t in tList)
            {
                if (DependsOn(t, task2))
                    return true;
            }
            return false;
        }

        private List<IInitializeTask<TError>> GetRoots()
        {
            // Tasks with no prerequisites, in dictionary order, which also fixes their launch
            // delays.
            var result = new List<IInitializeTask<TError>>();

            foreach (var el in _forwardDeps)
            {
                if (el.Value == null || el.Value.Count == 0)
                    result.Add(el.Key);
            }

            return result;
        }
    }
}
