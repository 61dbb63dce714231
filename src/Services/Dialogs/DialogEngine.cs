/*
 * Decides when quest dialog graphs are shown and reports their progress through events. Quest
 * events and Init build a DialogGraph from the dialog lists that Init stored. Graphs that the
 * ViewedDialogsDataProvider already records as seen for that quest are skipped, and the rest go to
 * ShowGraph. When the running graph yields a null dialog, the engine raises Close and possibly
 * TalkedToNpc, records the graph as viewed and dequeues the next graph. A queued graph also starts
 * when a window closes, but only if no window other than QuestsView is open and no graph is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services.Quests;
using Services.Quests.Data;
using Ui;
using Ui.Quests;
using Utils;
using Zenject;

namespace Services.Dialogs
{
    public partial class DialogEngine
    {
        public event Action<string> TalkedToNpc = it => {  };
        public event Action<DialogData> ShowDialog = it => {  };
        public event Action Close = () => {  };
        
        private readonly DialogGraph.Factory _dialogGraphFactory;
        private readonly UiManager _uiManager;
        private readonly QuestsManager _questsManager;
        private readonly ViewedDialogsDataProvider _viewedDialogsDataProvider;
        private readonly Queue<DialogGraph> _dialogQueue = new Queue<DialogGraph>();
        /// <summary>
        /// Filled by Init. The quest handlers index it by graph id, so a quest event that arrives
        /// before Init, or a graph id missing from it, throws.
        /// </summary>
        private Dictionary<string, List<DialogData>> _dialogs;
        /// <summary>
        /// Set by ShowDialogForNpc and cleared once TalkedToNpc has been raised for it at the end
        /// of that graph.
        /// </summary>
        private string _npcId;
        /// <summary>
        /// Links each graph to the quest that started it, so the graph can be marked viewed for
        /// that quest when it ends. NPC dialogs get no entry here and so are never marked.
        /// </summary>
        private readonly Dictionary<DialogGraph, Quest> _dialogQuests = new Dictionary<DialogGraph, Quest>();
        private DialogGraph _currentDialogGraph;

        [Inject]
        public DialogEngine(UiManager uiManager, QuestsManager questsManager, DialogGraph.Factory dialogGraphFactory)
        {
            _dialogGraphFactory = dialogGraphFactory;
            _uiManager = uiManager;
            _questsManager = questsManager;
            _viewedDialogsDataProvider = new ViewedDialogsDataProvider(_questsManager);
            _questsManager.QuestAdded += OnQuestAdded;
            _questsManager.QuestRemoved += OnQuestRemoved;
            _uiManager.InterfaceOpened += _ => OnCloseOpenWindow(string.Empty);
            _uiManager.InterfaceClosed += OnCloseOpenWindow;
        }

        public void Init(Dictionary<string, List<DialogData>> dialogs)
        {
            _viewedDialogsDataProvider.Init();
            _dialogs = dialogs;
            // Active quests get their start graph and a DataChanged subscription. All other quests
            // only get a chance at their finish graph and are not subscribed.
            foreach (var quest in _questsManager.Quests)
            {
                if (quest.QuestData.Status == Services.Quests.SocketEventsData.Status.Active)
                {
                    OnQuestAdded(quest);
                }
                else
                {
                    OnQuestOnDataChanged(quest);
                }
            }
        }

        private void OnQuestAdded(Quest quest)
        {
            if (!string.IsNullOrEmpty(quest.QuestData.Def.StartDialogGraph))
            {
                TryShowGraph(_dialogGraphFactory.Create(_dialogs[quest.QuestData.Def.StartDialogGraph], quest.QuestData.Def.StartDialogGraph), quest);
            }
            quest.DataChanged += OnQuestOnDataChanged;
        }

        private void OnQuestOnDataChanged(Quest quest)
        {
            // Only a quest that is no longer active and names a finish graph gets one. Each later
            // data change builds that graph again, and TryShowGraph drops it once it is recorded
            // as viewed.
            if (quest.QuestData.Status == Services.Quests.SocketEventsData.Status.Active || string.IsNullOrEmpty(quest.QuestData.Def.FinishDialogGraph)) return;
            TryShowGraph(_dialogGraphFactory.Create(_dialogs[quest.QuestData.Def.FinishDialogGraph], quest.QuestData.Def.FinishDialogGraph), quest);
        }
        
        private void OnQuestRemoved(Quest quest)
        {
            quest.DataChanged -= OnQuestOnDataChanged;
        }

        private void TryShowGraph(DialogGraph graph, Quest quest)
        {
            if (_viewedDialogsDataProvider.IsGraphCompleted(quest, graph)) return;
            _dialogQuests.Add(graph, quest);
            ShowGraph(graph);
        }

        private void OnCloseOpenWindow(string a)
        {
            if (BlockingWindows() || _currentDialogGraph != null) return;
            if (_dialogQueue.Any())
                ShowGraph(_dialogQueue.Dequeue());
        }

        private bool BlockingWindows()
        {
            return _uiManager.OpenedWindows.Any(it => it != typeof(QuestsView));
        }
        
        private void CurrentOnChanged(DialogData dialogData)
        {
            if (dialogData != null)
            {
                ShowDialog(dialogData);
                return;
            }

            Close();
            if (!string.IsNullOrEmpty(_npcId))
            {
                TalkedToNpc(_npcId);
                _npcId = null;
            }
            
            // Detaches from the finished graph before it is dropped, so later changes to it no
            // longer reach this engine.
            _currentDialogGraph.Current.Changed -= CurrentOnChanged;
            
            if (_dialogQuests.TryGetValue(_currentDialogGraph, out var value))
            {
                _viewedDialogsDataProvider.SetCompleted(value, _currentDialogGraph);
            }
            
            _currentDialogGraph = null;
            if (_dialogQueue.Any())
                ShowGraph(_dialogQueue.Dequeue());
        }

        public void ShowDialogForNpc(string npcBaseId)
        {
            Stage stage = null;
            // The lambda stores the first matching stage as a side effect. With quests A (active,
            // no matching stage) and B (active, stages 2 and 3 matching), Any stops at B and stage
            // is B's stage 2. If nothing matches, an ArgumentNullException is thrown.
            if (!_questsManager.Quests.Any(i => i.QuestData.Status == Services.Quests.SocketEventsData.Status.Active && (stage = i.Stages.FirstOrDefault(j => QuestDialogStage(j, npcBaseId))) != null))
                throw new ArgumentNullException("There is no active quest with this char");
            
            _npcId = npcBaseId;
            ShowGraph(_dialogGraphFactory.Create(_dialogs[stage.StageData.Def.DialogGraph], stage.StageData.Def.DialogGraph));
        }

        public bool HavingNpcDialog(string npcBaseId)
        {
            return _questsManager.Quests.Any(i => i.QuestData.Status == Services.Quests.SocketEventsData.Status.Active
                                                  && i.Stages.Any(j => QuestDialogStage(j, npcBaseId)));
        }

        private static bool QuestDialogStage(Stage stage, string npcBaseId)
        {
            return stage.StageData.Status == Services.Quests.SocketEventsData.Status.Active &&
                         stage.StageData.Def.ActionType == ActionType.TYPE_INTERACT_NPC &&
                         stage.StageData.Def.ActionTarget.Any(k =>k == npcBaseId );
        }
    }
}
