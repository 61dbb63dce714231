/*
 * Shows a character's profile window: avatar, charisma, name and a localized id caption, plus
 * three tab containers of which one is visible at a time. When the view model is ready, the view
 * passes its options to it, hooks tab selection and the profile-loaded event, then requests the
 * profile. The loaded handler fills in the texts, destroys any tracked preview views and calls
 * Redraw. Redraw reads the selected tab button, shows the rename button only when the view model
 * allows it, and toggles the containers. The rename, wardrobe and close handlers open the next
 * window through UiManager and then close this one.
 */
using Ui.Alerts;
using Ui.Base;
using System;
using System.Collections.Generic;
using Ui.ActionMenu;
using UnityEngine;
using UnityEngine.UI;
using Ui.CharacterInfo;
using Services;
using Ui.Utils;
using Zenject;
using Ui.Customization.Wardrobe;
using Services.Network.Responses;

namespace Ui.Profile
{
    [ViewDefinition("Ui/Windows/Profile", "profile")]
    public class ProfileView : AView<ProfileViewModel>, IClosable
    {
        [SerializeField] private Image _avatarImage;
        [SerializeField] private Text _charismaText;
        [SerializeField] private Text _nameText;
        [SerializeField] private UnityTextLocalizerComponent _userIdTextLocalizerComponent;
        [SerializeField] private Button _changeNameButton;
        [SerializeField] private Selector _profileInfoTypeSelector;
        private ProfileInfoType _selectedProfileInfoType;
        [SerializeField] private RectTransform _generalProfileInfoContainer;
        [SerializeField] private RectTransform _ratingProfileInfoContainer;
        [SerializeField] private RectTransform _relationshipProfileInfoContainer;
        #region Inject
        [Inject] private ICharacterAvatarImageProvider _characterAvatarImageProvider;
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private UiManager _uiManager;
        [Inject] private AuthService _authService;
        [SerializeField] private CharacterInfoPreviewView _characterInfoPreviewPrefab;
        #endregion
        private List<CharacterInfoPreviewView> _characterInfoPreviewViewViews;


        protected override void OnViewModelReady()
        {
            // Must run before GetCharacterProfile, because the request uses the CharacterId that
            // SetViewOptions reads from the options.
            ViewModel.SetViewOptions(ViewOptions);
            _characterInfoPreviewViewViews = new List<CharacterInfoPreviewView>();
            // Tab changes redraw immediately. The first full redraw also happens once the profile
            // has loaded.
            _profileInfoTypeSelector.ButtonSelected += Redraw;
            ViewModel.CharacterProfileLoaded += OnCharacterProfileLoaded;
            ViewModel.GetCharacterProfile();
        }

        private void Redraw()
        {
            // The cast assumes every button in this selector is a ProfileInfoTypeButton; any other
            // button type throws InvalidCastException here.
            _selectedProfileInfoType = ((ProfileInfoTypeButton)_profileInfoTypeSelector.SelectedButton)
            .ProfileInfoType;

            // CanRename is re-evaluated on every redraw, so a rename recorded in
            // CharacterStateService hides the button the next time this runs.
            if (ViewModel.CanRename)
            {
                _changeNameButton.gameObject.SetActive(true);
            }
            else
            {
                _changeNameButton.gameObject.SetActive(false);
            }
                
            // Exactly one of the three containers is left active for each known tab type.
            switch (_selectedProfileInfoType)
            {
                case ProfileInfoType.General:
                    _generalProfileInfoContainer.gameObject.SetActive(true);
                    _ratingProfileInfoContainer.gameObject.SetActive(false);
                    _relationshipProfileInfoContainer.gameObject.SetActive(false);
                    break;
                case ProfileInfoType.Rating:
                    _generalProfileInfoContainer.gameObject.SetActive(false);
                    _ratingProfileInfoContainer.gameObject.SetActive(true);
                    _relationshipProfileInfoContainer.gameObject.SetActive(false);
                    break;
                case ProfileInfoType.Relationship:
                    _generalProfileInfoContainer.gameObject.SetActive(false);
                    _ratingProfileInfoContainer.gameObject.SetActive(false);
                    _relationshipProfileInfoContainer.gameObject.SetActive(true);
                    break;
                default:
                    // A ProfileInfoType value without a case here throws, so a new tab type needs
                    // its own branch.
                    throw new NotImplementedException();
            }
        }



        private void OnCharacterProfileLoaded(GetCharacterProfileResponse.CharacterProfileData characterProfile)
        {
            // The caption text comes from a localization key, with the character id from the view
            // model supplied as its format argument.
            _userIdTextLocalizerComponent.SetKey("profile_info_caption_id");
            _userIdTextLocalizerComponent.OutputObjects = new object[] { ViewModel.CharacterId };
            _userIdTextLocalizerComponent.SetText(String.Empty);

          
            // The avatar is looked up by the profile's own cid, not by the id passed in the view
            // options.
            _avatarImage.sprite = _characterAvatarImageProvider.GetAvatar(characterProfile.cid);
            _charismaText.text = characterProfile.stats.charisma.ToString();
            _nameText.text = characterProfile.name;
            // Preview views from an earlier load are destroyed and the list emptied, so loading
            // again does not pile up duplicates.
            DestroyViews(_characterInfoPreviewViewViews.ConvertAll(x => (IView)x));
            _characterInfoPreviewViewViews.Clear();
            Redraw();

        }

        /// <summary>
        /// Creates a preview from the prefab, parents it under the rating container and tracks it
        /// in the list so that the next profile load destroys it.
        /// </summary>
        private void InstantiateElement(CharacterInfoPreviewViewModel viewModel)
        {
            CharacterInfoPreviewView characterInfoPreviewView =
               Instantiate(_characterInfoPreviewPrefab);

            characterInfoPreviewView.SetViewModel(viewModel);
            characterInfoPreviewView.transform.SetParent(_ratingProfileInfoContainer.gameObject.transform);
            _characterInfoPreviewViewViews.Add(characterInfoPreviewView);
        }

        /// <summary>
        /// Destroys the GameObject of each given view. The caller is responsible for clearing its
        /// own list afterwards.
        /// </summary>
        private void DestroyViews(List<IView> views)
        {
            foreach (var view in views)
            {
                Destroy(view.gameObject);
            }
        }

        public void OnChangeNameButtonClick()
        {
            // The rename window is opened before this window closes.
            _uiManager.ShowWindow<PlayerNameView>();
            Close();
        }

        public void OnWardrobeButtonClick()
        {
          _uiManager.ShowCustomization<WardrobeView>();
          Close();
        }

        public void OnCloseButtonClick()
        {
            Close();
        }

        protected override void OnBeforeClose()
        {
            // Detaches the profile-loaded handler so that a reply arriving after closing does not
            // call into this view.
            ViewModel.CharacterProfileLoaded -= OnCharacterProfileLoaded;
        }

    }
}
