/*
 * Tracks which of a set of SelectableButtons is selected and highlights it. It copies the button's
 * sprite, size and pivot onto an overlay image and tweens a pointer to the button. Clicks and
 * HighlightFirstActiveButton both go through OnButtonClick, which only records the button and
 * marks the view dirty; Update performs the actual Redraw later. ActivateButtons filters which
 * buttons are shown, and the selector hides itself when one or no button remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Utils
{
    public class Selector : MonoBehaviour
    {
        public enum Type
        {
            Vertical,
            Horizontal
        }

        /// <summary>
        /// Disable shows _plug and Enabale hides it; neither touches the buttons or the selection.
        /// </summary>
        [SerializeField] private GameObject  _plug;
        [SerializeField] private Type      _type;
        [SerializeField] private Image     _upperImage;
        [SerializeField] private RectTransform _pointer;
        [SerializeField] private SelectableButton _defaultSelectableButton;

        [SerializeField]
        public LayoutGroup ButtonsContainer;        
        [SerializeField]
        public List<SelectableButton> _selectableButtons = new List<SelectableButton>();
        /// <summary>
        /// GameObjects of the shown buttons, in _selectableButtons order; the first entry is what
        /// HighlightFirstActiveButton selects.
        /// </summary>
        private List<GameObject>      _activeButtons;

        public event Action ButtonSelected = () => { };

        private RectTransform _upperImagetransform;

        private DirtyFlag _dirtyFlag;

        public SelectableButton SelectedButton { get; private set; }

        private Sequence _sequence;

        [Inject]
        public void OnPostInject()
        {
            // An empty sequence is created up front so Redraw can call Kill on it the first time.
            _sequence = DOTween.Sequence();

            _dirtyFlag = DirtyFlag.DoNothing;
            _upperImagetransform = (RectTransform)_upperImage.transform;

            _activeButtons = new List<GameObject>();
            // Every serialized button starts out active; ActivateButtons can narrow this later.
            foreach (var selectableButton in _selectableButtons)
            {
                selectableButton.Clicked += OnButtonClick;
                _activeButtons.Add(selectableButton.gameObject);                      
            }

            HighlightFirstActiveButton();

            // Runs after the buttons are subscribed and the first one is highlighted, so the
            // default button is the one selected.
            if (_defaultSelectableButton != null)
            {
                _defaultSelectableButton.OnClick();
            }
        }

        public void ActivateButtons(Func<SelectableButton, bool> predicate = null)
        {
            _activeButtons = new List<GameObject>();
            foreach (var selectableButton in _selectableButtons)
            {
                // A null predicate shows every button; otherwise only accepted buttons are listed
                // and the rest are deactivated.
                bool enableButton = predicate == null || predicate(selectableButton);
                if (enableButton)
                {
                    _activeButtons.Add(selectableButton.gameObject);
                }
                selectableButton.gameObject.SetActive(enableButton);
            }
            
            HighlightFirstActiveButton();
        }

        private void HighlightFirstActiveButton()
        {
            // With 0 or 1 shown buttons there is nothing to choose, so the selector's GameObject
            // is hidden and no selection is made.
            if (_activeButtons.Count <= 1)
            {
                gameObject.SetActive(false);
                return;
            }
            
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            // Selects the first shown button through the same path as a click, so ButtonSelected
            // fires.
            OnButtonClick(_activeButtons.First().GetComponent<SelectableButton>());
        }

        public void OnButtonClick(SelectableButton button)
        {
            SelectedButton = button;
            _dirtyFlag = DirtyFlag.WaitForNextUpdate;
            // Listeners learn of the new selection at once, while the visual update follows two
            // Update calls later.
            ButtonSelected();
        }

        private void Update()
        {
            // A selection sets WaitForNextUpdate; the next Update moves to RedrawNow, and the one
            // after runs Redraw. This gives layout groups a frame to reposition buttons before
            // their position is read.
            switch (_dirtyFlag)
            {
                case DirtyFlag.DoNothing:
                    break;
                case DirtyFlag.WaitForNextUpdate:
                    _dirtyFlag = DirtyFlag.RedrawNow;
                    break;
                case DirtyFlag.RedrawNow:
                    _dirtyFlag = DirtyFlag.DoNothing;
                    Redraw();
                    break;
                default:
                    var message = string.Format("unsupported enum value: {0}", _dirtyFlag);
                    throw new InvalidOperationException(message);
            }
        }

        private void Redraw()
        {
            _sequence.Kill();
            _sequence = DOTween.Sequence();

            // The overlay takes the selected button's sprite, pivot, size and position, with the
            // position converted into this selector's local space.
            var image = SelectedButton.gameObject.GetComponent<Image>().sprite;

            _upperImage.sprite = image;
            
            var tBut = (RectTransform)SelectedButton.transform;
            var buttonGlobalPos = tBut.position;
            
            var pos = transform.InverseTransformPoint(buttonGlobalPos);
            
            _upperImagetransform.pivot = tBut.pivot;
            _upperImagetransform.sizeDelta = tBut.sizeDelta;
            
            
            _upperImagetransform.localPosition = pos;

            // Only one pointer axis is tweened, over 0.5 s with OutExpo; the earlier sequence was
            // killed first, so an unfinished move is stopped.
            switch (_type)
            {
                case Type.Horizontal:
                    _sequence.Join(_pointer.DOLocalMoveX(pos.x, 0.5f).SetEase(Ease.OutExpo));
                        break;
                case Type.Vertical:
                    _sequence.Join(_pointer.DOLocalMoveY(pos.y, 0.5f).SetEase(Ease.OutExpo));
                        break;
                default:
                    var message = string.Format("unsupported enum value: {0}", _type);
                    throw new Exception(message);
            }
        }

        private void OnDestroy()
        {
            // Unhooks every serialized button, including those that ActivateButtons has hidden.
            foreach (var it in _selectableButtons)
            {
                it.Clicked -= OnButtonClick;
            }

            if (_sequence != null)
            {
                _sequence.Kill();
                _sequence = null;
            }
        }

        public void Disable()
        {
            _plug.SetActive(true);
        }

        public void Enabale()
        {
            _plug.SetActive(false);

        }

        private enum DirtyFlag
        {
            DoNothing,
            WaitForNextUpdate,
            RedrawNow
        }
    }
}
