/*
 * Startup task that initializes the Facebook SDK when it is not yet initialized. It then activates
 * the app and reports completion. If initialization fails, it records error info and signals
 * failure instead.
 */
using Facebook.Unity;
using UnityEngine;
using Utils.Task;
using Zenject;
using Ui;

namespace Services.Social.Facebook
{
    public class InitFacebookTask : InitializeTask
    {
        [Inject] private UiManager _uiManager;
        [Inject] private FacebookService _facebookService;

        public InitFacebookTask()
        {
        }

        protected override void OnStart()
        {
            // Check if Facebook SDK is initialized
            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init(InitCallback);
            }
            else
            {
                // An already initialized SDK skips Init but still goes through ActivateApp before
                // completing.
                Complete();
            }
        }

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                Debug.Log(FB.IsLoggedIn);
                Complete();
            }
            else
            {
                Debug.LogError("Failed to Initialize the Facebook SDK");
                // ErrorInfo is set before InvokeFailed so that failure listeners can read it.
                ErrorInfo = new InitializeErrorInfo("Failed to Initialize the Facebook SDK");
                InvokeFailed();
            }
        }

        private void Complete()
        {
            // App activation is logged before completion, so it happens on both the fresh-init
            // path and the already-initialized path.
            FB.ActivateApp();
            InvokeCompleted();
        }
    }
}
