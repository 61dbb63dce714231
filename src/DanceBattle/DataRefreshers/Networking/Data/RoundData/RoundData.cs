/*
 * The per-round payload deserialized from JSON. It holds the bot's score, the round number, the
 * timeline samples, the bot's recorded input events, and charisma multipliers for the bot and the
 * player.
 */
using System.Collections.Generic;
using DanceBattle.InputSource;
using DanceBattle.Networking.RoundData;
using DanceBattle.TimeLine.DataModel;
using Newtonsoft.Json;

namespace DanceBattle.DataRefreshers.Networking.Data.RoundData
{
    public class RoundData
    {
        [JsonProperty("bot_score")]                                 public int             BotScore        { get; private set; }
        [JsonProperty("round")]                                     public int             Round           { get; private set; }
        [JsonProperty("timeline")]                                  public List<SampleData> SampleData     { get; private set; }
        /// <summary>
        /// The bot's moves arrive as the same InputEvent type that the recorder captures for the
        /// player, so they can be played back as input.
        /// </summary>
        [JsonProperty("bot_timeline")]                              public List<InputEvent> BotInputEvents { get; private set; }
        [JsonProperty("bot_charisma_multi")]                        public float           BotCharismaMultipier { get; private set; }
        [JsonProperty("player_charisma_multi")]                     public float          PlayerCharismaMultipier { get; private set; }
    }
}
