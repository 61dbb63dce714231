/*
 * Maps a JSON object's "cid" and "avatar" keys onto Cid and AvatarUri.
 */
using Newtonsoft.Json;

namespace Services.Network
{
    public class AvatarImageData
    {
        [JsonProperty("cid")]
        public int Cid;
        [JsonProperty("avatar")]
        public string AvatarUri;
    }
}
