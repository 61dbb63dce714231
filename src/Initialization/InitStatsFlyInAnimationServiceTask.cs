/*
 * Initialises the stats fly-in animation service synchronously and reports completion straight
 * from OnStart, with no failure path of its own.
 */
using Services;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitStatsFlyInAnimationServiceTask : InitializeTask
    {
        [Inject] private StatsFlyInAnimationService _statsFlyInAnimationService;

        protected override void OnStart()
        {
            _statsFlyInAnimationService.Init();
            InvokeCompleted();
        }
    }
}
