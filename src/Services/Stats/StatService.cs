/*
 * Sends GameAnalytics events for processes, clicks, real purchases, currency flow, level-ups,
 * quests and UI. Design event ids are colon-separated strings, and the click and action ids start
 * with the current location type taken from the injected LocationService. Quest outcomes are sent
 * both as progression events and as design events, with the status translated through a fixed
 * mapping.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using Services.Location;
using Services.Quests;
using Services.Store;
using UnityEngine.Purchasing;
using Utils;
using Zenject;
using Newtonsoft.Json;
using SocketEventsData = Services.Quests.SocketEventsData;

namespace Services.Stats
{
    public class StatService
    {
        /// <summary>
        /// Filled by Zenject field injection; GetLocationName reads it, so click and self-action
        /// tracking depend on it being set.
        /// </summary>
        [Inject] private LocationService _locationService;

        /// <summary>
        /// A status outside these three makes the quest tracking methods throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<SocketEventsData.Status, GAProgressionStatus> _questStatusMapping = new Dictionary<SocketEventsData.Status, GAProgressionStatus>
        {
            {SocketEventsData.Status.Active, GAProgressionStatus.Start},
            {SocketEventsData.Status.Failed, GAProgressionStatus.Fail},
            {SocketEventsData.Status.Success, GAProgressionStatus.Complete}
        };

        public void TrackStart(Process process)
        {
            GameAnalytics.NewDesignEvent(
                $"{process.GetStringValue()}:start"
            );
        }

        public void TrackComplete(Process process)
        {
            GameAnalytics.NewDesignEvent(
                $"{process.GetStringValue()}:complete"
            );
        }

        /// <summary>
        /// Produces ids shaped like "&lt;location&gt;:hud:&lt;element&gt;:click", with the element
        /// text from GetStringValue.
        /// </summary>
        public void TrackMainScreenElementClick(MainScreenElement element)
        {
            GameAnalytics.NewDesignEvent(
                $"{GetLocationName()}:hud:{element.GetStringValue()}:click"
            );
        }

        public void TrackMapElementClick(MapElement element)
        {
            GameAnalytics.NewDesignEvent(
                $"{GetLocationName()}:map:{element.GetStringValue()}:click"
            );
        }

        public void TrackSelfAction(string actionName)
        {
            GameAnalytics.NewDesignEvent(
                $"{GetLocationName()}:action:{actionName}:self"
            );
        }

        /// <summary>
        /// Parses product.receipt as a UnityReceipt and its Payload as an AndroidPayload to obtain
        /// the Google Play receipt and signature. The price is sent in hundredths and truncated by
        /// the int cast, so 4.99 becomes 499.
        /// </summary>
        public void TrackRealPurchase(Product product, Cart cart, string itemType)
        {
            var definition = product.definition;
            var metadata = product.metadata;

            var receipt = JsonConvert.DeserializeObject<UnityReceipt>(product.receipt);
            var androidPayload = JsonConvert.DeserializeObject<AndroidPayload>(receipt.Payload);

            var currencyCode = metadata.isoCurrencyCode;
            var amount = (int)(metadata.localizedPrice * 100);
            var itemId = definition.id;
            var cartType = cart.GetStringValue();

            GameAnalytics.NewBusinessEventGooglePlay(
                currencyCode, amount, itemType, itemId, cartType,
                androidPayload.Receipt, androidPayload.Signature);
        }

        public void TrackSoftChange(int diff)
        {
            TrackCurrencyChange("soft", diff);
        }

        public void TrackHardChange(int diff)
        {
            TrackCurrencyChange("hard", diff);
        }

        public void TrackLevelUp(int level)
        {
            GameAnalytics.NewDesignEvent($"levelReached:{level}");
        }

        /// <summary>
        /// Sends a Start progression event and also a design event that carries the level as its
        /// value.
        /// </summary>
        public void TrackQuestReceived(string questId, int level)
        {
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, questId, level);
            GameAnalytics.NewDesignEvent($"quest:{questId}:Start", level);
        }

        public void TrackUiShowed(string viewId)
        {
            GameAnalytics.NewDesignEvent($"ui:{viewId}:show");
        }

        /// <summary>
        /// The G format writes the enum name, so Success becomes "quest:&lt;id&gt;:Complete".
        /// </summary>
        public void TrackQuestCompleted(string questId, SocketEventsData.Status status, int level)
        {
            var progress = _questStatusMapping[status];
            GameAnalytics.NewProgressionEvent(progress, questId, level);
            GameAnalytics.NewDesignEvent($"quest:{questId}:{progress:G}", level);
        }

        public void TrackQuestStageCompleted(string questId, string stageId, SocketEventsData.Status status, int level)
        {
            var progress = _questStatusMapping[status];
            GameAnalytics.NewProgressionEvent(progress, questId, stageId, level);
            GameAnalytics.NewDesignEvent($"quest:{questId}:{stageId}:{progress:G}", level);
        }

        /// <summary>
        /// A positive diff is sent as a Source and a negative one as a Sink, both with the absolute
        /// amount, while zero sends nothing. Example: -50 sends a Sink of 50.
        /// </summary>
        private void TrackCurrencyChange(string currency, int diff)
        {
            if (diff > 0)
            {
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, currency, Math.Abs(diff), "unknown", "unknown");
            }

            if (diff < 0)
            {
                GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, currency, Math.Abs(diff), "unknown", "unknown");
            }
        }

        public void TrackBundleReceivig(int amount)
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "bundle", amount, "unknown", "unknown");
        }

        /// <summary>
        /// Each opening is recorded as a Sink of one bundle.
        /// </summary>
        public void TrackBundleOpening()
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "bundle", 1, "unknown", "unknown");
        }

        private string GetLocationName()
        {
            return _locationService.CurrentLocationSpecifier.Type;
        }

        /// <summary>
        /// Id shape: "ui:&lt;id&gt;:buttonPressed:&lt;button&gt;".
        /// </summary>
        public void TrackButtonClicked(string id, Buttons button)
        {
            GameAnalytics.NewDesignEvent($"ui:{id}:buttonPressed:{button.GetStringValue()}");
        }
    }
}
