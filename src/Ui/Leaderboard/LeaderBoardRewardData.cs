/*
 * One reward tier read from JSON: the rank or minimum points that qualify for it and the rewards
 * it gives, using the level-up reward type.
 */
namespace Ui.Leaderboard {
    using Newtonsoft.Json;
    using Services.Network.Responses.Base;
    using Services.Network.Responses.MultiplayerService;

    public class LeaderBoardRewardData {
        [JsonProperty("min_points")] public int              MinPoints;
        [JsonProperty("rank")]       public int              Rank;
        [JsonProperty("reward")]     public CharacterLevelChangedResponse.Rewards Rewards;
    }
}
