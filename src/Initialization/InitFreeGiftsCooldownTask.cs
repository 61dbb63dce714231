/*
 * Startup task that loads free-gift cooldowns from the server and hands them to the cooldown
 * service. The service gets them as a dictionary with each value converted by ToDateTime. A
 * response error or a transport failure stores error info and fails the task, and the service is
 * then left uninitialized.
 */
using System.Linq;
using Services;
using Services.Network;
using Services.Network.Responses;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class InitFreeGiftsCooldownTask : InitializeTask
    {
        [Inject] private NetworkService _network;
        [Inject] private FreeGiftsCooldownService _cooldowns; 
        
        protected override void OnStart()
        {
            var loader = _network.GetFreeGiftCooldowns();
            loader.Completed += OnLoaderCompleted;
            loader.Failed += OnLoaderFailed;
        }

        private void OnLoaderCompleted(UrlLoader<GetFreeGiftCooldownsResponse> loader)
        {
            // Both handlers unsubscribe on either outcome, so the loader's events fire into this
            // task once.
            loader.Completed -= OnLoaderCompleted;
            loader.Failed -= OnLoaderFailed;

            if (loader.Response.HasError)
            {
                // The whole error object is formatted into the message, not only its text.
                ErrorInfo = new InitializeErrorInfo(string.Format("Failed to get free gift cooldowns: {0}", loader.Response.error));
                InvokeFailed();
                return;
            }

            // Keys are kept as they are. Each value is converted through its ToDateTime method
            // before the service receives the dictionary.
            _cooldowns.Init(loader.Response.result.ToDictionary(p => p.Key, p => p.Value.ToDateTime()));
            
            InvokeCompleted();
        }

        private void OnLoaderFailed(UrlLoader<GetFreeGiftCooldownsResponse> loader, string error)
        {
            loader.Completed -= OnLoaderCompleted;
            loader.Failed -= OnLoaderFailed;

            // The transport error text is used unchanged as the error info.
            ErrorInfo = new InitializeErrorInfo(error);
            InvokeFailed();
        }
    }    
}
