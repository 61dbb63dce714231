/*
 * Bundles the guid generated by NotificationsService with the options the notification was shown
 * with; NotificationView casts its view options to this type to read both.
 */
namespace Services.Notifications {
	using Ui.Base;
	using System;
	using UnityEngine;

	public class NotificationData : IViewOptions {
		public Guid Guid;

		public NotificationShowOptions NotificationShowOptions;

		public NotificationData(Guid guid, NotificationShowOptions notificationShowOptions) {
			Guid = guid;
			NotificationShowOptions = notificationShowOptions;
		}
	}
}
