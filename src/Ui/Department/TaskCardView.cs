/*
 * Draws one task card: its name, icon, selection frame and a status area that differs per task
 * status, and forwards single and double clicks with the card's view model. Instances come from
 * the Zenject Factory, which passes the TaskCardViewModel into OnPostInject. There the card
 * subscribes to the task's data changes and to the selection flag, and draws once. Each redraw
 * picks a drawer from _cardDrawers by the current status, and only the in-progress drawer shows
 * the time bar.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Services;
using Services.Localization;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TaskStatus = Ui.Office.TaskStatus;

namespace Ui.Department
{
    public class TaskCardView : MonoBehaviour
    {
        [Inject] private ILocalizationService _localizationService;
        [Inject] private ImageManager _imageManager;

        [SerializeField] private Image _selectionFrameImage;
        [SerializeField] private Image _rarityFrame;

        [SerializeField] private UiTextLocalizerComponent _nameText;
        [SerializeField] private Image _image;
        [SerializeField] private UiTextLocalizerComponent _statusTextLocalizerComponent;

        [SerializeField] private TimeBarView _timeBarView;

        [SerializeField] private Sprite _defaultSprite;
        [SerializeField] private Sprite _readyForCollectionSprite;
        [SerializeField] private Sprite _inProgressSprite;

        public event Action<TaskCardViewModel> Clicked = delegate { };
        public event Action<TaskCardViewModel> DoubleClicked = delegate { };
        public TaskCardViewModel ViewModel;

        /// <summary>
        /// Maps each task status to its drawer; a status without an entry makes Redraw throw.
        /// </summary>
        private readonly Dictionary<Office.TaskStatus, Action> _cardDrawers;

        public TaskCardView()
        {
            _cardDrawers = new Dictionary<Office.TaskStatus, Action>
            {
                {Office.TaskStatus.Done, DrawDone},
                {Office.TaskStatus.InProgress, DrawInProgress},
                {Office.TaskStatus.ReadyForCollection, DrawReadyForCollection},
                {Office.TaskStatus.ReadyToStart, DrawReadyToStart}
            };
        }

        public class Factory : PlaceholderFactory<TaskCardViewModel, TaskCardView>
        {
        }

        [Inject]
        public void OnPostInject(TaskCardViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel should be not null");
            }

            ViewModel = viewModel;
            ViewModel.TaskDataProvider.DataChanged += Redraw;
            // Selection changes only toggle the frame, without a full redraw.
            ViewModel.Selected.Changed += DrawFrame;
            Redraw();
        }

        /// <summary>
        /// Relies on OnPostInject having set ViewModel; both handlers added there are removed here.
        /// </summary>
        private void OnDestroy()
        {
            ViewModel.TaskDataProvider.DataChanged -= Redraw;
            ViewModel.Selected.Changed -= DrawFrame;
        }

        private void Redraw()
        {
            _nameText.SetKey(ViewModel.TaskDataProvider.TaskData.title.name_i18n_key);
            DrawFrame(ViewModel.Selected.Value);
            // The icon name is cut at its first dot, so "coffee.png" looks up the sprite "coffee".
            _image.sprite = _imageManager.GetSprite(ImageManager.SpriteType.OfficeTasks, ViewModel.TaskDataProvider.TaskData.title.icon_name.Split('.')[0]);
            _cardDrawers[ViewModel.TaskDataProvider.TaskStatus]();
        }

        private void DrawFrame(bool value)
        {
            _selectionFrameImage.gameObject.SetActive(value);
        }

        private void DrawReadyForCollection()
        {
            _timeBarView.gameObject.SetActive(false);
            _rarityFrame.sprite = _readyForCollectionSprite;
            _statusTextLocalizerComponent.SetKey("office_tasks_subtitle_reward");
        }

        private void DrawInProgress()
        {
            // The bar counts down from the task's start time over its duration, not reversed and
            // with no delayed start, so it fills as time passes.
            _timeBarView.SetViewModel(new TimeBarViewModel(
                ViewModel.TaskDataProvider.TaskData.started_ts.ToDateTime(),
                TimeSpan.FromSeconds(ViewModel.TaskDataProvider.TaskData.duration),
                false,
                false));
            _timeBarView.gameObject.SetActive(true);
            _rarityFrame.sprite = _inProgressSprite;
            _statusTextLocalizerComponent.SetKey("office_tasks_clarification_processing");
        }

        private void DrawReadyToStart()
        {
            _timeBarView.gameObject.SetActive(false);
            _rarityFrame.sprite = _defaultSprite;
            // Ready tasks show their duration as translated text, written straight into the Text
            // component instead of going through a localization key.
            _statusTextLocalizerComponent.gameObject.GetComponent<Text>().text =
                TimeSpan.FromSeconds(ViewModel.TaskDataProvider.TaskData.duration)
                    .ToStringWithTranslationAsSort(_localizationService);
        }

        private void DrawDone()
        {
            _timeBarView.gameObject.SetActive(false);
            _rarityFrame.sprite = _defaultSprite;
            _statusTextLocalizerComponent.SetKey("office_tasks_clarification_completed");
        }

        /// <summary>
        /// Called by the UI with no argument; the card supplies its own view model to listeners.
        /// </summary>
        public void OnClick()
        {
            Clicked(ViewModel);
        }

        public void OnDoubleClick()
        {
            DoubleClicked(ViewModel);
        }
    }
}
