/*
 * Fills one leaderboard row in the UI from a LeaderBoardPlayerData. Init must be called before
 * SetData, because SetData asks the avatar provider for the sprite using the character id, the
 * avatar string and the gender.
 */
namespace Ui.Leaderboard {
    using Services;
    using Services.Network.Responses.Base;
    using UnityEngine;
    using UnityEngine.UI;

    public class LeaderboardPlayerView : MonoBehaviour {
        ICharacterAvatarImageProvider _avatarImageProvider;

        [SerializeField] TMPro.TextMeshProUGUI _place, _xp, _name, _points;
        [SerializeField] Image _avatar;

        public void Init(ICharacterAvatarImageProvider avatarImageProvider) {
            _avatarImageProvider = avatarImageProvider;
        }

        public void SetData(LeaderBoardPlayerData leaderBoardPlayerData) {
            _place.text    = leaderBoardPlayerData.Rank.ToString();
            _avatar.sprite = _avatarImageProvider.GetAvatar(leaderBoardPlayerData.Cid, leaderBoardPlayerData.Avatar, leaderBoardPlayerData.Gender);
            // Shows the level value, which the data holds as Xp.
            _xp.text       = leaderBoardPlayerData.Xp.ToString();
            _name.text     = leaderBoardPlayerData.Name;
            _points.text   = leaderBoardPlayerData.Points.ToString();
        }
    }
}
