/*
 * Initializes the multiplayer map proxy and completes the task at once, with no failure path.
 */
using Map;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitMultiplayerMapProxyTask : InitializeTask
    {
        [Inject] private MultiplayerMapProxy _multiplayerMapProxy;

        protected override void OnStart()
        {
            _multiplayerMapProxy.Init();

            InvokeCompleted();
        }
    }
}
