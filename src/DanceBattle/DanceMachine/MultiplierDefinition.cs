/*
 * A JSON-loaded pair of integers, limit and decrease, which can also be built directly through the
 * constructor.
 */
using Newtonsoft.Json;

namespace DanceBattle.DanceMachine
{
    public class MultiplierDefinition
    {
        [JsonProperty("limit")]    public int Limit    { get; private set; }
        [JsonProperty("decrease")] public int Decrease { get; private set; }

        public MultiplierDefinition(int limit, int decrease)
        {
            Limit = limit;
            Decrease = decrease;
        }
    }
}
