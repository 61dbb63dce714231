using Ui.Dialogs;

namespace Services.Dialogs
{
    public partial class DialogEngine
    {
        /// <summary>
        /// Opens the dialog window on the graph's first node, or queues the graph while a window
        /// or another graph is on screen. The engine follows the graph's nodes until it closes.
        /// </summary>
        private void ShowGraph(DialogGraph graph)
        {
            if (BlockingWindows() || _currentDialogGraph != null)
            {
                _dialogQueue.Enqueue(graph);
                return;
            }

            _currentDialogGraph = graph;
            graph.Current.Changed += CurrentOnChanged;
            _uiManager.ShowWindow<DialogView>(new DialogViewOptions(graph.Current.Value));
        }
    }
}
