/*
 * One object serves both sides of notifications. Callers show, hide, accept, reject or close by
 * guid, and each call only raises the matching event for views and view models to handle. No
 * notification state is stored here.
 */
namespace Services.Notifications {
	using System;

	public class NotificationsService : INotificationsService, INotificationServiceData {
		/// <summary>
		/// Each backing delegate starts as a no-op, so Invoke has a target even when nobody has
		/// subscribed.
		/// </summary>
		private Action<NotificationData> _notificationRequired = a => { };
		private Action<Guid> _accepted = a => { };
		private Action<Guid> _closed = a => { };
		private Action<Guid> _rejected = a => { };
		private Action<Guid> _hide = a => { };

		public Guid ShowNotification(NotificationShowOptions notificationShowOptionsOptions) {
			// The returned guid is the key for later HideNotification calls and for matching
			// Accepted, Rejected and Closed events.
			var guid = Guid.NewGuid();
			var notificationData = new NotificationData(guid, notificationShowOptionsOptions);
			_notificationRequired.Invoke(notificationData);
			return guid;
		}

		public void HideNotification(Guid guid) {
			_hide.Invoke(guid);
		}

		public void Accept(Guid guid) {
			_accepted.Invoke(guid);
		}

		public void Reject(Guid guid) {
			_rejected.Invoke(guid);
		}

		public void Close(Guid guid) {
			_closed.Invoke(guid);
		}

		#region INotificationServiceData

		public event Action<NotificationData> NotificationRequired {
			add { _notificationRequired += value; }
			remove { _notificationRequired -= value; }
		}

		public event Action<Guid> Accepted {
			add { _accepted += value; }
			remove { _accepted -= value; }
		}

		public event Action<Guid> Closed {
			add { _closed += value; }
			remove { _closed -= value; }
		}

		public event Action<Guid> Rejected {
			add { _rejected += value; }
			remove { _rejected -= value; }
		}

		public event Action<Guid> Hide {
			add { _hide += value; }
			remove { _hide -= value; }
		}

		#endregion
	}
}
