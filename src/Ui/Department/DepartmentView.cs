/*
 * Shows an office department's tasks as cards ordered by status and selects one on open. It drives
 * the execute button's label, sprite and alignment from serialized ButtonSettings for the view
 * model's current state. While the state is Boost, a coroutine refreshes the boost price each
 * second. DisableItemsExcept limits which task cards accept clicks, and AttachToItem places UI
 * attachments onto a card. The view model's refresh and reward-animation events are subscribed
 * when it is ready and removed before close.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Ui;
using static Common.ResourceProvider;
using Services;
using Services.Network.Responses.Base;
using Services.Office;
using Ui.Base;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Debug = UnityEngine.Debug;

namespace Ui.Department
{
    [ViewDefinition("Ui/Windows/Office/Department", "office_tasks")]
    public class DepartmentView : AView<DepartmentViewModel>, IItemsModView
    {
        [SerializeField]
        private Text _boostPriceText;

        [SerializeField]
        private ScrollRect _tasksScrollView;

        [SerializeField]
        private UiTextLocalizerComponent _buttonText;

        [SerializeField]
        private Image _buttonImage;

        [SerializeField]
        private RewardSubView _rewardSubView;

        [SerializeField]
        private Image _executeButtonSubImage;

        [SerializeField]
        private List<ButtonSettings> _buttonSettings;

        [SerializeField] 
        private Button _button;
        
        private List<TaskCardView> _tasksViews = new List<TaskCardView>();

        [Inject]
        private TaskCardView.Factory _taskCardViewFactory;

        [Inject]
        private OfficeManger _officeManger;

        [Inject]
        private ItemSelectedSignal _itemSelectedSignal;

        #region Private params

        private DepartmentViewOptions DepartmentViewOptions;

        private Coroutine _coroutine;

        #endregion

        [System.Serializable]
        public class ButtonSettings
        {
            public DepartmentViewModel.ExecuteButtonStateEnum ButtonState;
            public string Key;
            public Sprite Sprite;
            public TextAnchor Alinment;
        }

        /// <summary>
        /// The lock state is applied immediately as well as on change, and the options go to the
        /// view model before ShowTasks reads the task list.
        /// </summary>
        protected override void OnViewModelReady()
        {
            ViewModel.LockButton.Changed += LockButtonOnChanged;
            LockButtonOnChanged(ViewModel.LockButton.Value);
            
            // With no options passed, the first department is shown.
            DepartmentViewOptions = ViewOptions == null
                    ? new DepartmentViewOptions(_officeManger.Departments.First())
                    : (DepartmentViewOptions) ViewOptions;

            ViewModel.SetViewOptions(DepartmentViewOptions);
            
            ViewModel.RefreshRequired += RedrawKeepContent;
            ViewModel.RewardCollectionAnimationRequired += OnRewardCollectionAnimationRequired; 
            
            ShowTasks();
        }

        private void LockButtonOnChanged(bool b)
        {
            _button.interactable = !b;
        }

        private void OnRewardCollectionAnimationRequired()
        {
            // Collection runs at the end of the current frame rather than inside the event.
            StartCoroutine(RewardCollectionAnimationProcessWithOneFrameDelay());
        }

        private IEnumerator RewardCollectionAnimationProcessWithOneFrameDelay()
        {
            yield return new WaitForEndOfFrame();
            _rewardSubView.CollectReward();
        }
        
        private void OnEnable()
        {
            if (ViewModel.ExecuteButtonState == DepartmentViewModel.ExecuteButtonStateEnum.Boost)
                StartCoroutine(BoostPriceUpdating());
        }

        /// <summary>
        /// Loops until stopped or until its GameObject is deactivated, updating the price text once
        /// a second whenever a task is selected.
        /// </summary>
        private IEnumerator BoostPriceUpdating()
        {
            Debug.Log("Coroutine started;");
            while (true)
            {
                if (ViewModel.SelectedTask != null)
                {
                    _boostPriceText.text = ViewModel.SelectedTask.TaskDataProvider.BoostPrice.ToString();
                }

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame, so unhooking after it still works;
        /// the list itself is replaced by ShowTasks.
        /// </summary>
        private void DestroyViews()
        {
            foreach (var taskCardView in _tasksViews)
            {
                Destroy(taskCardView.gameObject);
                taskCardView.Clicked -= OnTaskClicked;
                taskCardView.DoubleClicked -= OnTaskDoubleClicked;
            }
        }

        /// <summary>
        /// Lower numbers show first; a status missing here makes ShowTasks throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Ui.Office.TaskStatus, int> _statusShowPriority
                = new Dictionary<Ui.Office.TaskStatus, int>
                  {
                          {Ui.Office.TaskStatus.ReadyForCollection, 0},
                          {Ui.Office.TaskStatus.InProgress, 1},
                          {Ui.Office.TaskStatus.ReadyToStart, 2},
                          {Ui.Office.TaskStatus.Done, 3},
                  };

        /// <summary>
        /// Selection order is the index from the options, then the first ReadyForCollection task,
        /// then the first InProgress task, then the first card; e.g. Done, InProgress, ReadyToStart
        /// sort to InProgress first and that card is selected. An empty task list throws on First.
        /// </summary>
        private void ShowTasks()
        {
            DestroyViews();
            _tasksViews = ViewModel.GetTaskViewModels
                    .OrderBy(it => _statusShowPriority[it.TaskDataProvider.TaskStatus])
                    .Select(it => _taskCardViewFactory.Create(it)).ToList();
            _tasksViews.ForEach(InstantiateElement);

            if (DepartmentViewOptions.SelectedIndex.HasValue)
            {
                // The index refers to the status-sorted order, not the view model's order.
                OnTaskClicked(_tasksViews[DepartmentViewOptions.SelectedIndex.Value].ViewModel);
                return;
            }

            TaskCardView firstTaskCardView = _tasksViews.FirstOrDefault(it =>
                    it.ViewModel.TaskDataProvider.TaskStatus == Ui.Office.TaskStatus.ReadyForCollection);
            if (firstTaskCardView != null)
            {
                OnTaskClicked(firstTaskCardView.ViewModel);
                return;
            }
            
             firstTaskCardView = _tasksViews.FirstOrDefault(it =>
                    it.ViewModel.TaskDataProvider.TaskStatus == Ui.Office.TaskStatus.InProgress);
            if (firstTaskCardView != null)
            {
                OnTaskClicked(firstTaskCardView.ViewModel);
                return;
            }

            OnTaskClicked(_tasksViews.First().ViewModel);
        }

        private void InstantiateElement(TaskCardView view)
        {
            view.Clicked += OnTaskClicked;
            view.DoubleClicked += OnTaskDoubleClicked;
            view.transform.SetParent(_tasksScrollView.content.transform);
            // SetParent keeps world position by default, so the scale is reset to one after moving
            // under the scroll content.
            view.GetComponent<RectTransform>().localScale = Vector3.one;
        }

        private void OnTaskClicked(TaskCardViewModel viewModel)
        {
            if (ItemSelectionForbiden(viewModel))
                return;

            ViewModel.SelectedTask = viewModel;
            // The signal carries this view's Id and the task id as a string, the same form the
            // allowed-ids filter compares.
            _itemSelectedSignal.Fire(Id, viewModel.TaskDataProvider.TaskData.id.ToString());
        }

        private void OnTaskDoubleClicked(TaskCardViewModel viewModel)
        {
        }

        private void RedrawKeepContent()
        {
            // In Boost the label gets an empty format argument, and the price loop is restarted
            // only while this component is enabled; other states hide the price and stop it.
            if (ViewModel.ExecuteButtonState == DepartmentViewModel.ExecuteButtonStateEnum.Boost)
            {
                _buttonText.OutputObjects = new object[] {string.Empty};
                _executeButtonSubImage.gameObject.SetActive(true);
                _boostPriceText.gameObject.SetActive(true);
                if(enabled)
                {
                    if(_coroutine != null)
                        StopCoroutine(_coroutine);
                    _coroutine = StartCoroutine(BoostPriceUpdating());
                }
            }
            else
            {
                _executeButtonSubImage.gameObject.SetActive(false);
                _boostPriceText.gameObject.SetActive(false);
                if(_coroutine != null)
                    StopCoroutine(_coroutine);
            }

            // First throws if no settings entry exists for the current state.
            ButtonSettings s = _buttonSettings.First(it => it.ButtonState == ViewModel.ExecuteButtonState);
            _buttonText.SetKey(s.Key);
            _buttonText.GetComponent<Text>().alignment = s.Alinment;
            _buttonImage.sprite = s.Sprite;

            // Needs a selected task, which ShowTasks sets on open.
            _rewardSubView.Show<OptionalBundleData>(ViewModel.SelectedTask.TaskDataProvider.TaskData.reward);
        }

        public void OnMainButtonClicked()
        {
            if (ViewModel.LockButton.Value)
                return;

            ViewModel.ExecuteCollectBoostButtonClicked();
        }

        public void OnBackButtonClick()
        {
            ViewModel.OnBackButtonClick();
        }

        public void OnCloseButtonClick()
        {
            Close();
        }

        protected override void OnBeforeClose()
        {
            DestroyViews();
            ViewModel.RefreshRequired -= RedrawKeepContent;
            ViewModel.RewardCollectionAnimationRequired -= OnRewardCollectionAnimationRequired; 
        }

        private readonly List<string> _allowedItemsIds = new List<string>();

        private bool ItemSelectionForbiden(TaskCardViewModel taskCardViewModel)
        {
            // An empty list allows every task; otherwise only listed ids, e.g. with only "7"
            // allowed a click on task 8 is ignored.
            return _allowedItemsIds.Any() && !_allowedItemsIds.Contains(taskCardViewModel.TaskDataProvider.TaskData.id.ToString());
        }
        
        public void DisableItemsExcept(List<string> items)
        {
            // Ids accumulate across calls until EnableItems clears them.
            _allowedItemsIds.AddRange(items);
        }

        public void EnableItems()
        {
            _allowedItemsIds.Clear();
        }

        /// <summary>
        /// Returns null when no card has that task id; an unknown attachment id throws on First.
        /// </summary>
        public GameObject AttachToItem(string itemId, string attachmentId, Vector3 offset, Vector3 rotation, Vector2 anchor)
        {
            TaskCardView card = _tasksViews.FirstOrDefault(it => it.ViewModel.TaskDataProvider.TaskData.id.ToString() == itemId);
            if (card == null)
                return null;
            
            GameObject attachmentGameObject = Instantiate(ResourceProvider.UiAttachments.First(it => it.Id == attachmentId).GameObject, card.transform);
            RectTransform rectTransform = (RectTransform)attachmentGameObject.transform;
            // Both anchors share one point, so the offset's x and y place the attachment relative
            // to it, and its z is dropped.
            rectTransform.anchorMin = rectTransform.anchorMax = anchor;
            rectTransform.anchoredPosition = offset;
            rectTransform.rotation = Quaternion.Euler(rotation);
            // An index past the last child moves the attachment to the end of the card's children,
            // drawing it above them.
            attachmentGameObject.transform.SetSiblingIndex(999);
            return attachmentGameObject;
        }

        public void UnattachFromItem(string itemId, GameObject attachment)
        {
            // Only the given attachment object is destroyed, and a null one is ignored.
            if (attachment == null)
                return;
            Destroy(attachment);
        }
    }
}
