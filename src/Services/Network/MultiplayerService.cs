/*
 * Connects the client to a Socket.IO server and turns named server pushes into typed C# events.
 * Init checks that the socket is present and already connected, registers one handler per name
 * from a lookup table, and sends a join message carrying the character id. Each push then goes
 * through one shared method, which drops recent repeats, deserializes the JSON payload with
 * Json.NET into the event's data type and raises the matching event. When the socket reopens, join
 * is sent again and a coroutine on the socket component raises Reconnected on a later frame. Keyed
 * mappers are built over several events in the constructor.
 */
using Assets.Scripts.Services.Quests.SocketEventsData;
using DanceBattle.DataRefreshers.Networking.Data.CharacterData;
using DanceBattle.DataRefreshers.Networking.Data.RoundData;
using Network.Responses.MultiplayerService;
using Newtonsoft.Json;
using Services.CollectionsService;
using Services.Network.Messages;
using Services.Network.Responses;
using Services.Network.Responses.MultiplayerService;
using Services.Quests.SocketEventsData;
using Network.Responses;
using SocketIO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

namespace Services.Network
{
    /// <summary>
    /// Nothing is registered with a socket until Init runs, and before that IsConnected has no
    /// socket to read.
    /// </summary>
    public sealed class MultiplayerService
    {
        #region PublicFields

        /// <summary>
        /// Built in the constructor over the QuestStatusChanged event and keyed by each payload's
        /// Id.
        /// </summary>
        public readonly EventMapper<QuestStatusChanged, int> QuestStatusChangedMapper;
        /// <summary>
        /// The key is a pair of int and string, taken from the Id property of each
        /// StageStateChanged payload.
        /// </summary>
        public readonly EventMapper<StageStateChanged, KeyValuePair<int, String>> StageStateChangedMapper;


        /// <summary>
        /// Mapping character id on character lookup update event
        /// </summary>
        public readonly EventMapper<Responses.GetCharacterStateResponse.CharacterState, int> CharacterLookupChangedMapper;

        /// <summary>
        /// Mapping item id on item received event
        /// </summary>
        public readonly EventMapper<ItemReceivedResponse, ItemReceivedResponse.ItemId> ItemReceivedEventMapper;

        /// <summary>
        /// Mapping character id on private chat message event
        /// </summary>
        public EventMapper<GetChatMessagesResponse.ChatMessage, int> PrivateChatMessageEventMapper;

        #endregion

        /// <summary>
        /// Socket.IO lifecycle event names. Subscribe binds them directly to OnOpen, OnConnect and
        /// OnDisconnect rather than through _eventsMapping.
        /// </summary>
        private const string OPEN = "open";
        private const string CONNECT = "connect";
        private const string DISCONNECT = "disconnect";

        #region Networking

        /// <summary>
        /// Assigned only in Init, after the null and connected checks. It also hosts the reconnect
        /// coroutine, because StartCoroutine is called on this component.
        /// </summary>
        private SocketIOComponent _socket; //General Event Connection

        /// <summary>
        /// Maps each server event name to a handler that deserializes the payload into one data
        /// type and raises one event. It is filled once in the constructor and registered on the
        /// socket in Subscribe.
        /// </summary>
        private readonly Dictionary<string, Action<SocketIOEvent>> _eventsMapping;

        /// <summary>
        /// Set by OnOpen and cleared by ReconnectIfNecessary. Several opens between two frames
        /// therefore produce a single Reconnected.
        /// </summary>
        private bool _needReconnect;

        /// <summary>
        /// Trimming runs while Count &gt;= 10, so at most nine recent messages stay in the buffer
        /// after each call.
        /// </summary>
        private const int SOCKET_MESSAGES_BUFFER_MAX_LENGTH = 10;
        /// <summary>
        /// Created in Init before Subscribe, so it already exists by the time any mapped handler
        /// fires.
        /// </summary>
        private Queue<SocketIOEvent> _socketIoEventsBuffer;

        #endregion

        /// <summary>
        /// Sent as the "id" field of every join message, both from Init and after each reopen.
        /// </summary>
        private Int32 _characterId;

