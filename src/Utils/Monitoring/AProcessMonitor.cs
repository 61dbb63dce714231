/*
 * Base for progress reporters: a subclass implements Start and calls ReportProgress and
 * ReportCompleted, which store the new state first and then raise ProgressChanged or Completed, so
 * handlers already see the updated values.
 */
using System;
namespace Utils.Monitoring
{
    public abstract class AProcessMonitor
    {
        public event Action<AProcessMonitor, float> ProgressChanged = delegate {};
        public event Action<AProcessMonitor> Completed = delegate {};
        
        public float CurrentProgress { get; private set; }
        public bool IsCompleted { get; private set; }

        public abstract void Start();

        protected void ReportProgress(float progress)
        {
            CurrentProgress = progress;
            ProgressChanged(this, progress);
        }

        protected void ReportCompleted()
        {
            IsCompleted = true;
            Completed(this);
        }
    }
}
