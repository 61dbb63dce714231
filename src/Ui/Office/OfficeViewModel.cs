/*
 * Supplies the office screen with card view models for the manager's departments, tracks the
 * selected one and derives the manage button state from it. A change of selection, or a data
 * change on the selected department, raises RefreshRequired so the view redraws. The manage button
 * and TryOpenDepartment both open the department window, closing other windows, when the
 * department is available. Otherwise they show a notice with the required level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services.Office;
using Ui.Base;
using Ui.Department;
using Ui.Mainscreen;
using Utils;
using Zenject;

namespace Ui.Office {
    public class OfficeViewModel : AViewModel {
        public enum GoToDepartmentButtonStateEnum {
            Collection,
            Management,
            Unavaliable
        }

        [Inject]
        private OfficeManger _officeManger;

        [Inject]
        private UiManager _uiManager;

        [Inject]
        private ContextMessageManager _contextMessageManager;

        private DepartmentCardViewModel _selectedDepartment;

        public event Action RefreshRequired = () => { };

        public IEnumerable<DepartmentCardViewModel> GetDepartmentCardsViewModels => _officeManger.Departments.Select(it => new DepartmentCardViewModel(it));

        /// <summary>
        /// The setter needs a non-null value, since it is dereferenced. The old department is
        /// unsubscribed and deselected before the new one is marked and subscribed. As a result
        /// only one card shows the frame, and selecting the same card again does not subscribe
        /// twice.
        /// </summary>
        public DepartmentCardViewModel SelectedDepartment {
            get { return _selectedDepartment; }
            set {
                if (_selectedDepartment != null) {
                    _selectedDepartment.DepartmentDataProvider.DataChanged -= DepartmentDataProviderOnDataChanged;
                    _selectedDepartment.Selected.Value = false;
                }
                _selectedDepartment = value;
                _selectedDepartment.Selected.Value = true;
                _selectedDepartment.DepartmentDataProvider.DataChanged += DepartmentDataProviderOnDataChanged;
                RefreshRequired();
            }
        }

        private void DepartmentDataProviderOnDataChanged() {
            RefreshRequired();
        }

        public GoToDepartmentButtonStateEnum GoToDepartmentButtonState {
            get {
                // Availability is checked first, so an unavailable department reads as Unavaliable
                // even if its status is ReadyForCollection.
                if(!SelectedDepartment.DepartmentDataProvider.Avaliable)
                    return GoToDepartmentButtonStateEnum.Unavaliable;
                if (SelectedDepartment.DepartmentDataProvider.Status == DepartmentStatus.ReadyForCollection)
                    return GoToDepartmentButtonStateEnum.Collection;
                return GoToDepartmentButtonStateEnum.Management;
            }
        }

        public void OnManageButtonClick() {
            // Any state other than Unavaliable means the provider is available, so this test
            // matches the one in TryOpenDepartment.
            if (GoToDepartmentButtonState != GoToDepartmentButtonStateEnum.Unavaliable) {
                _uiManager.ShowWindow<Ui.Department.DepartmentView>(UiManager.ShowWindowMode.CloseOther, new DepartmentViewOptions(SelectedDepartment.DepartmentDataProvider));
            } else {
                _contextMessageManager.ShowNeutral("notice_department_unavailable", SelectedDepartment.DepartmentDataProvider.DepartmentData.require_level);
            }
        }

        public void TryOpenDepartment(DepartmentCardViewModel departmentCardViewModel) {
            if (departmentCardViewModel.DepartmentDataProvider.Avaliable) {
                _uiManager.ShowWindow<Ui.Department.DepartmentView>(UiManager.ShowWindowMode.CloseOther, new DepartmentViewOptions(departmentCardViewModel.DepartmentDataProvider));
            } else {
                _contextMessageManager.ShowNeutral("notice_department_unavailable", departmentCardViewModel.DepartmentDataProvider.DepartmentData.require_level);
            }
        }
    }
}
