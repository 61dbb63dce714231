/*
 * Adapts an inventory item of type body part, subject or object to a collection item. It looks the
 * item up by type, id and pattern, and takes the image, name and price from it. It mirrors the
 * inventory's obtained count into a boolean, and that flag drives the containing collections.
 * Obtaining goes through StuffObtainigService.
 */
namespace Services.CollectionsService
{
  using System.Collections.Generic;

  using Services.Inventory;
  using Services.StuffObtainigService;

  using Ui.Customization;

  using UnityEngine;

  using Utils;

  using Zenject;

  public class InventoryCollectionItem : IObtainableCollectionItem
  {
    /// <summary>
    /// Only these three types are accepted; any other type makes the constructor throw
    /// KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<CollectionItemType, ItemType> ItemTypeMapping = new Dictionary<CollectionItemType, ItemType>()
    {
      {CollectionItemType.Subject, ItemType.Subject},
      {CollectionItemType.Object, ItemType.Object},
      {CollectionItemType.BodyPart, ItemType.Bodypart},
    };

    private readonly StuffObtainigService _stuffObtainigService;
    private readonly IItem _inventoryItem;

    public InventoryCollectionItem(StuffObtainigService stuffObtainigService, CategoriesService categoriesService, 
      ItemInventoryService inventoryService, CollectionItemData collectionItemData)
    {
      _stuffObtainigService = stuffObtainigService;

      var itemType = ItemTypeMapping[collectionItemData.CollectionItemType];
      _inventoryItem = inventoryService.GetItem(itemType, new KeyValuePair<string, string>(collectionItemData.Id, collectionItemData.Pattern));
      // The small image belongs to the item's subcategory within its category, not to the item
      // itself.
      SmallImage = categoriesService.GetInventoryCategorization(itemType).GetSubcateroryImage(_inventoryItem.Subcategory);
      ImageBundlePath = _inventoryItem.PreviewAssetBundlePath;
      NameI18N = _inventoryItem.I18NKey;
      // Inventory keeps a count, and any count above zero means obtained: 0 gives false and 2
      // gives true. OnObtainedChanged keeps the same rule.
      Obtained = new ObservedValue<bool>(_inventoryItem.Obtained.Value > 0);
      _inventoryItem.Obtained.Changed += OnObtainedChanged;

      // Price is read once from the definition and never reassigned here, so this class never
      // raises Price.Changed.
      Price = new ObservedValue<int>(_inventoryItem.Definition.Price);
    }

    public Sprite SmallImage { get; private set; }
    public string ImageBundlePath { get; private set; }
    public string NameI18N { get; private set; }

    public ObservedValue<bool> Obtained { get; private set; }
    public ObservedValue<int> Price { get; private set; }

    public string PreviewImage
    {
      get { return _inventoryItem.PrevievImage; }
    }

    private void OnObtainedChanged(int i)
    {
      Obtained.Value = i > 0;
    }

    public void Obtain()
    {
      _stuffObtainigService.GetItem(_inventoryItem);
    }

    /// <summary>
    /// Collection.UnobtainedItems gathers this inventory item for the bulk purchase.
    /// </summary>
    public IObtainableItem ObtainableItem { get { return _inventoryItem; } }

    public class Factory : PlaceholderFactory<CollectionItemData, InventoryCollectionItem>
    {
    }
  }
}
