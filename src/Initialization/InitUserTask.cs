/*
 * Reuses the user's persisted auth key pair only when the tutorial state file says Finished.
 * Otherwise it deletes the dance tutorial state and asks the server for a new key pair. A new pair
 * is written to the auth file along with a Started tutorial state, so a user who has not finished
 * the tutorial gets a new identity on each launch. Both paths end in DoComplete, which gives the
 * public id and token to the auth service.
 */
using Services;
using Services.Filesystem;
using Services.Network;
using Services.Network.Responses;
using Services.Tutorial;
using UnityEngine;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Initialization
{
    class InitUserTask : InitializeTask
    {
        [Inject] FilesystemService _filesystemService;
        [Inject] private NetworkService _networkService;
        [Inject] private AuthService _authService;
        
        /// <summary>
        /// Paths are relative to persistent storage. The tutor file holds a TutorialState name as
        /// plain text, not JSON.
        /// </summary>
        const string AUTH_FILE = "auth.json";
        const string TUTOR_FILE = "tutor_state.json";
        const string DANCE_TUTOR_FILE = "dance_tutor_state.json";

        UrlLoader<CreateKeyPairResponse> _loader;

        protected override void OnStart()
        {
            if (_filesystemService.PersistentFileExists(AUTH_FILE))
            {
                var array = _filesystemService.ReadPersistentFile(AUTH_FILE);
                var json = System.Text.Encoding.UTF8.GetString(array);
                var authData = Newtonsoft.Json.JsonConvert.DeserializeObject<AuthKeyPair>(json);

                // A stored key pair counts only when the tutorial is Finished. A missing or
                // unfinished state falls through to a new request even when auth.json exists.
                if (_filesystemService.PersistentFileExists(TUTOR_FILE))
                {
                    var data = _filesystemService.ReadPersistentFile(TUTOR_FILE);
                    var state = System.Text.Encoding.UTF8.GetString(data);
                    var tutorialState = (TutorialState) System.Enum.Parse(typeof(TutorialState), state);
                    if (tutorialState == TutorialState.Finished)
                    {
                        DoComplete(authData);
                        return;
                    }
                }
            }

            // Dance tutorial progress is cleared whenever a fresh key pair is requested.
            _filesystemService.RemovePersistentFile(DANCE_TUTOR_FILE);
            _loader = _networkService.CreateKeyPair();
            _loader.Completed += OnKeyPairCompleted;
            _loader.Failed += OnKeyPairFailed;
        }

        private void OnKeyPairCompleted(UrlLoader<CreateKeyPairResponse> loader)
        {
            var response = loader.Response;
            if (response.HasError)
            {
                // The server's error message becomes the task's ErrorInfo; the transport failure
                // path below uses its message the same way.
                ErrorInfo = new InitializeErrorInfo(response.error.message);
                InvokeFailed();
                return;
            }

            var keyPair = response.result;
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(keyPair);
            var bytes = System.Text.Encoding.UTF8.GetBytes(json);
            _filesystemService.WritePersistentFile(AUTH_FILE, bytes, false);
            // Resetting the state to Started means later launches also skip the stored pair until
            // the tutorial is marked Finished elsewhere.
            _filesystemService.WritePersistentFile(TUTOR_FILE, TutorialState.Started.ToString(), false);
            DoComplete(keyPair);
        }

        private void OnKeyPairFailed(UrlLoader<CreateKeyPairResponse> loader, string message)
        {
            ErrorInfo = new InitializeErrorInfo(message);
            InvokeFailed();
        }

        private void DoComplete(AuthKeyPair authData)
        {
            // publicId is converted to a string before it reaches the auth service.
            _authService.InitUser(authData.publicId.ToString(), authData.token, false);

            InvokeCompleted();
        }
    }
}
