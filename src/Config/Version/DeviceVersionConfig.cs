/*
 * Reads version data from a JSON TextAsset and derives the version strings from it. The
 * constructor loads the asset and throws if it is missing. It then deserializes the store name,
 * semantic version and build number and asks the factory for a matching store provider. The
 * factory throws for unknown store names or malformed versions. BuildId joins the three raw
 * fields, and the store version strings come from the provider.
 */
using System;
using Config.Version.StoreVersion;
using Newtonsoft.Json;
using UnityEngine;

namespace Config.Version
{
    public class DeviceVersionConfig : AVersionConfig
    {
        private readonly VersionConfigData _data;
        private readonly AStoreVersionProvider _storeVersionProvider;

        public DeviceVersionConfig(string assetPath)
        {
            var textAsset = Resources.Load<TextAsset>(assetPath);
            if (textAsset == null)
            {
                throw new Exception($"Version config not found at '{assetPath}'");
            }
        
            this._data = JsonConvert.DeserializeObject<VersionConfigData>(textAsset.text);
            this._storeVersionProvider = StoreVersionProviderFactory.GetStoreVersionProvider(this._data.StoreName,
                this._data.SemanticVersion, this._data.BuildNumber);
        }

        /// <summary>
        /// For example, android, 1.2.3 and build 45 give "android-1.2.3-45".
        /// </summary>
        public override string BuildId =>
            $"{this._data.StoreName}-{this._data.SemanticVersion}-{this._data.BuildNumber}";

        public override string StoreInternalVersion => this._storeVersionProvider.InternalVersion;
        public override string StorePublicVersion => this._storeVersionProvider.PublicVersion;
    }

    internal class VersionConfigData
    {
        [JsonProperty("store_name")]
        public string StoreName;
    
        [JsonProperty("semantic_version")]
        public string SemanticVersion;
    
        [JsonProperty("build_number")]
        public uint BuildNumber;
    }
}