        /// <summary>
        /// There is one active instance per connection, that are shared through events system
        /// </summary>
        public MultiplayerService()
        {
            // Field initializers run before this body, so the events with a default delegate
            // already hold it when their fields are passed by ref.
            QuestStatusChangedMapper = GenerateMapper<QuestStatusChanged, int>(ref QuestStatusChanged, data => data.Id);
            StageStateChangedMapper = GenerateMapper<StageStateChanged, KeyValuePair<int, String>>(ref StageStateChanged, data => data.Id);

            // The type arguments are inferred from the event's payload type and the selector's
            // return type. Here cid and sender_id become the keys.
            CharacterLookupChangedMapper = GenerateMapper(ref LookupUpdated, data => data.cid);
            PrivateChatMessageEventMapper = GenerateMapper(ref PrivateChatMessageReceived, data => data.sender_id);

            // Keyed by the ItemReceivedData value, whose type is ItemReceivedResponse.ItemId.
            ItemReceivedEventMapper = GenerateMapper<ItemReceivedResponse, ItemReceivedResponse.ItemId>(ref ItemReceived, data => data.ItemReceivedData);

            // Each lambda reads its event field when a message arrives, not when the dictionary is
            // built, so handlers added after construction are still invoked. Both collection names
            // feed the same CollectionCompleteRewardReceived event. The last three entries leave T
            // to be inferred from the event's payload type.
            _eventsMapping = new Dictionary<string, Action<SocketIOEvent>>
            {
                { "event:event:create",                  evt => OnDataReceived<GetEventsResponse.Event>(evt, EventCreated)},
                { "event:event:update",                  evt => OnDataReceived<EventUpdateResponse>(evt, EventUpdated)},

                { "event:event:start",                   evt => OnDataReceived<EventData>(evt, EventStarted)},
                { "event:event:join",                    evt => OnDataReceived<CharacterJoinedEvent>(evt, EventJoined)},
                { "event:event:leave",                   evt => OnDataReceived<EventData>(evt, EventLeft)},
                { "event:event:end",                     evt => OnDataReceived<EventData>(evt, EventEnded)},

                { "event:event:invite",                  evt => OnDataReceived<InviteData>(evt, EventInviteReceived)},

                { "event:character:event:reward",        evt => OnDataReceived<CharacterLevelChangedResponse.Rewards>(evt, EventRewardReceived)},

                { "event:office:department:exp:update",  evt => OnDataReceived<OfficedepartmentStatsUpdate>(evt,OfficeDepartmentStateUpgraded)},
                { "event:office:department:tasks:update",evt => OnDataReceived<OfficeDepartmentTasksUpdate>(evt,OfficeDepartmentTasksUpgraded)},
                
                { "event:office:task:reward:update",     evt => OnDataReceived<CharacterLevelChangedResponse.Rewards>(evt,OfficeTaskRewardReceived)},
                { "event:office:department:reward:update",     evt => OnDataReceived<OfficeDepartmentRewardUpdate>(evt,OfficeDepartmentRewardReceived)},
 
                { "event:collection:complete",           evt => OnDataReceived<CharacterLevelChangedResponse.Rewards>(evt, CollectionCompleteRewardReceived)},
                { "event:collection:reward:complete",    evt => OnDataReceived<CharacterLevelChangedResponse.Rewards>(evt, CollectionCompleteRewardReceived)},

                { "event:location:character:move",       evt => OnDataReceived<CharacterMapMoveEventData>(evt, CharacterMoved)},

                { "event:location:character:enter",      evt => OnDataReceived<CharacterMapEventData>(evt, CharacterEntered)},
                { "event:location:character:leave",      evt => OnDataReceived<CharacterMapEventData>(evt, CharacterLeaved)},
                { "event:location:character:kicked",     evt => OnDataReceived<CharacterKickedData>(evt, CharacterKicked)},

                { "event:location:create",               evt => OnDataReceived<LocationDeletedData>(evt, LocationCreated)},
                { "event:location:delete",               evt => OnDataReceived<LocationDeletedData>(evt, LocationDeleted)},

                { "event:item:place",                    evt => OnDataReceived<ObjectSetResponse>(evt, ObjectSetted)},
                { "event:wall:item:place",               evt => OnDataReceived<WallsSetResponse>(evt, WallsSetted)},
                { "event:floor:item:place",              evt => OnDataReceived<FloorSetResponse>(evt, FloorSetted)},

                { "event:character:stats:update",        evt => OnDataReceived<CharacterStatsChangedResponse>(evt, CharacterStatsChanged)},
                { "event:character:currency:update",     evt => OnDataReceived<CharacterCurrenciesChangedResponse>(evt, CharacterCurrenciesChanged)},
                { "event:character:experience:update",   evt => OnDataReceived<CharacterExperienceChangedResponse>(evt, CharacterExperienceChanged)},
                { "event:character:level:update",        evt => OnDataReceived<CharacterLevelChangedResponse>(evt, CharacterLevelChanged)},

                { "event:message:private:send",          evt => OnDataReceived<GetChatMessagesResponse.ChatMessage>(evt, PrivateChatMessageReceived)},
                { "chat:location:message",               evt => OnDataReceived<GetChatMessagesResponse.ChatMessage>(evt, LocalChatMessageReceived)},
                { "chat:global:message",                 evt => OnDataReceived<GetChatMessagesResponse.ChatMessage>(evt, GlobalChatMessageReceived)},

                { "event:character:bundle:open",         evt => OnDataReceived<BundleOpeningResponse>(evt, BundleOpened)},
                { "event:character:bundle:add",          evt => OnDataReceived<BundleReceivedResponse>(evt, BundleReceived)},

                { "event:character:action:add",          evt => OnDataReceived<InterationsReceivedResponse>(evt, InteractionsReceived)},

                { "event:character:item:add",            evt => OnDataReceived<ItemReceivedResponse>(evt, ItemReceived)},
                { "event:quest:status:update",           evt => OnDataReceived<QuestStatusChanged>(evt, QuestStatusChanged)},
                { "event:quest:added",                   evt => OnDataReceived<QuestsAdded>(evt, QuestAdded)},
                { "event:quest:removed",                 evt => OnDataReceived<QuestRemoved>(evt, QuestRemoved)},
                { "event:stage:state:update",            evt => OnDataReceived<StageStateChanged>(evt, StageStateChanged)},
                { "event:quest:reward",                  evt => OnDataReceived<QuestRewardData>(evt, QuestRewardReceived)},

                { "event:gift:cooldown:updated",         evt => OnDataReceived<GiftCooldownUpdatedMessage>(evt,GiftCooldownUpdated)},
                { "event:gift:free:received",            evt => OnDataReceived<GiftReceivedMessage>(evt,FreeGiftReceived)},
                { "event:gift:paid:received",            evt => OnDataReceived<GiftReceivedMessage>(evt,PaidGiftReceived)},
                
                { "event:interaction:single:create",     evt => OnDataReceived<InteractionData>(evt, SingleInteractionCreated)},
                { "event:interaction:pair:create",       evt => OnDataReceived<InteractionData>(evt, PairInteractionCreated)},
                { "event:interaction:pair:delete",       evt => OnDataReceived<InteractionData>(evt, PairInteractionDeleted)},
                { "event:interaction:request:create",    evt => OnDataReceived<InteractionData>(evt, InteractionRequestCreated)},
                { "event:interaction:request:accept",    evt => OnDataReceived<InteractionData>(evt, InteractionRequestAccepted)},
                { "event:interaction:request:reject",    evt => OnDataReceived<InteractionData>(evt, InteractionRequestRejected)},
                { "event:interaction:request:deleted",   evt => OnDataReceived<InteractionData>(evt, InteractionRequestDeleted)},
                { "event:interaction:request:cancel",    evt => OnDataReceived<InteractionData>(evt, InteractionRequestCanceled)},
                { "event:interaction:pair:complete",     evt => OnDataReceived<InteractionData>(evt, InteractionServerComplete)},
                
                { "event:character:avatar:update",       evt => OnDataReceived<AvatarImageData>(evt,AvatarImageUpdated)},
                { "event:character:lookup:update",       evt => OnDataReceived<Responses.GetCharacterStateResponse.CharacterState>(evt, LookupUpdated)},
                
                { "event:timeline:created",              evt => OnDataReceived<RoundData>(evt, DanceRoundDataReceived)},
                { "event:dance:request:accept",          evt => OnDataReceived<DanceBattleParticipantsData>(evt, BattleRequestAccepted)},
                { "event:dance:battle:reward",           evt => OnDataReceived(evt, DanceBattleRewardReceived)},
                { "event:dance:rating:update",           evt => OnDataReceived(evt, DanceRatingChanged)},
                { "event:round:result",                  evt => OnDataReceived(evt, DanceRoundResultReceived)},
            };
        }

