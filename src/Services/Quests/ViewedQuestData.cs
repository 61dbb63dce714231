/*
 * Persisted local option holding the QIds of viewed quests; it starts as an empty set, and Init is
 * called after injection.
 */
using System.Collections.Generic;
using Services.UserOptionsService;
using Zenject;

namespace Services.Quests
{
    public class ViewedQuestData : ALocalOption<HashSet<string>>
    {
        /// <summary>
        /// Does nothing, so a new value has no effect here beyond being stored.
        /// </summary>
        protected override void Apply(HashSet<string> a)
        {
            
        }

        [Inject]
        private void OnPostInject()
        {
            Init();
        }

        protected override HashSet<string> Default => new HashSet<string>();
    }
}
