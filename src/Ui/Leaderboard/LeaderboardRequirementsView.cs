/*
 * Shows whether the player meets a leaderboard's two entry requirements, a minimum rating and a
 * quest, and offers a button for each one not yet met. SetData checks the rating against the
 * character's stats and the first listed quest against QuestsManager. A rating button opens the
 * battle window, and a quest button opens that quest. The description and the another-battle
 * button appear only when both requirements are met.
 */
namespace Ui.Leaderboard {
    using System.Linq;
    using Services.Localization;
    using Services.Quests;
    using StartDanceBattle;
    using UnityEngine;
    using UnityEngine.UI;
    using Quests;

    public class LeaderboardRequirementsView : MonoBehaviour {
        [SerializeField] TMPro.TextMeshProUGUI _minRating;
        [SerializeField] TMPro.TextMeshProUGUI _questName;

        [SerializeField] Button _questButton;
        [SerializeField] Button _ratingButton;
        [SerializeField] Button _anotherBattleButton;

        [SerializeField] GameObject _desctiption;

        QuestsManager _questsManager;
        UiManager     _uiManager;

        /// <summary>
        /// Set only by SetData; each is true when its requirement was found to be met.
        /// </summary>
        bool _questCompleted;
        bool _ratingCompleted;

        public void SetData(LeaderboardRequirements requirements, Services.CharacterStateService characterState, ILocalizationService localizationService,QuestsManager questsManager, UiManager uiManager) {
            _questsManager = questsManager;
            _uiManager     = uiManager;
            _minRating.text = requirements.MinRating.ToString();

            // A rating equal to the minimum counts as met; only a lower rating shows the button.
            if (requirements.MinRating > characterState.CharacterStatsModel.Rating) {
                _ratingButton.gameObject.SetActive(true);
                // Old listeners are cleared first so that repeated SetData calls don't stack
                // handlers.
                _ratingButton.onClick.RemoveAllListeners();
                _ratingButton.onClick.AddListener(()=> {
                    _uiManager.ShowWindow<StartDanceBattleView>(UiManager.ShowWindowMode.CloseOther,null);
                });
            } else {
                _ratingButton.gameObject.SetActive(false);
                _ratingCompleted = true;
            }

            // Only the first quest is checked, and First throws if the list is empty.
            var qinfo = requirements.QuestInfos.First();

            _questName.text = localizationService.Translate(qinfo.TitleKey);

            if (!_questsManager.IsQuestPassed(qinfo.Id)) {
                _questButton.gameObject.SetActive(true);
                _questButton.onClick.RemoveAllListeners();
                _questButton.onClick.AddListener(() => {
                    OpenQuest(qinfo.Id);
                });
            } else {
                _questButton.gameObject.SetActive(false);
                _questCompleted = true;
            }

            if (_questCompleted && _ratingCompleted) {
                _desctiption.SetActive(true);
                _anotherBattleButton.gameObject.SetActive(true);
                _anotherBattleButton.onClick.AddListener(() => {
                    _uiManager.ShowWindow<StartDanceBattleView>(UiManager.ShowWindowMode.CloseOther,null);
                });
            } else {
                _desctiption.SetActive(false);
                _anotherBattleButton.gameObject.SetActive(false);
            }
        }

        public void OpenQuest(string qid) {
            // Finds the quest by id among the manager's quests; if none matches, no window opens.
            Quest passedQuest = _questsManager.Quests.FirstOrDefault(x => x.QuestData.Def.QId == qid);

            if (passedQuest != null) {
                _uiManager.ShowWindow<Ui.Quests.QuestsView>(UiManager.ShowWindowMode.CloseOther, new Ui.Quests.QuestsViewOptions(passedQuest));
            }
        }
    }
}
