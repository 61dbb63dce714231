using System.Collections.Generic;
using System.Linq;
using Ui.EventCreate;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Events
{
    /// <summary>
    /// The list half of the events window: the location type buttons, the entries, and the
    /// tutorial's item locks.
    /// </summary>
    public sealed partial class EventsView
    {
        protected override void OnViewModelReady()
        {
            _locationTypeSelector.CreateButtonsValues(ViewModel.LocationTypes, ViewModel.LocationType,
                locationType => _locationTypeSelectorButtonfactory.Create(locationType));
            _locationTypeSelector.Value.Changed += ValueOnChanged;
            ViewModel.ContentChanged += OnContentChanged;
            ViewModel.CloseRequared += OnCloseRequared;
        }

        void CreateContent(IEnumerable<EventViewModel> viewModels)
        {
            foreach (var viewModel in viewModels)
            {
                InstantiateElement(viewModel);
            }

            _emptyContentMessageContainer.gameObject.SetActive(!_eventViews.Any());
        }

        /// <summary>
        /// Only the listed events (by id) can be joined.
        /// </summary>
        public void DisableItemsExcept(List<string> items)
        {
            _eventViews.ForEach(it => it.JoinEventButtonTransform.GetComponent<Button>().interactable = items.Contains(it.ViewModel.Id.ToString()));
        }

        public void EnableItems()
        {
            _eventViews.ForEach(it => it.JoinEventButtonTransform.GetComponent<Button>().interactable = true);
        }
    }
}
