// Stand-in for the local push notifications plug-in (Assets.SimpleAndroidNotifications; src holds
// NotificationParams and NotificationIcon): nothing reaches a device; the scheduled notifications
// are kept until cancelled.
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        /// <summary>The notifications scheduled and not cancelled, by id.</summary>
        public static Dictionary<int, NotificationParams> Scheduled { get; } = new Dictionary<int, NotificationParams>();

        public static void SendCustom(NotificationParams notificationParams)
        {
            Scheduled[notificationParams.Id] = notificationParams;
            Debug.Log($"[Notifications] scheduled {notificationParams.Id} in {notificationParams.Delay}: {notificationParams.Message}");
        }

        public static void Cancel(int id)
        {
            Scheduled.Remove(id);
            Debug.Log($"[Notifications] cancelled {id}");
        }
    }
}
