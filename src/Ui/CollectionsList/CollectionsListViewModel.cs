/*
 * Owns the list data for the collections panel. After injection it builds a
 * CollectionsListDataCreator and an unfiltered DataModel, and each CreateDataModel or sort method
 * replaces DataModel and HeadersIndexes with newly built objects. The three completion variants
 * also save their grouping as the state that the search and the sort read; the search and the sort
 * do not save.
 */
namespace Ui.CollectionsList
{
    using System;
    using System.Collections.Generic;
    using Base;
    using Collection;
    using Customization;
    using Services;
    using Services.CollectionsService;
    using Services.Localization;
    using Services.Resource;
    using Zenject;

    public class CollectionsListViewModel : AViewModel
    {
        [Inject] public CategoriesService CategoriesService;

        [Inject] public SubCategorySelectorButtonView.Factory SubCategoryButtonFactory;

        [Inject] public CollectionsService CollectionsService;

        [Inject] public ILocalizationService Localization;

        [Inject] public CollectionViewClosedSignal CollectionViewClosedSignal;
        [Inject] private ResourcesService _resourcesService;
        [Inject] private UiManager _uiManager;
        /// <summary>
        /// Set by the view; invoked before a clicked collection's window opens, so it must be
        /// assigned before any click.
        /// </summary>
        public Action CollectionListViewHided;
        public List<CollectionItemModel> DataModel;
        public Dictionary<string, int> HeadersIndexes;

        private CollectionsListDataCreator _collectionsListDataCreator;

        protected override void OnPostInject()
        {
            base.OnPostInject();

            _collectionsListDataCreator = new CollectionsListDataCreator(CollectionsService, _resourcesService, CategoriesService,
                Localization, CollectionItemViewDataOnClicked);
            // Builds data right away so DataModel exists before the view's Start passes it to the
            // scroller.
            CreateDataModelUnfiltered();
        }

        public void CreateDataModelUnfiltered()
        {
            _collectionsListDataCreator.CreateDataFromDictionary(out DataModel, out HeadersIndexes);
            _collectionsListDataCreator.SaveState();
        }

        public void CreateDataModelCompleted()
        {
            // true keeps only completed collections; the uncompleted variant passes false.
            var newDict = _collectionsListDataCreator.FilterCollectionDictionaryCompleted(true);

            _collectionsListDataCreator.CreateDataFromDictionary(newDict, out DataModel, out HeadersIndexes);
            _collectionsListDataCreator.SaveState(newDict);
        }

        public void CreateDataModelUncompleted()
        {
            var newDict = _collectionsListDataCreator.FilterCollectionDictionaryCompleted(false);
            
            _collectionsListDataCreator.CreateDataFromDictionary(newDict, out DataModel, out HeadersIndexes);
            _collectionsListDataCreator.SaveState(newDict);
        }

        public void CreateDataModelSearch(string searchString)
        {
            var newDict = _collectionsListDataCreator.FilterCollectionDictoDictionarySearch(searchString);
            _collectionsListDataCreator.CreateDataFromDictionary(newDict, out DataModel, out HeadersIndexes);
        }

        public void SortByCollectedItems(bool increase)
        {
            // The creator sorts its saved state in place, so this order also carries into the next
            // search.
            var newDict = _collectionsListDataCreator.SortByCollectedItems(increase);

            _collectionsListDataCreator.CreateDataFromDictionary(newDict, out DataModel, out HeadersIndexes);
        }

        /// <summary>
        /// Hides the list through the view's action, then opens the collection window for the
        /// clicked collection.
        /// </summary>
        private void CollectionItemViewDataOnClicked(Collection collection)
        {
            CollectionListViewHided();
            _uiManager.ShowWindow<CollectionView>(new CollectionViewOptions(collection));
        }
    }
}
