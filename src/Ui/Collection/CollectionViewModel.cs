/*
 * Drives the collection screen by keeping one selected collection and one selected item inside it,
 * and passing their observed changes on as events the view can listen to. SetViewOptions has to be
 * called first. It stores the options, subscribes to the fly-in animation, and selects the
 * options' collection, which in turn selects that collection's first item. The previous and next
 * properties wrap around at both ends of their lists. CreateCharacterPreview builds a dummy copy
 * of the player's character wearing the selected collection's parts. OnBeforeViewClosed drops the
 * animation subscription and destroys that preview.
 */
namespace Ui.Collection
{
    using System.Collections.Generic;
    using System.Linq;
    using Map;
    using Map.Objects;
    using Map.Objects.Characters;
    using Services;
    using Services.CollectionsService;
    using Services.Definitions;
    using Services.Inventory;
    using Services.Network.Responses;
    using Services.Resource;
    using Services.StuffObtainigService;
    using Skinning.BodyParts;
    using Skinning.Clothes;
    using Ui.Base;
    using Ui.LoadingUI_Welcome;
    using Ui.Mainscreen;
    using Ui.Utils;

    using UnityEngine;
    using Zenject;

    public class CollectionViewModel : AViewModel
    {
        private Vector3 _initialPosition;

        private GameObject _previewCharacterViewGameObject;

        /// <summary>
        /// Fixed world point for the preview character; PreviewCharacterLocalPosition turns it into
        /// the local position the preview is placed at.
        /// </summary>
        private readonly Vector3 _previewCharacterPosition = new Vector3(-1000, - 1000, -1000);

        [Inject] public CategoriesService CategoriesService;
        [Inject] private StatsFlyInAnimationService _statsFlyInAnimationService;
        [Inject] public ItemSelectorButtonView.Factory ItemButtonFactory;
        [Inject] public CollectionsService CollectionsService;
        [Inject] public ResourcesService ResourcesService;
        [Inject] private DiContainer _diContainer;
        [Inject] private CharacterInitialDataReadySignal _characterInitialDataReadySignal;
        [Inject] private CharacterViewModelFactory _characterViewModelFactory;
        [Inject] private CharacterViewFactory _characterViewFactory;
        [Inject] private MapModel _mapModel;
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private MapObjectFocusComponent _mapObjectFocusComponent;
        [Inject] private DefinitionService _definitionService;
        [Inject] private ContextMessageManager _contextMessageManager;
        [Inject] private BuyForGameCurrencyService _buyForGameCurrencyService;
        [Inject] public CollectionViewClosedSignal _CollectionViewClosedSignal;

        private Collection _selectedCollection;

        private ICollectionItem _selectedCollectionItem;

        public GameObject PreviewCharacterViewGameObject
        {
            get { return _previewCharacterViewGameObject; }
        }

        /// <summary>
        /// Reads the preview object's transform, so it is valid only after CreateCharacterPreview
        /// has assigned the object.
        /// </summary>
        private Vector3 PreviewCharacterLocalPosition
        {
            get { return _previewCharacterViewGameObject.transform.InverseTransformPoint(_previewCharacterPosition); }
        }

        /// <summary>
        /// Every event starts with an empty handler, so Invoke is safe with no subscribers.
        /// </summary>
        public event System.Action<Collection> SelectedCollectionChanged = a => { };

        public event System.Action<int> SelectedCollectionCollectedItemsCountChanged = a => { };

        public event System.Action<CollectionStatus> SelectedCollectionCollectionStateChanged = a => { };

        public event System.Action<ICollectionItem> SelectedCollectionItemChanged = a => { };

        public event System.Action<bool> SelectedCollectionItemObtainedChanged = a => { };

        public event System.Action AnimationEnded = () => { };

