/*
 * Shows one lobby participant and opens their profile from a menu button. SetViewModel takes the
 * services from the view model, stores it, attaches the menu button listener and draws the avatar,
 * online icon, name, level and status once. OnDestroy removes the listener only when a view model
 * was set, which is the only case in which it was added.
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
    public class LobbyParticipantView : MonoBehaviour
    {
        [SerializeField] private Image _avatarImage;

        [SerializeField] private Image _onlineStatusImage;
        [SerializeField] private Text _nameText;
        [SerializeField] private Text _statusText;
        [SerializeField] private Text _levelText;
        [SerializeField] private Button _menuButton;

        [SerializeField] private Sprite _characterIsOfflineSprite;
        [SerializeField] private Sprite _characterIsOnlineSprite;

        public LobbyParticipantViewModel ViewModel;
        private ICharacterAvatarImageProvider _characterAvatarImageProvider;
        private CharacterStateService _characterStateService;

        private UiManager _uiManager;

        public void SetViewModel(LobbyParticipantViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel must be not null");
            }

            _characterAvatarImageProvider = viewModel.CharacterAvatarImageProvider;
            _characterStateService = viewModel.CharacterStateService;
            _uiManager = viewModel.UIManager;

            ViewModel = viewModel;
            // Added here and removed in OnDestroy.
            _menuButton.onClick.AddListener(OnMenuButtonClick);

            Redraw();
        }

        private void Redraw()
        {
            // The local character's avatar is looked up by id alone; other participants also pass
            // their avatar URI and gender.
            var isCharacter = ViewModel.Id == _characterStateService.CharacterId;
            _avatarImage.sprite = !isCharacter ? _characterAvatarImageProvider.GetAvatar(ViewModel.Id, ViewModel.AvatarUri, ViewModel.Gender) : _characterAvatarImageProvider.GetAvatar(_characterStateService.CharacterId);

            // A true status shows the online sprite, and false shows the offline one.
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
            _levelText.text = ViewModel.Level.ToString();
            // Status is always an empty string from LobbyParticipantViewModel, so this text is
            // cleared.
            _statusText.text = ViewModel.Status;
        }

        private void OnMenuButtonClick()
        {
            // Opens the profile window for this participant's id, passing the options as
            // IViewOptions.
            var options = new ProfileViewOptions(ViewModel.Id);
            _uiManager.ShowWindow<ProfileView>((IViewOptions) options);
        }

        private void OnDestroy()
        {
            if (ViewModel != null)
            {
                _menuButton.onClick.RemoveListener(OnMenuButtonClick);
            }
        }
    }
}
