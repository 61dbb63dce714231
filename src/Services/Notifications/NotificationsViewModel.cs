/*
 * Queues the notifications the service raises and signals Show for each one; the list view pulls
 * items from the queue as it has room. A Hide for a notification that is still queued removes it,
 * so it is never shown.
 */
namespace Services.Notifications {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Zenject;

	public class NotificationsViewModel {
		private readonly INotificationServiceData _notificationServiceData;

		private Queue<NotificationData> _notificationsQueue = new Queue<NotificationData>();

		private Action _show = () => { };

		[Inject]
		public NotificationsViewModel(INotificationServiceData notificationServiceData) {
			_notificationServiceData = notificationServiceData;
			_notificationServiceData.NotificationRequired += NotificationServiceDataOnNotificationRequired;
			_notificationServiceData.Hide += NotificationServiceDataOnHide;
		}

		private void NotificationServiceDataOnHide(Guid guid) {
			var notificationData = _notificationsQueue.FirstOrDefault(it => it.Guid == guid);
			if (notificationData != null) {
				// Queue has no removal by item, so the queue is copied to a list, the entry is
				// removed, and the queue is rebuilt in the same order.
				var notificationsList = _notificationsQueue.ToList();
				notificationsList.Remove(notificationData);
				_notificationsQueue = new Queue<NotificationData>(notificationsList);
			}
		}

		private void NotificationServiceDataOnNotificationRequired(NotificationData notificationData) {
			_notificationsQueue.Enqueue(notificationData);
			_show();
		}

		public NotificationData LastNotification {
			// Despite the name, this removes and returns the oldest queued item, and it throws if
			// the queue is empty.
			get { return _notificationsQueue.Dequeue(); }
		}

		public bool HasQueuedNotifications {
			get { return _notificationsQueue.Count > 0; }
		}

		public event Action Show {
			add { _show += value; }
			remove { _show -= value; }
		}
	}
}
