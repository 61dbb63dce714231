/*
 * A department's level, experience, next-level experience from new_lvl_exp and reputation bonus,
 * tagged with cid and dep.
 */
using System;
using Newtonsoft.Json;

namespace Services.Network.Responses.MultiplayerService
{
    [Serializable]
    public class OfficedepartmentStatsUpdate
    {        
        [JsonProperty("new_lvl_exp")] public int NextLevelExp;
        [JsonProperty("exp")] public int Experience;
        [JsonProperty("level")] public int Level;
        [JsonProperty("reputation_bonus")] public int ReputationBonus;
        
        [JsonProperty("cid")] public int CharacterId;
        [JsonProperty("dep")] public string Department;
    }
}
