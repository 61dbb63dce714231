/*
 * Android formatting: the public version is the semantic text and the internal version is the
 * build number alone, so 1.2.3 and 45 give "1.2.3" and "45".
 */
namespace Config.Version.StoreVersion
{
    public class AndroidStoreVersionProvider : AStoreVersionProvider
    {
        public AndroidStoreVersionProvider(SemanticVersion semanticVersion, uint buildNumber) : base(semanticVersion, buildNumber)
        {
        }

        public override string PublicVersion => SemanticVersion.ToString();
        public override string InternalVersion => BuildNmuber.ToString();
    }
}
