/*
 * Startup task that creates an event-logger GameObject, configures it and gives it to the Grafana
 * service.
 */
using Mellemex.EventLog;
using Services;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitGrafanaTask : InitializeTask
    {
        [Inject] private GrafanaService _grafana;
        
        protected override void OnStart()
        {
            // A new, unnamed GameObject hosts the logger component.
            var eventLogger = new UnityEngine.GameObject().AddComponent<MellemexEventLogger>();
            eventLogger.Uri = "http://event-log.example";
            // Events are sent in packs of at most 10, with an automatic flush timeout of 10.
            eventLogger.MaxPackSize = 10;
            eventLogger.AutoFlushTimeout = 10;
            eventLogger.Domain = "sh";
            eventLogger.AllowConsoleOutput = true;
            
            _grafana.Init(eventLogger);
            
            InvokeCompleted();
        }
    }
}
