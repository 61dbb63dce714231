/*
 * Supplies fixed key strings without loading any asset.
 */
namespace Config.GameAnalytics
{
    public class EditorGameAnalyticsConfig : AGameAnalyticsConfig
    {
        public override string SecretKey => "YOUR_GAMEANALYTICS_SECRET_KEY";
        public override string GameKey => "YOUR_GAMEANALYTICS_GAME_KEY";
    }
}
