/*
 * Combines child monitors into one weighted progress. Each child's current progress is scaled by
 * its weight over the total weight. The parent completes once every child reports IsCompleted.
 */
using System.Collections.Generic;
using System.Linq;

namespace Utils.Monitoring
{
    internal class MultiMonitor : AProcessMonitor
    {
        private readonly Dictionary<AProcessMonitor, int> _children;
        private int _totalWeight;

        public MultiMonitor(IEnumerable<KeyValuePair<AProcessMonitor, int>> children = null)
        {
            _children =
                children == null ? new Dictionary<AProcessMonitor, int>() : children.ToDictionary(p => p.Key, p => p.Value);
            _totalWeight = _children.Values.Sum();
        }

        public void AddChild(int weight, AProcessMonitor child)
        {
            _children.Add(child, weight);
            _totalWeight += weight;
        }

        public override void Start()
        {
            // Handlers are attached before child.Start, so a child that finishes synchronously
            // inside Start is still observed.
            foreach (var child in _children.Keys)
            {
                child.ProgressChanged += OnChildProgressChanged;
                child.Completed += OnChildCompleted;
                child.Start();
            }
        }

        private void OnChildProgressChanged(AProcessMonitor component, float progress)
        {
            ReportProgress(CalcTotalProgress());
        }
        
        private void OnChildCompleted(AProcessMonitor child)
        {
            child.ProgressChanged -= OnChildProgressChanged;
            child.Completed -= OnChildCompleted;
            if (_children.Keys.All(c => c.IsCompleted))
            {
                ReportCompleted();
            }
        }

        private float CalcTotalProgress()
        {
            // Example: weights 1 and 3 with progress 1 and 0.5 give 1*1/4 + 0.5*3/4 = 0.625.
            return _children.Sum(pair => pair.Key.CurrentProgress * pair.Value / _totalWeight);
        }
    }
}