        public Collection SelectedCollection
        {
            get { return _selectedCollection; }
            // The value must not be null, because it is dereferenced at once. Handlers are
            // detached from the old collection first, so only the current one can raise events
            // here.
            set
            {
                if (_selectedCollection != null)
                {
                    _selectedCollection.CollectionState.Changed -= SelectedCollectionCollectionStateOnChanged;
                    _selectedCollection.ItemsCollected.Changed -= SelectedCollectionCollectedItemsCountOnChanged;
                }

                _selectedCollection = value;
                _selectedCollection.CollectionState.Changed += SelectedCollectionCollectionStateOnChanged;
                _selectedCollection.ItemsCollected.Changed += SelectedCollectionCollectedItemsCountOnChanged;


                // If the collection has no items, the method returns after logging. The new
                // subscriptions stay in place, but the selected item and SelectedCollectionChanged
                // are left untouched.
                var selectedCollectionFirstOrDefault = _selectedCollection.CollectionItems.FirstOrDefault();
                if (selectedCollectionFirstOrDefault == null)
                {
                    Debug.LogError("CollectionItems is empty");
                    return;
                }

                // The item is selected before SelectedCollectionChanged fires, so item listeners
                // are notified first.
                SelectedCollectionItem = selectedCollectionFirstOrDefault;

                SelectedCollectionChanged.Invoke(_selectedCollection);
            }
        }

        /// <summary>
        /// Steps back through the service's collections and wraps around. With three collections
        /// and the first one selected, index -1 fails the check and the last collection is
        /// returned. A selection not found in the list gives IndexOf -1, so -2, which also yields
        /// the last one.
        /// </summary>
        public Collection PreviousCollection
        {
            get
            {
                Collection previousCollection = null;

                var selectedCollectionIndex = CollectionsService.Collections.ToList().IndexOf(SelectedCollection);
                var nextCollectionIndex = selectedCollectionIndex - 1;
                if (nextCollectionIndex >= 0 && nextCollectionIndex < CollectionsService.Collections.Count())
                {
                    previousCollection = CollectionsService.Collections.ToList()[nextCollectionIndex];
                }
                else
                {
                    previousCollection = CollectionsService.Collections.Last();
                }

                return previousCollection;
            }
        }

        /// <summary>
        /// Mirror of PreviousCollection. With three collections and index 2 selected, index 3 is
        /// out of range and the first collection is returned. An unfound selection gives -1 + 1 =
        /// 0, so also the first.
        /// </summary>
        public Collection NextCollection
        {
            get
            {
                Collection nextCollection = null;

                var selectedCollectionIndex = CollectionsService.Collections.ToList().IndexOf(SelectedCollection);
                var nextCollectionIndex = selectedCollectionIndex + 1;
                if (nextCollectionIndex >= 0 && nextCollectionIndex < CollectionsService.Collections.Count())
                {
                    nextCollection = CollectionsService.Collections.ToList()[nextCollectionIndex];
                }
                else
                {
                    nextCollection = CollectionsService.Collections.First();
                }

                return nextCollection;
            }
        }

        public ICollectionItem SelectedCollectionItem
        {
            get { return _selectedCollectionItem; }
            // Same pattern as SelectedCollection: the old item's Obtained subscription is removed,
            // and the value must be non-null.
            set
            {
                if (_selectedCollectionItem != null)
                {
                    _selectedCollectionItem.Obtained.Changed -= SelectedCollectionItemObtainedOnChanged;
                }

                _selectedCollectionItem = value;
                _selectedCollectionItem.Obtained.Changed += SelectedCollectionItemObtainedOnChanged;

                SelectedCollectionItemChanged.Invoke(_selectedCollectionItem);
            }
        }

        /// <summary>
        /// Wraps within the selected collection's items the same way as PreviousCollection, so a
        /// collection must already be selected.
        /// </summary>
        public ICollectionItem PreviousCollectionItem
        {
            get
            {
                ICollectionItem previousCollectionItem = null;

                var selectedCollectionItemIndex
                    = _selectedCollection.CollectionItems.ToList().IndexOf(_selectedCollectionItem);
                var nextCollectionItemIndex = selectedCollectionItemIndex - 1;
                if (nextCollectionItemIndex >= 0 &&
                    nextCollectionItemIndex < _selectedCollection.CollectionItems.Count())
                {
                    previousCollectionItem = _selectedCollection.CollectionItems.ToList()[nextCollectionItemIndex];
                }
                else
                {
                    previousCollectionItem = _selectedCollection.CollectionItems.Last();
                }

                return previousCollectionItem;
            }
        }

