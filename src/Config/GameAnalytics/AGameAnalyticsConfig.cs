/*
 * Abstract source of the GameAnalytics secret key and game key.
 */
namespace Config.GameAnalytics
{
    public abstract class AGameAnalyticsConfig
    {
        public abstract string SecretKey { get; }
        public abstract string GameKey { get; }

    }
}
