/*
 * Displays one event participant. SetViewModel takes the avatar provider, character state service
 * and UI manager from the view model, stores it and draws the avatar, online icon, name, message
 * and level once; nothing redraws later, so new data needs another SetViewModel call. The profile
 * button opens the profile window for the participant's id through the stored UI manager, so
 * SetViewModel has to run before that button is pressed.
 */
using System;
using Map.Objects.Characters;
using Services;
using Ui.Base;
using Ui.Profile;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.ChatMessage
{
    public class EventParticipantView : MonoBehaviour
    {
        [SerializeField] private Image _avatarImage;

        [SerializeField] private Image _onlineStatusImage;
        [SerializeField] private Text _levelText;
        [SerializeField] private Text _nameText;
        [SerializeField] private Text _messageText;

        [SerializeField] private Sprite _characterIsOfflineSprite;
        [SerializeField] private Sprite _characterIsOnlineSprite;

        public EventParticipantViewModel ViewModel;
        private ICharacterAvatarImageProvider _characterAvatarImageProvider;
        private CharacterStateService _characterStateService;

        private UiManager _uiManager;

        public void SetViewModel(EventParticipantViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel must be not null");
            }

            _characterAvatarImageProvider = viewModel.CharacterAvatarImageProvider;
            _characterStateService = viewModel.CharacterStateService;
            _uiManager = viewModel.UIManager;

            ViewModel = viewModel;

            Redraw();
        }

        private void Redraw()
        {
            // For the local character the avatar is fetched by id alone; for anyone else the
            // participant's avatar URI and gender are passed as well.
            var isCharacter = ViewModel.Id == _characterStateService.CharacterId;
            _avatarImage.sprite = !isCharacter ? _characterAvatarImageProvider.GetAvatar(ViewModel.Id, ViewModel.AvatarUri, ViewModel.Gender) : _characterAvatarImageProvider.GetAvatar(_characterStateService.CharacterId);

            // The switch is on a bool: true shows the online sprite, false the offline one.
            switch (ViewModel.OnlineStatus)
            {
                case true:
                    _onlineStatusImage.sprite = _characterIsOnlineSprite;
                    break;

                default:
                    _onlineStatusImage.sprite = _characterIsOfflineSprite;
                    break;
            }

            _nameText.text = ViewModel.Name;
            _messageText.text = ViewModel.Message;
            _levelText.text = ViewModel.Level.ToString();
        }

        public void OnProfileButtonClick()
        {
            // The options carry only the participant id and are passed to ShowWindow as
            // IViewOptions.
            var options = new ProfileViewOptions(ViewModel.Id);
            _uiManager.ShowWindow<ProfileView>((IViewOptions) options);
        }
    }
}
