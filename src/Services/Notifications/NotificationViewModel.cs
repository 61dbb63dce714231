/*
 * Per-card view model that forwards accept, reject and close to the notification service under its
 * guid, and turns the service's Hide for that guid into CloseRequired for the view.
 */
namespace Services.Notifications {
	using System;
	using Ui.Base;
	using Zenject;

	public class NotificationViewModel : AViewModel {
		/// <summary>
		/// Starts as a no-op, so raising the event needs no null check even when no view is
		/// attached.
		/// </summary>
		private Action _closeRequired = () => { };

		protected readonly INotificationServiceData NotificationServiceData;
		protected Guid Guid;

		[Inject]
		protected NotificationViewModel(INotificationServiceData notificationServiceData) {
			NotificationServiceData = notificationServiceData;
			NotificationServiceData.Hide += NotificationServiceDataOnHide;
		}

		public event Action CloseRequired {
			add { _closeRequired += value; }
			remove { _closeRequired -= value; }
		}

		private void NotificationServiceDataOnHide(Guid guid) {
			if (Guid != guid) return;
			_closeRequired();
		}

		/// <summary>
		/// Every close reports Closed to the service and then stops listening for Hide.
		/// </summary>
		protected sealed override void OnBeforeViewClosed() {
			CloseInitiated();
			NotificationServiceData.Hide -= NotificationServiceDataOnHide;
		}

		public void SetGuid(Guid guid) {
			Guid = guid;
		}

		public void CloseInitiated() {
			NotificationServiceData.Close(Guid);
		}

		public void Accept() {
			NotificationServiceData.Accept(Guid);
		}

		public void Reject() {
			NotificationServiceData.Reject(Guid);
		}
	}
}
