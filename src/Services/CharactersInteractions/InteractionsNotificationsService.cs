/*
 * Shows interaction notifications to the local player and turns the player's answers on them back
 * into request replies or cancellations. Request lifecycle events from InteractionsRequestsService
 * open or hide notifications. Button presses arriving from the notifications service are matched
 * to a request through two dictionaries from notification Guid to Aid, one for requests this
 * character sent and one for requests it received. Whether anything is shown depends on comparing
 * the initiator and acceptor ids with the local CharacterId. Pair interactions that need no
 * acceptance only produce an informational notice for their acceptor.
 */
using System;
using System.Collections.Generic;
using Services.Notifications;
using UnityEngine;

namespace Services.CharactersInteractions
{
    public class InteractionsNotificationsService
    {
        /// <summary>
        /// Notification Guid to Aid for requests the local character initiated; entries are added
        /// in ShowOutgoingRequest and removed when the notification is rejected, closed or deleted.
        /// </summary>
        private readonly Dictionary<Guid, int> _outgoingRequests = new Dictionary<Guid, int>();

        /// <summary>
        /// The same mapping for requests addressed to the local character, shown as YesNo
        /// notifications.
        /// </summary>
        private readonly Dictionary<Guid, int> _incomingRequests = new Dictionary<Guid, int>();

        private readonly CharacterStatsService _characterStatsService;

        private readonly ICharacterAvatarImageProvider _characterAvatarImageProvider;

        private readonly INotificationsService _notificationsService;

        private readonly InteractionsRequestsService _interactionsRequestsService;

        private readonly CharacterStateService _charaterStateService;

        private readonly InteractionsHandlingService _interactionsHandlingService;

        public InteractionsNotificationsService
        (
            CharacterStatsService characterStatsService,
            ICharacterAvatarImageProvider characterAvatarImageProvider,
            INotificationsService notificationsService,
            InteractionsRequestsService interactionsRequestsService,
            CharacterStateService charaterStateService,
            InteractionsHandlingService interactionsHandlingService
        )
        {
            _characterStatsService = characterStatsService;
            _characterAvatarImageProvider = characterAvatarImageProvider;
            _notificationsService = notificationsService;
            _interactionsRequestsService = interactionsRequestsService;
            _charaterStateService = charaterStateService;
            _interactionsHandlingService = interactionsHandlingService;

            _notificationsService.Accepted += OnNotificationAccepted;
            _notificationsService.Rejected += OnNotificationRejected;
            _notificationsService.Closed += OnNotificationClosed;

            _interactionsRequestsService.RequestAccepted += OnRequestAccepted;
            _interactionsRequestsService.RequestRejected += OnRequestRejected;
            _interactionsRequestsService.RequestCanceled += OnRequestCanceled;
            _interactionsRequestsService.RequestPending += OnRequestPending;

            _interactionsHandlingService.InteractionCreated += OnPairUnacceptableInteractionCreated;
        }

        /// <summary>
        /// Only definitions that skip acceptance are handled here, since those needing it are shown
        /// through the request events; the acceptor sees who started the action, and the initiator
        /// sees nothing.
        /// </summary>
        private void OnPairUnacceptableInteractionCreated(InteractionsHandlingService.InteractionData interactionData)
        {
            if
            (
                !interactionData.InteractionDefinition.NeedsAccept
                    && interactionData.AcceptorId == _charaterStateService.CharacterId
            )
            {
                ShowActionWillBeDone
                (
                    interactionData.InteractionDefinition,
                    interactionData.InitiatorId
                );
            }
        }

        /// <summary>
        /// Both checks run independently, so if initiator and acceptor were both the local
        /// character, an outgoing and an incoming notification would be shown.
        /// </summary>
        private void OnRequestPending(InteractionsRequestsService.InteractionData interactionData)
        {
            if (interactionData.InitiatorId == _charaterStateService.CharacterId)
            {
                ShowOutgoingRequest(interactionData.InteractionDefinition, interactionData.AcceptorId, interactionData.Aid);
            }

            if (interactionData.AcceptorId == _charaterStateService.CharacterId)
            {
                ShowIncomingRequest(interactionData.InteractionDefinition, interactionData.InitiatorId, interactionData.Aid);
            }
        }

        /// <summary>
        /// Cancellation hides the notification on whichever side still holds one and shows nothing
        /// further.
        /// </summary>
        private void OnRequestCanceled(InteractionsRequestsService.InteractionData interactionData)
        {
            DeleteNotifications(interactionData.Aid);
        }

        /// <summary>
        /// Only the initiator learns of a rejection: its waiting notification is removed and a red
        /// notice names the acceptor.
        /// </summary>
        private void OnRequestRejected(InteractionsRequestsService.InteractionData interactionData)
        {
            if (interactionData.InitiatorId == _charaterStateService.CharacterId)
            {
                DeleteNotifications(interactionData.Aid);
                ShowRejected(interactionData.InteractionDefinition, interactionData.AcceptorId);
            }
        }

