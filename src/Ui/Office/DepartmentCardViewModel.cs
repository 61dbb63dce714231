/*
 * Pairs a department's data provider with an observable selected flag that starts false.
 * OfficeViewModel sets the flag and DepartmentCardView draws it.
 */
using Services.Office;
using Utils;

namespace Ui.Office {
    public class DepartmentCardViewModel {
        public DepartmentCardViewModel(DepartmentDataProvider department) {
            Selected = new ObservedValue<bool>(false);
            DepartmentDataProvider = department;
        }

        public ObservedValue<bool> Selected { get; private set; }
        public DepartmentDataProvider DepartmentDataProvider { get; private set; }
    }
}
