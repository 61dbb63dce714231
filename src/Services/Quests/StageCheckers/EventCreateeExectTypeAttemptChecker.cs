/*
 * Handles stages that need an event-creation attempt of a listed type: only attempts whose event
 * type is in the stage targets are reported, through ActionPerformed, which still checks Active
 * and location. Subscribes after injection and unsubscribes in Clean.
 */
using Services.Network;
using Services.Quests.Data;
using Zenject;

namespace Services.Quests.StageCheckers
{
    [StrageCheckerActionType(ActionType.EVENT_CREATE_EXECT_TYPE_ATTEMPT)]
    public class EventCreateeExectTypeAttemptChecker : AStageChecker
    {
        [Inject] private TriedToCreateEventSignal _triedToCreateEventSignal;

        public EventCreateeExectTypeAttemptChecker(System.Collections.Generic.List<string> data, string locationType) : base(data, locationType)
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
            if(Data.Contains(eventType))
                ActionPerformed(NetworkService.ClientActions.EventCreateExectTypeAttempt, eventType);
        }
    }
}
