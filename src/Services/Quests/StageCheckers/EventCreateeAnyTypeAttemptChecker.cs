/*
 * Handles stages that need any event-creation attempt: every attempt is reported with its event
 * type, whatever Data holds, through ActionPerformed, which still checks Active and location.
 * Subscribes after injection and unsubscribes in Clean.
 */
using Services.Network;
using Services.Quests.Data;
using Zenject;

namespace Services.Quests.StageCheckers
{
    [StrageCheckerActionType(ActionType.EVENT_CREATE_ANY_TYPE_ATTEMPT)]
    public class EventCreateeAnyTypeAttemptChecker : AStageChecker
    {
        [Inject] private TriedToCreateEventSignal _triedToCreateEventSignal;

        public EventCreateeAnyTypeAttemptChecker(System.Collections.Generic.List<string> data, string locationType) : base(data, locationType)
        {
        }

        protected override void OnPostInject()
        {
            _triedToCreateEventSignal += OnTriedToCreateEvent;
        }

        public override void Clean()
        {
            _triedToCreateEventSignal -= OnTriedToCreateEvent;
        }

        private void OnTriedToCreateEvent(string eventType)
        {
            ActionPerformed(NetworkService.ClientActions.EventCreateAnyTypeAttempt, eventType);
        }
    }
}
