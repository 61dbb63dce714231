using System.Collections.Generic;

namespace Services.Quests.Data
{
    /// <summary>
    /// Cache "IN/OUT of events" priorities
    /// </summary>
    public static class PriorityGetter
    {
        /// <summary>
        /// Lower number means higher priority; while an event runs, weekly and daily quests come
        /// first.
        /// </summary>
        public static Dictionary<QuestType, ushort> InEventPriority
            = new Dictionary<QuestType, ushort>()
            {
                { QuestType.Weekly, 0 },
                { QuestType.Daily, 1 },
                { QuestType.Story, 2 },
                { QuestType.Generated, 3 },
                { QuestType.Created, 4 },
                { QuestType.Auto, 5 }
            };

        /// <summary>
        /// Outside events the order flips, with generated, created and auto quests ahead.
        /// </summary>
        public static Dictionary<QuestType, ushort> OutofEventPriority
            = new Dictionary<QuestType, ushort>()
            {
                { QuestType.Generated, 0 },
                { QuestType.Created, 1 },
                { QuestType.Auto, 2 },
                { QuestType.Weekly, 3 },
                { QuestType.Daily, 4 },
                { QuestType.Story, 5 },
            };

        /// <summary>
        /// Returns Quest priority depends on In/Out of event state
        /// </summary>
        /// <param name="questType">Quest tyoe</param>
        /// <param name="inEvent">is in event</param>
        /// <returns>Priority</returns>
        public static int Priority(this QuestType questType, bool inEvent)
        {
            // A QuestType missing from the chosen table throws a KeyNotFoundException.
            return inEvent ? InEventPriority[questType] : OutofEventPriority[questType];
        }
    }
}
