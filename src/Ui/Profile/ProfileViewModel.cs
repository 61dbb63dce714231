/*
 * Loads one character's profile from the server for ProfileView and reports whether that character
 * may be renamed. The character id comes from ProfileViewOptions through SetViewOptions, which
 * must be called before GetCharacterProfile. A reply flagged with an error is routed to the
 * failure handler, which detaches both callbacks and logs the message. A good reply detaches both
 * callbacks and raises CharacterProfileLoaded with the result.
 */
using Services;
using Services.Network;
using Services.Network.Responses;
using Ui.Base;
using UnityEngine;
using Utils.Network;
using Zenject;
using System;

namespace Ui.Profile
{
    public class ProfileViewModel : AViewModel
    {
        #region Inject
        [Inject] private NetworkService _networkService;
        [Inject] private CharacterStateService _characterStateService;
        #endregion
        /// <summary>
        /// Starts as an empty delegate so it can be raised without a null check.
        /// </summary>
        public event Action<GetCharacterProfileResponse.CharacterProfileData> CharacterProfileLoaded = a => { };
        public int CharacterId { get; private set; }
        public bool CanRename
        {
            // True only when the profile belongs to the current character and that character has
            // not been renamed yet.
            get { return !_characterStateService.Renamed && CharacterId == _characterStateService.CharacterId; }
        }

        public void SetViewOptions(IViewOptions viewOptions)
        {
            // This is a direct cast: options of another type throw InvalidCastException, and null
            // options cause a NullReferenceException on the next line.
            ProfileViewOptions profileViewOptions = (ProfileViewOptions) viewOptions;
            CharacterId = profileViewOptions.CharacterId;
        }

        public void GetCharacterProfile()
        {
            UrlLoader<GetCharacterProfileResponse> request = _networkService.GetCharacterProfile(CharacterId);
            request.Completed += OnCharacterProfileLoaderCompleted;
            request.Failed += OnCharacterProfileLoaderFailed;
        }

        private void OnCharacterProfileLoaderCompleted(UrlLoader<GetCharacterProfileResponse> loader)
        {
            GetCharacterProfileResponse response = loader.Response;
            if (response.HasError)
            {
                // An error reply reuses the failure path, which detaches both handlers itself; the
                // early return keeps the event from being raised.
                OnCharacterProfileLoaderFailed(loader, response.error.message);
                return;
            }
            loader.Completed -= OnCharacterProfileLoaderCompleted;
            loader.Failed -= OnCharacterProfileLoaderFailed;
            CharacterProfileLoaded(response.result);
        }

        private void OnCharacterProfileLoaderFailed(UrlLoader<GetCharacterProfileResponse> loader, string error)
        {
            loader.Completed -= OnCharacterProfileLoaderCompleted;
            loader.Failed -= OnCharacterProfileLoaderFailed;
            Debug.LogErrorFormat("Failed to load character data: {0}", error);
        }

        protected override void OnBeforeViewClosed()
        {
        }
    }
}
