/*
 * Names the quest that QuestsView preselects when it is opened with these options.
 */
using Ui.Base;

namespace Ui.Quests
{
    public class QuestsViewOptions : IViewOptions
    {
        public Services.Quests.Quest Quest;

        public QuestsViewOptions(Services.Quests.Quest quest)
        {
            Quest = quest;
        }
    }
}
