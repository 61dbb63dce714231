/*
 * Persisted set of viewed event ids, loaded right after injection and capped at 100 entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services.UserOptionsService;
using Zenject;

namespace Services
{
    public class ViewedEventsService : ALocalOption<HashSet<int>>
    {
        private const int VIEWED_EVENTS_MAX_COUNT = 100;

        private readonly HashSet<int> _default = new HashSet<int>();
        public event Action<int> EventMarkedAsViewed = delegate {};

        /// <summary>
        /// Value is changed in place, which bypasses the Value setter, so nothing reaches
        /// PlayerPrefs until Save() is called.
        /// </summary>
        public void MarkAsViewed(int eventId)
        {
            Value.Add(eventId);

            if (Value.Count > 0)
            {
                EventMarkedAsViewed(Value.ToList().Last());
                // When the set holds more than 100 ids, one is removed: whichever comes first when
                // the set is enumerated.
                if (Value.Count > VIEWED_EVENTS_MAX_COUNT)
                {
                    Value.Remove(Value.ToList().First());
                }
            }

            EventMarkedAsViewed(eventId);
        }

        protected override void Apply(HashSet<int> value)
        {
        }

        /// <summary>
        /// Returns the same set instance every time; it becomes Value when nothing is stored.
        /// </summary>
        protected override HashSet<int> Default => _default;

        [Inject]
        private void OnPostInject()
        {
            Init();
        }
    }
}
