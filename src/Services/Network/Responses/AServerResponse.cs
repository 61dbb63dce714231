/*
 * Base for every server reply. The JSON "error" object fills error, HasError is true whenever that
 * object is non-null, and the payload is read into result.
 */
using Newtonsoft.Json;

namespace Services.Network.Responses
{
    public abstract class AServerResponse<T> : IResponse where T : class
    {
        /// <summary>
        /// JsonProperty lets Newtonsoft.Json fill this property despite its private setter.
        /// </summary>
        [JsonProperty("error")] public Error error { get; private set; }
        public bool HasError { get { return error != null; } }

        public T result;
    }
}
