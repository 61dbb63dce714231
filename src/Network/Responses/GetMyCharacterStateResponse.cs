/*
 * Extends the shared character state with fields kept for the player's own character: a
 * name-change flag, current location, event, action names, collection progress and reward limits.
 * Each nested class maps its wire keys to members through JsonProperty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Network.Responses
{
    [System.Serializable]
    public class GetMyCharacterStateResponse : Services.Network.Responses.AServerResponse<GetMyCharacterStateResponse.MyCharacterState>
    {
        public class MyCharacterState : Services.Network.Responses.GetCharacterStateResponse.CharacterState
        {
            /// <summary>
            /// Read from is_name_changed as an int, so callers compare the number rather than test
            /// a bool.
            /// </summary>
            [JsonProperty("is_name_changed")] public int NameChanged;
            
            [JsonProperty("current_location")] public GetMyCharacterStateResponse.CharacterLocation CharacterLocation;
            
            /// <summary>
            /// Qualified so that it binds the EventData nested below and not the same-named class
            /// in the MultiplayerService namespace.
            /// </summary>
            [JsonProperty("event_data")] public GetMyCharacterStateResponse.EventData EventData;
            
            [JsonProperty("actions")] public List<string> Interactions;

            [JsonProperty("collections")] public List<CollectionState> Collections;
            
            [JsonProperty("reward_limit")] public LimitsData LimitsData;
        }

        /// <summary>
        /// The setters are private, and Newtonsoft fills them through the JsonProperty attributes;
        /// other code can only read these values.
        /// </summary>
        public class LimitsData
        {
            [JsonProperty("refresh")] public int Period { get; private set; }

            [JsonProperty("current_limit")] public int CurrentLimit { get; private set; }
            
            [JsonProperty("max")] public int MaxLimit { get; private set; }
            
            [JsonProperty("updated_ts")] public long LastUpdate { get; private set; }
        }

        public sealed class EventData
        {
            [JsonProperty("eventId")] public int EventId;
            [JsonProperty("ownerId")] public int OwnerId;
            [JsonProperty("softPrice")] public int CreatePrice;
            [JsonProperty("joinPrice")] public int JoinPrice;
        }

        public sealed class CollectionState
        {
            [JsonProperty("collection_id")] public string Id;
            /// <summary>
            /// RewardCollected comes from the reward key and Collected from collected, so they are
            /// two separate flags.
            /// </summary>
            [JsonProperty("reward")] public bool RewardCollected;
            [JsonProperty("collected")] public bool Collected;
        }
        
        [Serializable]
        public sealed class CharacterLocation
        {
            [JsonProperty("type")] public string Type;
            [JsonProperty("instance_id")] public int InstanceId;
        }
    }
}
