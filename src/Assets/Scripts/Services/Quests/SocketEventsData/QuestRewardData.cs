/*
 * Server payload for a quest's rewards: the quest id, the reward for the whole quest and one
 * reward entry per stage, all built on CharacterLevelChangedResponse.Rewards.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Network.Responses.MultiplayerService;

namespace Assets.Scripts.Services.Quests.SocketEventsData
{
    public class QuestRewardData
    {
        [JsonProperty("id")]
        public int Id;
        
        [JsonProperty("quest_reward")]
        public CharacterLevelChangedResponse.Rewards QuestRewards;
        
        [JsonProperty("stages_rewards")]
        public List<CharacterLevelChangedResponse.Rewards> StagesRewards;
    }
}