        public ICollectionItem NextCollectionItem
        {
            get
            {
                ICollectionItem nextCollectionItem = null;

                var selectedCollectionItemIndex
                    = _selectedCollection.CollectionItems.ToList().IndexOf(_selectedCollectionItem);
                var nextCollectionItemIndex = selectedCollectionItemIndex + 1;
                if (nextCollectionItemIndex >= 0 &&
                    nextCollectionItemIndex < _selectedCollection.CollectionItems.Count())
                {
                    nextCollectionItem = _selectedCollection.CollectionItems.ToList()[nextCollectionItemIndex];
                }
                else
                {
                    nextCollectionItem = _selectedCollection.CollectionItems.First();
                }

                return nextCollectionItem;
            }
        }

        public CollectionViewOptions ViewOptions { get; private set; }

        /// <summary>
        /// The getter runs twice, and each run re-enumerates the collections to find the index.
        /// </summary>
        public void SelectPreviousCollection()
        {
            if (PreviousCollection != null)
            {
                SelectedCollection = PreviousCollection;
            }
        }

        public void SelectNextCollection()
        {
            if (NextCollection != null)
            {
                SelectedCollection = NextCollection;
            }
        }

        public void SelectPreviousCollectionItem()
        {
            if (PreviousCollectionItem != null)
            {
                SelectedCollectionItem = PreviousCollectionItem;
            }
        }

        public void SelectNextCollectionItem()
        {
            if (NextCollectionItem != null)
            {
                SelectedCollectionItem = NextCollectionItem;
            }
        }

        public void CollectReward()
        {
            _selectedCollection.CollectReward();
        }

        public void ObtainSelectedItem()
        {
            // The selected item is cast to IObtainableCollectionItem, so an item that does not
            // implement it throws InvalidCastException.
            if (_selectedCollectionItem.Obtained.Value == false)
            {
                var resourceObtainer = ((IObtainableCollectionItem)_selectedCollectionItem).ObtainableItem.Obtainers.FirstOrDefault(x
                    => x.ObtainerType == ObtainerType.BuyForResources);
                if (resourceObtainer != null)
                {
                    // The BuyForResources obtainer gets this text key before Obtain runs, so it is
                    // in place for anything that obtainer shows during the purchase.
                    resourceObtainer.PressOneMoreTimeTextKey = "notice_recyclates_confirm";
                }

                _selectedCollectionItem.Obtain();
            }
            else
            {
                // An item that is already obtained only produces a neutral context message.
                _contextMessageManager.ShowNeutral("notice_item_already_obtained");
            }
        }

        public void ObtainFullCollectionForRecyclate()
        {
            // Charges the collection's price through the resource-currency purchase. The first
            // callback obtains the whole collection, and the second does nothing.
            _buyForGameCurrencyService.BuyForResoucesCurrency(SelectedCollection.Price.Value,
                () => { _selectedCollection.Obtain(); }, () => { });
        }

        public void SetViewOptions(CollectionViewOptions viewOptions)
        {
            ViewOptions = viewOptions;
            // Each call adds another subscription, and OnBeforeViewClosed removes one.
            _statsFlyInAnimationService.AnimationEnded += OnAnimationEnded;

            SelectedCollection = ViewOptions.Collection;
        }

        protected override void OnPostInject()
        {
        }

        /// <summary>
        /// Requires SelectedCollection, because the filter methods read its clothes and body parts.
        /// </summary>
        public void CreateCharacterPreview()
        {
            // Any earlier preview is destroyed, so repeated calls leave only the newest one.
            if (_previewCharacterViewGameObject != null)
            {
                GameObject.Destroy(_previewCharacterViewGameObject);
            }

            var bodyPartModels = _characterStateService.MyCharacterViewModel.Body.GetAll().ToList();
            FiltrateBodyPartsModels(bodyPartModels);

            var clothModels = _characterStateService.MyCharacterViewModel.Clothes.GetAll().ToList();
            FiltrateClothModels(clothModels);

            // These Select queries are lazy and are evaluated only when the factory enumerates
            // them.
            var clothStates = clothModels.Select(x
                => new GetCharacterStateResponse.CharacterLookPartState(x.Definition.Id, x.Pattern));
            var bodyPartsStates = bodyPartModels.Select(x
                => new GetCharacterStateResponse.CharacterLookPartState(x.Definition.Id, x.Pattern));

            // The player's map position is cut to integers by the casts. The negated character id
            // is passed as the last argument.
            var characterViewModel
                = _characterViewModelFactory.Create<DummyCharacterViewModel>(
                    new CharacterViewModelFactory.VisualizationData(clothStates,
                        bodyPartsStates,
                        new Vector2Int((int)_characterStateService.MyCharacterViewModel.GetPosition().x,
                            (int)_characterStateService.MyCharacterViewModel.GetPosition().y),
                        _characterStateService.MyCharacterViewModel.Gender),-_characterStateService.CharacterId);



            _previewCharacterViewGameObject = _characterViewFactory.CreateView(characterViewModel);
            characterViewModel.Direction = Map.Objects.Characters.Directions.CharacterDirection.S;

            // The position component is removed, and the preview is then placed at the local
            // position derived from the fixed point.
            GameObject.Destroy(_previewCharacterViewGameObject.GetComponent<MapObjectPositionComponent>());
            _previewCharacterViewGameObject.transform.localPosition = PreviewCharacterLocalPosition;
        }

