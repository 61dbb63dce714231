/*
 * Reply carrying the pricing rules for events. Prices per event type, location and duration
 * multipliers, and member-type multipliers arrive as nested lists. The stats restrictions arrive
 * as a JSON string, which StatsRestrictions parses on first access into StatsRestriction and
 * Requirement objects.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class GetEventsPricingConfigResponse :
        AServerResponse<GetEventsPricingConfigResponse.EventPriceDefinition>
    {
        [Serializable]
        public sealed class EventPriceDefinition : AServerResponse<string>
        {
            public int boosted;
            public int level_limit;
            public string stats_restrictions;
            /// <summary>
            /// Both lists start empty, so an absent key leaves an empty list rather than null.
            /// </summary>
            public List<EventTypePrice> event_types = new List<EventTypePrice>();
            public List<MemberTypePrice> member_types = new List<MemberTypePrice>();

            /// <summary>
            /// Cache for the parsed stats_restrictions; it stays null until the first read.
            /// </summary>
            private List<StatsRestriction> _statsRestrictions;
            
            public List<StatsRestriction> StatsRestrictions
            {
                get {
                    // Parses stats_restrictions once and returns the same list after that, so
                    // later changes to the string are not seen. If the parse yields null, the
                    // cache stays null and the next read parses again.
                    if (_statsRestrictions == null)
                    {
                        _statsRestrictions =
                            JsonConvert.DeserializeObject<List<StatsRestriction>>(stats_restrictions);
                    }
                    return _statsRestrictions;
                }
            }
        }

        [Serializable]
        public sealed class EventTypePrice
        {
            public string type;
            public int min;
            public int vip;
            public int full_time;
            public int soft_price;
            public int hard_price;
            /// <summary>
            /// Starts empty, so an absent "seats" key leaves an empty dictionary.
            /// </summary>
            public Dictionary<string, List<int>> seats = new Dictionary<string, List<int>>();
            /// <summary>
            /// Unlike time_price, this list has no initializer, so it stays null when the key is
            /// absent.
            /// </summary>
            public List<LocationPriceMultiplier> loc_multiplier;
            public List<TimePriceMultiplier> time_price = new List<TimePriceMultiplier>();
        }

        [Serializable]
        public sealed class TimePriceMultiplier
        {
            public int duration;
            public float multiplier;
        }
        
        [Serializable]
        public sealed class LocationPriceMultiplier
        {
            public string type;
            public float multiplier;
            public List<int> capacity = new List<int>();
        }

        [Serializable]
        public sealed class MemberTypePrice
        {
            public string type;
            public float multiplier;
        }

        [Serializable]
        public sealed class StatsRestriction
        {
            public string event_type;
            public List<Requirement> requirements = new List<Requirement>();
        }

        [Serializable]
        public sealed class Requirement
        {
            public int level;
            public Stats stats = new Stats();
        }

        /// <summary>
        /// Separate from GetCharacterStateResponse.Stats: it has only the charisma field, with no +
        /// operator or IsEmpty.
        /// </summary>
        [Serializable]
        public sealed class Stats
        {
            public int charisma;
        }
    }
}
