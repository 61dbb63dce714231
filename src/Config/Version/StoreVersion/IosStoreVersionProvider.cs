namespace Config.Version.StoreVersion
{
    public class IosStoreVersionProvider : AStoreVersionProvider
    {
        public IosStoreVersionProvider(SemanticVersion semanticVersion, uint buildNumber) : base(semanticVersion, buildNumber)
        {
        }

        public override string PublicVersion => this.SemanticVersion.ToString();
        public override string InternalVersion => $"{this.SemanticVersion.ToString()}.{BuildNmuber}";
    }
}
