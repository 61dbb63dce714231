/*
 * Wraps one eventData object that describes an event's owner, timing, location, limits, visibility
 * and price.
 */
namespace Services.Network.Responses.MultiplayerService
{
    public class EventUpdateResponse
    {
        public class EventData
        {
            public int ownerId;
            /// <summary>
            /// Nullable, so a payload that omits or nulls ownerUid stays distinguishable from zero,
            /// unlike ownerId.
            /// </summary>
            public int? ownerUid;
            public string ownerName;
            public int eventId;
            public double created;
            public double updated;
            public int duration;
            public bool isActive;
            public string type;
            public int levelLimit;
            public string locationType;
            public string membersType;
            public string title;
            public int locationId;
            public double end_time;
            public string visibility;
            public int softPrice;
        }
        
        public EventData eventData;
    }
}
