/*
 * Keeps a list of value-carrying buttons in step with one observed Value. Clicks,
 * SelectNext/SelectPrevious, and in some cases AddButton and RemoveButton, write Value; its
 * Changed handler moves the Selected flag to the matching button and raises ButtonSelected.
 * CreateButtonsValues rebuilds the whole set, and ActivateButtons then subscribes clicks and
 * applies the initial value. Buttons are parented under the placeholder or this transform, and
 * each add or remove re-checks whether the up/down arrows show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ui.ColorSelector;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Ui.Utils.ASelector
{
    public abstract partial class AReinitableSelector<TButton, TValue> : MonoBehaviour, ISelectorView where TButton : ASelectorButton<TValue>
    {
        [SerializeField] private TButton _buttonPrefab;

        /// <summary>
        /// When true, SelectNext past the last button wraps to the first and SelectPrevious before
        /// the first wraps to the last; when false both stop at the end.
        /// </summary>
        [SerializeField] private bool _cycle;

        [SerializeField] private Button _buttonUp;
        [SerializeField] private Transform _placeholder;

        [SerializeField] private Button _buttonDown;

        [SerializeField] protected List<TButton> Buttons;

        /// <summary>
        /// Only gates clicks in OnButtonClicked; SelectNext, SelectPrevious and direct writes to
        /// Value still change the selection.
        /// </summary>
        [SerializeField] public bool Interacable = true;

        /// <summary>
        /// Starts with an empty handler so the event can be raised without a null check.
        /// </summary>
        public event Action<GameObject> ButtonSelected = (GameObject a) => {};
        public event Action<GameObject> InstantPointerRepositionRequired = (GameObject a) => {};
        /// <summary>
        /// Child count above which the arrows show; with the default 6, a seventh child turns them
        /// on.
        /// </summary>
        public int AcceptableButtonsCount = 6;

        protected TButton SelectedButton;

        public ObservedValue<TValue> Value = new ObservedValue<TValue>();

        public GameObject SelectedButtonGameObject
        {
            get { return SelectedButton == null ? null : SelectedButton.gameObject; }
        }

        public bool HaveButtons
        {
            get { return Buttons.Any(); }
        }

        protected AReinitableSelector()
        {
            // Subscribed in the constructor so every later write to Value reselects a button;
            // OnDestroy removes the handler.
            Value.Changed += OnValueChanged;
        }

        public void ReturtButtonsToPool()
        {
            // Only ItemPatternButtonView buttons go back to the pool; the Buttons list itself is
            // left as it is.
            Buttons.ForEach(it =>
            {
                if (it is ItemPatternButtonView)
                    (it as ItemPatternButtonView).ReturnToPool();
            });
        }

        public void CreateButtonsValues(IEnumerable<TValue> values, TValue initial,
            Func<TValue, TButton> creator = null, Action<TButton> destroyer = null)
        {
            // Click listeners are removed before each old button goes to destroyer or Destroy, so
            // an old button can no longer write Value.
            foreach (var it in Buttons)
            {
                it.Button.onClick.RemoveAllListeners();
                if (destroyer != null)
                    destroyer(it);
                else
                    Destroy(it.gameObject);
            }

            Buttons.Clear();

            foreach (var it in values)
            {
                CreateButton(it, creator);
            }

            // With no values the method stops here: nothing is activated and Value keeps its
            // previous content.
            if (!Buttons.Any())
            {
                return;
            }

            if (Buttons.Count > 0)
            {
                var container = Buttons[0].transform.parent;
                // Any pooled item left under the container that is not one of the new buttons is
                // returned to the pool.
                container.GetChildren().ForEach(x=>
                {
                    var cont = x.GetComponent<ItemPatternButtonView>();
                    if (cont == null) return;
                    if (!Buttons.Contains(cont as TButton))
                        cont.ReturnToPool();
                });
            }

            ActivateButtons(initial);
        }

        protected void ActivateButtons(TValue initial)
        {
            // Each button gets a click listener, and its Selected flag is set by comparing its
            // value with initial through the default equality comparer.
            Buttons.ForEach(it =>
            {
                SubscribeButton(it);
                it.Selected = EqualityComparer<TValue>.Default.Equals(it.Value, initial);
            });

            // If Value already equals initial, OnValueChanged is called directly instead of
            // assigning, so SelectedButton and ButtonSelected are refreshed for the rebuilt
            // buttons.
            if (EqualityComparer<TValue>.Default.Equals(Value.Value, initial))
            {
                OnValueChanged(initial);
            }
            else
            {
                Value.Value = initial;
            }
        }

        public TButton AddButton(TValue buttonValue, Func<TValue, TButton> creator)
        {
            // CreateButton adds the button to Buttons but does not subscribe it, so the listener
            // is attached here.
            var newButton = CreateButton(buttonValue, creator);
            SubscribeButton(newButton);
            // Only a button added to an empty selector becomes the selection; later additions
            // leave Value alone.
            if (Buttons.Count == 1)
            {
                if (EqualityComparer<TValue>.Default.Equals(Value.Value, buttonValue))
                    OnValueChanged(buttonValue);
                else
                    Value.Value = buttonValue;
            }
            return newButton;
        }

        private TButton CreateButton(TValue buttonValue, Func<TValue, TButton> creator = null)
        {
            // Value is assigned here only for prefab instances; a button from creator keeps
            // whatever value the creator gave it.
            var newButton = creator == null
                ? Instantiate(_buttonPrefab)
                : creator(buttonValue);

            if (creator == null)
                newButton.Value = buttonValue;

            // worldPositionStays false keeps the button's local layout, and SetAsLastSibling makes
            // the visual order follow the order of Buttons.
            newButton.transform.SetParent((_placeholder != null) ? _placeholder : transform, false);
            newButton.transform.SetAsLastSibling();
            Buttons.Add(newButton);

            OnButtonsContainerSiblingsCountChanged();

            return newButton;
        }

        public void RemoveButton(TValue buttonValue)
        {
            // First throws InvalidOperationException when no button has this value.
            var button = Buttons.First(it => EqualityComparer<TValue>.Default.Equals(it.Value, buttonValue));
            button.Button.onClick.RemoveAllListeners();
            Destroy(button.gameObject);
            Buttons.Remove(button);
            
            OnButtonsContainerSiblingsCountChanged();

            // Removing an unselected button leaves Value alone; removing the selected one moves to
            // the first remaining button, or default(TValue) when none remain.
            if (!EqualityComparer<TValue>.Default.Equals(Value.Value, buttonValue))
                return;

            Value.Value = Buttons.Any() ? Buttons.First().Value : default(TValue);
        }

        public void SubscribeButton(TButton button)
        {
            button.Button.onClick.AddListener(() =>
            {
                OnButtonClicked(button);
            });
        }

        private void OnValueChanged(TValue value)
        {
            // The old button is deselected first, so at most one button stays Selected.
            if (SelectedButton != null)
            {
                SelectedButton.Selected = false;
            }

            if (Buttons == null)
            {
                return;
            }

            // If no button matches, SelectedButton becomes null and ButtonSelected is not raised.
            SelectedButton = Buttons.FirstOrDefault(it => EqualityComparer<TValue>.Default.Equals(it.Value, value));


            if (SelectedButton == null)
            {
                return;
            }

            SelectedButton.Selected = true;
            ButtonSelected(SelectedButton.gameObject);
        }

        private void OnDestroy()
        {
            Buttons.ForEach(it => it.Button.onClick.RemoveAllListeners());
            Value.Changed -= OnValueChanged;
        }

        private void OnButtonClicked(TButton button)
        {
            if (!Interacable)
                return;

            Value.Value = button.Value;
        }

        public void SelectNext()
        {
            if (!Buttons.Any())
            {
                return;
            }

            // IndexOf gives -1 when nothing is selected; with a non-empty list -1 never equals
            // Count - 1, so the selection moves to Buttons[0].
            int currentIndex = Buttons.IndexOf(SelectedButton);

            // With 3 buttons and index 2, cycling selects index 0; otherwise the current value is
            // assigned again.
            if (currentIndex == (Buttons.Count - 1))
            {
                if (_cycle)
                {
                    Value.Value = Buttons[0].Value;
                    return;
                }
                else
                {
                    Value.Value = Buttons[currentIndex].Value;
                    return;
                }
            }
            
            Value.Value = Buttons[currentIndex + 1].Value;            
        }

        public void SelectPrevious()
        {
            if (!Buttons.Any())
            {
                return;
            }

            // When nothing is selected the index is -1, which is handled like the first button.
            int currentIndex = Buttons.IndexOf(SelectedButton);

            if (currentIndex <= 0)
            {
                if (_cycle)
                {
                    Value.Value = Buttons.Last().Value;
                    return;
                }
                else
                {
                    Value.Value = Buttons[0].Value;
                    return;
                }
            }
            
            Value.Value = Buttons[currentIndex - 1].Value;
            
        }

        /// <summary>
        /// The up and down arrows show only while the container holds more buttons than fit.
        /// </summary>
        private void OnButtonsContainerSiblingsCountChanged()
        {
            // childCount counts every child of the container, not only entries of Buttons.
            var container = (_placeholder != null) ? _placeholder : transform;
            var scrollable = container.childCount > AcceptableButtonsCount;
            if (_buttonUp != null)
            {
                _buttonUp.gameObject.SetActive(scrollable);
            }

            if (_buttonDown != null)
            {
                _buttonDown.gameObject.SetActive(scrollable);
            }
        }
    }
}
