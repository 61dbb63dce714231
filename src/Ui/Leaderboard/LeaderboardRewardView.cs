/*
 * Shows one reward tier row: the tier's rewards in the sub-view and a points figure. The layout is
 * rebuilt immediately after the rewards are filled, so the sub-view's size reflects the new
 * content in the same frame.
 */
namespace Ui.Leaderboard {
    using Assets.Scripts.Ui;
    using Services.Network;
    using Services.Network.Responses.Base;
    using Services.Network.Responses.MultiplayerService;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class LeaderboardRewardView : MonoBehaviour {
        [SerializeField] RewardSubView _rewardSubView;
        [SerializeField] TextMeshProUGUI _points;

        public GameObject Shadow;
        public Image      BackgroundImage;

        public void SetData(LeaderBoardRewardData leaderBoardRewardData, int points) {
            _rewardSubView.Show(leaderBoardRewardData.Rewards);
            _points.text = points.ToString();
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rewardSubView.transform as RectTransform);
        }
    }
}
