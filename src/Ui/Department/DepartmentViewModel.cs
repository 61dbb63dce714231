/*
 * Backs a department screen: it lists the department's tasks as cards, tracks one selected card,
 * and turns the selected task's status into the state and behaviour of a single execute button
 * that starts, boosts or collects. SetViewOptions must run first, since every query walks
 * _viewOptions.Dep.TaskDataProviders. SelectedTask must be set before ExecuteButtonState or the
 * click handler are used, as both dereference _selectedTask. Changes from the department or the
 * selected task are passed on through RefreshRequired. LockButton is raised when an action is sent
 * and cleared when data comes back or the selection changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ui.Base;
using Ui.Mainscreen;
using Ui.Office;
using Utils;
using Zenject;
using TaskStatus = Ui.Office.TaskStatus;

namespace Ui.Department
{
    public class DepartmentViewModel : AViewModel
    {
        public enum ExecuteButtonStateEnum { Collect, Start, Inactive , Boost}

        [Inject] private ContextMessageManager _contextMessageManager;
        [Inject] private Services.BuyForGameCurrencyService _buyForGameCurrencyService;
        [Inject] private UiManager _uiManager;

        [Inject] private Office.DepartmentOpenedSignal _departmentOpenedSignal;
        
        private TaskCardViewModel _selectedTask;
        private DepartmentViewOptions _viewOptions;

        /// <summary>
        /// Set to true right before a start, boost or collect call, and set back to false by
        /// RequireRefresh, OnRewardCollected or a new selection, so the view can block repeated
        /// presses while a request is pending.
        /// </summary>
        public ObservedValue<bool> LockButton = new ObservedValue<bool>();

        public event Action RefreshRequired = () => { };
        public event Action RewardCollectionAnimationRequired = () => { };

        public TaskCardViewModel SelectedTask
        {
            get => _selectedTask;
            set
            {
                // The previous card is unhooked first so a deselected task no longer triggers
                // refreshes; the new value must not be null, since it is dereferenced below.
                if (_selectedTask != null)
                {
                    _selectedTask.TaskDataProvider.DataChanged -= RequireRefresh;
                    _selectedTask.TaskDataProvider.RewardCollected -= OnRewardCollected;
                    _selectedTask.Selected.Value = false;
                }

                _selectedTask = value;
                _selectedTask.Selected.Value = true;
                _selectedTask.TaskDataProvider.DataChanged += RequireRefresh;
                _selectedTask.TaskDataProvider.RewardCollected += OnRewardCollected;
                RefreshRequired();
                // A new selection restarts the two-press boost confirmation.
                _timesToPressLeft = TimesToPress;
                LockButton.Value = false;
            }
        }

        private void OnRewardCollected()
        {
            RewardCollectionAnimationRequired();
            LockButton.Value = false;
        }

        public void SetViewOptions(DepartmentViewOptions viewOptions)
        {
            // Swapping options drops the old department subscription, so only one department
            // drives refreshes.
            if (_viewOptions != null)
            {
                _viewOptions.Dep.DataChanged -= RequireRefresh;
            }

            _viewOptions = viewOptions;
            _viewOptions.Dep.DataChanged += RequireRefresh;
            _departmentOpenedSignal.Fire(_viewOptions.Dep.DepartmentData.dep_id);
        }

        private void RequireRefresh()
        {
            RefreshRequired();
            LockButton.Value = false;
        }

        /// <summary>
        /// Builds fresh TaskCardViewModel objects on every enumeration, each with Selected false,
        /// so callers should enumerate once and keep the result.
        /// </summary>
        public IEnumerable<TaskCardViewModel> GetTaskViewModels =>
            _viewOptions.Dep.TaskDataProviders.Select(it => new TaskCardViewModel(it));

        /// <summary>
        /// Covers every TaskStatus the button can show; a status not listed here makes
        /// ExecuteButtonState throw on lookup.
        /// </summary>
        private readonly Dictionary<TaskStatus, ExecuteButtonStateEnum> _tasksStatusMapper =
            new Dictionary<TaskStatus, ExecuteButtonStateEnum>()
            {
                {TaskStatus.Done, ExecuteButtonStateEnum.Inactive},
                {TaskStatus.ReadyForCollection, ExecuteButtonStateEnum.Collect},
                {TaskStatus.InProgress, ExecuteButtonStateEnum.Boost},
                {TaskStatus.ReadyToStart, ExecuteButtonStateEnum.Start},
            };

        public ExecuteButtonStateEnum ExecuteButtonState
        {
            get
            {
                // Any other task that is in progress or waiting for collection disables the
                // button, whatever the selected task's own status is.
                if (IsExecutingOther)
                {
                    return ExecuteButtonStateEnum.Inactive;
                }

                if (HavingNotCollectedReward)
                {
                    return ExecuteButtonStateEnum.Inactive;
                }

                return _tasksStatusMapper[_selectedTask.TaskDataProvider.TaskStatus];
            }
        }

        private bool IsExecutingOther => _viewOptions.Dep.TaskDataProviders.Any(it =>
            it.TaskStatus == TaskStatus.InProgress &&
            it != _selectedTask.TaskDataProvider);

        private bool HavingNotCollectedReward => _viewOptions.Dep.TaskDataProviders.Any(it =>
            it.TaskStatus == TaskStatus.ReadyForCollection &&
            it != _selectedTask.TaskDataProvider);

        private const int TimesToPress = 2;

        private int _timesToPressLeft;

        /// <summary>
        /// Each press is checked in the same order as ExecuteButtonState, but shows a notice
        /// explaining why nothing happened.
        /// </summary>
        public void ExecuteCollectBoostButtonClicked()
        {
            if (SelectedTask.TaskDataProvider.TaskStatus == TaskStatus.Done)
            {
                _contextMessageManager.ShowNeutral("notice_task_already_completed");
                return;
            }

            if (HavingNotCollectedReward)
            {
                _contextMessageManager.ShowNeutral("notice_task_not_collected");
                return;
            }

            if (IsExecutingOther)
            {
                _contextMessageManager.ShowNeutral("notice_task_already_processing");
                return;
            }

            switch(_selectedTask.TaskDataProvider.TaskStatus)
            {
                case TaskStatus.ReadyToStart:
                    LockButton.Value = true;
                    SelectedTask.TaskDataProvider.StartTask();
                    break;
                case TaskStatus.InProgress:
                    // Boosting costs hard currency, so it takes two presses. With TimesToPress 2,
                    // the first press finds 2 left, shows a hint and drops the count to 1. The
                    // second press finds 1, resets the count to 2 and asks to pay BoostPrice.
                    if(_timesToPressLeft > 1)
                    {
                        _contextMessageManager.ShowPositive("notice_task_speed_up");
                        _timesToPressLeft--;
                    }
                    else
                    {
                        _timesToPressLeft = TimesToPress;
                        // The button locks and Boost runs only inside the purchase callback, so
                        // nothing is locked unless that callback runs.
                        _buyForGameCurrencyService.BuyForHardCurrency(SelectedTask.TaskDataProvider.BoostPrice, () =>
                        {
                            LockButton.Value = true;
                            SelectedTask.TaskDataProvider.Boost();
                        });
                    }
                    break;
                case TaskStatus.ReadyForCollection:
                    LockButton.Value = true;
                    SelectedTask.TaskDataProvider.CollectReward();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void OnBeforeViewClosed()
        {
            _viewOptions.Dep.DataChanged -= RequireRefresh;
        }

        public void OnBackButtonClick()
        {
            _uiManager.ShowWindow<OfficeView>(UiManager.ShowWindowMode.CloseOther);
        }

        /// <summary>
        /// Runs start or collect straight away. Both the status read and the action are the card's.
        /// </summary>
        public void TaskAutoActoion(TaskCardViewModel viewModel)
        {
            // The guards here compare against the selected task, not the card passed in. Starting
            // is also held back while another task's reward waits, and other statuses are ignored.
            if (IsExecutingOther)
            {
                return;
            }

            switch (viewModel.TaskDataProvider.TaskStatus)
            {
                case TaskStatus.ReadyToStart:
                    if (HavingNotCollectedReward)
                    {
                        return;
                    }

                    viewModel.TaskDataProvider.StartTask();
                    break;
                case TaskStatus.ReadyForCollection:
                    viewModel.TaskDataProvider.CollectReward();
                    break;
            }
        }
    }
}
