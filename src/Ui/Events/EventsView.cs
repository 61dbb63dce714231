/*
 * Shows a scrolling list of event cards, rebuilding every card whenever the view model raises
 * ContentChanged. Opening one card closes all the others. When the window is enabled it rebuilds
 * at the end of the frame, and if its options name an event, it switches the location selector to
 * that event's type and opens its card. Tutorial flows can disable controls here and place
 * attachment prefabs over the first card.
 */
using System.Collections;
using System.Collections.Generic;
using static Common.ResourceProvider;
using Ui.ChatMessage;
using Services;
using Ui.Base;
using Ui.EventCreate;
using Ui.EventParticipants;
using Ui.Mainscreen;
using System.Linq;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Events
{
	[ViewDefinition("Ui/Windows/Events/Events", "events")]
	public sealed partial class EventsView : AView<EventsViewModel>, IItemsModView
	{
		[SerializeField]
		ScrollRect _eventsScrollView;
		[SerializeField]
		RectTransform _emptyContentMessageContainer;
		[SerializeField]
		EventView _eventViewPrefab;
		[SerializeField]
		LocationTypeSelector _locationTypeSelector;

		[Inject]
		DiContainer _diContainer;
		[Inject]
		LocationTypeSelectorButton.Factory _locationTypeSelectorButtonfactory;
		[Inject]
		ItemSelectedSignal _itemSelectedSignal;

		List<EventView> _eventViews = new List<EventView>();

		void ValueOnChanged(string locationType)
		{
			ViewModel.LocationType = locationType;
		}

		protected override void OnBeforeClose()
		{
			ViewModel.ContentChanged -= OnContentChanged;
			ViewModel.CloseRequared -= OnCloseRequared;
		}

		void OnEnable()
		{
			StartCoroutine(ShowContentOnNextFrame());
		}

		IEnumerator ShowContentOnNextFrame()
		{
			// Defers the rebuild until the end of the current frame instead of building inside
			// OnEnable.
			yield return new WaitForEndOfFrame();
			OnContentChanged(ViewModel.Content);
			if (ViewOptions != null)
			{
				var targetedEventViewModel = ((EventsViewOptions)ViewOptions).EventViewModel;
				if (targetedEventViewModel != null)
				{
					_locationTypeSelector.Value.Value = targetedEventViewModel.LocationType;
					// Cards are matched by Id, so if no card has the target's Id, nothing is
					// opened.
					var targetEventView = _eventViews.FirstOrDefault(eventView => eventView.ViewModel.Id == targetedEventViewModel.Id);
					if (targetEventView != null)
					{
						targetEventView.IsInOpenedState = true;
					}
				}
			}
		}

		public void OnCreateEventButtonClick()
		{
			ViewModel.ShowEventCreateWindow();
		}

		void InstantiateElement(EventViewModel viewModel)
		{
			var eventView = Instantiate(_eventViewPrefab);
			// Fills the card's injected fields before it receives its view model.
			_diContainer.InjectGameObject(eventView.gameObject);
			eventView.SetViewModel(viewModel);
			eventView.OpenedStateChanged += OnOpenedStateChanged;
			eventView.transform.SetParent(_eventsScrollView.content.transform);
			// SetParent keeps the world transform, so the local scale is reset to one under the
			// content.
			eventView.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
			eventView.Clicked += OnEventClicked;
			_eventViews.Add(eventView);
		}

		void OnEventClicked(EventView eventView)
		{
			// Fires this window's Id with no payload, not the clicked card's.
			_itemSelectedSignal.Fire(Id, null);
		}

		void OnOpenedStateChanged(EventView changedEventView, bool inOpenedState)
		{
			if (inOpenedState)
			{
				// Closing the other cards may report false back here, and the if ignores it.
				var eventViewsToClose = _eventViews.Where(eventView => eventView != changedEventView);
				foreach (var eventViewToClose in eventViewsToClose)
				{
					eventViewToClose.IsInOpenedState = false;
				}
			}
		}

		void OnCloseRequared()
		{
			Close();
		}

		void OnContentChanged(IEnumerable<EventViewModel> viewModels)
		{
			ClearContent();
			CreateContent(viewModels);
		}

		void ClearContent()
		{
			_eventViews.ForEach(it => it.Clicked -= OnEventClicked);
			_eventViews.Clear();
			_eventsScrollView.StopMovement();
			_eventsScrollView.content.GetComponent<RectTransform>().ClearChildren();
		}

		public override void DisableControlsExcept(List<string> allowedElements)
		{
			base.DisableControlsExcept(allowedElements);
			// The base class does not cover the selector, so it is toggled separately.
			_locationTypeSelector.Interacable = false;
		}

		public override void EnableControls()
		{
			base.EnableControls();
			_locationTypeSelector.Interacable = true;
		}

		public GameObject AttachToItem(string itemId, string attachmentId, Vector3 offset, Vector3 rotation, Vector2 anchor)
		{
			// itemId is not used, and the overlay is anchored to the first card; with no cards,
			// null is returned.
			var eventView = _eventViews.FirstOrDefault();
			if (eventView == null)
			{
				return null;
			}

			// First throws when no attachment has attachmentId. Reparenting with false makes the
			// anchor, offset and rotation below relative to this window.
			var obj = Instantiate(ResourceProvider.UiAttachments.First(it => it.Id == attachmentId).GameObject, eventView.transform);
			obj.transform.SetParent(transform, false);
			var rect = (RectTransform)obj.transform;
			rect.anchorMin = rect.anchorMax = anchor;
			rect.anchoredPosition = offset;
			rect.rotation = Quaternion.Euler(rotation);
			// An index past the sibling count moves the overlay to the end, so it draws above its
			// siblings.
			obj.transform.SetSiblingIndex(999);
			return obj;
		}

		public void UnattachFromItem(string itemId, GameObject attachment)
		{
			if (attachment == null)
			{
				return;
			}

			GameObject.Destroy(attachment);
		}
	}
}
