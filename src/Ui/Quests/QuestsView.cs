/*
 * A quest list window: a selector of quest buttons next to a detail view for the selected quest.
 * When the view model is ready, the view subscribes to selection changes and to the view model's
 * added, removed and redraw events, builds the selector, and preselects the quest from
 * QuestsViewOptions when options are given. OnBeforeClose detaches the same handlers. When the
 * last button is removed, both panels are hidden and the window closes half a second later.
 */
using Services.Quests;
using Ui.Base;
using UnityEngine;
using Zenject;

namespace Ui.Quests
{
    [ViewDefinition("Ui/Windows/Quests", "quests")]
    public partial class QuestsView : AView<QuestsViewModel>
    {
        [SerializeField] private QuestView _questView;
        [SerializeField] private QuestSelector _questSelector;
        #region Inject
        [Inject] private QuestButtonView.Factory _questButtonViewFactory;
        #endregion
        /// <summary>
        /// The number of seconds between hiding the panels and closing the window once no quests
        /// remain.
        /// </summary>
        private const float TimeDelta = 0.5f;

        private Coroutine _closerCorutine;

        private System.Collections.IEnumerator Closer()
        {
            _questSelector.gameObject.SetActive(false);
            _questView.gameObject.SetActive(false);
            yield return new WaitForSeconds(TimeDelta);

            Close();

            yield return null;
        }

        

        private void QuestSelected(Services.Quests.Quest quest)
        {
            // A null selection leaves the detail view showing the previously selected quest.
            if (quest == null)
            {
                return;
            }

            _questView.SetQuest(quest);
        }

        private void OnQuestRemoved(Services.Quests.Quest quest)
        {
            _questSelector.RemoveButton(quest);
            if (!_questSelector.HaveButtons)
            {
                // The panels are hidden at once, and the window closes after TimeDelta seconds.
                _closerCorutine = StartCoroutine(Closer());
            }
        }

        protected override void OnViewModelReady()
        {
            _questSelector.Value.Changed += QuestSelected;
            ViewModel.QuestAdded += OnQuestAdded;
            ViewModel.QuestRemoved += OnQuestRemoved;
            ViewModel.RedrawRequired += InitSelector;
            InitSelector();

            // Options are optional. Without them, the selector keeps the selection it had after
            // initialisation.
            if (ViewOptions != null)
            {
                QuestsViewOptions questsViewOptions = (QuestsViewOptions) ViewOptions;
                _questSelector.Value.Value = questsViewOptions.Quest;
            }
        }

        protected override void OnBeforeClose()
        {
            _questSelector.Value.Changed -= QuestSelected;
            ViewModel.QuestAdded -= OnQuestAdded;
            ViewModel.QuestRemoved -= OnQuestRemoved;
            ViewModel.RedrawRequired -= InitSelector;
        }

        public void OnCloseButtonPressed()
        {
            Close();
        }
    }
}
