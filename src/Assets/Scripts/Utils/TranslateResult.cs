/*
 * Holds a JSON translation reply, carrying either the translated text or an error message.
 */
using Newtonsoft.Json;

namespace Assets.Scripts.Utils
{
    public class TranslateResult
    {
        [JsonProperty("translation")]
        public string Translation;

        [JsonProperty("error")]
        public string Error;
    }
}
