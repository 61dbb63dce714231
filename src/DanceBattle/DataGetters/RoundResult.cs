/*
 * JSON body for a round submission. The properties serialize under the keys user_actions and
 * total, and only the constructor sets them.
 */
using System.Collections.Generic;
using DanceBattle.InputSource;
using Newtonsoft.Json;

namespace DanceBattle.DataGetters
{
  public class RoundResult
  {
    public RoundResult(List<InputEvent> input, int total)
    {
      Input = input;
      Total = total;
    }

    [JsonProperty("user_actions")]
    public List<InputEvent> Input { get; private set; }

    [JsonProperty("total")]
    public int Total { get; private set; }
  }
}
