/*
 * Starts three chat requests at once and stores each result in its own field as it arrives. Only
 * when all three are present and nothing has failed does it pass them to the chat service and
 * report completion. The first error, whether from the server or the transport, fails the task,
 * and later results are then ignored.
 */
using System.Collections.Generic;
using Services.Network;
using Services.Network.Responses;
using UnityEngine;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Services.ChatService
{
    /// <summary>
    /// Loads the global chat, the location chat and the list of conversations, then fills the
    /// chat service.
    /// </summary>
    public class InitChatServiceTask : InitializeTask
    {
        [Inject] private INetworkService _networkService;
        [Inject] private ChatService _chatService;

        private List<GetChatMessagesResponse.ChatMessage> _global;
        private List<GetChatMessagesResponse.ChatMessage> _local;
        private List<GetChatMessagesResponse.ChatMessage> _conversations;
        private bool _failed;

        protected override void OnStart()
        {
            // The three requests can finish in any order, and each callback checks whether the
            // others are in.
            Load(_networkService.GetGlobalChatMessages(), result => _global = result);
            Load(_networkService.GetLocalChatMessages(), result => _local = result);
            Load(_networkService.GetConversations(), result => _conversations = result);
        }

        private void Load(UrlLoader<GetChatMessagesResponse> loader, System.Action<List<GetChatMessagesResponse.ChatMessage>> store)
        {
            loader.Completed += completed =>
            {
                // A response that arrives but carries a server error counts as a failure.
                if (completed.Response.HasError)
                {
                    Fail(completed.Response.error.message);
                    return;
                }

                store(completed.Response.result);
                TryToComplete();
            };
            loader.Failed += (failed, error) => Fail(error);
        }

        private void TryToComplete()
        {
            // A null field means that request has not answered yet.
            if (_failed || _global == null || _local == null || _conversations == null)
            {
                return;
            }

            _chatService.Init(_global, _local, _conversations);
            InvokeCompleted();
        }

        private void Fail(string error)
        {
            // Only the first error is reported, so the task raises Failed once even when several
            // requests fail.
            if (_failed)
            {
                return;
            }

            _failed = true;
            Debug.LogErrorFormat("Failed to load chats: {0}", error);
            ErrorInfo = new InitializeErrorInfo("InitChatServiceTask is failed");
            InvokeFailed();
        }
    }
}
