/*
 * Builds and filters the data behind the collections list. The constructor groups the collections
 * into per-type lists of CollectionItemViewData, and CreateDataFromDictionary flattens a grouping
 * into scroller rows: a header per type followed by bundles of up to four items, plus a map from
 * type to header row. The completion filter works on clones, while the search and the sort read a
 * saved working state set by SaveState, so _collectionsDictionary keeps its original grouping and
 * order. SaveState has to run after a completion filter for the search and sort to see its result.
 */
namespace Ui.CollectionsList
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Services;
    using Services.CollectionsService;
    using Services.Localization;
    using Services.Resource;

    public class CollectionsListDataCreator
    {
        private readonly CollectionsService _collectionsService;
        private readonly ILocalizationService _localizationService;
        private readonly CategoriesService _categoriesService;

        /// <summary>
        /// Full grouping of the collections by CollectionType, filled once in the constructor; the
        /// public methods only read it through clones.
        /// </summary>
        private readonly Dictionary<string, List<CollectionItemViewData>> _collectionsDictionary =
            new Dictionary<string, List<CollectionItemViewData>>();

        /// <summary>
        /// Working state set by SaveState and read by the search and the sort; it starts empty, so
        /// both see no types until SaveState has run.
        /// </summary>
        private Dictionary<string, List<CollectionItemViewData>> _availableCollectionsDictionary =
            new Dictionary<string, List<CollectionItemViewData>>();

        public CollectionsListDataCreator(CollectionsService collectionsService, ResourcesService resourcesService, CategoriesService categoriesService,
            ILocalizationService localizationService, System.Action<Collection> OnClicked)
        {
            _collectionsService = collectionsService;
            _localizationService = localizationService;
            _categoriesService = categoriesService;

            foreach (var collection in collectionsService.Collections)
            {
                string collectionType = collection.CollectionDefinition.CollectionType;

                // The first collection of a type creates its list; later ones append, keeping the
                // order of collectionsService.Collections within each type.
                if (!_collectionsDictionary.ContainsKey(collectionType))
                {
                    _collectionsDictionary.Add(collectionType, new List<CollectionItemViewData>());
                }

                // Name, progress text and IsCompleted are taken from the collection's values at
                // this moment; for example 5 of 5 collected gives IsCompleted true and 4 of 5
                // false, and the completion filter relies on this value.
                var collectionItemViewData = new CollectionItemViewData(collection)
                {
                    ResourcesService = resourcesService,
                    Name = _localizationService.Translate(collection.CollectionDefinition.NameI18N),
                    ProgressText = string.Format("{0}/{1}", collection.ItemsCollected.Value, collection.ItemsCount),
                    ProgressBar = (float) collection.ItemsCollected.Value / collection.ItemsCount,
                    Completed = _localizationService.Translate("collections_clarification_obtained"),
                    IsCompleted = (collection.ItemsCount == collection.ItemsCollected.Value)
                };
                collectionItemViewData.Clicked += OnClicked;
                _collectionsDictionary[collectionType].Add(collectionItemViewData);
            }
        }

        public void CreateDataFromDictionary(out List<CollectionItemModel> DataModel,
            out Dictionary<string, int> HeadersIndexes)
        {
            CreateDataFromDictionary(_collectionsDictionary, out DataModel, out HeadersIndexes);
        }

        /// <summary>
        /// Works on a clone because the loop below drains each list with RemoveAt, leaving the
        /// caller's lists intact. Example: a type with 9 collections yields a header row and
        /// bundles of 4, 4 and 1, with HeadersIndexes mapping the type to the header's row; if a
        /// type with 3 is enumerated next, its header lands at row 4 and its one bundle at row 5. A
        /// type with an empty list still gets a header row and no bundles.
        /// </summary>
        public void CreateDataFromDictionary(Dictionary<string, List<CollectionItemViewData>> collectionsDictionary,
            out List<CollectionItemModel> DataModel, out Dictionary<string, int> HeadersIndexes)
        {
            var newCollectionDictionary = CloneCollectionsDictionary(collectionsDictionary);
            HeadersIndexes = new Dictionary<string, int>();
            DataModel = new List<CollectionItemModel>();
            
            foreach (var item in newCollectionDictionary)
            {
                var header = new CollectionItemModelHeader(_collectionsService, _categoriesService, _localizationService, item);
                DataModel.Add(header);
                HeadersIndexes.Add(item.Key, DataModel.Count - 1);
                while (item.Value.Count > 0)
                {
                    var model = new CollectionItemModelBundle {items = new List<CollectionItemViewData>()};

                    // Four items per bundle row; the last bundle of a type may hold fewer.
                    for (int i = 0; i < 4; i++)
                    {
                        if (item.Value.Count == 0)
                            break;
                        model.items.Add(item.Value[0]);
                        item.Value.RemoveAt(0);
                    }

                    DataModel.Add(model);
                }
            }
        }

        public Dictionary<string, List<CollectionItemViewData>> FilterCollectionDictionaryCompleted(bool completed)
        {
            return FilterCollectionDictionaryCompleted(_collectionsDictionary, completed);
        }

        /// <summary>
        /// Passing true keeps only completed items and false only uncompleted ones, because the
        /// predicate marks the opposite kind for removal.
        /// </summary>
        public Dictionary<string, List<CollectionItemViewData>> FilterCollectionDictionaryCompleted(
            Dictionary<string, List<CollectionItemViewData>> collectionsDictionary, bool completed)
        {
            var newCollectionDictionary = CloneCollectionsDictionary(collectionsDictionary);
            foreach (var item in newCollectionDictionary)
            {
                Predicate<CollectionItemViewData> isCompleted = x => completed ? !x.IsCompleted : x.IsCompleted;
                item.Value.RemoveAll(isCompleted);
            }

            return newCollectionDictionary;
        }

        public Dictionary<string, List<CollectionItemViewData>> FilterCollectionDictoDictionarySearch(
            string searchString)
        {
            return FilterCollectionDictoDictionarySearch(_availableCollectionsDictionary, searchString);
        }

        /// <summary>
        /// An empty search string returns an unfiltered clone; otherwise items whose Name does not
        /// contain the string are removed, and string.Contains compares case-sensitively.
        /// </summary>
        public Dictionary<string, List<CollectionItemViewData>> FilterCollectionDictoDictionarySearch(
            Dictionary<string, List<CollectionItemViewData>> collectionsDictionary, string searchString)
        {
            var newCollectionDictionary = CloneCollectionsDictionary(collectionsDictionary);
            if (searchString != string.Empty)
            {
                foreach (var item in newCollectionDictionary)
                {
                    
                    Predicate<CollectionItemViewData> containsName = x => !x.Name.Contains(searchString);
                    item.Value.RemoveAll(containsName);
                }
            }

            return newCollectionDictionary;
        }

        /// <summary>
        /// Stores a clone, so sorting the saved state in place later reorders only the cloned lists
        /// and never the caller's.
        /// </summary>
        public void SaveState(Dictionary<string, List<CollectionItemViewData>> collectionsDictionary)
        {
            _availableCollectionsDictionary = CloneCollectionsDictionary(collectionsDictionary);
        }

        public void SaveState()
        {
            SaveState(_collectionsDictionary);
        }

        /// <summary>
        /// Sorts the saved state's lists in place and returns that same dictionary, so the new
        /// order persists for later searches. With increase true the comparison keeps its sign and
        /// lists run from fewest collected items to most; false multiplies it by -1 for most to
        /// fewest.
        /// </summary>
        public Dictionary<string, List<CollectionItemViewData>> SortByCollectedItems(bool increase)
        {
            foreach (var item in _availableCollectionsDictionary)
            {
                item.Value.Sort(delegate(CollectionItemViewData element1, CollectionItemViewData element2)
                {
                    return (increase ? 1 : -1) * element1.Collection.ItemsCollected.Value.CompareTo(element2.Collection
                               .ItemsCollected.Value);
                });
            }

            return _availableCollectionsDictionary;
        }


        /// <summary>
        /// Copies the dictionary and each list; the CollectionItemViewData objects themselves are
        /// shared between the copies.
        /// </summary>
        private Dictionary<string, List<CollectionItemViewData>> CloneCollectionsDictionary(
            Dictionary<string, List<CollectionItemViewData>> collectionsDictionary)
        {
            var newCollectionDictionary = new Dictionary<string, List<CollectionItemViewData>>();
            foreach (var item in collectionsDictionary)
            {
                newCollectionDictionary.Add(item.Key, new List<CollectionItemViewData>(item.Value));
            }

            return newCollectionDictionary;
        }
    }
}
