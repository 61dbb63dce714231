/*
 * Validates a player-chosen character name, submits it to the server, and updates local character
 * state and closes the view once the server accepts it. SetName trims spaces, checks the length
 * bounds and starts the request. Both loader callbacks detach both handlers before acting. The
 * candidate name is kept in a field until the reply arrives, so calling SetName again before then
 * replaces the value the completion handler stores. GetRandomName offers a suggestion based on the
 * current character's gender.
 */
using System;
using Services;
using Services.Network;
using Services.Network.Responses;
using Ui.Base;
using Ui.Mainscreen;
using UnityEngine;
using Utils.Network;
using Zenject;

namespace Ui.Alerts
{
    public class PlayerNameViewModel : AViewModel
    {
        #region Inject
        [Inject] private ContextMessageManager _contextMessageManager;
        #endregion

        /// <summary>
        /// The bounds are inclusive: trimmed names of 3 to 25 characters are sent, and shorter or
        /// longer ones are rejected locally.
        /// </summary>
        public const int MINIMUM_NAME_LENGTH = 3;
        public const int MAXIMUM_NAME_LENGTH = 25;

        /// <summary>
        /// Raised only after the server accepts the rename. It starts as an empty delegate so that
        /// it can be invoked without a null check.
        /// </summary>
        public event Action CloseView = () => { };

        [Inject] private NetworkService _networkService;
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private RandomNameService _randomNameService;
        private string _characterNewName;

        public int MinimumNameLength
        {
            get { return MINIMUM_NAME_LENGTH; }
        }

        public int MaximumNameLength
        {
            get { return MAXIMUM_NAME_LENGTH; }
        }

        public string NameInputFieldText { get; private set; }

        public void SetName(string name)
        {
            // Only space characters are trimmed, not tabs or other whitespace. For example, "  Ann
            // " becomes "Ann" (length 3, sent) and " Al " becomes "Al" (length 2, rejected). name
            // must not be null.
            _characterNewName = name.TrimStart(' ').TrimEnd(' ');

            if (_characterNewName.Length >= MINIMUM_NAME_LENGTH
                && _characterNewName.Length <= MAXIMUM_NAME_LENGTH)
            {
                UrlLoader<OkResponse> request = _networkService.SetCharacterName(_characterNewName);
                request.Failed += OnLoadingFailed;
                request.Completed += OnLoadingComplited;
            }
            else
            {
                Debug.LogErrorFormat("Name not valid - lenght<{0} or lenght>{1}", MINIMUM_NAME_LENGTH, MAXIMUM_NAME_LENGTH);
                // A name of invalid length never reaches the network, and the user sees the same
                // notice key as for a server-side rejection.
                _contextMessageManager.ShowNeutral("notice_name_unacceptable");
            }
        }

        public string GetRandomName()
        {
            return _randomNameService.GetRandomName(_characterStateService.CharacterStatsModel.Gender);
        }

        protected override void OnBeforeViewClosed()
        {
        }

        void OnLoadingFailed(UrlLoader<OkResponse> loader, string error)
        {
            loader.Completed -= OnLoadingComplited;
            loader.Failed -= OnLoadingFailed;
            Debug.LogErrorFormat("Setting name failed: {0}", error);
        }

        void OnLoadingComplited(UrlLoader<OkResponse> loader)
        {
            loader.Completed -= OnLoadingComplited;
            loader.Failed -= OnLoadingFailed;
            OkResponse response = loader.Response;
            // A reply can arrive as completed and still carry an error flag; in that case the
            // rejection notice is shown and the view stays open.
            if (response.HasError)
            {
                _contextMessageManager.ShowNeutral("notice_name_unacceptable");
            }
            else
            {
                // Local state changes only here, after the server has accepted the name. Setting
                // Renamed also makes ProfileViewModel.CanRename false from then on.
                _characterStateService.CharacterStatsModel.Name = _characterNewName;
                _characterStateService.Renamed = true;
                CloseView();
            }
        }
    }
}
