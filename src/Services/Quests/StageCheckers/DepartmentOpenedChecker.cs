/*
 * Handles open-department stages: on each department opening whose id is in the stage targets, it
 * reports DepartmentOpened through ActionPerformed, which still checks Active and location.
 * Subscribes after injection and unsubscribes in Clean.
 */
using Services.Quests.Data;
using Ui;
using Ui.Office;
using Zenject;

namespace Services.Quests.StageCheckers
{
    [StrageCheckerActionType(ActionType.TYPE_OPEN_EXACT_OFFICE_DEP)]
    public class DepartmentOpenedChecker : AStageChecker
    {
        [Inject] private DepartmentOpenedSignal _departmentOpenedSignal;

        public DepartmentOpenedChecker(System.Collections.Generic.List<string> data, string locationType) : base(data, locationType)
        {
        }

        protected override void OnPostInject()
        {
            _departmentOpenedSignal += DepartmentOpenedSignalOnEvent;
        }

        private void DepartmentOpenedSignalOnEvent(string departmentId)
        {
            // Ids not among the stage targets are ignored.
            if(Data.Contains(departmentId))
                ActionPerformed(Services.Network.NetworkService.ClientActions.DepartmentOpened, departmentId);
        }

        public override void Clean()
        {
            _departmentOpenedSignal -= DepartmentOpenedSignalOnEvent;
        }
    }
}
