/*
 * Same shape as SubjectsReceivedResponse: the subjects key holds ClothBlueprintData entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Network.Data;

namespace Services.Network.Responses.MultiplayerService
{
    public class SubjectsUpgradedResponse
    {
        [JsonProperty("subjects")] public List<ClothBlueprintData> Items;
    }
}
