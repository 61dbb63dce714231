/*
 * Loads the quest list and the info for every quest held by the location's quest lockers with two
 * requests sent together, then passes both results to the quests manager. Each success handler
 * stores its result and calls TryToComplete. TryToComplete goes on only once both fields are
 * non-null, so the two responses may arrive in either order. A transport failure or an error
 * response logs the cause and fails the task.
 */
using System.Linq;
using Network.Responses;
using Services.Location;
using Services.Network;
using Services.Network.Responses;
using Services.Quests;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitQuestsTask : InitializeTask
    {
        [Inject] private NetworkService _networkService;
        [Inject] private QuestsManager _questsManager;
        [Inject] private LocationService _locationService;
        /// <summary>
        /// Stays null until the quest list request succeeds; TryToComplete treats null as still
        /// pending.
        /// </summary>
        private GetQuestsResponse.GetQuestsResponseData _questsData;
        /// <summary>
        /// Stays null until the quest info request succeeds; like the field above, it gates
        /// TryToComplete.
        /// </summary>
        private System.Collections.Generic.List<Services.Quests.Data.QuestLockerData> _questLockersData;
        protected override void OnStart()
        {
            var urlLoader = _networkService.GetQuests();
            urlLoader.Completed += OnGetQuestsCompleted;
            urlLoader.Failed += OnGetQuestsFailed;

            // Distinct sends each quest id once even when several lockers share a quest; lockers
            // with quest ids 5, 5 and 7 ask for 5 and 7.
            var questsId = _locationService.GetQuestLockers().Select(locker => locker.QuestId).Distinct();
            var questLockersLoader = _networkService.GetQuestsInfo(questsId);
            questLockersLoader.Completed += QuestLockersLoaderOnCompleted;
            questLockersLoader.Failed += QuestLockersLoaderOnFailed;
        }

        private void QuestLockersLoaderOnFailed(UrlLoader<GetQuestsInfoResponse> urlLoader, string s)
        {
            // Both handlers are removed on either outcome, so this loader cannot call back into
            // the task again.
            urlLoader.Completed -= QuestLockersLoaderOnCompleted;
            urlLoader.Failed -= QuestLockersLoaderOnFailed;
            UnityEngine.Debug.LogErrorFormat("Failed to get quests {0}", s);
            Fail();
        }

        private void QuestLockersLoaderOnCompleted(UrlLoader<GetQuestsInfoResponse> urlLoader)
        {
            urlLoader.Completed -= QuestLockersLoaderOnCompleted;
            urlLoader.Failed -= QuestLockersLoaderOnFailed;
            if (urlLoader.Response.HasError)
            {
                UnityEngine.Debug.LogErrorFormat("Failed to get quests {0}", urlLoader.Response.error);
                Fail();
                return;
            }
            _questLockersData = urlLoader.Response.result;
            TryToComplete();
        }

        private void OnGetQuestsFailed(UrlLoader<GetQuestsResponse> urlLoader, string s)
        {
            urlLoader.Completed -= OnGetQuestsCompleted;
            urlLoader.Failed -= OnGetQuestsFailed;
            UnityEngine.Debug.LogErrorFormat("Failed to get quests {0}", s);
            Fail();
        }

        private void OnGetQuestsCompleted(UrlLoader<GetQuestsResponse> urlLoader)
        {
            urlLoader.Completed -= OnGetQuestsCompleted;
            urlLoader.Failed -= OnGetQuestsFailed;
            if (urlLoader.Response.HasError)
            {
                UnityEngine.Debug.LogErrorFormat("Failed to get quests {0}", urlLoader.Response.error);
                Fail();
                return;
            }
            
            _questsData = urlLoader.Response.result;
            TryToComplete();
        }

        /// <summary>
        /// Runs after each successful response. The first call returns early because the other
        /// field is still null. The second call initialises the manager and completes the task.
        /// </summary>
        private void TryToComplete()
        {
            if (_questsData == null || _questLockersData == null)
                return;
            _questsManager.Init(_questsData, _questLockersData);

            InvokeCompleted();
        }

        private void Fail()
        {
            // Every failure path reports this same text; the specific cause goes only to the log.
            ErrorInfo = new InitializeErrorInfo("InitQuestsTask is Failed");
            InvokeFailed();
        }
    }
}
