/*
 * Abstract provider of the build id and the store-specific version strings.
 */
namespace Config.Version
{
    public abstract class AVersionConfig
    {
        public abstract string BuildId { get; }
        public abstract string StoreInternalVersion { get; }
        public abstract string StorePublicVersion { get; }
    }
}
