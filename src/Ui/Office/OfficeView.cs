/*
 * Lists each department as a card inside a scroll view and keeps one card selected. For the
 * selected department it shows a manage button whose look follows the view model's button state,
 * plus its reward, or no reward at the maximum level. Cards come from the injected factory and are
 * destroyed and unsubscribed on each rebuild and on close. DisableItemsExcept limits selection to
 * a set of department ids and EnableItems lifts the limit. Attaching objects to items throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Ui;
using UnityEngine;
using UnityEngine.UI;
using Ui.Base;
using Ui.Department;
using Ui.Utils;
using Zenject;

namespace Ui.Office {
    [ViewDefinition("Ui/Windows/Office", "office_departments")]
    public class OfficeView : AView<OfficeViewModel>, IItemsModView {
        [SerializeField]
        private ScrollRect _departmentsScrollView;

        [SerializeField]
        private Button _manageButton;

        [SerializeField]
        private Image _manageButtonImage;

        [SerializeField]
        private UiTextLocalizerComponent _manageButtonTextLocalizerComponent;

        [SerializeField]
        private Sprite _manageSprite;

        [SerializeField]
        private Sprite _collectSprite;

        [SerializeField]
        private Sprite _unavaliableSprite;

        [SerializeField]
        private RewardSubView _rewardSubView;

        [Inject]
        private DepartmentCardView.Factory _departmentCardViewFactory;

        private List<DepartmentCardView> _departmentsViews = new List<DepartmentCardView>();

        private readonly List<string> _allowedItemsIds = new List<string>();

        /// <summary>
        /// RefreshRequired is subscribed before the cards are built, so selecting the first card
        /// inside ShowDepartmentCards already redraws the button and the reward.
        /// </summary>
        protected override void OnViewModelReady() {
            ViewModel.RefreshRequired += RedrawKeepContent;
            ShowDepartmentCards(ViewModel.GetDepartmentCardsViewModels);
        }

        private void DestroyViews() {
            foreach (var departmentView in _departmentsViews) {
                Destroy(departmentView.gameObject);
                departmentView.Clicked -= OnDepartmentClicked;
                departmentView.DoubleClicked -= OnDepartmentDoubleClicked;
            }
        }

        private void ShowDepartmentCards(IEnumerable<DepartmentCardViewModel> viewModels) {
            DestroyViews();
            // Each access of GetDepartmentCardsViewModels builds new view models. ToList
            // enumerates it once, so the views and the stored list share the same instances.
            _departmentsViews = viewModels.Select(it => _departmentCardViewFactory.Create(it)).ToList();
            _departmentsViews.ForEach(InstantiateElement);
            // First throws when there are no departments. The first card is selected through the
            // same path as a click, so an id restriction can leave nothing selected.
            OnDepartmentClicked(_departmentsViews.First().ViewModel);
        }

        private void InstantiateElement(DepartmentCardView view) {
            view.transform.SetParent(_departmentsScrollView.content.transform);
            // SetParent keeps world scale by default, so the local scale is reset to one to match
            // the scroll content.
            view.GetComponent<RectTransform>().localScale = Vector3.one;

            view.Clicked += OnDepartmentClicked;
            view.DoubleClicked += OnDepartmentDoubleClicked;
        }

        private void OnDepartmentClicked(DepartmentCardViewModel departmentCardViewModel) {
            if (ItemSelectionForbiden(departmentCardViewModel)) {
                return;
            }
            ViewModel.SelectedDepartment = departmentCardViewModel;
        }

        private void OnDepartmentDoubleClicked(DepartmentCardViewModel departmentCardViewModel) {
        }

        private void RedrawKeepContent() {
            switch (ViewModel.GoToDepartmentButtonState) {
                case OfficeViewModel.GoToDepartmentButtonStateEnum.Collection:
                    _manageButtonTextLocalizerComponent.SetKey("office_departments_button_reward");
                    _manageButtonImage.sprite = _collectSprite;
                    _manageButton.gameObject.SetActive(true);
                    break;
                case OfficeViewModel.GoToDepartmentButtonStateEnum.Management:
                    _manageButtonTextLocalizerComponent.SetKey("office_departments_button_manage");
                    _manageButtonImage.sprite = _manageSprite;
                    _manageButton.gameObject.SetActive(true);
                    break;
                // This branch does not change the button's active state, so the button stays as
                // the previous state left it.
                case OfficeViewModel.GoToDepartmentButtonStateEnum.Unavaliable:
                    _manageButtonTextLocalizerComponent.SetKey("office_departments_button_manage");
                    _manageButtonImage.sprite = _unavaliableSprite;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (ViewModel.SelectedDepartment.DepartmentDataProvider.DepartmentData.IsMaxLevelReached) {
                _rewardSubView.Clear();
            } else {
                _rewardSubView.Show(ViewModel.SelectedDepartment.DepartmentDataProvider.DepartmentData.reward);
            }
        }

        public void OnManageButtonClick() {
            ViewModel.OnManageButtonClick();
        }

        public void OnCloseButtonClick() {
            Close();
        }

        protected override void OnBeforeClose() {
            DestroyViews();
            ViewModel.RefreshRequired -= RedrawKeepContent;
        }

        /// <summary>
        /// An empty allow list permits every card; otherwise only cards whose dep_id is listed can
        /// be selected. For example, the list {"hr"} forbids a card with id "sales".
        /// </summary>
        private bool ItemSelectionForbiden(DepartmentCardViewModel departmentCardViewModel) {
            return _allowedItemsIds.Any() && !_allowedItemsIds.Contains(departmentCardViewModel.DepartmentDataProvider.DepartmentData.dep_id);
        }

        public void DisableItemsExcept(List<string> items) {
            // Ids accumulate across calls until EnableItems clears them.
            _allowedItemsIds.AddRange(items);
        }

        public void EnableItems() {
            _allowedItemsIds.Clear();
        }

        public GameObject AttachToItem(string itemId, string attachmentId, Vector3 offset, Vector3 rotation, Vector2 anchor) {
            throw new NotSupportedException();
        }

        public void UnattachFromItem(string itemId, GameObject attachment) {
            throw new NotSupportedException();
        }
    }
}
