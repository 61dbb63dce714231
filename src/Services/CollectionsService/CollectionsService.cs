/*
 * Owns every Collection by id, creates them on demand, counts how many reached Completed, and
 * indexes reward items back to the collection that grants them. Init must run first. It stores the
 * ids whose rewards were already collected and creates the counter. It then builds collections for
 * definitions matching the player's gender and indexes their rewards. Nested collections created
 * by CollectionItemsFactory go through GetOrCreateCollection and land in the same dictionary.
 */
namespace Services.CollectionsService
{
  using System.Collections.Generic;
  using System.Linq;
  using Services.Definitions;
  using Services.Inventory;
  using Services.StuffObtainigService;

  using ModestTree;

  using Utils;

  using Zenject;

  public class CollectionsService
  {
    private readonly CharacterStateService _characterStateService;
    private readonly DefinitionService _definitionService;
    private readonly Collection.Factory _collectionFactory;
    private readonly ItemInventoryService _itemInventoryService;

    /// <summary>
    /// Ids of collections whose reward was already collected. CreateCollection reads it, so no
    /// collection can be created before Init sets it.
    /// </summary>
    private List<string> _rewardCollected;

    private readonly Dictionary<string, Collection> _collections = new Dictionary<string, Collection>();
    private readonly Dictionary<IObtainableItem, Collection> _collectionReward = new Dictionary<IObtainableItem, Collection>();
    private readonly Dictionary<IObtainableItem, Collection> _collectionPart = new Dictionary<IObtainableItem, Collection>();

    public CollectionsService(CharacterStateService characterStateService, DefinitionService definitionService, Collection.Factory collectionFactory,
      ItemInventoryService itemInventoryService)
    {
      _itemInventoryService = itemInventoryService;
      _characterStateService = characterStateService;
      _definitionService = definitionService;
      _collectionFactory = collectionFactory;
    }

    /// <summary>
    /// Null until Init creates it; CollectionStateOnChanged increments it.
    /// </summary>
    public ObservedValue<int> CompletedCollectionsCount { get; private set; }

    public int CollectionsCount
    {
      get { return _collections.Count; }
    }

    public IEnumerable<Collection> Collections
    {
      get { return _collections.Values; }
    }

    public void Init(List<string> rewardCollected)
    {
      _rewardCollected = rewardCollected;

      CompletedCollectionsCount = new ObservedValue<int>(0);

      // Passing the definition avoids a second lookup in DefinitionService for collections created
      // here.
      _definitionService.GetCollectionDefinitions.Where(it => _characterStateService.MyCharacterViewModel.Gender.Compare(it.Gender))
          .ForEach(it => GetOrCreateCollection(it.Id, it));

      // Runs after all collections exist, including nested ones. If two collections reward the
      // same item, the one visited later overwrites the earlier entry.
      Collections.ForEach(
        collection =>
          collection.CollectionDefinition.CollectionReward.Items.ForEach(
            r => _collectionReward[_itemInventoryService.GetItem(r.ItemType, new KeyValuePair<string, string>(r.ItemDefId, r.Pattern))] = collection));
    }

    /// <summary>
    /// Returns the cached collection for this id. Otherwise it uses the given definition, or loads
    /// one from DefinitionService, creates the collection and stores it under the id.
    /// </summary>
    public Collection GetOrCreateCollection(string id, CollectionDefinition collectionDefinition = null)
    {
      Collection collection;
      if (!_collections.TryGetValue(id, out collection))
      {
        if (collectionDefinition == null)
        {
          collectionDefinition = _definitionService.GetCollection(id);
        }

        collection = CreateCollection(collectionDefinition);

        _collections.Add(id, collection);
      }

      return collection;
    }

    private Collection CreateCollection(CollectionDefinition collectionDefinition)
    {
      // The flag tells the collection whether its reward was already collected.
      var collection = _collectionFactory.Create(collectionDefinition, _rewardCollected.Contains(collectionDefinition.Id));

      collection.CollectionState.Changed += CollectionStateOnChanged;
      // Calling the handler once with the starting state counts collections that begin Completed;
      // the event counts later changes. Example: two collections starting Completed give a count
      // of 2.
      CollectionStateOnChanged(collection.CollectionState.Value);

      return collection;
    }

    private void CollectionStateOnChanged(CollectionStatus collectionStatus)
    {
      if (collectionStatus == CollectionStatus.Completed)
      {
        CompletedCollectionsCount.Value += 1;
      }
    }

    public Collection GetFirstCollectionContainingItem(IObtainableItem item)
    {
      Collection collection;
      _collectionPart.TryGetValue(item, out collection);
      return collection;
    }

    /// <summary>
    /// Reads the index built in Init; returns null when the item rewards no collection.
    /// </summary>
    public Collection GetFirstCollectionRewardedItem(IObtainableItem item)
    {
      Collection collection;
      _collectionReward.TryGetValue(item, out collection);
      return collection;
    }
  }
}