        /// <summary>
        /// Mirrors OnRequestRejected for the initiator, with a green notice; requests for
        /// definitions without NeedsAccept produce no notice here.
        /// </summary>
        private void OnRequestAccepted(InteractionsRequestsService.InteractionData interactionData)
        {
            if
            (
                interactionData.InteractionDefinition.NeedsAccept
                    && interactionData.InitiatorId == _charaterStateService.CharacterId
            )
            {
                DeleteNotifications(interactionData.Aid);
                ShowAccepted(interactionData.InteractionDefinition, interactionData.AcceptorId);
            }
        }

        /// <summary>
        /// Only incoming requests can be accepted from a notification; the entry is removed before
        /// replying, so the same Guid cannot trigger a second reply.
        /// </summary>
        private void OnNotificationAccepted(Guid guid)
        {
            if (_incomingRequests.TryGetValue(guid, out int aid))
            {
                _incomingRequests.Remove(guid);
                _interactionsRequestsService.Reply(aid, true);
            }
        }

        /// <summary>
        /// Rejecting means cancelling when the notification is the local character's own outgoing
        /// request, and declining with Reply false when it is an incoming one; Guids in neither
        /// dictionary are ignored.
        /// </summary>
        private void OnNotificationRejected(Guid guid)
        {
            if (_outgoingRequests.TryGetValue(guid, out int aid))
            {
                _outgoingRequests.Remove(guid);
                _interactionsRequestsService.Cancel(aid);
            }
            else if (_incomingRequests.TryGetValue(guid, out aid))
            {
                _incomingRequests.Remove(guid);
                _interactionsRequestsService.Reply(aid, false);
            }
        }

        /// <summary>
        /// Closing drops the mapping from both dictionaries without any call to the requests
        /// service.
        /// </summary>
        private void OnNotificationClosed(Guid guid)
        {
            _incomingRequests.Remove(guid);
            _outgoingRequests.Remove(guid);
        }

        /// <summary>
        /// For each dictionary, removes and hides the first notification mapped to this Aid; the
        /// key is found inside the loop and removed after it, because removing during foreach would
        /// break the enumeration. Example: outgoing {g1: 7} and incoming {g2: 7} with aid 7 hides
        /// both g1 and g2.
        /// </summary>
        private void DeleteNotifications(int aid)
        {
            Action<Dictionary<Guid, int>> deleteRequestAction = x =>
            {
                var key = Guid.Empty;
                foreach (var item in x)
                {
                    if (item.Value == aid)
                    {
                        key = item.Key;
                        break;
                    }
                }

                if (key != Guid.Empty)
                {
                    x.Remove(key);
                    _notificationsService.HideNotification(key);
                }
            };

            deleteRequestAction(_outgoingRequests);
            deleteRequestAction(_incomingRequests);
        }

        /// <summary>
        /// Outgoing requests show the WaitKey text with the target's name and avatar as
        /// NotificationType.No; the Guid is stored so that rejecting this notification becomes a
        /// cancellation.
        /// </summary>
        private void ShowOutgoingRequest(InteractionDefinition interactionDefinition, int characterId, int aid)
        {
            var options = new NotificationShowOptions
            (
                NotificationType.No,
                Color.white,
                interactionDefinition.WaitKey,
                _characterStatsService.GetCharacterStats(characterId).Name,
                _characterAvatarImageProvider.GetAvatar(characterId)
            );
            var guid = _notificationsService.ShowNotification(options);
            _outgoingRequests.Add(guid, aid);
        }

        /// <summary>
        /// Incoming requests show RequestKey with the initiator's name and avatar as YesNo, so they
        /// can be answered through OnNotificationAccepted or OnNotificationRejected.
        /// </summary>
        private void ShowIncomingRequest(InteractionDefinition interactionDefinition, int characterId, int aid)
        {
            var options = new NotificationShowOptions
            (
                NotificationType.YesNo,
                Color.white,
                interactionDefinition.RequestKey,
                _characterStatsService.GetCharacterStats(characterId).Name, 
                 _characterAvatarImageProvider.GetAvatar(characterId)
            );
            var guid = _notificationsService.ShowNotification(options);
            _incomingRequests.Add(guid, aid);
        }

        /// <summary>
        /// The returned Guid is not stored, so accepting, rejecting or closing this notice changes
        /// no request.
        /// </summary>
        private void ShowActionWillBeDone(InteractionDefinition definition, int characterId)
        {
            var options = new NotificationShowOptions
            (
                NotificationType.Basic,
                Color.white,
                definition.NotificationKey,
                _characterStatsService.GetCharacterStats(characterId).Name, 
                 _characterAvatarImageProvider.GetAvatar(characterId)
            );
            _notificationsService.ShowNotification(options);
        }

        private void ShowRejected(InteractionDefinition definition, int characterId)
        {
            var options = new NotificationShowOptions
            (
                NotificationType.Basic,
                Color.red,
                definition.DeclineKey,
                _characterStatsService.GetCharacterStats(characterId).Name,
                _characterAvatarImageProvider.GetAvatar(characterId)
            );
            _notificationsService.ShowNotification(options);
        }

        private void ShowAccepted(InteractionDefinition definition, int characterId)
        {
            var options = new NotificationShowOptions
            (
                NotificationType.Basic,
                Color.green,
                definition.AcceptKey,
                _characterStatsService.GetCharacterStats(characterId).Name,
                _characterAvatarImageProvider.GetAvatar(characterId)
            );
            _notificationsService.ShowNotification(options);
        }
    }
}
