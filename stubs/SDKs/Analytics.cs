// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK; src holds its enums): analytics are not
// rebuilt, every call is written to the log.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GameAnalytics
    {
        public static void Initialize() => Debug.Log("[GameAnalytics] Initialize");
        public static void NewDesignEvent(string eventName) => Debug.Log($"[GameAnalytics] design {eventName}");
        public static void NewDesignEvent(string eventName, float eventValue) => Debug.Log($"[GameAnalytics] design {eventName} {eventValue}");

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score) =>
            Debug.Log($"[GameAnalytics] progression {progressionStatus} {progression01} {score}");

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score) =>
            Debug.Log($"[GameAnalytics] progression {progressionStatus} {progression01} {progression02} {score}");

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) =>
            Debug.Log($"[GameAnalytics] resource {flowType} {currency} {amount} {itemType} {itemId}");

        /// <summary>
        /// The receipt and signature are dropped from the log line and never checked, whereas
        /// GameAnalytics passes them on for receipt validation.
        /// </summary>
        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) =>
            Debug.Log($"[GameAnalytics] business {currency} {amount} {itemType} {itemId} {cartType}");
    }
}
