/*
 * Unity component that draws one character's rating entry: the avatar, the rating change with a
 * direction arrow, the place with a gradient, then the name, level and points. The gradient is
 * used for places 1 to 3, or for the viewer's own character at any other place. Zenject injects
 * the avatar provider. SetViewModel must run before Redraw, because Redraw reads both the stored
 * model and the own-character flag that SetViewModel computes.
 */
using System;
using Services;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.CharacterInfo
{
    public class CharacterInfoView : MonoBehaviour
    {
        /// <summary>
        /// Filled by Zenject injection rather than by the inspector.
        /// </summary>
        [Inject] private ICharacterAvatarImageProvider _characterAvatarImageProvider;
        [Inject] private CharacterStateService _characterStateService;
        
        
        [SerializeField]
        private Text _ratingChangeNumberText;
        
        [SerializeField]
        private Image _ratingChangedDirectionImage;
        
        [SerializeField]
        private Text _ratingPlaceText;
        
        [SerializeField]
        private Image _avatarImage;
        
        [SerializeField]
        private Text _nameText;
        
        [SerializeField]
        private Text _levelText;
        
        [SerializeField]
        private Image _pointsImage;
        
        [SerializeField]
        private Text _pointsText;

        [SerializeField]
        private Material _ratingChangedUpDirectionMaterial;
        
        [SerializeField]
        private Material _ratingChangedDownDirectionMaterial;
        
        [SerializeField]
        private Sprite _pvPPointsImage;

        [SerializeField]
        private Sprite _actionPointsImage;
 
        [SerializeField]
        private Sprite _achievementsImage;

        [SerializeField]
        private Sprite _femaleAvatarSprite;
        
        [SerializeField]
        private Sprite _maleAvatarSprite;

        [SerializeField]
        private GradientColor _ratingPlaceGradientColor;
        
        
        private CharacterInfoViewModel _viewModel;

        /// <summary>
        /// True when the model's Id equals the id passed to SetViewModel. Only places above 3 use
        /// it, to pick the highlight gradient.
        /// </summary>
        private bool _isMyCharacter;
        
        /// <summary>
        /// Each pair gives the gradient's first and second colour as hex strings for
        /// ColorExtension.FromHex.
        /// </summary>
        private readonly string[] FIRST_PLACE_COLORS = { "fdf6b0", "fdb50d" };
        
        private readonly string[] SECOND_PLACE_COLORS = { "f0f4f9", "a5a6af" };
        
        private readonly string[] THIRD_PLACE_COLORS = { "ffe2b5", "de721a" };
        
        private readonly string[] CURRENT_PLAYER_NON_PRIZE_PLACE_COLORS = { "cdef8c", "a1ec47" };

        public void SetViewModel(CharacterInfoViewModel viewModel, int myCharacterId)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel must be not null");
            }
            
            _viewModel = viewModel;
            
            _isMyCharacter = _viewModel.Id == myCharacterId;
            
            Redraw();
        }

        /// <summary>
        /// Enables the serialized _ratingPlaceGradientColor and writes both parsed colours into it;
        /// the colours go to that component whatever Text is passed.
        /// </summary>
        private void SetTextGradientColor(Text text, string firstHexColor, string secondHexColor)
        {
            _ratingPlaceGradientColor.enabled = true;
                    
            _ratingPlaceGradientColor.firstColor = ColorExtension.FromHex(firstHexColor);
                    
            _ratingPlaceGradientColor.secondColor = ColorExtension.FromHex(secondHexColor);
        }

        public void Redraw()
        {            
            // The avatar comes from the view model's Id.
            _avatarImage.sprite = _characterAvatarImageProvider.GetAvatar(_viewModel.Id);
            
            // The number is written even when it is zero, and the next branch then hides it.
            _ratingChangeNumberText.text = _viewModel.RatingChangedNumber.ToString();

            if (_viewModel.RatingChangedNumber == 0)
            {
                _ratingChangeNumberText.gameObject.SetActive(false);
            }
            else
            {
                _ratingChangeNumberText.gameObject.SetActive(true);

                // A positive change uses the up material with no rotation. A negative change uses
                // the down material and sets a rotation about the z axis in place of identity.
                if (0 < _viewModel.RatingChangedNumber)
                {
                    _ratingChangedDirectionImage.material = _ratingChangedUpDirectionMaterial;
                    
                    _ratingChangedDirectionImage.gameObject.transform.localRotation = Quaternion.identity;
                }
                else
                {
                    _ratingChangedDirectionImage.material = _ratingChangedDownDirectionMaterial;
                    
                    _ratingChangedDirectionImage.gameObject.transform.localRotation = new Quaternion(0, 0, 180, 0);
                }
            }
            
            _ratingPlaceText.text = _viewModel.RatingPlace.ToString();

            // Example: place 2 gets the second-place pair. Place 7 gets the own-character pair if
            // _isMyCharacter; otherwise its gradient is switched off, undoing any gradient an
            // earlier Redraw enabled.
            switch (_viewModel.RatingPlace)
            {
                case 1:
                    SetTextGradientColor(_ratingPlaceText, FIRST_PLACE_COLORS[0], FIRST_PLACE_COLORS[1]);
                    break;
                case 2:
                    SetTextGradientColor(_ratingPlaceText, SECOND_PLACE_COLORS[0], SECOND_PLACE_COLORS[1]);
                    break;
                case 3:
                    SetTextGradientColor(_ratingPlaceText, THIRD_PLACE_COLORS[0], THIRD_PLACE_COLORS[1]);
                    break;
                default:
                    if (_isMyCharacter)
                    {
                        SetTextGradientColor(_ratingPlaceText, CURRENT_PLAYER_NON_PRIZE_PLACE_COLORS[0], CURRENT_PLAYER_NON_PRIZE_PLACE_COLORS[1]);
                    }
                    else
                    {
                        // Looks up the GradientColor on the place text's own object on every call.
                        // That object must carry one, or GetComponent returns null and this line
                        // throws.
                        _ratingPlaceText.gameObject.GetComponent<GradientColor>().enabled = false;
                    }
                    break;
            }

            _nameText.text = _viewModel.Name;

            _levelText.text = _viewModel.Level.ToString();
            
            _pointsText.text = _viewModel.Points.ToString();
        }
    }   
}
