/*
 * Tracks which quests the player has already seen, storing quest QId strings in the persisted
 * ViewedQuestData set. Count is the number of current quests whose QId is not in that set.
 * CountChanged fires when a quest is added, and after each call that really changes the set; a
 * call that changes nothing saves nothing and raises nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace Services.Quests
{
    public class QuestViewedService
    {
        [Inject] private QuestsManager   _questsManager;
        [Inject] private ViewedQuestData _viewedQuestData;

        public event Action CountChanged = () => { };

        [Inject]
        private void OnPostInject()
        {
            // Only QuestAdded is subscribed here, so Count is re-announced when quests arrive.
            _questsManager.QuestAdded += _ => CountChanged();
        }
        
        public bool IsQuestViewed(string id)
        {
            return _viewedQuestData.Value.Contains(id);
        }

        public void SetQuestNew(string id)
        {
            // Only a viewed quest can be marked new again; the save and the event are skipped
            // otherwise.
            if (!_viewedQuestData.Value.Contains(id))
                return;
            
            _viewedQuestData.Value.Remove(id);
            _viewedQuestData.Save();
            CountChanged();
        }
        
        public void SetQuestViewed(string id)
        {
            if (_viewedQuestData.Value.Contains(id))
                return;

            _viewedQuestData.Value.Add(id);
            _viewedQuestData.Save();
            CountChanged();
        }

        /// <summary>
        /// Example: three quests, two of whose QIds are in the viewed set, give 1.
        /// </summary>
        public int Count => _questsManager.Quests.Count(it => !_viewedQuestData.Value.Contains(it.QuestData.Def.QId));
    }
}
