/*
 * Version config for the editor, fixed to store "editor", version 0.0.0 and build 0; the factory
 * therefore picks the editor provider.
 */
using Config.Version.StoreVersion;

namespace Config.Version
{
    public class EditorVersionConfig : AVersionConfig
    {
        private readonly AStoreVersionProvider _storeVersionProvider;

        public EditorVersionConfig()
        {
            this._storeVersionProvider = StoreVersionProviderFactory.GetStoreVersionProvider("editor",
                "0.0.0", 0);
        }

        public override string BuildId => $"editor-0.0.0-0";
        public override string StoreInternalVersion => this._storeVersionProvider.InternalVersion;

        public override string StorePublicVersion => this._storeVersionProvider.PublicVersion;
    }
}
