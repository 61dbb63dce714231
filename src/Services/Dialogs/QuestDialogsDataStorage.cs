/*
 * Locally stored list of which dialog graphs have been shown for which quest, starting empty.
 * Applying a loaded value does nothing.
 */
using System.Collections.Generic;
using Services.UserOptionsService;

namespace Services.Dialogs
{
    public class QuestDialogsDataStorage : ALocalOption<List<QuestDialogShown>>
    {
        private readonly List<QuestDialogShown> _default = new List<QuestDialogShown>();
        
        protected override void Apply(List<QuestDialogShown> value)
        {
        }

        protected override List<QuestDialogShown> Default => _default;
    }
    
    /// <summary>
    /// One record pairing a quest id with the id of a dialog graph already shown for that quest.
    /// </summary>
    public class QuestDialogShown
    {
        public QuestDialogShown(string quiestId, string dialogId)
        {
            QuiestId = quiestId;
            DialogId = dialogId;
        }

        public string QuiestId;
        public string DialogId;
    }
}
