/*
 * Handles open-interface stages: an opened interface whose id is among the stage targets is
 * reported as InterfaceOpened through ActionPerformed, which still checks Active and location.
 * Subscribes after injection and unsubscribes in Clean.
 */
using Services.Quests.Data;
using Ui.Mainscreen;
using Zenject;

namespace Services.Quests.StageCheckers
{
    [StrageCheckerActionType(ActionType.TYPE_OPEN_EXACT_INTERFACE)]
    public class InterfaceOpeneningChecker : AStageChecker
    {
        [Inject] private Ui.UiManager _uiManager;

        public InterfaceOpeneningChecker(System.Collections.Generic.List<string> data, string locationType) : base(data, locationType)
        {
        }

        protected override void OnPostInject()
        {
            _uiManager.InterfaceOpened += UiManagerOnInterfaceOpened;
        }

        private void UiManagerOnInterfaceOpened(string interfaceId)
        {
            if(Data.Contains(interfaceId))
                ActionPerformed(Services.Network.NetworkService.ClientActions.InterfaceOpened, interfaceId);
        }

        public override void Clean()
        {
            _uiManager.InterfaceOpened -= UiManagerOnInterfaceOpened;
        }
    }
}
