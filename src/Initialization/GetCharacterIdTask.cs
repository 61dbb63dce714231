/*
 * Startup task that loads the player's character and creates one when none exists. If the server
 * returns a character, it is stored in the shared init data and the task completes. A null result
 * opens the Welcome screen and waits for its signal carrying the initial data. That data is sent
 * to create the character. The new character then gets a random name picked by its sex, and the
 * name is saved on the server. Every failure goes through Cancel, which logs, stores the message
 * and fails the task.
 */
using Installers;
using Map.Objects.Characters;
using Network.Responses;
using Services.Network;
using Services.Network.Responses;
using Ui.LoadingUI_Welcome;
using UnityEngine;
using Utils.Network;
using Utils.Task;
using Zenject;

namespace Initialization
{
    public class GetCharacterIdTask : InitializeTask
    {
        [Inject] private INetworkService _networkService;
        [Inject] private ZeroSceneInitQueueData _zeroSceneInitQueueData;
        [Inject] private Services.RandomNameService _randomNameService;
        [Inject] private DiContainer _diContainer;
        [Inject] private CharacterInitialDataReadySignal _characterInitialDataReadySignal;

        protected override void OnStart()
        {
            var loader = _networkService.GetMyCharacterState();
            loader.Completed += LoaderOnCompleted;
            loader.Failed += LoaderOnFailed;
        }

        private void LoaderOnFailed(UrlLoader<GetMyCharacterStateResponse> urlLoader, string s)
        {
            urlLoader.Completed -= LoaderOnCompleted;
            urlLoader.Failed -= LoaderOnFailed;
            // Transport failure on the first request fails the task with the loader's message.
            Cancel(string.Format("Failed to get character: {0}", s));
        }

        private void LoaderOnCompleted(UrlLoader<GetMyCharacterStateResponse> urlLoader)
        {
            urlLoader.Completed -= LoaderOnCompleted;
            urlLoader.Failed -= LoaderOnFailed;

            if (urlLoader.Response.HasError)
            {
                Cancel(string.Format("Failed to get character: {0}", urlLoader.Response.error.message));
                return;
            }
            
            // A null result without an error means no character exists yet, so the creation flow
            // starts.
            if (urlLoader.Response.result == null)
            {
                // Subscribes before opening the screen, so the data the Welcome screen sends is
                // caught by this task.
                _characterInitialDataReadySignal += OnCharacterInitialDataReady;
                var go = _diContainer.InstantiatePrefab(Resources.Load("Ui/Screens/Welcome"));
                // The prefab is placed under the object named "Canvas". Passing false keeps its
                // local layout instead of its world position.
                go.transform.SetParent(GameObject.Find("Canvas").transform, false);
            }
            else
            {
                _zeroSceneInitQueueData.CharacterInitialState = urlLoader.Response.result;
                InvokeCompleted();
            }
        }

        private void OnCharacterInitialDataReady(CharacterInitialData characterInitialData) {
            // Detaches first, so a second signal does not send a second create request.
            _characterInitialDataReadySignal -= OnCharacterInitialDataReady;

            var setCharacterDataLoader = _networkService.SetCharacterInitialData(characterInitialData);
            setCharacterDataLoader.Completed += OnCreateCharacterCompleted;
            setCharacterDataLoader.Failed += OnCreateCharacterFailed;
        }

        private void OnCreateCharacterCompleted(UrlLoader<GetMyCharacterStateResponse> loader) {
            loader.Completed -= OnCreateCharacterCompleted;
            loader.Failed -= OnCreateCharacterFailed;

            if (loader.Response.HasError)
                Cancel(string.Format("Failed to create character: {0}", loader.Response.error.message));
            else {
                // The created character is stored before naming, because SetCharacterRandomName
                // reads and changes this same state.
                _zeroSceneInitQueueData.CharacterInitialState = loader.Response.result;
                SetCharacterRandomName();
            }
        }

        private void OnCreateCharacterFailed(UrlLoader<GetMyCharacterStateResponse> loader, string message) {
            loader.Completed -= OnCreateCharacterCompleted;
            loader.Failed -= OnCreateCharacterFailed;
            
            Cancel(string.Format("Failed to create character: {0}", message));
        }
        
        /// <summary>
        /// Shared failure path. The message is logged and becomes the task's error info.
        /// </summary>
        private void Cancel(string message)
        {
            Debug.LogError(message);
            ErrorInfo = new InitializeErrorInfo(message);
            InvokeFailed();
        }

        private void SetCharacterRandomName() {
            // sex 1 selects a male name, and every other value selects a female name. For example,
            // sex 2 gets a female name.
            _zeroSceneInitQueueData.CharacterInitialState.name = _randomNameService.GetRandomName
                (_zeroSceneInitQueueData.CharacterInitialState.sex == 1 ? CharacterGender.Male : CharacterGender.Female);
            // The generated name is stored locally before the server confirms it.
            var loader = _networkService.SetCharacterName(_zeroSceneInitQueueData.CharacterInitialState.name);
            loader.Completed += OnSetCharacterNameComplited;
            loader.Failed += OnSetCharacterNameFailed;
        }

        /// <summary>
        /// A failed name request fails the task.
        /// </summary>
        private void OnSetCharacterNameFailed(UrlLoader<OkResponse> loader, string error) {
            loader.Completed -= OnSetCharacterNameComplited;
            loader.Failed -= OnSetCharacterNameFailed;
            Cancel(string.Format("Setting name failed: {0}", error));
        }

        private void OnSetCharacterNameComplited(UrlLoader<OkResponse> loader) {
            loader.Completed -= OnSetCharacterNameComplited;
            loader.Failed -= OnSetCharacterNameFailed;
            var response = loader.Response;
            // As on failure, a server error here fails the task.
            if (response.HasError) {
                Cancel(string.Format("Setting name failed: {0}", response.error.message));
                return;
            }

            InvokeCompleted();
        }
    }
}
