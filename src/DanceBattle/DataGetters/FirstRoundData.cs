/*
 * Carries the data that the first round needs: the round payload and the participants. It is
 * mapped to the JSON keys round_data and participants_data, and both parts are set only through
 * the constructor or by deserialization.
 */
using DanceBattle.DataRefreshers.Networking.Data.CharacterData;
using DanceBattle.DataRefreshers.Networking.Data.RoundData;
using Newtonsoft.Json;

namespace DanceBattle.DataGetters
{
    public class FirstRoundData
    {
        public FirstRoundData(RoundData roundData, DanceBattleParticipantsData danceBattleParticipantsData)
        {
            RoundData = roundData;
            DanceBattleParticipantsData = danceBattleParticipantsData;
        }

        [JsonProperty("round_data")]
        public RoundData RoundData { get; private set; }

        [JsonProperty("participants_data")]
        public DanceBattleParticipantsData DanceBattleParticipantsData { get; private set; }
    }
 
}
