/*
 * Drives a collection window: it shows the selected collection's name, its neighbours' names,
 * progress, item list, item preview, collection image or character preview, and reward, and turns
 * clicks and swipes into view-model calls. OnViewModelReady subscribes to view-model events and to
 * the selected collection's Price, then draws once; OnBeforeClose removes the same handlers and
 * makes sure a closed signal is fired. A change of selected collection causes a full Redraw, while
 * smaller events refresh only the progress bar, the state-dependent widgets or the item preview.
 * Item selection flows from the ItemSelector's sprite back to the view model by matching
 * SmallImage. Images arrive through futures from the resources service.
 */
using System;
using System.Linq;
using Assets.Scripts.Ui;
using Services.CollectionsService;
using Services.Network.Responses;
using Services.Network.Responses.Base;
using Ui.Base;
using Ui.Utils;
using Ui.Utils.Swipe;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Ui.Collection
{
    using Services;

    [ViewDefinition("Ui/Windows/Collection", "Collection")]
    public class CollectionView : AView<CollectionViewModel>
    {
        [SerializeField] private TextMeshProLocalizerComponent _previousCollectionButtonTextMeshProLocalizerComponent;
        [SerializeField] private TextMeshProLocalizerComponent _nextCollectionButtonTextMeshProLocalizerComponent;
        [SerializeField] private TextMeshProLocalizerComponent _collectionNameTextMeshProLocalizerComponent;
        [SerializeField] private ItemSelector _itemSelector;
        
        [SerializeField] private RectTransform _collectionProgressProgressBarGameObject;
        [SerializeField] private RectTransform _collectionProgressProgressBarFill;
        [SerializeField] private TextMeshProLocalizerComponent _collectionProgressProgressBarTextMeshProLocalizerComponent;
        [SerializeField] private TMPro.TextMeshProUGUI _collectionCollectedTextMeshProText;

        [SerializeField] private TextMeshProLocalizerComponent _itemPreviewNameTextMeshProLocalizerComponent;
        [SerializeField] private Image _itemPreviewImage;
        [SerializeField] private Image _collectionItemsPreviewImage;
        [SerializeField] private RawImage _collectionCharacterPreviewRawImage;
        
        [SerializeField] private Button _collectRewardButton;
        [SerializeField] private Button _obtainSelectedItemButton;
        [SerializeField] private Image _obtainSelectedItemButtonBackgroundImage;
        [SerializeField] private Button _obtainFullCollectionForRecyclateButton;
        [SerializeField] private TextMeshProLocalizerComponent _obtainFullCollectionForRecyclateButtonTextMeshProLocalizerComponent;
        [SerializeField] private TMPro.TextMeshProUGUI _rewardReceivedTextMeshProText;
        
        [SerializeField] private RectTransform _rewardItemsPlaceholder;

        [SerializeField] private RewardSubView _rewardSubView;

        [SerializeField] private Camera _characterPreviewCamera;

        [SerializeField] private Sprite _activeButtonBackgroundSprite;
        [SerializeField] private Sprite _inactiveButtonBackgroundSprite;

        [SerializeField] private SwipeDetector _swipeDetector;

        /// <summary>
        /// Set by the first reward click and cleared only in OnAnimationEnded.
        /// </summary>
        private bool _statsFlyInAnimationInProgress;
        private IFuture<Sprite> _futureSprite;
        /// <summary>
        /// Written only by item-preview loads, so OnSettingPreviewSuccess can tell whether a
        /// finishing future is still the newest item-preview request.
        /// </summary>
        private IFuture<Sprite> _itemPreviewFutureSprite;
        /// <summary>
        /// The collection whose Price.Changed currently holds SelectedCollectionPriceChanged, kept
        /// so the handler is removed from that exact collection even after
        /// ViewModel.SelectedCollection has moved on.
        /// </summary>
        private Services.CollectionsService.Collection _priceSubscribedCollection;
        /// <summary>
        /// Set by the Back and Close handlers before Close(), so OnBeforeClose knows a closed
        /// signal has already gone out for this close.
        /// </summary>
        private bool _closedSignalFired;
        
        /// <summary>
        /// With BaseHeight 1080 and Screen.height 1080, OnViewModelReady adds 0.5 to the
        /// orthographic size and anchors the camera at y 2.5; at a height of 2160 it adds 0.25 and
        /// anchors at y 1.25.
        /// </summary>
        private const float BaseHeight = 1080f;
        private const float RelativeCameraHeight = 2.5f;
        
        /// <summary>
        /// Offsets from the preview character's position: a character at (0, 0, 0) puts the camera
        /// at (0, 2.5, -10).
        /// </summary>
        private const float _characterPreviewCameraPositionYSpacing = 2.5f;
        private const float _characterPreviewCameraPositionZSpacing = -10f;

        public void OnBackButtonClick()
        {
            // Set before Fire and Close so OnBeforeClose does not send a second signal of type
            // Back.
            _closedSignalFired = true;
            ViewModel._CollectionViewClosedSignal.Fire(CollectionViewClosedType.Back);
            Close();
        }

        public void OnCloseButtonClick()
        {
            _closedSignalFired = true;
            ViewModel._CollectionViewClosedSignal.Fire(CollectionViewClosedType.Close);
            Close();
        }

        public void OnPreviousCollectionButtonClick()
        {
            ViewModel.SelectPreviousCollection();
        }

        public void OnNextCollectionButtonClick()
        {
            ViewModel.SelectNextCollection();
        }

        public void OnUpButtonClick()
        {
            ViewModel.SelectPreviousCollectionItem();
        }

        public void OnDownButtonClick()
        {
            ViewModel.SelectNextCollectionItem();
        }

        /// <summary>
        /// The reward request is always sent, but the fly-in animation starts only once while it runs. The redraw
        /// waits for AnimationEnded, so the flag stops a second click from subscribing
        /// OnAnimationEnded twice.
        /// </summary>
        public void OnCollectRewardButtonClick()
        {
            ViewModel.CollectReward();
            
            if (_statsFlyInAnimationInProgress)
            {
                return;
            }
            
            _statsFlyInAnimationInProgress = true;
            ViewModel.AnimationEnded += OnAnimationEnded;
            _rewardSubView.CollectReward();
        }

        public void OnObtainSelectedItemButtonClick()
        {
            ViewModel.ObtainSelectedItem();
        }

        public void OnObtainFullCollectionForRecyclateButtonClick()
        {
            ViewModel.ObtainFullCollectionForRecyclate();
        }

        protected override void OnViewModelReady()
        {
            // Both adjustments scale inversely with screen height and add to the camera's existing
            // size, so each run of this method grows orthographicSize further.
            _characterPreviewCamera.orthographicSize += BaseHeight / Screen.height / 2f;
            _characterPreviewCamera.GetComponent<RectTransform>().anchoredPosition =
                new Vector2(0, (BaseHeight * RelativeCameraHeight) / Screen.height);

            ViewModel.SetViewOptions((CollectionViewOptions) ViewOptions);
            
            ViewModel.SelectedCollectionChanged += OnSelectedCollectionChanged;
            ViewModel.SelectedCollectionCollectedItemsCountChanged += OnSelectedCollectionCollectedItemsCountChanged;
            ViewModel.SelectedCollectionCollectionStateChanged += OnSelectedCollectionCollectionStateChanged;
            _itemSelector.Value.Changed += ItemSelectorValueOnChanged;
            ViewModel.SelectedCollectionItemChanged += SelectedCollectionItemOnChanged;
            ViewModel.SelectedCollectionItemObtainedChanged += SelectedCollectionItemObtainedOnChanged;
            // Subscribed to the Price of the collection selected now. If the selection later
            // changes, OnSelectedCollectionChanged moves this handler to the new collection's Price,
            // and OnBeforeClose unsubscribes from it.
            _priceSubscribedCollection = ViewModel.SelectedCollection;
            // One subscription now; the direct call below removes it and adds it back on the same
            // collection, so the count stays at one.
            _priceSubscribedCollection.Price.Changed += SelectedCollectionPriceChanged;
            
            // Calls the change handler directly to draw the first frame, since the event only
            // fires on later changes.
            OnSelectedCollectionChanged(ViewModel.SelectedCollection);
            
            // Swipes drive the ItemSelector directly, whereas the Up/Down buttons go through the
            // view model; OnBeforeClose removes these same handlers.
            _swipeDetector.UpSwipe += _itemSelector.SelectNext;
            _swipeDetector.DownSwipe += _itemSelector.SelectPrevious;
        }

        /// <summary>
        /// The argument is ignored: the price is reread from the selected collection, set as the
        /// localizer's OutputObjects, and the label is refreshed through SetText.
        /// </summary>
        private void SelectedCollectionPriceChanged(int i)
        {
            _obtainFullCollectionForRecyclateButtonTextMeshProLocalizerComponent.OutputObjects =
                new object[] {ViewModel.SelectedCollection.Price.Value}; 

            _obtainFullCollectionForRecyclateButtonTextMeshProLocalizerComponent.SetText(string.Empty);
        }

        protected override void OnBeforeClose()
        {
            ViewModel.SelectedCollectionChanged -= OnSelectedCollectionChanged;
            ViewModel.SelectedCollectionCollectedItemsCountChanged -= OnSelectedCollectionCollectedItemsCountChanged;
            ViewModel.SelectedCollectionCollectionStateChanged -= OnSelectedCollectionCollectionStateChanged;
            _itemSelector.Value.Changed -= ItemSelectorValueOnChanged;
            ViewModel.SelectedCollectionItemChanged -= SelectedCollectionItemOnChanged;
            ViewModel.SelectedCollectionItemObtainedChanged -= SelectedCollectionItemObtainedOnChanged;
            // Removes from the tracked collection, not the current selection, because that is
            // where the handler was last added.
            _priceSubscribedCollection.Price.Changed -= SelectedCollectionPriceChanged;
            // Fires Back only when the Back or Close handlers have not already fired their own type.
            if (!_closedSignalFired)
            {
                ViewModel._CollectionViewClosedSignal.Fire(CollectionViewClosedType.Back);
            }
            // Cleared so a later close of this same instance starts unflagged.
            _closedSignalFired = false;
            
            _swipeDetector.UpSwipe -= _itemSelector.SelectNext;
            _swipeDetector.DownSwipe -= _itemSelector.SelectPrevious;
        }

        private void OnSelectedCollectionChanged(Services.CollectionsService.Collection collection)
        {
            // Moves the price handler from the old collection to the new one before redrawing; if
            // the collection is unchanged, the net subscription stays the same.
            _priceSubscribedCollection.Price.Changed -= SelectedCollectionPriceChanged;
            _priceSubscribedCollection = collection;
            _priceSubscribedCollection.Price.Changed += SelectedCollectionPriceChanged;
            Redraw(collection);
        }

        private void OnSelectedCollectionCollectedItemsCountChanged(int count)
        {
            RedrawProgressBar();
        }

        private void OnSelectedCollectionCollectionStateChanged(CollectionStatus collectionStatus)
        {
            // InProgress shows the progress bar, the reward items and both obtain buttons. Full
            // keeps those displays but swaps the obtain buttons for the collect-reward button.
            // Completed hides the progress bar and reward items, shows the collected and
            // reward-received texts, and shows no action button. Any other value throws.
            switch (collectionStatus)
            {
                case CollectionStatus.InProgress:
                    _collectionProgressProgressBarGameObject.gameObject.SetActive(true);
                    _collectionCollectedTextMeshProText.gameObject.SetActive(false);
                    _rewardItemsPlaceholder.gameObject.SetActive(true);
                    _rewardReceivedTextMeshProText.gameObject.SetActive(false);
                    _collectRewardButton.gameObject.SetActive(false);
                    _obtainSelectedItemButton.gameObject.SetActive(true);
                    _obtainFullCollectionForRecyclateButton.gameObject.SetActive(true);
                    break;
                case CollectionStatus.Full:
                    _collectionProgressProgressBarGameObject.gameObject.SetActive(true);
                    _collectionCollectedTextMeshProText.gameObject.SetActive(false);
                    _rewardItemsPlaceholder.gameObject.SetActive(true);
                    _rewardReceivedTextMeshProText.gameObject.SetActive(false);
                    _collectRewardButton.gameObject.SetActive(true);
                    _obtainSelectedItemButton.gameObject.SetActive(false);
                    _obtainFullCollectionForRecyclateButton.gameObject.SetActive(false);
                    break;
                case CollectionStatus.Completed:
                    _collectionProgressProgressBarGameObject.gameObject.SetActive(false);
                    _collectionCollectedTextMeshProText.gameObject.SetActive(true);
                    _rewardItemsPlaceholder.gameObject.SetActive(false);
                    _rewardReceivedTextMeshProText.gameObject.SetActive(true);
                    _collectRewardButton.gameObject.SetActive(false);
                    _obtainSelectedItemButton.gameObject.SetActive(false);
                    _obtainFullCollectionForRecyclateButton.gameObject.SetActive(false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(collectionStatus), collectionStatus, null);
            }

            // The price label is refreshed on every state change as well, and Redraw reaches this
            // through its call to this method.
            _obtainFullCollectionForRecyclateButtonTextMeshProLocalizerComponent.OutputObjects =
                new object[] {ViewModel.SelectedCollection.Price.Value}; 

            _obtainFullCollectionForRecyclateButtonTextMeshProLocalizerComponent.SetText(string.Empty);
        }

        private void ItemSelectorValueOnChanged(Sprite sprite)
        {
            // Maps the sprite back by == on SmallImage, and the first match wins, so items that
            // share a sprite always resolve to the earliest one.
            var selectedCollectionItem = ViewModel.SelectedCollection.CollectionItems
                .FirstOrDefault(x => x.SmallImage == sprite);

            // With no match, the error is logged and the view model's selection is left as it was.
            if (selectedCollectionItem == null)
            {
                Debug.LogError("selected collection Item do not have equivalent sprite in CollectionItems");
                return;
            }
            
            ViewModel.SelectedCollectionItem = selectedCollectionItem;
        }

        private void SelectedCollectionItemOnChanged(ICollectionItem collectionItem)
        {
            // The button background follows the item's Obtained value, while the name and image
            // are read from ViewModel.SelectedCollectionItem.
            SelectedCollectionItemObtainedOnChanged(collectionItem.Obtained.Value);
            _itemPreviewNameTextMeshProLocalizerComponent.SetKey(ViewModel.SelectedCollectionItem.NameI18N);
            SetPreviewImage(ViewModel.SelectedCollectionItem.ImageBundlePath,
                ViewModel.SelectedCollectionItem.PreviewImage);
        }

        private void SelectedCollectionItemObtainedOnChanged(bool obtained)
        {
            // Only the background sprite changes here; the button stays active and still calls
            // ObtainSelectedItem when clicked.
            if (obtained)
            {
                _obtainSelectedItemButtonBackgroundImage.sprite = _inactiveButtonBackgroundSprite;
            }
            else
            {
                _obtainSelectedItemButtonBackgroundImage.sprite = _activeButtonBackgroundSprite;
            }
        }

        /// <summary>
        /// The same _futureSprite field serves both item and collection previews, so a later load
        /// replaces the reference. An earlier load that is still pending keeps its handlers but no
        /// longer sets its image when it finishes.
        /// </summary>
        private void SetPreviewImage(string imageBundlePath, string previewImageName)
        {
            _futureSprite = ViewModel.ResourcesService.Load<UnityEngine.Sprite>(imageBundlePath, previewImageName);
            // Records this as the newest item-preview request, which the success handler compares
            // against.
            _itemPreviewFutureSprite = _futureSprite;
    
            // An already finished load sets the sprite right away and attaches no handlers.
            if (_futureSprite.IsCompleted)
            {
                _itemPreviewImage.sprite = _futureSprite.Result;
                return;
            }

            // An already cancelled load goes straight to the fail handler, whose removals then
            // find no handlers to remove.
            if (_futureSprite.IsCancelled)
            {
                OnSettingPreviewFail(_futureSprite);
                return;
            }

            _futureSprite.Completed += OnSettingPreviewSuccess;
            _futureSprite.Cancelled += OnSettingPreviewFail;
        }

        private void OnSettingPreviewSuccess(IFuture<UnityEngine.Sprite> futureSprite)
        {
            // Each handler detaches both of its pair, so a future that ends either way keeps no
            // reference back to this view.
            futureSprite.Completed -= OnSettingPreviewSuccess;
            futureSprite.Cancelled -= OnSettingPreviewFail;
            // A newer item preview request replaces _itemPreviewFutureSprite, so a slower earlier
            // load finishing later does not overwrite the image.
            if (futureSprite == _itemPreviewFutureSprite)
            {
                _itemPreviewImage.sprite = futureSprite.Result;
            }
        }

        private void OnSettingPreviewFail(IFuture<UnityEngine.Sprite> futureSprite)
        {
            futureSprite.Completed -= OnSettingPreviewSuccess;
            futureSprite.Cancelled -= OnSettingPreviewFail;
            Debug.LogError("Loading of item preview image is failed.");
        }
        
        private void SetCollectionPreviewImage(string imageBundlePath)
        {
            // A null or empty BigImage switches from the flat image to the live character preview.
            if (string.IsNullOrEmpty(imageBundlePath))
            {
                _collectionItemsPreviewImage.gameObject.SetActive(false);
                _collectionCharacterPreviewRawImage.gameObject.SetActive(true);
                ViewModel.CreateCharacterPreview();
                // The camera is moved under the character's parent and placed at the character's
                // position; the next assignment then applies the Y and Z spacing.
                _characterPreviewCamera.gameObject.transform.parent = ViewModel.PreviewCharacterViewGameObject.transform.parent;
                _characterPreviewCamera.gameObject.transform.position =
                    ViewModel.PreviewCharacterViewGameObject.transform.position;
                _characterPreviewCamera.gameObject.transform.position =
                    new Vector3(_characterPreviewCamera.gameObject.transform.position.x,
                        _characterPreviewCamera.gameObject.transform.position.y + _characterPreviewCameraPositionYSpacing,
                        _characterPreviewCamera.gameObject.transform.position.z + _characterPreviewCameraPositionZSpacing);
            }
            else
            {
                _collectionItemsPreviewImage.gameObject.SetActive(true);
                _collectionCharacterPreviewRawImage.gameObject.SetActive(false);
                SetCollectionItemsPreviewImage(imageBundlePath);                
            }
        }

        private void SetCollectionItemsPreviewImage(string imageBundlePath)
        {
            // Collection images come from the fixed "collections" bundle with ".png" appended, so
            // a BigImage of "forest" loads "forest.png".
            _futureSprite = ViewModel.ResourcesService
                .Load<UnityEngine.Sprite>("collections", $"{imageBundlePath}.png");

            // Same three-way handling as SetPreviewImage: set now if completed, fail now if
            // cancelled, otherwise wait.
            if (_futureSprite.IsCompleted)
            {
                _collectionItemsPreviewImage.sprite = _futureSprite.Result;
                return;
            }

            if (_futureSprite.IsCancelled)
            {
                OnSettingCollectionItemsPreviewImageFail(_futureSprite);
                return;
            }

            // The success handler sets the image for whichever future completes, with no
            // comparison against the latest request.
            _futureSprite.Completed += OnSettingCollectionItemsPreviewImageSuccess;
            _futureSprite.Cancelled += OnSettingCollectionItemsPreviewImageFail;
        }

        private void OnSettingCollectionItemsPreviewImageSuccess(IFuture<UnityEngine.Sprite> futureSprite)
        {
            futureSprite.Completed -= OnSettingCollectionItemsPreviewImageSuccess;
            futureSprite.Cancelled -= OnSettingCollectionItemsPreviewImageFail;
            _collectionItemsPreviewImage.sprite = futureSprite.Result;
        }

        private void OnSettingCollectionItemsPreviewImageFail(IFuture<UnityEngine.Sprite> futureSprite)
        {
            futureSprite.Completed -= OnSettingCollectionItemsPreviewImageSuccess;
            futureSprite.Cancelled -= OnSettingCollectionItemsPreviewImageFail;
            Debug.LogError("Loading of big image is failed.");
        }

        private void OnAnimationEnded()
        {
            // Unsubscribes and clears the flag first, so the next reward click can subscribe again
            // and start a new animation.
            ViewModel.AnimationEnded -= OnAnimationEnded;
            _statsFlyInAnimationInProgress = false;
            // A full redraw after the animation picks up the collection's new state and reward
            // display.
            Redraw(ViewModel.SelectedCollection);
        }

        private void Redraw(Services.CollectionsService.Collection collection)
        {
            // A missing neighbour leaves that button's text as it was on the previous draw.
            if (ViewModel.PreviousCollection != null)
            {
                _previousCollectionButtonTextMeshProLocalizerComponent.SetKey(ViewModel.PreviousCollection.NameI18N);
            }

            if (ViewModel.NextCollection != null)
            {
                _nextCollectionButtonTextMeshProLocalizerComponent.SetKey(ViewModel.NextCollection.NameI18N);
            }

            _collectionNameTextMeshProLocalizerComponent.SetKey(collection.NameI18N);
            // Reads the state from ViewModel.SelectedCollection rather than the collection
            // parameter.
            OnSelectedCollectionCollectionStateChanged(ViewModel.SelectedCollection.CollectionState.Value);
            
            // The icon and status lists are built in the same order, so each index refers to the
            // same item in both.
            var itemsSmallIcons = collection.CollectionItems.Select(collectionCollectionItem => collectionCollectionItem.SmallImage)
                .ToList();
            
            var itemsObtainableStatuses = collection.CollectionItems
                .Select(collectionCollectionItem => collectionCollectionItem.Obtained).ToList();
            
            // The first icon is preselected, and First() throws if the collection has no items.
            // The factory finds each status by IndexOf, which returns the first match, so with
            // icons [A, B, A] the third button gets index 0's status.
            _itemSelector.CreateButtonsValues(itemsSmallIcons, itemsSmallIcons.First(),
                x => ViewModel.ItemButtonFactory
                    .Create(x, itemsObtainableStatuses[itemsSmallIcons.IndexOf(x)],
                        ViewModel.CategoriesService.Collections));

            RedrawProgressBar();
            // Draws the collection image last, after the item selector is built; an empty BigImage
            // triggers the character preview path.
            SetCollectionPreviewImage(collection.CollectionDefinition.BigImage);

            _rewardSubView.Show(collection.CollectionDefinition.CollectionReward);
        }

        private void RedrawProgressBar()
        {
            _collectionProgressProgressBarTextMeshProLocalizerComponent.OutputObjects =
                new object[] {ViewModel.SelectedCollection.ItemsCollected.Value, ViewModel.SelectedCollection.ItemsCount}; 

            _collectionProgressProgressBarTextMeshProLocalizerComponent.SetText(string.Empty);
            // For 3 of 12 collected this gives 25; with a parent width of 400, modelWidth is 4 and
            // the fill becomes 100 wide, while its height matches the parent. With ItemsCount 0,
            // the float division gives NaN for 0/0 rather than throwing.
            float complitedPercent = ((float)ViewModel.SelectedCollection.ItemsCollected.Value / ViewModel.SelectedCollection.ItemsCount) * 100f;
            
            float modelWidth = _collectionProgressProgressBarFill.parent.GetComponent<RectTransform>().GetWidth() / 100f;
            float newWidth = complitedPercent * modelWidth;
            _collectionProgressProgressBarFill.sizeDelta = new Vector2(newWidth, 
                _collectionProgressProgressBarFill.parent.gameObject.GetComponent<RectTransform>().GetHeight());
        }
    }
}
