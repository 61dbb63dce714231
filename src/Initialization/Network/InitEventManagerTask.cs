/*
 * Gathers what the event manager needs. The events list and the pricing config are requested in
 * parallel. The participants of the player's current event are also requested when the character's
 * initial state has one. Each successful handler sets its own flag and calls TryToComplete.
 * TryToComplete initialises the event manager, then the proxy event manager, only once all three
 * flags are set. Any failed request or error response fails the task with a fixed error text.
 */
using System.Collections.Generic;
using Installers;
using Services.Events;
using Services.Network;
using Services.Network.Responses;
using UnityEngine;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Initialization.Network
{
    public class InitEventManagerTask : InitializeTask
    {
        [Inject] private NetworkService _networkService;
        [Inject] private EventManager _eventManager;
        [Inject] private ProxyEventManager _proxyEventManager;
        [Inject] private ZeroSceneInitQueueData _initQueueData;

        /// <summary>
        /// The flags, not the data fields, gate completion because participants legitimately stay
        /// null when there is no current event.
        /// </summary>
        private bool _eventsLoaderComplete;
        private bool _pricingLoderComplete;
        private bool _participantsReceived;
        
        private GetEventsPricingConfigResponse.EventPriceDefinition _eventPriceDefinition;
        private List<GetEventsResponse.Event> _events;
        /// <summary>
        /// Null means the player has no current event.
        /// </summary>
        private int? _currenEventId;
        private List<GetEventParticipantsResponse.EventParticipant> _eventParticipants;

        protected override void OnStart()
        {
            var eventsLoader = _networkService.GetEvents();
            eventsLoader.Completed += LoadEventsCompleted;
            eventsLoader.Failed += LoadEventsFailed;

            var pricingLoader = _networkService.GetEventsPricingConfig();
            pricingLoader.Completed += PricingLoaderOnCompleted;
            pricingLoader.Failed += PricingLoaderOnFailed;
            // InitMyEvent can call TryToComplete synchronously. That call completes nothing until
            // the events and pricing flags are also set.
            InitMyEvent();
        }

        private void InitMyEvent()
        {
            // The current event comes from the character's initial state in the init queue data.
            if (_initQueueData.CharacterInitialState.EventData != null)
            {
                _currenEventId = _initQueueData.CharacterInitialState.EventData.EventId;
                var participantsLoader = _networkService.GetEventParticipants(_currenEventId.Value);
                participantsLoader.Completed += ParticipantsLoaderOnCompleted;
                participantsLoader.Failed += ParticipantsLoaderOnFailed;
            }
            else
            {
                _currenEventId = null;
                // Marking participants as received lets TryToComplete proceed with a null
                // participant list and a null event id.
                _participantsReceived = true;
                TryToComplete();
            }
        }

        private void ParticipantsLoaderOnFailed(UrlLoader<GetEventParticipantsResponse> urlLoader, string error)
        {
            // Each handler detaches from its loader on either outcome, so a loader cannot call
            // back into this task again.
            urlLoader.Completed -= ParticipantsLoaderOnCompleted;
            urlLoader.Failed -= ParticipantsLoaderOnFailed;
            Debug.LogErrorFormat("Failed get event participants : {0}", error);
            Fail();
        }

        private void ParticipantsLoaderOnCompleted(UrlLoader<GetEventParticipantsResponse> urlLoader)
        {
            urlLoader.Completed -= ParticipantsLoaderOnCompleted;
            urlLoader.Failed -= ParticipantsLoaderOnFailed;
            if (urlLoader.Response.HasError)
            {
                Debug.LogErrorFormat("Failed get event participants: {0}", urlLoader.Response.error.message);
                Fail();
                return;
            }

            _eventParticipants = urlLoader.Response.result;
            _participantsReceived = true;
            TryToComplete();
        }

        private void PricingLoaderOnFailed(UrlLoader<GetEventsPricingConfigResponse> loader, string error)
        {
            loader.Completed -= PricingLoaderOnCompleted;
            loader.Failed -= PricingLoaderOnFailed;
            Debug.LogErrorFormat("Failed get events pricing request: {0}", error);
            Fail();
        }

        private void PricingLoaderOnCompleted(UrlLoader<GetEventsPricingConfigResponse> loader)
        {
            loader.Completed -= PricingLoaderOnCompleted;
            loader.Failed -= PricingLoaderOnFailed;
            if (loader.Response.HasError)
            {
                Debug.LogErrorFormat("Failed to completer LoadEventPrices: {0}", loader.Response.error.message);
                Fail();
                return;
            }

            _eventPriceDefinition = loader.Response.result;
            _pricingLoderComplete = true;
            TryToComplete();
        }

        private void LoadEventsFailed(UrlLoader<GetEventsResponse> loader, string error)
        {
            loader.Completed -= LoadEventsCompleted;
            loader.Failed -= LoadEventsFailed;
            Debug.LogErrorFormat("Failed to init LoadEventRequest: {0}", error);
            Fail();
        }

        private void LoadEventsCompleted(UrlLoader<GetEventsResponse> loader)
        {
            loader.Completed -= LoadEventsCompleted;
            loader.Failed -= LoadEventsFailed;
            if (loader.Response.HasError)
            {
                Debug.LogErrorFormat("Failed to completer LoadEventRequest: {0}", loader.Response.error.message);
                Fail();
                return;
            }

            _events = loader.Response.result;
            _eventsLoaderComplete = true;
            TryToComplete();
        }

        /// <summary>
        /// Called once per successful source. For example, if events arrive first, then
        /// participants, then pricing, only the third call finds all flags true.
        /// </summary>
        void TryToComplete()
        {
            if (_eventsLoaderComplete && _pricingLoderComplete && _participantsReceived)
            {
                // The event manager is initialised first, then the proxy, and completion is raised
                // last.
                _eventManager.Init(_events, _eventPriceDefinition, _currenEventId, _eventParticipants);
                _proxyEventManager.Init();
                InvokeCompleted();
            }
        }

        void Fail()
        {
            // The specific cause of the failure is only in the log line written by the calling
            // handler.
            ErrorInfo = new InitializeErrorInfo("InitEventManagerTask is failed");
            InvokeFailed();
        }
    }
}
