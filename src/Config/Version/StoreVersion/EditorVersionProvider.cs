using System;

namespace Config.Version.StoreVersion
{
    class EditorVersionProvider : AStoreVersionProvider
    {
        public EditorVersionProvider(SemanticVersion semanticVersion, uint buildNumber) : base(semanticVersion, buildNumber)
        {
        }
        public override string PublicVersion => this.SemanticVersion.ToString();
        public override string InternalVersion => $"{this.SemanticVersion}.{BuildNmuber}";
    }
}
