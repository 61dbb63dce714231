/*
 * Adapts one interaction definition to a collection item. The item counts as obtained when the
 * interaction is already available or when the initiation service reports it received. Obtaining
 * goes through StuffObtainigService, and the price is fixed from the definition at creation.
 */
namespace Services.CollectionsService
{
  using System.Linq;

  using Services.CharactersInteractions;
  using Services.Definitions;
  using Services.StuffObtainigService;

  using UnityEngine;

  using Utils;

  using Zenject;

  public class InteractionCollectionItem : IObtainableCollectionItem
  {
    private readonly InteractionDefinition _interactionDefinition;
    private readonly StuffObtainigService _stuffObtainigService;

    public InteractionCollectionItem(InteractionsInitiationService interactionsInitiationService,
      StuffObtainigService stuffObtainigService, DefinitionService definitionService,
      CollectionItemData collectionItemData)
    {
      _stuffObtainigService = stuffObtainigService;
      // The interaction definition is the one whose id the item data names.
      _interactionDefinition = definitionService.InteractionDefinitions.First(d => d.Id == collectionItemData.Id);

      NameI18N = _interactionDefinition.I18NKey;
      // Starts true when the interaction is already among the available ones.
      Obtained =
        new ObservedValue<bool>(interactionsInitiationService.AvaliableInteractions.Contains(_interactionDefinition));
      // OnReceived ignores its argument and sets Obtained, whose Changed event updates every
      // collection holding this item.
      interactionsInitiationService.InteractionReceivedEventMapper.Subscribe(
        _interactionDefinition.Id, OnReceived);

      Price = new ObservedValue<int>(_interactionDefinition.Price);
    }

    public Sprite SmallImage { get; private set; }

    public string ImageBundlePath { get; private set; }

    public string NameI18N { get; private set; }

    public ObservedValue<bool> Obtained { get; private set; }
    public ObservedValue<int> Price { get; private set; }

    /// <summary>
    /// Interactions have no preview image, so callers get null.
    /// </summary>
    public string PreviewImage
    {
      get { return null; }
    }

    private void OnReceived(string s)
    {
      Obtained.Value = true;
    }

    /// <summary>
    /// Does not set Obtained itself; that happens when the received event arrives.
    /// </summary>
    public void Obtain()
    {
      _stuffObtainigService.GetItem(_interactionDefinition);
    }

    /// <summary>
    /// The definition itself serves as the obtainable item that Collection.UnobtainedItems gathers
    /// for the bulk purchase.
    /// </summary>
    public IObtainableItem ObtainableItem
    {
      get { return _interactionDefinition; }
    }

    public class Factory : PlaceholderFactory<CollectionItemData, InteractionCollectionItem>
    {
    }
  }
}
