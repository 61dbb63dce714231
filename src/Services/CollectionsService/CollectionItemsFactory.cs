/*
 * Turns collection item data into ICollectionItem instances, choosing a constructor by item type.
 * It caches each result per equal data value, so an item that appears in several collections is
 * one shared instance. Collection-type entries resolve through CollectionsService, which is how
 * collections nest.
 */
namespace Services.CollectionsService
{
  using System;
  using System.Collections.Generic;

  using Services.StuffObtainigService;

  using Utils;

  using Zenject;

  public class CollectionItemsFactory
  {
    private readonly Dictionary<CollectionItemData, ICollectionItem> _collectionItems; 
    private readonly Dictionary<CollectionItemType, Func<CollectionItemData, ICollectionItem>> _factorysMapping;

    public CollectionItemsFactory(CollectionsService collectionsService, InventoryCollectionItem.Factory inventoryCollectionItemFactory, InteractionCollectionItem.Factory interactionCollectionItemFactory)
    {
      _collectionItems = new Dictionary<CollectionItemData, ICollectionItem>();
      // Body parts, subjects and objects all become inventory items, and interactions become
      // interaction items. A type missing from this map makes Create throw KeyNotFoundException.
      _factorysMapping = new Dictionary<CollectionItemType, Func<CollectionItemData, ICollectionItem>>
      {
        {CollectionItemType.BodyPart, inventoryCollectionItemFactory.Create},
        {CollectionItemType.Subject, inventoryCollectionItemFactory.Create},
        {CollectionItemType.Object, inventoryCollectionItemFactory.Create},
        {CollectionItemType.Interaction, interactionCollectionItemFactory.Create},
        {CollectionItemType.Collection, (x) => collectionsService.GetOrCreateCollection(x.Id)},
      };
    }

    public ICollectionItem Create(Services.CollectionsService.CollectionItemData collectionItemData)
    {
      ICollectionItem collectionItem;
      // Separate data objects with the same id, pattern and type hit the same cache entry. They
      // therefore share one Obtained and one Price value, and every collection holding them reacts
      // to the same events.
      if (!_collectionItems.TryGetValue(collectionItemData, out collectionItem))
      {
        collectionItem = _factorysMapping[collectionItemData.CollectionItemType].Invoke(collectionItemData);
        _collectionItems.Add(collectionItemData, collectionItem);
      }

      return collectionItem;
    }
  }
}
