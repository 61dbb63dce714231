using System;
using System.Collections.Generic;
using System.Linq;

namespace Utils.Task
{
    /// <summary>
    /// Runs added tasks in order, with at most _maxThreads async tasks running at a time.
    /// Synchronous tasks finish inside Start.
    /// </summary>
    public sealed class TaskQueue
    {
        private int _maxThreads;
        private bool _isRunning;

        private readonly List<ITask> _queuedTasks;
        private readonly List<IAsyncTask> _runningTasks;

        public TaskQueue(int maxThreads = 1)
        {
            // A zero or negative limit would let nothing run, so it is raised to 1.
            _maxThreads = maxThreads <= 0 ? 1 : maxThreads;
            _isRunning = false;

            _queuedTasks = new List<ITask>();
            _runningTasks = new List<IAsyncTask>();
        }

        public int NumRunningTasks
        {
            get { return _runningTasks.Count; }
        }

        public int NumQueuedTasks
        {
            get { return _queuedTasks.Count; }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
        }

        /// <summary>
        /// Event is triggered when no queued tasks remain and the queue stops running.
        /// </summary>
        public event Action<TaskQueue> QueueCompleted = a => { };

        /// <summary>
        /// Event is triggered when the queue processor is about to start an added task.
        /// </summary>
        public event Action<ITask> BeforeTaskStarted = a => { };

        /// <summary>
        /// Event is triggered when an added task completes. This event asynchronously triggered for IAsyncTask.
        /// </summary>
        public event Action<ITask> TaskCompleted = a => { };

        /// <summary>
        /// Event is triggered when the queue processor cancels an added task. This event is only triggered for IAsyncTask.
        /// </summary>
        public event Action<IAsyncTask> TaskCancelled = a => { };
        
        /// <summary>
        /// Starts processing the task queue for tasks that have been added.
        /// If tasks are added after the queue is started, the queue will continue processing until there are no queued tasks remaining.
        /// </summary>
        public void Start()
        {
            if (_isRunning) return;
            _isRunning = true;
            CheckQueue();
        }

        /// <summary>
        /// Stops processing the task queue. If the queue is already processing tasks, those tasks will continue until they are completed.
        /// </summary>
        public void Stop()
        {
            if (!_isRunning) return;
            _isRunning = false;
        }

        /// <summary>
        /// Stops processing the task queue, calling cancel on all currently running asynchronous tasks. Do not use this if you expect those running tasks to complete.
        /// </summary>
        public void StopImmediately()
        {
            // Handlers are unhooked before Cancel so that a task that raises Cancelled does not
            // reach OnAsyncTaskCancelled and change the list during this loop.
            foreach (var asyncTask in _runningTasks)
            {
                DeactivateAsyncTask(asyncTask);
                asyncTask.Cancel();
            }

            _runningTasks.Clear();
            Stop();
        }

        /// <summary>
        /// Removes all queued (but not currently started) tasks from the queue.
        /// </summary>
        public void Clear()
        {
            _queuedTasks.Clear();
        }

        /// <summary>
        /// Adds a task to the queue. If the queue is running, the task is processed right away; otherwise call Start() to process it.
        /// </summary>
        /// <param name="task">Task.</param>
        public void AddTask(ITask task)
        {
            if (task == null) { throw new ArgumentNullException("added task must be not null!"); }

            _queuedTasks.Add(task);
            if (_isRunning) CheckQueue();
        }

        /// <summary>
        /// Removes a task from the queue. If an asynchronous task is running aleady, this will call cancel on the task.
        /// </summary>
        /// <param name="task">Task to be removed.</param>
        public void RemoveTask(ITask task)
        {
            if (task == null) { throw new ArgumentNullException("removed task must be not null!"); }
            
            if (_queuedTasks.Contains(task))
            {
                _queuedTasks.Remove(task);
            }
            else
            {
                // A task that is not queued must be a running async task; any other task makes
                // this cast throw InvalidCastException.
                var asyncTask = (IAsyncTask) task;
                if (!_runningTasks.Contains(asyncTask)) { throw new ArgumentException("removed task is not queued and is not running!"); }

                // Handlers are unhooked before Cancel so that TaskCancelled is not raised for a
                // removal the caller asked for.
                DeactivateAsyncTask(asyncTask);
                asyncTask.Cancel();
                _runningTasks.Remove(asyncTask);
                CheckQueue();
            }
        }

        public bool TaskIsRunning(IAsyncTask task)
        {
            return _runningTasks.Contains(task);
        }

        /// <summary>
        /// Starts tasks until the limit is hit. If nothing is left queued, the queue stops and
        /// reports completion, even while async tasks are still running.
        /// </summary>
        private void CheckQueue()
        {
            while (_isRunning && _queuedTasks.Count > 0 && _runningTasks.Count < _maxThreads) 
            {
                StartNextTask();
            }

            if (_isRunning && _queuedTasks.Count == 0)
            {
                _isRunning = false;
                QueueCompleted(this);
            }
        }

        private void StartNextTask()
        {
            var nextTask = _queuedTasks.First();

            // A listener may stop the queue or remove this task, so both are checked again before
            // the task is dequeued.
            BeforeTaskStarted(nextTask);
            if (!_isRunning) return;
            if (!_queuedTasks.Contains(nextTask)) return;

            _queuedTasks.Remove(nextTask);

            if (nextTask is IAsyncTask)
            {
                var nextAsyncTask = (IAsyncTask) nextTask;
                // An async task that finished or was cancelled before its turn is reported without
                // being started or counted as running.
                if (nextAsyncTask.IsCompleted)
                {
                    TaskCompleted(nextAsyncTask);
                    return;
                }

                if (nextAsyncTask.IsCancelled)
                {
                    TaskCancelled(nextAsyncTask);
                    return;
                }

                // The handlers are attached and the task added to the running list before Start,
                // so that a task completing synchronously inside Start is still handled.
                nextAsyncTask.Completed += OnAsyncTaskCompleted;
                nextAsyncTask.Cancelled += OnAsyncTaskCancelled;

                _runningTasks.Add(nextAsyncTask);
                nextAsyncTask.Start();
            }
            else
            {
                nextTask.Start();
                TaskCompleted(nextTask);
            }
        }

        private void RemoveAsyncTask(IAsyncTask asyncTask)
        {
            DeactivateAsyncTask(asyncTask);
            _runningTasks.Remove(asyncTask);
        }

        private void DeactivateAsyncTask(IAsyncTask asyncTask)
        {
            asyncTask.Completed -= OnAsyncTaskCompleted;
            asyncTask.Cancelled -= OnAsyncTaskCancelled;
        }

        /// <summary>
        /// The task is removed before CheckQueue so that its slot is free for the next task.
        /// </summary>
        private void OnAsyncTaskCompleted(IAsyncTask asyncTask)
        {
            RemoveAsyncTask(asyncTask);
            TaskCompleted(asyncTask);
            CheckQueue();
        }

        private void OnAsyncTaskCancelled(IAsyncTask asyncTask)
        {
            RemoveAsyncTask(asyncTask);
            TaskCancelled(asyncTask);
            CheckQueue();
        }
    }
}
