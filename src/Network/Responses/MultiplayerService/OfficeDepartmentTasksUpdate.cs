/*
 * Carries a department's tasks keyed by integer; each JSON object key must parse as an int for
 * deserialization to succeed.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Network.Responses;

namespace Network.Responses.MultiplayerService
{

    [System.Serializable]
    public class OfficeDepartmentTasksUpdate
    {
        [JsonProperty("dep")] public string Department;
        [JsonProperty("tasks")] public Dictionary<int, GetTasksResponse.Task> Tasks;
    }
}
