/*
 * Builds the header text for one collection type, where the type is the bundle's key. The
 * localized subcategory name is used as a format string and filled with the completed count and
 * the total count for that type. The text is computed once in the constructor and again whenever
 * the service's completed-collections count changes. The handler ignores the count it receives and
 * recounts from the collection list.
 */
namespace Ui.CollectionsList
{
    using System.Collections.Generic;
    using System.Linq;
    using Services;
    using Services.CollectionsService;
    using Services.Localization;
    using global::Utils;

    public class CollectionItemModelHeader : CollectionItemModel
    {
        public ObservedValue<string> Header = new ObservedValue<string>();

        private readonly CollectionsService _collectionsService;
        private readonly CategoriesService _categoriesService;
        private readonly ILocalizationService _localizationService;
        private readonly KeyValuePair<string, List<CollectionItemViewData>> _collectionBundle;

        public CollectionItemModelHeader(CollectionsService collectionsService,
                                         CategoriesService categoriesService,
                                         ILocalizationService localizationService,
                                         KeyValuePair<string, List<CollectionItemViewData>> collectionBundle)
        {
            _collectionsService = collectionsService;
            _categoriesService = categoriesService;
            _localizationService = localizationService;
            _collectionBundle = collectionBundle;

            _collectionsService.CompletedCollectionsCount.Changed += CompletedCollectionsCountOnChanged;
            // Called once directly so Header has a value before any change arrives.
            CompletedCollectionsCountOnChanged(_collectionsService.CompletedCollectionsCount.Value);
        }

        private void CompletedCollectionsCountOnChanged(int count)
        {
            var i = _categoriesService.Collections.GetSubcategoryNameKey(_collectionBundle.Key);
            i = _localizationService.Translate(i);

            // A collection counts only if it is Completed and its definition's CollectionType
            // equals the bundle key.
            var collectionsCompleted = _collectionsService.Collections.Count(x
                => x.CollectionState.Value == CollectionStatus.Completed &&
                   x.CollectionDefinition.CollectionType == _collectionBundle.Key);
            var collectionsCount = _collectionsService.Collections.Count(x => x.CollectionDefinition.CollectionType == _collectionBundle.Key);
            
            // For example, if the translated text is "Hats {0}/{1}" and two of five collections of
            // this type are completed, Header becomes "Hats 2/5".
            i = string.Format(i, collectionsCompleted, collectionsCount);
            Header.Value = i;
        }
    }
}
