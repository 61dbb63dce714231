/*
 * Draws one department card: a rarity frame by status, the name, the icon and the selection frame.
 * It then shows either a level with an experience bar or a notice when the department is locked or
 * at its maximum level. Zenject builds the card through Factory and passes its view model to
 * OnPostInject. That method subscribes to the selection flag and to the provider's data changes
 * and draws once; OnDestroy removes both subscriptions. Clicks go out through Clicked and
 * DoubleClicked, carrying the card's view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Services;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Office {
    public class DepartmentCardView : MonoBehaviour {
        [Serializable]
        public class DepartmentStateSprite {
            public DepartmentStatus DepartmentStatus;
            public Sprite Sprite;
        }

        [SerializeField]
        private Image _selectionFrameImage = null;

        [SerializeField]
        private Image _rarityFrame;

        [SerializeField]
        private UiTextLocalizerComponent _levelText;

        [SerializeField]
        private UiTextLocalizerComponent _nameText;

        [SerializeField]
        private Image _image;

        [SerializeField]
        private RectTransform _progressBar = null;

        [SerializeField]
        private RectTransform _progressBarMask;

        [SerializeField]
        private Text _progressText = null;

        [SerializeField]
        private UiTextLocalizerComponent _infoText = null;

        [SerializeField]
        private Text _reputationText;

        [SerializeField]
        private List<DepartmentStateSprite> _departmentStateSprites;

        [Inject]
        private ImageManager _imageManager;

        [SerializeField]
        private Color _activeColorLevelText;

        [SerializeField]
        private Color _inactiveColorLevelText;

        /// <summary>
        /// Width of _progressBarMask at full fill; DrawProgressBar scales it by the experience
        /// ratio.
        /// </summary>
        private const int ProgressBarMaxWidth = 200;


        public DepartmentCardViewModel ViewModel;

        public event Action<DepartmentCardViewModel> Clicked = (a) => { };
        public event Action<DepartmentCardViewModel> DoubleClicked = (a) => { };


        /// <summary>
        /// Called by Zenject with the argument passed to Factory.Create. A null view model throws
        /// before any subscription is made.
        /// </summary>
        [Inject]
        public void OnPostInject(DepartmentCardViewModel viewModel) {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");
            ViewModel = viewModel;
            
            ViewModel.Selected.Changed += DrawFrame;
            ViewModel.DepartmentDataProvider.DataChanged += Redraw;

            Redraw();
        }

        private void OnDestroy() {
            ViewModel.Selected.Changed -= DrawFrame;
            ViewModel.DepartmentDataProvider.DataChanged -= Redraw;
        }

        private void DrawFrame(bool active) {
            _selectionFrameImage.gameObject.SetActive(active);
        }

        private void Redraw() {
            // First throws if _departmentStateSprites has no entry for the current status, so each
            // status used needs a sprite assigned in the inspector.
            _rarityFrame.sprite = _departmentStateSprites.First(it => it.DepartmentStatus == ViewModel.DepartmentDataProvider.Status).Sprite;
            _nameText.SetKey(ViewModel.DepartmentDataProvider.DepartmentData.title);

            // The icon name is cut at its first dot before it is looked up as a department sprite,
            // so "sales.png" becomes "sales".
            _image.sprite = _imageManager.GetSprite(ImageManager.SpriteType.Departments, ViewModel.DepartmentDataProvider.DepartmentData.icon.Split('.').First());

            DrawFrame(ViewModel.Selected.Value);

            // Unavailable departments skip the level and the bar and show the required level
            // instead.
            if (!ViewModel.DepartmentDataProvider.Avaliable) {
                DrawLocked();
            } else {
                // Level text uses the inactive colour only for DepartmentStatus.Base and the
                // active colour for every other status.
                _levelText.GetComponent<Text>().color = ViewModel.DepartmentDataProvider.Status != DepartmentStatus.Base ? _activeColorLevelText : _inactiveColorLevelText;

                _levelText.gameObject.SetActive(true);
                _levelText.OutputObjects = new object[] { ViewModel.DepartmentDataProvider.DepartmentData.level };
                _levelText.SetText(string.Empty);

                DrawProgressBar();
            }
        }

        private void DrawLocked() {
            _levelText.gameObject.SetActive(false);
            _progressBar.gameObject.SetActive(false);

            _infoText.gameObject.SetActive(true);
            _infoText.OutputObjects = new object[] { ViewModel.DepartmentDataProvider.DepartmentData.require_level };
            _infoText.SetKey("office_departments_clarification_required_level");
        }

        private void DrawProgressBar() {
            // At the maximum level the bar is hidden and the info text shows the max-level notice.
            // Otherwise the bar is shown and the info text is hidden.
            if (ViewModel.DepartmentDataProvider.MaxLevelReached) {
                _progressBar.gameObject.SetActive(false);
                _infoText.gameObject.SetActive(true);
                _infoText.OutputObjects = new object[] { ViewModel.DepartmentDataProvider.DepartmentData.require_level };
                _infoText.SetKey("office_departments_clarification_max_level");
            } else {
                _progressBar.gameObject.SetActive(true);
                _infoText.gameObject.SetActive(false);

                // The cast to float keeps the ratio fractional. A current_exp of 50 and a
                // next_level of 200 give 0.25, so the mask width becomes 200 * 0.25 = 50 while its
                // height is kept.
                float fillPercent = ((float)ViewModel.DepartmentDataProvider.DepartmentData.current_exp / ViewModel.DepartmentDataProvider.DepartmentData.next_level);
                float height = _progressBarMask.sizeDelta.y;
                _progressBarMask.sizeDelta = new Vector2(ProgressBarMaxWidth * fillPercent, height);

                _progressText.text = $"{ViewModel.DepartmentDataProvider.DepartmentData.current_exp} / {ViewModel.DepartmentDataProvider.DepartmentData.next_level}";
            }

        }

        public void OnClick() {
            Clicked(ViewModel);
        }

        public void OnDoubleClick() {
            DoubleClicked(ViewModel);
        }

        public class Factory : PlaceholderFactory<DepartmentCardViewModel, DepartmentCardView> {
        }

    }
}