        /// <summary>
        /// Raises ObjectSetted straight from local code, bypassing the duplicate buffer and the
        /// JSON step. Subscribers receive the same event they get for an "event:item:place" push.
        /// </summary>
        public void OnObjectSetted(ObjectSetResponse response)
        {
            ObjectSetted(response);
        }

        /// <summary>
        /// Reads the socket assigned in Init, so it is only usable after Init has run.
        /// </summary>
        public bool IsConnected => _socket.IsConnected;

        #region Service Events

        public event Action<ItemReceivedResponse> ItemReceived;

        /// <summary>
        /// Кто-то открыл бандл в вашем тайм-лайне
        /// </summary>
        public event Action<BundleReceivedResponse> BundleReceived = a => { };

        /// <summary>
        /// Вы открыли бандл
        /// </summary>
        public event Action<BundleOpeningResponse> BundleOpened = a => { };

        /// <summary>
        /// Starts with an empty handler, so OnDataReceived can invoke it even when nothing has
        /// subscribed.
        /// </summary>
        public event Action<InterationsReceivedResponse> InteractionsReceived = a => { };

        public event Action<QuestStatusChanged> QuestStatusChanged = r => { };
        public event Action<QuestsAdded> QuestAdded = r => { };
        public event Action<QuestRemoved> QuestRemoved = r => { };
        public event Action<StageStateChanged> StageStateChanged = r => { };
        public event Action<QuestRewardData> QuestRewardReceived = r => { };

