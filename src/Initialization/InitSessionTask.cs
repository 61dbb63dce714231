/*
 * Starts a new server session and gives its session id to the auth service before completing. An
 * error response and a transport failure both end in DoCancel. DoCancel fails the task without
 * setting ErrorInfo, so the server's error message reaches only the log.
 */
using Services;
using Services.Network;
using Services.Network.Responses;
using UnityEngine;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Initialization
{
    class InitSessionTask : InitializeTask
    {
         [Inject] private NetworkService _network;
        [Inject] private AuthService _authService;

        UrlLoader<StartNewSessionResponse> _loader;

        protected override void OnStart()
        {
            _loader = _network.StartNewSession();
            _loader.Completed += OnSessionCompleted;
            _loader.Failed += OnSessionFailed;
        }

        private void OnSessionCompleted(UrlLoader<StartNewSessionResponse> loader)
        {
            // An error response takes the cancel path instead of DoComplete, so the auth service
            // only ever receives a session id from a successful result.
            if (loader.Response.HasError)
            {
                if (loader.Response == null)
                {
                    DoCancel();
                    return;
                }

                Debug.LogError("[InitSessionTask] Session initialization task is failed: + " + loader.Response.error.message);
                DoCancel();
                return;
            }

            DoComplete(loader.Response.result);
        }

        private void OnSessionFailed(UrlLoader<StartNewSessionResponse> loader, string message)
        {
            if (loader.Response == null)
            {
                DoCancel();
                return;
            }

            // Logs the error carried on the response before failing; the null check above skips
            // this when there is no response.
            Debug.LogError("[InitSessionTask] Session initialization task is failed: + " + loader.Response.error.message);
            DoCancel();
        }

        private void DoComplete(SessionData sessionData)
        {
            // Only the sessionId of the returned session data is used.
            _authService.InitSession(sessionData.sessionId);

            InvokeCompleted();
        }

        private void DoCancel()
        {
            InvokeFailed();
        }
    }
}
