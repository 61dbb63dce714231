/*
 * Turns an initialize task into a monitor that jumps straight to full progress and completes when
 * the task either completes or fails, with no progress in between.
 */
using Utils.Task;

// ReSharper disable once CheckNamespace
namespace Utils.Monitoring
{
    public class InitializeTaskMonitor : AProcessMonitor
    {
        private readonly IInitializeTask<InitializeErrorInfo> _task;
        public InitializeTaskMonitor(IInitializeTask<InitializeErrorInfo> task)
        {
            _task = task;
        }
        
        public override void Start()
        {
            _task.Completed += TaskOnDone;
            _task.Failed += TaskOnDone;
        }

        private void TaskOnDone(IInitializeTask<InitializeErrorInfo> initializeTask)
        {
            ReportProgress(1f);
            ReportCompleted();
        }
    }
}