        /// <summary>
        /// Raised synchronously from OnDisconnect. Reconnected, by contrast, is raised later from
        /// the coroutine after a reopen.
        /// </summary>
        public event Action Disconnected = delegate { };
        public event Action Reconnected = delegate { };

        #endregion

        #region Events

        /// <summary>
        /// Произошел запуск события
        /// </summary>
        public event Action<GetEventsResponse.Event> EventCreated = delegate { };
        public event Action<EventData> EventStarted = delegate { };
        public event Action<EventUpdateResponse> EventUpdated = delegate { };

        public event Action<CharacterJoinedEvent> EventJoined = delegate { };
        public event Action<EventData> EventLeft = delegate { };
        public event Action<EventData> EventEnded = delegate { };

        public event Action<InviteData> EventInviteReceived = delegate { };

        public event Action<CharacterLevelChangedResponse.Rewards> EventRewardReceived = delegate { };
        public event Action<OfficedepartmentStatsUpdate> OfficeDepartmentStateUpgraded = delegate { };
        public event Action<OfficeDepartmentTasksUpdate> OfficeDepartmentTasksUpgraded = delegate { };
        public event Action<OfficeDepartmentRewardUpdate> OfficeDepartmentRewardReceived = delegate { };
        public event Action<CharacterLevelChangedResponse.Rewards> OfficeTaskRewardReceived = delegate { };

        public event Action<CollectionCompletedResponse> CollectionCompleted = delegate { };
        public event Action<CharacterLevelChangedResponse.Rewards> CollectionCompleteRewardReceived = delegate { };

        #endregion

        #region Location

        public event Action<CharacterMapEventData> CharacterEntered = delegate { };
        public event Action<CharacterMapEventData> CharacterLeaved = delegate { };
        public event Action<CharacterMapMoveEventData> CharacterMoved = delegate { };
        public event Action<ObjectSetResponse> ObjectSetted = delegate { };
        public event Action<CharacterKickedData> CharacterKicked = delegate { };
        public event Action<LocationDeletedData> LocationCreated = delegate { };
        public event Action<LocationDeletedData> LocationDeleted = delegate { };

        public event Action<WallsSetResponse> WallsSetted = delegate { };
        public event Action<FloorSetResponse> FloorSetted = delegate { };

        #endregion

        #region Character

