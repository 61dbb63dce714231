/*
 * Carries a department's current reward and next reward, both as
 * CharacterLevelChangedResponse.Rewards, so the two can be combined with that type's + operator.
 */
using System;
using Newtonsoft.Json;

namespace Network.Responses.MultiplayerService
{
    [Serializable]
    public class OfficeDepartmentRewardUpdate
    {
        [JsonProperty("dep")] public string Department;
        [JsonProperty("reward")] public Services.Network.Responses.MultiplayerService.CharacterLevelChangedResponse.Rewards Rewards;
        [JsonProperty("next_reward")] public Services.Network.Responses.MultiplayerService.CharacterLevelChangedResponse.Rewards NextRewardsReward;
        
        public OfficeDepartmentRewardUpdate()
        {}
    }
}
