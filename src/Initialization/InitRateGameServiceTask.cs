/*
 * Initialises the rate-game service synchronously and completes the task inside OnStart.
 */
using Services;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitRateGameServiceTask : InitializeTask
    {
        [Inject] private RateGameService _rateGameService;

        protected override void OnStart()
        {   
            _rateGameService.Init();
            InvokeCompleted();
        }
    }
}
