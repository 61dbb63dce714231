/*
 * JSON-mapped record of an interaction set: its id, the single and pair values and whether it is
 * unlocked.
 */
using Newtonsoft.Json;

namespace Services.CharactersInteractions
{
    public class InteractionsSet
    {
        [JsonProperty("isid")] public string Id;

        [JsonProperty("single")] public string Single;

        [JsonProperty("pair")] public string Pair;

        [JsonProperty("is_unlocked")] public bool Avaliable;
    }
}
