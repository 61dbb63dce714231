/*
 * Carries the department to open and, optionally, the index of a card to select; Dep is fixed at
 * construction, while SelectedIndex stays writable.
 */
using Services.Office;
using Ui.Base;

namespace Ui.Department
{
    public class DepartmentViewOptions : IViewOptions
    {
        public readonly DepartmentDataProvider Dep;
        public int? SelectedIndex;

        public DepartmentViewOptions(DepartmentDataProvider dep)
        {
            Dep = dep;
        }

        public DepartmentViewOptions(DepartmentDataProvider dep, int? selectedIndex)
        {
            Dep = dep;
            SelectedIndex = selectedIndex;
        }
    }
}
