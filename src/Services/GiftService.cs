/*
 * Sends free and paid gifts over the network and reports each request's result to the caller's
 * callbacks. It also shows a notification for each gift this player receives. Each request loader
 * is mapped to its success and fail callbacks, and the pair is removed once the loader completes
 * or fails. Notification ids shown here are remembered, so accepting one opens the gift shop while
 * notifications from other code are ignored. All service subscriptions are dropped when the main
 * scene's destroy signal fires.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Services;
using Common;
using Gifts.Defs;
using Newtonsoft.Json.Linq;
using Services.Definitions;
using Services.Network;
using Services.Network.Messages;
using Services.Network.Responses;
using Services.Notifications;
using UnityEngine;
using UnityEngine.Assertions;
using Utils;
using Utils.Network;
using Zenject;
using Ui.Shop;
using Ui;
using Ui.Base;

namespace Services
{
    public class GiftService
    {
        [Inject] private DefinitionService _defs;
        [Inject] private NetworkService _network;
        [Inject] private FreeGiftsCooldownService _cooldowns;
        [Inject] private BuyForGameCurrencyService _buyService;
        [Inject] private MultiplayerService _multiplayerService;
        [Inject] private INotificationsService _notifications;
        [Inject] private ImageManager _images;
        [Inject] private ResourceProvider _resourceProvider;
        [Inject] private UiManager _uiManager;
        [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

        /// <summary>
        /// Keyed by the request loader, so each in-flight request finds its caller's callbacks;
        /// entries last only until that loader reports.
        /// </summary>
        private readonly Dictionary<UrlLoader<OkResponse>, Action> _successHandlers = new Dictionary<UrlLoader<OkResponse>, Action>();
        private readonly Dictionary<UrlLoader<OkResponse>, Action<string>> _failHandlers = new Dictionary<UrlLoader<OkResponse>, Action<string>>();
        /// <summary>
        /// Ids of notifications this service showed, since the notification service raises its
        /// events for every notification.
        /// </summary>
        private readonly HashSet<Guid> _ourNotifications = new HashSet<Guid>();

        [Inject]
        private void OnPostInject()
        {
            Subscribe();
        }

        private void Subscribe()
        {
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.FreeGiftReceived += OnFreeGiftReceived;
            _multiplayerService.PaidGiftReceived += OnPaidGiftReceived;
            _notifications.Accepted += OnNotificationAccepted;
            _notifications.Rejected += OnNotificationClosed;
            _notifications.Closed += OnNotificationClosed;

        }

        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.FreeGiftReceived -= OnFreeGiftReceived;
            _multiplayerService.PaidGiftReceived -= OnPaidGiftReceived;
            _notifications.Accepted -= OnNotificationAccepted;
            _notifications.Rejected -= OnNotificationClosed;
            _notifications.Closed -= OnNotificationClosed;
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }

        public void SendFree(int targetId, string giftId, Action onSuccess, Action<string> onFail)
        {
            var cooldown = _cooldowns.GetCooldown(giftId);
            // Any remaining cooldown stops the send with only a log entry, and neither onSuccess
            // nor onFail is called.
            if (cooldown != TimeSpan.Zero)
            {
                Debug.LogError(
                    $"[{nameof(GiftService)}] Gift '{giftId}' on cooldown '{cooldown}', not sending");
                return;
            }

            Subscribe(_network.SendFreeGift(targetId, giftId), onSuccess, onFail);
        }

        public void SendPaid(int targetId, string giftId, Action onSuccess, Action<string> onFail)
        {
            var def = _defs.GetPaidGift(giftId);
            // The purchase runs first, and the gift request is sent only from its success
            // callback, so onSuccess and onFail report on the sending, not the payment.
            _buyService.BuyAutoDetectPaymentType(def.Price.Soft, def.Price.Hard, () =>
            {
                Subscribe(_network.SendPaidGift(targetId, giftId), onSuccess, onFail);
            }, null);
        }

        private void Subscribe(UrlLoader<OkResponse> loader, Action onSuccess, Action<string> onFail)
        {
            loader.Completed += OnLoaderCompleted;
            loader.Failed += OnLoaderFailed;

            // Dictionary.Add throws if the same loader is registered twice.
            _successHandlers.Add(loader, onSuccess);
            _failHandlers.Add(loader, onFail);
        }

        private void OnLoaderCompleted(UrlLoader<OkResponse> loader)
        {
            // Both handlers are unhooked first, so a loader reports only once, whichever of its
            // events fires.
            loader.Completed -= OnLoaderCompleted;
            loader.Failed -= OnLoaderFailed;

            // A completed request can still carry a server error, which goes to the fail callback
            // with its message.
            if (loader.Response.HasError)
            {
                _failHandlers[loader].Invoke(loader.Response.error.message);
            }
            else
            {
                _successHandlers[loader].Invoke();
            }

            _successHandlers.Remove(loader);
            _failHandlers.Remove(loader);
        }

        private void OnLoaderFailed(UrlLoader<OkResponse> loader, string error)
        {
            loader.Completed -= OnLoaderCompleted;
            loader.Failed -= OnLoaderFailed;

            // Transport failures pass the loader's error text straight to the fail callback.
            _failHandlers[loader].Invoke(error);

            _successHandlers.Remove(loader);
            _failHandlers.Remove(loader);
        }

        private void OnFreeGiftReceived(GiftReceivedMessage message)
        {
            // The gift definition's NotificationKey becomes the header localisation key, and the
            // sender's name becomes the body text.
            ShowGiftReceivedNotification(_defs.GetFreeGift(message.GiftId).NotificationKey, message.SenderName);
        }

        private void OnPaidGiftReceived(GiftReceivedMessage message)
        {
            ShowGiftReceivedNotification(_defs.GetPaidGift(message.GiftId).NotificationKey, message.SenderName);
        }

        private void ShowGiftReceivedNotification(string headerKey, string message)
        {
            var guid = _notifications.ShowNotification(new NotificationShowOptions(NotificationType.Yes,
                Color.gray, headerLocalizationKey: headerKey, message: message,
                titleImageSprite: _images.GetSprite(ImageManager.SpriteType.InteractionMenu, "icon_gift_bundle"),
                iconMode: NotificationShowOptions.IconModeEnum.Icon,
                yesButtonSpriteSet: _resourceProvider.GiftNotificationButtonSpriteSet));

            // Recorded so the accept, reject and close handlers can tell this service's
            // notifications apart from others.
            _ourNotifications.Add(guid);
        }

        private void OnNotificationAccepted(Guid guid)
        {
            if (!_ourNotifications.Contains(guid))
            {
                return;
            }

            _ourNotifications.Remove(guid);
            // Accepting opens the shop on its gifts tab; the id is removed first, so any later
            // event for it is ignored.
            _uiManager.ShowWindow<ShopView>(new ShopViewOptions(ShopType.Gifts));
        }

        private void OnNotificationClosed(Guid guid)
        {
            if (!_ourNotifications.Contains(guid))
            {
                return;
            }

            // Rejecting or closing only forgets the id, and nothing else happens.
            _ourNotifications.Remove(guid);
        }
    }
}
