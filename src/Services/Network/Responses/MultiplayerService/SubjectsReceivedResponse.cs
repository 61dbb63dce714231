/*
 * The subjects key holds a list of ClothBlueprintData; SubjectsUpgradedResponse has the same
 * shape.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Network.Data;

namespace Services.Network.Responses.MultiplayerService
{
    public class SubjectsReceivedResponse
    {
        [JsonProperty("subjects")] public List<ClothBlueprintData> Items;
    }
}
