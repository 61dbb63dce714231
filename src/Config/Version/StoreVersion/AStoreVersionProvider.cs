/*
 * Base for store-specific version formatting. It holds a parsed semantic version and a build
 * number, both set once by the constructor, from which subclasses derive the public and internal
 * strings.
 */
namespace Config.Version.StoreVersion
{
    public abstract class AStoreVersionProvider
    {
        protected SemanticVersion SemanticVersion { get; private set; }
        protected uint BuildNmuber { get; private set; }
        public abstract string PublicVersion { get; }
        public abstract string InternalVersion { get; }

        protected AStoreVersionProvider(SemanticVersion semanticVersion, uint buildNumber)
        {
            this.SemanticVersion = semanticVersion;
            this.BuildNmuber = buildNumber;
        }
    }
}
