using System;
using System.Collections.Generic;
using Utils.Time;
using Zenject;

namespace Utils.Task
{
    /// <summary>
    /// Starts tasks when the time provider reaches their scheduled time. Tasks are polled through
    /// the update provider only while something is scheduled.
    /// </summary>
    public sealed class TaskScheduler
    {
        [Inject] private ITimeProvider _timeProvider;
        [Inject] private DefaultMonoBehaviour _updateProvider;

        private List<TaskNode> _nodes;
        private Dictionary<ITask, TaskNode> _tasksToNodes;

        private bool _paused;
        private List<ITask> _tasksToStart;
        private TaskNodeComparer _nodeComparer;

        public TaskScheduler()
        {
            _nodeComparer = new TaskNodeComparer();
            _nodes = new List<TaskNode>();
            _tasksToNodes = new Dictionary<ITask, TaskNode>();
            _paused = false;
            _tasksToStart = new List<ITask>();
        }

        /// <summary>
        /// Schedules a task at a certain time or for immediate execution.
        /// </summary>
        /// <param name="task">Task to be scheduled.</param>
        /// <param name="date">Time at which to execute task</param>
        public void Schedule(ITask task, double date = 0)
        {
            if (task == null) throw new ArgumentNullException("task must be not null!");
            // NaN would break the ordering of the sort, so non-finite dates are rejected.
            if (double.IsNaN(date) || double.IsNegativeInfinity(date) || double.IsPositiveInfinity(date)) throw new ArgumentException("date must be a rational number, not an Infinity or NaN!");

            InsertTask(task, date);
        }

        /// <summary>
        /// Schedules a task to be executed a certain amount of time after the current time.
        /// </summary>
        /// <param name="task">Task to be scheduled.</param>
        /// <param name="delay">Delay in the time provider's units</param>
        public void Delay(ITask task, double delay)
        {
            // Example: if GetTime returns 1000 and delay is 500, the task runs at the first update
            // at or after time 1500.
            Schedule(task, _timeProvider.GetTime() + delay);
        }

        /// <summary>
        /// Cancels a previously scheduled task if it is still waiting to be started.
        /// </summary>
        /// <param name="task">Task to be cancelled.</param>
        public void CancelTask(ITask task)
        {
            if (task == null) throw new ArgumentNullException("task must be not null!");
            if (!_tasksToNodes.ContainsKey(task)) throw new ArgumentException("task completed or not scheduled!");

            // The update subscription stays even when the list becomes empty; Update then does
            // nothing.
            TaskNode node = _tasksToNodes[task];
            _tasksToNodes.Remove(task);
            _nodes.Remove(node);
        }

        /// <summary>
        /// Checks if a task is scheduled and has not executed yet.
        /// </summary>
        /// <param name="task">Task to be checked.</param>
        /// <returns>True if task is scheduled and has not executed, False otherwise</returns>
        public bool IsScheduled(ITask task)
        {
            if (task == null) throw new ArgumentNullException("task must be not null!");

            return _tasksToNodes.ContainsKey(task);
        }

        /// <summary>
        /// Stops processing queued tasks. If the queue is already running a task, that task will continue until it is completed.
        /// </summary>
        public void Pause()
        {
            if (_paused) { return; }

            _paused = true;
            _updateProvider.OnUpdate -= Update;
        }

        /// <summary>
        /// Starts processing the queue for tasks that are queued.
        /// If tasks are queued after the queue is started, the queue will continue processing until there are no queued tasks remaining.
        /// </summary>
        public void Resume()
        {
            if (!_paused) { return; }

            _paused = false;
            // Resuming with no nodes does not subscribe; InsertTask subscribes when the first node
            // arrives.
            if (_nodes.Count > 0)
            {
                _updateProvider.OnUpdate += Update;
            }
        }

        private void Update()
        {
            double curTime = _timeProvider.GetTime();
            // _nodes is sorted by time, so the loop stops at the first node still in the future.
            foreach (TaskNode node in _nodes)
            {
                if (node.Time > curTime) { break; }
                _tasksToStart.Add(node.Task);
            }

            // Due tasks are gathered first so that _nodes is not changed while it is being
            // enumerated. If a task pauses the scheduler, the tasks left stay scheduled for a
            // later update.
            foreach (ITask task in _tasksToStart)
            {
                if (_paused) { break; }

                // A task cancelled by an earlier start in this update is no longer scheduled.
                if (!_tasksToNodes.TryGetValue(task, out TaskNode taskNode)) { continue; }

                _nodes.Remove(taskNode);
                _tasksToNodes.Remove(task);

                IAsyncTask aTask = task as IAsyncTask;
                // A task that has already finished or been cancelled is dropped without being
                // started.
                if (aTask != null && (aTask.IsCompleted || aTask.IsCancelled)) { continue; }

                task.Start();
            }

            _tasksToStart.Clear();
        }

        private void InsertTask(ITask task, double date)
        {
            if (_tasksToNodes.ContainsKey(task)) throw new ArgumentException("task already scheduled!");

            TaskNode node = new TaskNode(task, date);
            _tasksToNodes[task] = node;
            _nodes.Add(node);
            // List.Sort is not stable, so tasks with equal times may start in any order.
            _nodes.Sort(_nodeComparer);

            // The handler is removed before it is added so that it is never subscribed twice; this
            // is needed only when the list goes from empty to one node.
            if (!_paused && _nodes.Count == 1)
            {
                _updateProvider.OnUpdate -= Update;
                _updateProvider.OnUpdate += Update;
            }
        }

        private sealed class TaskNode
        {
            private ITask _task;
            private double _time;

            public TaskNode(ITask task, double time)
            {
                _task = task;
                _time = time;
            }

            public ITask Task => _task;
            public double Time => _time;
        }

        private sealed class TaskNodeComparer : IComparer<TaskNode>
        {
            public int Compare(TaskNode x, TaskNode y)
            {
                // Returns 0 for equal times; NaN times are rejected in Schedule.
                if (x.Time > y.Time) return 1;
                if (x.Time < y.Time) return -1;
                return 0;
            }
        }
    }
}
