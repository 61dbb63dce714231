/*
 * Sends analytics events for tutorial steps and init-queue tasks to a MellemexEventLogger. Each
 * event's own fields are merged with common slices: environment id, numeric user id, level, store
 * version and session count. The logger and the level getter arrive later, through the two Init
 * overloads. Until the logger is set, Log drops every event with a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mellemex.EventLog;
using Mellemex.EventLog.Utils;

using Zenject;

using UnityEngine;

namespace Services
{
    public class GrafanaService
    {
        [Inject] private AuthService _authService;
        [Inject] private Installers.GameSessionInfo _gameSessionInfo;

        private readonly ApplicationConfig _config;

        private MellemexEventLogger _logger;
        /// <summary>
        /// Supplied by the InitGrafana tasks; while it is null, the level slice is reported as -1.
        /// </summary>
        private Func<int> _levelGetter;
        /// <summary>
        /// Cache of the last user id string and its parsed integer, so the id is parsed again only
        /// when the auth service reports a different id.
        /// </summary>
        private string _stringId;
        private int _intId;

        public GrafanaService(ApplicationConfig config)
        {
            _config = config;
        }

        public void Init(MellemexEventLogger logger)
        {
            _logger = logger;
        }

        public void Init(Func<int> levelGetter)
        {
            _levelGetter = levelGetter;
        }

        public void LogTutorStepStart(string stepId, int stepIndex, int totalSteps, string type, int stepNum)
        {
            const string tutorCategory = "tutor";
            Log(tutorCategory, new Dictionary<string, IntOrString>
            {
                { "step_event", "start" },
                { "step_id", stepId },
                { "step_index", stepIndex },
                { "total_steps", totalSteps },
                { "tutorial_type", type },
                { "num_id", stepNum },
            });
        }

        public void LogTutorStepComplete(string stepId, int stepIndex, int totalSteps, string type, int stepNum)
        {
            const string tutorCategory = "tutor";
            Log(tutorCategory, new Dictionary<string, IntOrString>
            {
                { "step_event", "complete" },
                { "step_id", stepId },
                { "step_index", stepIndex },
                { "total_steps", totalSteps },
                { "tutorial_type", type },
                { "num_id", stepNum },
            });
        }

        public void LogInitQueueTaskStarted(string taskName)
        {
            const string initQueueCategory = "init_queue";
            Log(initQueueCategory, new Dictionary<string, IntOrString>
            {
                { "task_event", "start" },
                { "task_name", taskName },
                { "completed", 1 }
            });
        }

        public void LogInitQueueTaskFinished(string taskName, bool success)
        {
            const string initQueueCategory = "init_queue";
            Log(initQueueCategory, new Dictionary<string, IntOrString>
            {
                { "task_event", "finish" },
                { "task_name", taskName },
                { "completed", (success) ? 1 : 0 }
            });
        }

        /// <summary>
        /// ToDictionary throws on duplicate keys, so event fields must never reuse the slice names
        /// env, uid, level, version or sessions_count.
        /// </summary>
        private void Log(string type, IEnumerable<KeyValuePair<string, IntOrString>> data)
        {
            if (_logger == null)
            {
                Debug.LogWarning($"[{nameof(GrafanaService)}] Not initialized, event will not be logged");
                return;
            }

            // int.Parse throws for an id that is not an integer string, so every logged event
            // assumes the user id is numeric.
            if (_stringId != _authService.UserIdUnsafe)
            {
                _stringId = _authService.UserIdUnsafe;
                _intId = int.Parse(_stringId);
            }

            Dictionary<string, IntOrString> slices = data.Concat(GetSlices()).ToDictionary(p => p.Key, p => p.Value);
            _logger.Log(type, slices, null);
        }

        private IEnumerable<KeyValuePair<string, IntOrString>> GetSlices()
        {
            return new Dictionary<string, IntOrString>
            {
                { "env", _config.Servers.Id },
                { "uid", _intId },
                { "level", _levelGetter?.Invoke() ?? -1 },
                { "version", _config.Version.StorePublicVersion },
                { "sessions_count", (int)_gameSessionInfo.SessionCount },
            };
        }
    }
}
