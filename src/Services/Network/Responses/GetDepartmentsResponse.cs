/*
 * Reply listing departments, each with its level progress, a level reward and its tasks.
 */
using System;
using System.Collections.Generic;
using Services.Network.Responses.MultiplayerService;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class GetDepartmentsResponse : AServerResponse<List<GetDepartmentsResponse.Department>>
    {
        [Serializable]
        public sealed class Department
        {
            public string dep_id;
            public string title;
            public int require_level;
            public int state;
            public int current_exp;
            public int next_level;
            public int level;
            /// <summary>
            /// Keeps the value 10 when the JSON has no max_level key.
            /// </summary>
            public int max_level = 10;
            public string icon;
            public CharacterLevelChangedResponse.Rewards reward;
            public GetTasksResponse.Task[] tasks;

            /// <summary>
            /// True only when level equals max_level exactly, for example level 10 with the
            /// default.
            /// </summary>
            public bool IsMaxLevelReached {
                get { return level == max_level; }
            }
        }
    }
}
