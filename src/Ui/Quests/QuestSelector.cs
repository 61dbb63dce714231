/*
 * A selector over quest buttons keyed by quest, with its reinitialisation behaviour taken from its
 * generic base.
 */
using Ui.Utils.ASelector;

namespace Ui.Quests
{
    public class QuestSelector : AReinitableSelector<QuestButtonView, Services.Quests.Quest>
    {
    }
}
