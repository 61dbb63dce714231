/*
 * Lists tasks, each with a title, status, department, start time, duration and optional rewards,
 * and works out the time left until a task ends.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Network.Responses.Base;

namespace Services.Network.Responses
{
    [System.Serializable]
    public sealed class GetTasksResponse : AServerResponse<List<GetTasksResponse.Task>>
    {
        [System.Serializable]
        public sealed class Task
        {
            public int id;
            public Title title;
            public int status;
            public string type;
            public int duration;
            public string department;
            public double started_ts;
            public OptionalRewards reward;

            /// <summary>
            /// Adds duration as seconds to the converted started_ts, then subtracts the local
            /// DateTime.Now. A 3600 s task started 1000 s ago gives 2600 s, and the result turns
            /// negative once the task has ended.
            /// </summary>
            public TimeSpan LeftBeforeEndTimeSpan
            {
                get
                {
                    var startDate = started_ts.ToDateTime();
                    return startDate.AddSeconds(duration).Subtract(DateTime.Now);
                }
            }
        }

        [Serializable]
        public class OptionalRewards : RewardsBase<OptionalBundleData> {}
        [System.Serializable]
        public class Title
        {
            public string name_i18n_key;
            public string icon_name;
        }
    }
}
