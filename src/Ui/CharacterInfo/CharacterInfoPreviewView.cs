/*
 * Unity component that shows a character's rating preview. SetViewModel stores a
 * CharacterInfoPreviewViewModel and redraws at once. Redraw then either shows the place and points
 * or swaps them for a not-active container.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.CharacterInfo
{
    public class CharacterInfoPreviewView : MonoBehaviour
    {
        [SerializeField]
        private Text _pointsTypeText;

        [SerializeField]
        private Text _ratingPlaceText;

        [SerializeField]
        private Text _pointsCountText;

        [SerializeField]
        private Image _pointsTypeImage;

        [SerializeField]
        private Image _notActivePointsImage;

        [SerializeField]
        private RectTransform _pointsContainer;
        
        [SerializeField]
        private RectTransform _notActivePointsContainer;

        [SerializeField]
        private Sprite _pvPPointsImage;

        [SerializeField]
        private Sprite _actionPointsImage;
 
        [SerializeField]
        private Sprite _achievementsImage;
        
        private CharacterInfoPreviewViewModel _viewModel;
        

        /// <summary>
        /// Throws on a null model before any state changes, so a failed call keeps the previous
        /// model.
        /// </summary>
        public void SetViewModel(CharacterInfoPreviewViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel must be not null");
            }
            
            _viewModel = viewModel;
            
            Redraw();
        }

        /// <summary>
        /// Needs a model from SetViewModel first; while _viewModel is still null, the first
        /// property read throws.
        /// </summary>
        public void Redraw()
        {            
            // Only a positive place counts as ranked. Place 5 with 120 points shows "5" and "120",
            // while place 0 or below hides both and shows the not-active container.
            if (0 < _viewModel.RatingPlace)
            {
                _ratingPlaceText.text = _viewModel.RatingPlace.ToString();
                
                _pointsCountText.text = _viewModel.Points.ToString();
            
                _ratingPlaceText.gameObject.SetActive(true);
            
                _pointsContainer.gameObject.SetActive(true);
            
                _notActivePointsContainer.gameObject.SetActive(false);
            }
            else
            {                
                // The texts are not rewritten here, so they keep their last values while hidden.
                _ratingPlaceText.gameObject.SetActive(false);
                
                _pointsContainer.gameObject.SetActive(false);
            
                _notActivePointsContainer.gameObject.SetActive(true);
            }
        }
    }
}
