/*
 * Lists the six icon choices for a notification, with Bell at value zero.
 */
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Bell = 0,
        Clock,
        Event,
        Heart,
        Message,
        Star

    }
}