        public event Action<CharacterStatsChangedResponse> CharacterStatsChanged = delegate { };
        public event Action<CharacterCurrenciesChangedResponse> CharacterCurrenciesChanged = delegate { };
        public event Action<CharacterExperienceChangedResponse> CharacterExperienceChanged = delegate { };
        public event Action<CharacterLevelChangedResponse> CharacterLevelChanged = delegate { };

        #endregion

        #region Chat

        /// <summary>
        /// Приватное сообщение
        /// </summary>
        public event Action<GetChatMessagesResponse.ChatMessage> PrivateChatMessageReceived = delegate { };

        /// <summary>
        /// Локальное сообщения
        /// </summary>
        public event Action<GetChatMessagesResponse.ChatMessage> LocalChatMessageReceived = delegate { };

        /// <summary>
        /// Глобальное сообщение
        /// </summary>
        public event Action<GetChatMessagesResponse.ChatMessage> GlobalChatMessageReceived = delegate { };

        #endregion

        #region Gift

        public event Action<GiftCooldownUpdatedMessage> GiftCooldownUpdated = delegate { };

        public event Action<GiftReceivedMessage> FreeGiftReceived = delegate { };

        public event Action<GiftReceivedMessage> PaidGiftReceived = delegate { };

        #endregion

        #region Interaction

        public event Action<InteractionData> SingleInteractionCreated = delegate { };
        public event Action<InteractionData> PairInteractionCreated = delegate { };
        public event Action<InteractionData> PairInteractionDeleted = delegate { };

        public event Action<InteractionData> InteractionRequestAccepted = delegate { };
        public event Action<InteractionData> InteractionRequestRejected = delegate { };
        public event Action<InteractionData> InteractionRequestCreated = delegate { };
        public event Action<InteractionData> InteractionRequestCanceled = delegate { };
        public event Action<InteractionData> InteractionRequestDeleted = delegate { };
        public event Action<InteractionData> InteractionServerComplete = delegate { };

        #endregion

        #region Common

        public event Action<AvatarImageData> AvatarImageUpdated = delegate { };
        public event Action<Responses.GetCharacterStateResponse.CharacterState> LookupUpdated = delegate { };

        #endregion

        #region Dance

        public event Action<RoundData> DanceRoundDataReceived = delegate { };
        public event Action<DanceBattleParticipantsData> BattleRequestAccepted = delegate { };
        public event Action<DanceRatingChangedResponse> DanceRatingChanged = delegate { };
        public event Action<DanceRoundResultResponse> DanceRoundResultReceived = delegate { };

        public event Action<CharacterLevelChangedResponse.Rewards> DanceBattleRewardReceived = delegate { };

        #endregion


        public event Action LimitDecreased = delegate { };

        #region Commands

        /// <summary>
        /// Steps run in this order: store the id, validate the socket, create the buffer, register
        /// handlers, send join. The buffer must exist before Subscribe lets messages through, and
        /// join goes last so that replies reach handlers that are already registered. _characterId
        /// is stored even when a later check throws.
        /// </summary>
        public void Init(SocketIOComponent socket, int characterId)
        {
            _characterId = characterId;

            if (socket == null)
            {
                throw new ArgumentNullException("socket");
            }
            if (!socket.IsConnected)
            {
                throw new Exception("Alive socket expected");
            }

            // A fresh queue on each Init call, so any earlier duplicate history is discarded.
            _socketIoEventsBuffer = new Queue<SocketIOEvent>();

            _socket = socket;
            Subscribe();
            // Announces the character to the server as {"id": characterId}.
            SendJoin();
        }

        #endregion

        /// <summary>
        /// The ref parameter hands EventMapper the event's backing field variable itself, not just
        /// its current delegate value.
        /// </summary>
        private EventMapper<TData, TKey> GenerateMapper<TData, TKey>(ref Action<TData> action, Func<TData, TKey> keySelector)
        {
            return new EventMapper<TData, TKey>(ref action, keySelector);
        }

        #region Operating Message Bus

