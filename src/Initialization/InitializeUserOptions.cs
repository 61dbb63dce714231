/*
 * Initialization step that calls Init on the user options service and completes immediately after
 * that call returns.
 */
using Services.UserOptionsService;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitializeUserOptions : InitializeTask
    {
        [Inject]
        IUserOptionsService _userOptionsService;

        protected override void OnStart()
        {
            _userOptionsService.Init();
            InvokeCompleted();
        }
    }
}
