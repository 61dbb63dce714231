/*
 * One leaderboard row as read from JSON by Newtonsoft: character and user ids, rank, name, gender,
 * avatar, level and win score. JSON "level" fills Xp, "win_scores" fills Points, and "sex" becomes
 * a CharacterGender through GenderConverter.
 */
namespace Ui.Leaderboard {
    using Map.Objects.Characters;
    using Newtonsoft.Json;
    using Npc;
    using Services.Network.Responses.Base;

    public class LeaderBoardPlayerData {
        [JsonProperty("cid")]    public int             Cid    { get; private set; }
        [JsonProperty("uid")]    public int             Uid    { get; private set; }
        [JsonProperty("rank")]   public int             Rank   { get; private set; }
        [JsonProperty("name")]   public string          Name   { get; private set; }
        [JsonProperty("sex"),  JsonConverter(typeof(GenderConverter))] public CharacterGender Gender { get; private set; }
        [JsonProperty("avatar")] public string          Avatar { get; private set; }
        [JsonProperty("level")]  public int             Xp     { get; private set; }
        [JsonProperty("win_scores")] public int Points { get; private set; }
    }
}
