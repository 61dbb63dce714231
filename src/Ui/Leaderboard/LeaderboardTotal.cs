namespace Ui.Leaderboard {
    using System;
    using System.Linq;
    using Assets.Scripts.Ui;
    using Services.Localization;
    using UnityEngine;
    using UnityEngine.UI;

    public class LeaderboardTotal : MonoBehaviour {
        [SerializeField] TMPro.TextMeshProUGUI _points;
        [SerializeField] TMPro.TextMeshProUGUI _globalPlace;
        [SerializeField] Image                 _globaPlaceImage;
        [SerializeField] TMPro.TextMeshProUGUI _groupPlace;
        [SerializeField] Image                 _groupPlaceImage;
        [SerializeField] RewardSubView         _globalRewardSubView;
        [SerializeField] RewardSubView         _groupRewardSubView;
        [SerializeField] Button                _getRewardButton;

        Services.CharacterStateService _characterStateService;
        ILocalizationService _localizationService;
        Func<int, Color> _sectionColor;

        /// <summary>
        /// The reward button invokes collectReward; sectionColor maps a zero-based tier index to a
        /// colour.
        /// </summary>
        public void Init(ILocalizationService localizationService, Services.CharacterStateService characterStateService, Action collectReward, Func<int, Color> sectionColor) {
            _localizationService   = localizationService;
            _characterStateService = characterStateService;
            _getRewardButton.onClick.AddListener(collectReward.Invoke);
            _sectionColor = sectionColor;
        }

        /// <summary>
        /// Throws when the current character is missing from either board, or when no reward tier
        /// matches.
        /// </summary>
        public void SetData(LeaderBoardData leaderBoardDataGlobal, LeaderBoardData leaderBoardDataGroup) {
            LeaderBoardPlayerData globalPlayer = leaderBoardDataGlobal.Players.Find(x=>x.Cid == _characterStateService.CharacterId);

            if (globalPlayer != null) {
                _globalPlace.text     = string.Format(_localizationService.Translate("leaderboards_caption_place"), globalPlayer.Rank);
                // The colour is the tier's, as in the table: its index is the number of tiers
                // above the player's rank, e.g. tiers 1, 3, 10 with rank 3 give index 1.
                _globaPlaceImage.color = _sectionColor(leaderBoardDataGlobal.LeaderBoardRewardsData.Count(x => x.Rank < globalPlayer.Rank));

                // Picks the tier whose table section lists the player: the first Rank at or below the
                // player's rank, e.g. tiers 1, 10, 50 with rank 12 give tier 50.
                LeaderBoardRewardData globalReward = leaderBoardDataGlobal.LeaderBoardRewardsData.OrderBy(x => x.Rank).FirstOrDefault(x => x.Rank >= globalPlayer.Rank);
                if (globalReward==null) {
                    throw new Exception("something going wrong");
                }
                _globalRewardSubView.Show(globalReward.Rewards);
            } else {
                throw new Exception("global player doesn't exist");
            }

            LeaderBoardPlayerData groupPlayer = leaderBoardDataGroup.Players.Find(x=>x.Cid == _characterStateService.CharacterId);

            if (groupPlayer != null) {
                _points.text = groupPlayer.Points.ToString();

                // Sorted by MinPoints descending, so index 0 is the top group and the index shown
                // is the group number minus one.
                var groupRewards     = leaderBoardDataGroup.LeaderBoardRewardsData.OrderByDescending(x => x.MinPoints).ToList();
                // First throws when nothing matches, so the null check after it never fires; points
                // equal to MinPoints are in that tier, as in the table.
                var reward           = groupRewards.First(x => x.MinPoints <= groupPlayer.Points);
                if (reward == null) {
                    throw new Exception("something going wrong");
                }
                int            index = groupRewards.IndexOf(reward);
                // The group number shown is 1-based, e.g. index 0 shows group 1.
                _groupPlace.text     = string.Format(_localizationService.Translate("leaderboards_caption_group"), index + 1);
                _groupPlaceImage.color = _sectionColor(index);

                _groupRewardSubView.Show(reward.Rewards);
            } else {
                throw new Exception("group player doesn't exist");
            }
        }

        /// <summary>
        /// Collects from both sub views in turn: global first, then group.
        /// </summary>
        public void CollectReward() {
            _globalRewardSubView.CollectReward();
            _groupRewardSubView.CollectReward();
        }     
    }
}
