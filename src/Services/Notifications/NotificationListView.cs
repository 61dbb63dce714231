/*
 * Shows queued notifications as NotificationView children of Placeholder, with at most
 * MaxNotificationsCount on screen at a time.
 */
namespace Services.Notifications {
	using UnityEngine;
	using Ui;
	using Zenject;

	public class NotificationListView : MonoBehaviour {
		[SerializeField] private Transform Placeholder;

		[SerializeField] private int MaxNotificationsCount;

		private int _notificationsCount;
		[Inject] private NotificationsViewModel _notificationsViewModel;

		[Inject] private UiManager _uiManager;

		[Inject]
		public void OnPostInject() {
			_notificationsViewModel.Show += NotificationsViewModelOnShow;
		}

		private void NotificationsViewModelOnShow() {
			// At the cap, the notification stays queued and is picked up when a shown view closes.
			if (_notificationsCount < MaxNotificationsCount) {
				// Reading LastNotification dequeues the oldest queued item.
				ShowNotification(_notificationsViewModel.LastNotification);
			}
		}

		private void ShowNotification(NotificationData notificationData) {
			_notificationsCount++;

			var view = _uiManager.Show<NotificationView>(notificationData);

			view.transform.SetParent(Placeholder, false);
			view.Closed += OnViewClosed;
		}

		private void OnViewClosed(Ui.Base.IView view) {
			_notificationsCount--;
			view.Closed -= OnViewClosed;

			// Each freed slot shows the next queued notification, so a backlog drains one item per
			// close.
			if (_notificationsViewModel.HasQueuedNotifications) {
				ShowNotification(_notificationsViewModel.LastNotification);
			}
		}
	}
}
