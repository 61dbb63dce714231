/*
 * One private chat with a single interlocutor, loaded lazily from the server and kept current by
 * pushed multiplayer messages. OnMessagesGet starts at most one load at a time, guarded by
 * _loading, and does nothing once Inited is set. A completed load fills the messages and counts
 * the unviewed ones against the last view time. Incoming messages and view-time changes keep
 * UnviewedChatMessagesCount in step, and Clear deletes the history on the server before emptying
 * it locally.
 */
using System;
using System.Linq;
using Services.Network;
using Services.Network.Responses;
using Ui.Chat;
using UnityEngine;
using Utils.Network;
using Zenject;

namespace Services.ChatService
{
    public class Conversation : MessageFlow
    {
        [Inject] private INetworkService _networkService;
        [Inject] private MultiplayerService _multiplayerService;
        [Inject] private ViewedPrivateChatMessagesService _viewedPrivateChatMessagesService;
        [Inject] private InterloctursStorage _interloctursStorage;
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

        /// <summary>
        /// True while a fetch is in flight; reset on both completion and failure, so a failed load
        /// can be started again.
        /// </summary>
        private bool _loading;

        public Conversation(Interlocutor interlocutor)
        {
            Interlocutor = interlocutor;
        }

        public Interlocutor Interlocutor { get; set; }
        public bool Inited { get; set; }

        /// <summary>
        /// Adds the text locally as sent by Me at the local clock time, then hands it to the base
        /// WriteMessage.
        /// </summary>
        public override void WriteMessage(string text)
        {
            AddMessage(new ChatMessage(
                _interloctursStorage.Me,
                text,
                DateTime.Now));
            base.WriteMessage(text);
        }

        protected override void OnMessagesGet()
        {
            if (Inited || _loading) return;
            _loading = true;
            var getMessagesLoader = _networkService.GetPrivateChatMessages(Interlocutor.Id);
            getMessagesLoader.Completed += UrlLoaderOnCompleted;
            getMessagesLoader.Failed += UrlLoaderOnFailed;
        }

        private void UrlLoaderOnFailed(
            UrlLoader<GetChatMessagesResponse> loader,
            string s)
        {
            // Detaches both handlers so the finished loader keeps no reference to this
            // conversation.
            loader.Completed -= UrlLoaderOnCompleted;
            loader.Failed -= UrlLoaderOnFailed;
            _loading = false;
        }

        private void UrlLoaderOnCompleted(UrlLoader<GetChatMessagesResponse> loader)
        {
            loader.Completed -= UrlLoaderOnCompleted;
            loader.Failed -= UrlLoaderOnFailed;
            _loading = false;
            // On a server error Inited stays false, so the next OnMessagesGet fetches again.
            if (loader.Response.HasError)
            {
                Debug.LogErrorFormat("Failed to get messages: {0}", loader.Response.error);
                return;
            }

            Init(loader.Response.result);

            // Example: three fetched messages newer than the last view time, one of them written
            // by the current character, give a count of 2.
            UnviewedChatMessagesCount.Value = CalculateChatMessagesCountViewedOlderThanDate(Messages,
                _viewedPrivateChatMessagesService.GetLastViewDateTime(Interlocutor.Id));
            Inited = true;
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            // The handler is registered under this interlocutor's id, and Unsubscribe must use the
            // same id to remove it.
            _multiplayerService.PrivateChatMessageEventMapper.Subscribe(Interlocutor.Id,
                MultiplayerServiceOnChatMessageReceived);
            _viewedPrivateChatMessagesService.LastViewDateTimeChanged +=
                ViewedPrivateChatMessagesServiceOnLastViewDateTimeChanged;
        }

        protected override void Unsubscribe()
        {
            base.Unsubscribe();
            _multiplayerService.PrivateChatMessageEventMapper.Unsubscribe(Interlocutor.Id,
                MultiplayerServiceOnChatMessageReceived);
            _viewedPrivateChatMessagesService.LastViewDateTimeChanged -=
                ViewedPrivateChatMessagesServiceOnLastViewDateTimeChanged;
        }

        /// <summary>
        /// The event covers every interlocutor, so only changes for this conversation trigger a
        /// recount.
        /// </summary>
        /// <summary>
        /// A private message from this interlocutor: it is added, counts as unviewed, and the
        /// conversation is shown again.
        /// </summary>
        private void MultiplayerServiceOnChatMessageReceived(GetChatMessagesResponse.ChatMessage message)
        {
            AddMessage(ToChatMessage(message));
            UnviewedChatMessagesCount.Value++;
            InvokeRefreshSignal();
        }

        private void ViewedPrivateChatMessagesServiceOnLastViewDateTimeChanged(
            System.Collections.Generic.KeyValuePair<int, DateTime> keyValuePair)
        {
            if (keyValuePair.Key != Interlocutor.Id) return;

            UnviewedChatMessagesCount.Value = CalculateChatMessagesCountViewedOlderThanDate(Messages,
                _viewedPrivateChatMessagesService.GetLastViewDateTime(Interlocutor.Id));
        }

        protected override void SendMessage(string text)
        {
            // Only sends over the network; the local copy is added by WriteMessage.
            _networkService.SendChatMessage(ChatType.Private, text, Interlocutor.Id);
        }

        public void Clear()
        {
            // Passes the interlocutor id with an empty id array; local messages are cleared only
            // after the server reports success.
            var deleteMessagesLoader = _networkService.DeleteMessages(Interlocutor.Id, new int[0]);
            deleteMessagesLoader.Completed += OnDeleteMessagesCompleted;
            deleteMessagesLoader.Failed += OnDeleteMessagesFailed;
        }

        private void OnDeleteMessagesCompleted(UrlLoader<OkResponse> urlLoader)
        {
            urlLoader.Completed -= OnDeleteMessagesCompleted;
            urlLoader.Failed -= OnDeleteMessagesFailed;

            if (urlLoader.Response.HasError)
            {
                Debug.LogError($"failed to delete chat messages: {urlLoader.Response.error}");
                return;
            }

            MessagesList.Clear();
            // With the history gone, nothing remains unviewed.
            UnviewedChatMessagesCount.Value = 0;
            InvokeRefreshSignal();
        }

        /// <summary>
        /// On failure the local messages and the count stay as they were.
        /// </summary>
        private void OnDeleteMessagesFailed(UrlLoader<OkResponse> urlLoader, string error)
        {
            urlLoader.Completed -= OnDeleteMessagesCompleted;
            urlLoader.Failed -= OnDeleteMessagesFailed;

            Debug.LogError($"failed to delete chat messages: {error}");
        }

        /// <summary>
        /// Counts messages sent strictly after dateTime by someone other than the current
        /// character; a message stamped exactly at dateTime counts as viewed.
        /// </summary>
        private int CalculateChatMessagesCountViewedOlderThanDate(
            System.Collections.Generic.IEnumerable<ChatMessage> chatMessages,
            DateTime dateTime)
        {
            var result = chatMessages.Where(x =>
                    x.SendedDate > dateTime && x.Interlocutor.Id != _characterStateService.CharacterId)
                .ToList().Count;

            return result;
        }
    }
}
