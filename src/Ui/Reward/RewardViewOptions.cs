/*
 * Parameters for opening the reward window: the rewards, the reward type, and optional
 * localization keys that the view uses in place of its per-type defaults when they are not null.
 * One constructor takes the rewards directly with all key overrides. The other takes a
 * level-change response, keeps it for the level-up text and reads the rewards from its reward
 * field.
 */
using Services.Network.Responses.MultiplayerService;
using Ui.Base;
using Services.Network.Responses.Base;
using Services.Network;

namespace Ui.Reward
{
    public class RewardViewOptions : IViewOptions
    {
        public CharacterLevelChangedResponse.Rewards Rewards { get; set; }
        public RewardType RewardType { get; private set; }
        public string TitleTextKey { get; private set; }
        public string SubTitleTextKey { get; private set; }
        public string ButtonTextKey { get; private set; }
        public string CustomMainTextKey { get; private set; }
        public CharacterLevelChangedResponse CharacterLevelChangedResponse { get; private set; }

        public RewardViewOptions(CharacterLevelChangedResponse.Rewards rewards, RewardType rewardType,
            string titleTextKey = null, string subTitleTextKey = null, string buttonTextKey = null, 
            string customMainTextKey = null)
        {
            TitleTextKey = titleTextKey;
            SubTitleTextKey = subTitleTextKey;
            ButtonTextKey = buttonTextKey;
            CustomMainTextKey = customMainTextKey;
            Rewards = rewards;
            RewardType = rewardType;
        }

        /// <summary>
        /// Title, subtitle and button keys stay null here, so the view uses its per-type defaults
        /// for them; the response must not be null or reading reward throws.
        /// </summary>
        public RewardViewOptions(CharacterLevelChangedResponse characterLevelChangedResponse, RewardType rewardType, string customMainTextKey = null)
        {
            CharacterLevelChangedResponse = characterLevelChangedResponse;
            Rewards =  characterLevelChangedResponse.reward;
            RewardType = rewardType;
            CustomMainTextKey = customMainTextKey;
        }
    }
}
