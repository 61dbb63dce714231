/*
 * Reads the GameAnalytics keys from a JSON TextAsset in Resources once, in the constructor, and
 * throws if the asset is missing. The JSON fields game_key and secret_key map onto the data class.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Config.GameAnalytics
{
    public class DeviceGameAnalyticsConfig : AGameAnalyticsConfig
    {
        private readonly GameAnalyticsConfigData _data;

        public DeviceGameAnalyticsConfig(string assetPath)
        {
            // The path is relative to a Resources folder and has no file extension.
            var textAsset = Resources.Load<TextAsset>(assetPath);
            if (textAsset == null)
            {
                throw new Exception($"GameAnalytics config not found at '{assetPath}'");
            }

            this._data = JsonConvert.DeserializeObject<GameAnalyticsConfigData>(textAsset.text);
        }

        public override string SecretKey => this._data.SecretKey;
        public override string GameKey => this._data.GameKey;
    }

    internal class GameAnalyticsConfigData
    {
        [JsonProperty("game_key")]
        public string GameKey;

        [JsonProperty("secret_key")]
        public string SecretKey;
    }
}
