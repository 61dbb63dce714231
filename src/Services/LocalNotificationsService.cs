/*
 * Keeps one Android local notification, asking the player to come back, scheduled a day ahead for
 * as long as the app runs. A coroutine on the injected MonoBehaviour cancels the previous
 * notification every minute and schedules a new one. If the app stops running, the last
 * notification fires one day after its last rescheduling. CreateNotification picks a random id not
 * used before, records it, and sends the notification. The cycle ends when the main-scene destroy
 * signal arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications;
using Utils;
using Zenject;
using Random = UnityEngine.Random;

namespace Services
{
    public class LocalNotificationsService
    {
        [Inject] private Localization.ILocalizationService _localizationService = default;

        [Inject] private DefaultMonoBehaviour _defaultMonoBehaviour = default;

        [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal = default;

        /// <summary>
        /// Null until the coroutine's first pass; afterwards it holds the id to cancel on the next
        /// pass.
        /// </summary>
        private int? _notPlayingMoreThanDayNotificationId;

        private bool _activeCycle;

        private List<int> _notificationIds = new List<int>();

        /// <summary>
        /// Interval between reschedules, one minute.
        /// </summary>
        private TimeSpan _periodTimeSpan = TimeSpan.FromMinutes(1);

        private string _title = "Social Hero";

        private TimeSpan _notPlayingMoreThanDayNotificationDelayTimeSpan = TimeSpan.FromDays(1);

        [Inject]
        public void OnPostInject()
        {
            _activeCycle = true;
            _defaultMonoBehaviour.StartCoroutine(CreateNotPlayingMoreThanDayNotification());
            _mainSceneIsGoingToDestroySignal.Listen(OnDestroy);
        }

        public void OnDestroy()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(OnDestroy);
            _defaultMonoBehaviour.StopCoroutine(CreateNotPlayingMoreThanDayNotification());
            // The loop checks this flag after each wait, so the coroutine ends on its next pass.
            _activeCycle = false;
        }

        private IEnumerator CreateNotPlayingMoreThanDayNotification()
        {
            while (_activeCycle)
            {
                if (_notPlayingMoreThanDayNotificationId != null)
                {
                    NotificationManager.Cancel(_notPlayingMoreThanDayNotificationId.Value);
                }
                var notification = CreateNotification(_notPlayingMoreThanDayNotificationDelayTimeSpan, _localizationService.Translate("push_description_other_return"));
                _notPlayingMoreThanDayNotificationId = notification.Id;
                yield return new UnityEngine.WaitForSeconds((float) _periodTimeSpan.TotalSeconds);
            }

        }

        public NotificationParams CreateNotification(TimeSpan delay, string message)
        {
            // Unity's integer Random.Range excludes the maximum, so ids run from 0 to int.MaxValue
            // - 1. Ids are drawn again until one is not in _notificationIds.
            var id = Random.Range(0, int.MaxValue);
            for (; _notificationIds.Contains(id);)
            {
                id = Random.Range(0, int.MaxValue);
            }

            // Ids are only ever added, so even cancelled ids are never reused.
            _notificationIds.Add(id);

            var notificationParams = new NotificationParams
            {
                Id = id,
                Delay = delay,
                Title = _title,
                Message = message,
                Ticker = "Ticker",
                Sound = true,
                Vibrate = true,
                Light = true,
                SmallIcon = NotificationIcon.Heart,
                SmallIconColor = new UnityEngine.Color(0f, 0.5f, 0f),
                LargeIcon = "app_icon"
            };

            // Sent with the Delay set above; the return value gives callers the id for later
            // cancelling.
            NotificationManager.SendCustom(notificationParams);

            return notificationParams;
        }
    }
}