        /// <summary>
        /// Swaps the collection's clothes into the player's outfit slot by slot. If the player
        /// wears a model in the same MetaSlot as a collection cloth, the first such model is
        /// removed. A new model with the collection's pattern is then added, even when the slot was
        /// empty.
        /// </summary>
        private void FiltrateClothModels(List<ClothModel> clothModels)
        {
            foreach (var clothPartView in SelectedCollection.Clothes)
            {
                var clothDefinition = _definitionService.GetCloth(clothPartView.item_id);
                if (clothDefinition == null)
                {
                    Debug.LogError(string.Format(
                        "[CollectionViewModel] Definition service don't contain definition for cloth with id: {0}",
                        clothPartView.item_id));
                    // A missing definition stops the loop here. Replacements made for earlier
                    // entries remain.
                    return;
                }

                var clothModel = clothModels.FirstOrDefault(x => x.Definition.MetaSlot == clothDefinition.MetaSlot);
                if (clothModel != null)
                {
                    clothModels.Remove(clothModel);
                }

                clothModels.Add(new ClothModel(new ClothBlueprint(clothDefinition), clothPartView.pattern_id));
            }
        }

        /// <summary>
        /// Same slot replacement as FiltrateClothModels, but BodyPartModel takes the definition
        /// directly, with no blueprint.
        /// </summary>
        private void FiltrateBodyPartsModels(List<BodyPartModel> bodyPartModels)
        {
            foreach (var collectionItemsClothPartView in SelectedCollection.BodyParts)
            {
                var bodyPartDefinition = _definitionService.GetBodyPart(collectionItemsClothPartView.item_id);
                if (bodyPartDefinition == null)
                {
                    Debug.LogError(string.Format(
                        "[CollectionViewModel] Definition service don't contain definition for bodyPart with id: {0}",
                        collectionItemsClothPartView.item_id));
                    return;
                }
                var bodyPartModel = bodyPartModels.FirstOrDefault(x => x.Definition.MetaSlot == bodyPartDefinition.MetaSlot);
                if (bodyPartModel != null)
                {
                    bodyPartModels.Remove(bodyPartModel);
                }

                bodyPartModels.Add(new BodyPartModel(bodyPartDefinition, collectionItemsClothPartView.pattern_id));
            }
        }
        
        protected override void OnBeforeViewClosed()
        {

            _statsFlyInAnimationService.AnimationEnded -= OnAnimationEnded;

            if (_previewCharacterViewGameObject != null)
            {
                GameObject.Destroy(_previewCharacterViewGameObject);
            }

        }

        /// <summary>
        /// These handlers only relay the collection's and the item's observed changes to the view
        /// model's own events.
        /// </summary>
        private void SelectedCollectionCollectionStateOnChanged(CollectionStatus collectionStatus)
        {
            SelectedCollectionCollectionStateChanged.Invoke(collectionStatus);
        }

        private void SelectedCollectionCollectedItemsCountOnChanged(int count)
        {
            SelectedCollectionCollectedItemsCountChanged.Invoke(count);
        }

        private void SelectedCollectionItemObtainedOnChanged(bool obtained)
        {
            SelectedCollectionItemObtainedChanged.Invoke(obtained);
        }

        private void OnAnimationEnded()
        {
            AnimationEnded.Invoke();
        }
    }
}
