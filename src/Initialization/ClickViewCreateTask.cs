/*
 * Startup task that creates the click circle view through its factory and completes at once.
 */
using static ClickCircleView;
using Utils.Task;
using Zenject;

namespace Initialization
{
    internal class ClickViewCreateTask : InitializeTask
    {
        [Inject] private ClickCircleViewFactory _clickCircleViewFactory;

        protected override void OnStart()
        {
            _clickCircleViewFactory.Create();
            InvokeCompleted();
        }
    }    
}
