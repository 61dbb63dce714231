/*
 * Shows or hides its GameObject to follow whether an inspector-chosen quest target is active. The
 * initial state is read at injection, and later states arrive through the monitoring service's
 * event mapper until the object is destroyed.
 */
using Services.Quests;
using UnityEngine;
using Zenject;


namespace Ui.Quests
{
    public class QuestTargetMonitorView : MonoBehaviour
    {
        [SerializeField] private QuestTargetId _questTargetId;
         #region Inject
        [Inject] private QuestTargetMonitoringService _questTargetMonitoringService;
         #endregion
        
        [Inject]
        private void OnPostInject()
        {
            gameObject.SetActive(_questTargetMonitoringService.IsActive(_questTargetId));
            _questTargetMonitoringService.EventMapper.Subscribe(_questTargetId, Handler);
        }

        private void Handler(QuestTargetState questTargetState)
        {
            // Unity's overloaded == treats a destroyed object as null, so a notification that
            // arrives after destruction returns without touching gameObject.
            if (this == null)
            {
                return;
            }
            gameObject.SetActive(questTargetState.IsActive);
        }

        private void OnDestroy()
        {
            _questTargetMonitoringService.EventMapper.Unsubscribe(_questTargetId, Handler);
        }
    }
}
