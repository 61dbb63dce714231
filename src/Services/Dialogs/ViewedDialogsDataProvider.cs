/*
 * Tracks which dialog graphs each quest has already shown, backed by QuestDialogsDataStorage. A
 * quest's records are dropped when the quest is removed. On Init or a quest manager reinit,
 * records whose quest is no longer listed are also dropped.
 */
using System.Linq;
using Services.Quests;

namespace Services.Dialogs
{
    public class ViewedDialogsDataProvider
    {
        private readonly QuestsManager _questsManager;
        private readonly QuestDialogsDataStorage _questDialogsDataStorage = new QuestDialogsDataStorage();

        public ViewedDialogsDataProvider(QuestsManager questsManager)
        {
            _questsManager = questsManager;
            _questsManager.Reinited += QuestsManagerOnReinited;
            _questsManager.QuestRemoved += QuestsManagerOnQuestRemoved;
        }

        public void Init()
        {
            _questDialogsDataStorage.Init();
            RefreshQuests();
        }

        private void QuestsManagerOnReinited()
        {
            _questDialogsDataStorage.Init();
            RefreshQuests();
        }

        private void QuestsManagerOnQuestRemoved(Quest quest)
        {
            // Changes only the in-memory list. The change reaches storage with the next Save,
            // which RefreshQuests or SetCompleted performs.
            _questDialogsDataStorage.Value.RemoveAll(it => it.QuiestId == quest.QuestData.Def.QId);
        }

        private void RefreshQuests()
        {
            // Keeps a record only if some current quest has its id. With records (q1,d1) and
            // (q2,d2) and only q1 listed, (q2,d2) is removed; with no quests listed, every record
            // is removed.
            _questDialogsDataStorage.Value.RemoveAll(it => _questsManager.Quests.All(quest => quest.QuestData.Def.QId != it.QuiestId));
            _questDialogsDataStorage.Save();
        }

        public void SetCompleted(Quest quest, DialogGraph dialogGraph)
        {
            _questDialogsDataStorage.Value.Add(new QuestDialogShown(quest.QuestData.Def.QId, dialogGraph.Id));
            _questDialogsDataStorage.Save();
        }
        
        public bool IsGraphCompleted(Quest quest, DialogGraph dialogGraph)
        {
            return _questDialogsDataStorage.Value.Any(it => it.DialogId == dialogGraph.Id && it.QuiestId == quest.QuestData.Def.QId);
        }
    }
}
