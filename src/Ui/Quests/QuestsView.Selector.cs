using System.Linq;

namespace Ui.Quests
{
    public partial class QuestsView
    {
        /// <summary>
        /// Rebuilds one button per quest in the view model's order, keeping the selected quest when
        /// it is still listed and selecting the first one otherwise.
        /// </summary>
        private void InitSelector()
        {
            var quests = ViewModel.Quests.ToList();
            var initial = quests.Contains(_questSelector.Value.Value) ? _questSelector.Value.Value : quests.FirstOrDefault();
            _questSelector.CreateButtonsValues(quests, initial, quest => _questButtonViewFactory.Create(quest));
        }

        private void OnQuestAdded(Services.Quests.Quest quest)
        {
            _questSelector.AddButton(quest, it => _questButtonViewFactory.Create(it));
        }
    }
}
