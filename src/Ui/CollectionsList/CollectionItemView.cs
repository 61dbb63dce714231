/*
 * Shows one collection in a list cell: its name, preview sprite, and either a progress bar or a
 * completed label with a matching frame colour. SetData fills the cell from a
 * CollectionItemViewData and then subscribes to the preview sprite future and to the collection's
 * collected-count and state change events, so the cell keeps updating while it is bound. UnsetData
 * and OnDestroy remove those subscriptions, and OnClicked forwards a tap to the bound data.
 */
namespace Ui.CollectionsList
{
    using EnhancedUI.EnhancedScroller;
    using Services.CollectionsService;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using global::Utils;
    
    public class CollectionItemView : MonoBehaviour
    {
        public TextMeshProUGUI NameText;
        public Image PreviewImage;
        public TextMeshProUGUI CompletedText;
        public Image ProgressBarImage;
        public TextMeshProUGUI ProgressBarText;    
        public Image FrameImage;
        public GameObject ProgressBarGO;
        /// <summary>
        /// Frame tint for collections still in progress; _completedColor replaces it once the state
        /// is Completed, both in SetData and in CollectionStateOnChanged.
        /// </summary>
        [SerializeField] private Color _progressColor;
        [SerializeField] private Color _completedColor;

        private CollectionItemViewData _collectionItemViewData;
        
        /// <summary>
        /// A null argument hides the whole cell and returns before subscribing; a bundle row passes
        /// null for slots it has no collection for. UnsetData must run before the view is given
        /// other data, because Subscribe adds handlers to the new data without removing those on
        /// the old.
        /// </summary>
        public void SetData(CollectionItemViewData collectionData)
        {
            _collectionItemViewData = collectionData;
            if (_collectionItemViewData == null)
            {
                gameObject.SetActive(false);
                return;
            }
            
            gameObject.SetActive(true);
            NameText.text = _collectionItemViewData.Name;
            
            // The layout follows the live collection state, not the IsCompleted field on the view
            // data.
            if (_collectionItemViewData.Collection.CollectionState.Value == CollectionStatus.Completed)
            {
                CompletedText.gameObject.SetActive(true);
                CompletedText.text = collectionData.Completed;
                ProgressBarGO.SetActive(false);
                FrameImage.color = _completedColor;
            }
            else
            {
                CompletedText.gameObject.SetActive(false);
                // The label text is filled even while hidden, so it is ready if
                // CollectionStateOnChanged shows it later.
                CompletedText.text = collectionData.Completed;
                ProgressBarGO.SetActive(true);
                ProgressBarText.text = string.Format("{0}/{1}", _collectionItemViewData.Collection.ItemsCollected.Value, 
                    _collectionItemViewData.Collection.ItemsCount);
                // Example: 3 of 8 items collected gives the text "3/8" and a fill of 0.375;
                // casting both operands to float avoids integer division, which would give 0.
                ProgressBarImage.fillAmount = (float)_collectionItemViewData.Collection.ItemsCollected.Value /
                                              (float)_collectionItemViewData.Collection.ItemsCount;
                FrameImage.color = _progressColor;
            }
            Subscribe();
        }
        
        public void UnsetData()
        {
            // Clearing the sprite keeps a recycled cell from showing the previous collection's
            // preview until the new one loads.
            PreviewImage.sprite = null;

            Unsubscribe();
        }

        /// <summary>
        /// Detaches both future handlers first so the sprite is applied once, then shows the loaded
        /// sprite.
        /// </summary>
        private void OnSpriteLoaded(IFuture<Sprite> future)
        {
            _collectionItemViewData.PreviewFuture.Completed -= OnSpriteLoaded;
            _collectionItemViewData.PreviewFuture.Cancelled -= OnSpriteCanceled;
            PreviewImage.sprite = future.Result;
        }

        /// <summary>
        /// Cancellation only detaches the handlers; the image keeps whatever sprite it had, which
        /// is null after UnsetData.
        /// </summary>
        private void OnSpriteCanceled(IFuture<Sprite> future)
        {
            _collectionItemViewData.PreviewFuture.Completed -= OnSpriteLoaded;
            _collectionItemViewData.PreviewFuture.Cancelled -= OnSpriteCanceled;
        }

        private void Subscribe()
        {
            _collectionItemViewData.PreviewFuture.Completed += OnSpriteLoaded;
            _collectionItemViewData.PreviewFuture.Cancelled += OnSpriteCanceled;

            // Covers a future that has already finished: the handler is called directly so the
            // sprite is applied now rather than waiting for an event.
            if (_collectionItemViewData.PreviewFuture.IsCompleted)
            {
                OnSpriteLoaded(_collectionItemViewData.PreviewFuture);
            }

            if (_collectionItemViewData.PreviewFuture.IsCancelled)
            {
                OnSpriteCanceled(_collectionItemViewData.PreviewFuture);
            }
            
            _collectionItemViewData.Collection.ItemsCollected.Changed += ItemsCollectedOnChanged;
            _collectionItemViewData.Collection.CollectionState.Changed += CollectionStateOnChanged;
        }

        /// <summary>
        /// Only the switch to Completed is handled: the label appears, the bar hides and the frame
        /// takes the completed colour; any other state leaves the cell unchanged.
        /// </summary>
        private void CollectionStateOnChanged(CollectionStatus collectionStatus)
        {
            if (collectionStatus == CollectionStatus.Completed)
            {
                CompletedText.gameObject.SetActive(true);
                ProgressBarGO.SetActive(false);
                FrameImage.color = _completedColor;
            }
        }
        
        /// <summary>
        /// Recomputes the text and fill from the new count the same way SetData does.
        /// </summary>
        private void ItemsCollectedOnChanged(int collected)
        {
            ProgressBarText.text = string.Format("{0}/{1}", collected, _collectionItemViewData.Collection.ItemsCount);
            ProgressBarImage.fillAmount = (float)collected / (float)_collectionItemViewData.Collection.ItemsCount;
        }

        /// <summary>
        /// Removes the four handlers from the currently bound data; with no data ever bound it does
        /// nothing.
        /// </summary>
        private void Unsubscribe()
        {
            if (_collectionItemViewData == null)
            {
                return;
            }
            _collectionItemViewData.PreviewFuture.Completed -= OnSpriteLoaded;
            _collectionItemViewData.PreviewFuture.Cancelled -= OnSpriteCanceled;
            _collectionItemViewData.Collection.ItemsCollected.Changed -= ItemsCollectedOnChanged;
            _collectionItemViewData.Collection.CollectionState.Changed -= CollectionStateOnChanged;
        }

        private void OnDestroy()
        {
            Unsubscribe();
        }

        /// <summary>
        /// Ignored for a hidden empty slot; otherwise the bound data raises its Clicked event with
        /// its collection.
        /// </summary>
        public void OnClicked()
        {
            if (_collectionItemViewData == null)
            {
                return;
            }
            
            _collectionItemViewData.OnClicked();
        }
    }
}