        /// <summary>
        /// Registers every entry of _eventsMapping plus the three lifecycle names on the socket,
        /// then starts the reconnect loop.
        /// </summary>
        private void Subscribe()
        {
            foreach (KeyValuePair<string, Action<SocketIOEvent>> pair in _eventsMapping)
            {
                _socket.On(pair.Key, pair.Value);
            }

            _socket.On(CONNECT, OnConnect);
            _socket.On(DISCONNECT, OnDisconnect);

            _socket.On(OPEN, OnOpen);

            // The coroutine runs in Unity's per-frame coroutine update, and its lifetime is tied
            // to the socket component's GameObject.
            _socket.StartCoroutine(ReconnectIfNecessary());
        }

        /// <summary>
        /// Every open re-sends join with the stored character id and then flags the coroutine to
        /// raise Reconnected.
        /// </summary>
        private void OnOpen(SocketIOEvent obj)
        {
            Debug.LogWarning("ReopenedConnection");
            SendJoin();

            _needReconnect = true;
        }

        /// <summary>
        /// Never exits on its own. Each frame it checks the flag, raises Reconnected once if the
        /// flag is set, clears it, and yields until the next frame.
        /// </summary>
        private IEnumerator ReconnectIfNecessary()
        {
            while (true)
            {
                if (_needReconnect)
                {
                    Reconnected();
                    _needReconnect = false;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Builds a JSON object with a single numeric field "id" and emits it under the event name
        /// "join".
        /// </summary>
        private void SendJoin()
        {
            var request = JSONObject.Create(JSONObject.Type.OBJECT);
            request.AddField("id", _characterId);
            _socket.Emit("join", request);
        }

        /// <summary>
        /// Only logs, at error level. Joining is done by Init and OnOpen instead.
        /// </summary>
        private void OnConnect(SocketIOEvent evt)
        {
            Debug.LogErrorFormat("[MultiplayerService] Connected: {0}", evt);
        }

        /// <summary>
        /// Logs and raises Disconnected. Nothing is cleared here, so the buffer, the subscriptions
        /// and the running coroutine all remain for the next open.
        /// </summary>
        private void OnDisconnect(SocketIOEvent evt)
        {
            Debug.LogErrorFormat("[MultiplayerService] Disconnected: {0}", evt);
            Disconnected();
        }

        /// <summary>
        /// Shared path for every mapped server event: drop a repeat, remember the message, trim the
        /// buffer, then deserialize the payload and raise the event.
        /// </summary>
        private void OnDataReceived<T>(SocketIOEvent message, Action<T> eventAction)
        {
            // Captured before the duplicate check so the error callback below can log the raw
            // JSON.
            String serializedData = message.data.ToString();
            // Compares the whole event's text form with each remembered one. For example, the same
            // reward pushed twice in a row is ignored the second time. If nine other messages
            // arrive in between, the first copy has been trimmed away and the repeat is raised
            // again.
            if (_socketIoEventsBuffer.Any(socketIoEvent => socketIoEvent.ToString() == message.ToString()))
            {
                Debug.LogWarning(string.Format("[MultiplayerService] Duplicate message: {0}", message));
                return;
            }
            // The new message is enqueued before trimming, so it counts toward the limit. When the
            // tenth entry makes Count 10, the oldest is removed, leaving nine.
            _socketIoEventsBuffer.Enqueue(message);

            while (_socketIoEventsBuffer.Count >= SOCKET_MESSAGES_BUFFER_MAX_LENGTH)
            {
                _socketIoEventsBuffer.Dequeue();
            }
            // Built per message so the error callback can capture this call's T and raw JSON for
            // logging.
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                Error = (sender, args) =>
                {
                    Debug.LogError(string.Format("{0} <- {1}", typeof(T).Name, serializedData));
                    Debug.LogError(args.ErrorContext.Error.Message);
                    // This only adds a hint to the log. The error is handled the same way whatever
                    // the target type.
                    if (args.ErrorContext.OriginalObject is OkResponse)
                    {
                        Debug.LogWarning("Looks like you're using SimpleResponse instead of BoolResponse for handling a boolean result");
                    }
                    // Marking the error handled makes Json.NET continue instead of throwing.
                    // Subscribers may then receive a partly filled object or the type's default,
                    // and the event is still raised.
                    args.ErrorContext.Handled = true; }
            };
            // Invokes the event delegate passed in, so every subscriber runs synchronously inside
            // this socket callback.
            eventAction(JsonConvert.DeserializeObject<T>(serializedData, jsonSerializerSettings));
        }

        #endregion
    }
}
