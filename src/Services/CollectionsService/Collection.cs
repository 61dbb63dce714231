/*
 * Groups the items of one CollectionDefinition, tracks how many are obtained and the summed price
 * of the missing ones, and keeps a status of InProgress, Full or Completed. The constructor builds
 * each item through CollectionItemsFactory, subscribes only to items not yet obtained and derives
 * the starting counters. Later, the items' Obtained and Price events move those counters. Obtain
 * buys every missing leaf item in one network request, flattening nested collections, and
 * CollectionReward asks for the reward once the status is Full. Processing blocks a second request
 * while one is running.
 */
namespace Services.CollectionsService
{
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using Services.Network;
  using Services.Network.Responses;

  using UnityEngine;

  using Utils;
  using Utils.Network;
  using Zenject;

  /// <summary>
  /// Implementing ICollectionItem lets a collection itself be an item of another collection;
  /// CollectionItemsFactory resolves Collection-type entries through CollectionsService.
  /// </summary>
  public class Collection : ICollectionItem
  {
    private readonly INetworkService _networkService;
    private readonly Services.Network.MultiplayerService _multiplayerService;
    /// <summary>
    /// One entry per definition item, in definition order. The factory caches by equal item data,
    /// so a repeated entry adds the same instance twice and is counted twice.
    /// </summary>
    private readonly List<ICollectionItem> _items = new List<ICollectionItem>();

    public Collection(INetworkService networkService, Services.Network.MultiplayerService multiplayerService, CollectionItemsFactory collectionItemsFactory, CollectionDefinition collectionDefinition,
      MainSceneIsGoingToDestroySignal mainSceneIsGoingToDestroySignal, bool collected)
    {
      _networkService = networkService;
      _multiplayerService = multiplayerService;
      CollectionDefinition = collectionDefinition;
      _mainSceneIsGoingToDestroySignal = mainSceneIsGoingToDestroySignal;
      // BodyParts and Clothes list the id and pattern of the BodyPart and Subject entries whether
      // or not they are obtained.
      BodyParts =
        new ReadOnlyCollection<GetCharacterStateResponse.CharacterLookPartState>(
          CollectionDefinition.Items
            .Where(it => it.CollectionItemType == CollectionItemType.BodyPart)
            .Select(it => new GetCharacterStateResponse.CharacterLookPartState(it.Id, it.Pattern)).ToList());

      Clothes =
        new ReadOnlyCollection<GetCharacterStateResponse.CharacterLookPartState>(
          CollectionDefinition.Items.Where(it => it.CollectionItemType == CollectionItemType.Subject)
            .Select(it => new GetCharacterStateResponse.CharacterLookPartState(it.Id, it.Pattern)).ToList());

      // Completed means the reward was already collected. The loop below still overrides either
      // starting value with InProgress as soon as one item is missing.
      var collectionStatus = (collected ? CollectionStatus.Completed : CollectionStatus.Full);

      var obtained = 0;
      var price = 0;
      foreach (var itemData in CollectionDefinition.Items)
      {
        var item = collectionItemsFactory.Create(itemData);
        _items.Add(item);

        // Only missing items are subscribed, so later changes on items that were already obtained
        // are not tracked.
        if (!item.Obtained.Value)
        {
          item.Obtained.Changed += (_) => OnItemObtained(item);
          item.Price.Changed += (_) => OnItemPriceChanged();


          collectionStatus = CollectionStatus.InProgress;
          // Example: three items priced 10, 20 and 30, with the second one obtained, give price
          // 40, obtained 1 and status InProgress.
          price += item.Price.Value;
        }
        else
        {
          obtained++;
        }
      }

      CollectionState = new ObservedValue<CollectionStatus>(collectionStatus);
      ItemsCollected = new ObservedValue<int>(obtained);
      Price = new ObservedValue<int>(price);
      Processing = new ObservedValue<bool>(false);
      // With every item obtained and no reward collected the status is Full here, so
      // Obtained starts true.
      Obtained = new ObservedValue<bool>(CollectionState.Value == CollectionStatus.Full ||
                                         CollectionState.Value == CollectionStatus.Completed);
      NameI18N = CollectionDefinition.NameI18N;
      // Registers for scene destruction and multiplayer events; these stay attached until the
      // destroy signal arrives.
      Subscribe();
    }

    public ObservedValue<int> ItemsCollected { get; private set; }

    public int ItemsCount
    {
      get { return _items.Count; }
    }

    public CollectionDefinition CollectionDefinition { get; private set; }
    public ObservedValue<CollectionStatus> CollectionState { get; private set; }
    public ObservedValue<int> Price { get; private set; }
    public ReadOnlyCollection<GetCharacterStateResponse.CharacterLookPartState> BodyParts { get; private set; }
    public ReadOnlyCollection<GetCharacterStateResponse.CharacterLookPartState> Clothes { get; private set; }

    public IEnumerable<ICollectionItem> CollectionItems
    {
      get { return _items; }
    }

    public ObservedValue<bool> Processing { get; private set; }

    public Sprite SmallImage { get; private set; }

    public string ImageBundlePath
    {
      get { return string.Empty; }
    }

    public string PreviewImage
    {
      get
      {
        return CollectionDefinition.SmallImage;
      }
    }

    public string NameI18N { get; private set; }

    public ObservedValue<bool> Obtained { get; private set; }
    
    /// <summary>
    /// Recursively flattens missing items. A missing child that is a Collection contributes its own
    /// missing items. Any other child must implement IObtainableCollectionItem, or the cast throws
    /// InvalidCastException.
    /// </summary>
    private IEnumerable<Services.StuffObtainigService.IObtainableItem> UnobtainedItems
    {
      get
      {
        var list = new List<Services.StuffObtainigService.IObtainableItem>();
        foreach (var c in _items)
        {
          if (!c.Obtained.Value)
          {
            var collection = c as Collection;

            if (collection != null)
            {
              list.AddRange(collection.UnobtainedItems);
            }
            else
            {
              list.Add(((IObtainableCollectionItem)c).ObtainableItem);    
            }
          }
        }

        return list;
      }
    }

    /// <summary>
    /// Logs and returns while a request is running. This method updates no counters itself;
    /// ItemsCollected and Price move only when the items' Obtained values change.
    /// </summary>
    public void Obtain()
    {
      if (Processing.Value)
      {
        Debug.LogError("Processing");
        return;
      }

      Processing.Value = true;

      var loader = _networkService.BuyItemsForResources(UnobtainedItems);
      loader.Completed += OnObtainingItemsCompleted;
      loader.Failed += OnObtainingitemsFailed;
    }

    /// <summary>
    /// Clearing Processing lets Obtain or CollectReward run again.
    /// </summary>
    private void OnObtainingitemsFailed(UrlLoader<OkResponse> loader, string s)
    {
      Processing.Value = false;
      Debug.LogErrorFormat("Failed to obtain stuff {0}", s);
      loader.Completed -= OnRewardLoaderCompleted;
      loader.Failed -= OnRewardLoaderFailed;
      return;
    }

    /// <summary>
    /// Processing is cleared before the error check, so it resets both on success and on a
    /// server-side error.
    /// </summary>
    private void OnObtainingItemsCompleted(UrlLoader<OkResponse> loader)
    {
      Processing.Value = false;
      if (loader.Response.HasError)
      {
        Debug.LogErrorFormat("Failed to obtain stuff {0}", loader.Response.error);
        loader.Completed -= OnRewardLoaderCompleted;
        loader.Failed -= OnRewardLoaderFailed;
        return;
      }
    }

    /// <summary>
    /// Allowed only in state Full, where every item is obtained and the reward is not yet
    /// collected. Calls in any other state, or while a request is running, are logged and ignored.
    /// </summary>
    public void CollectReward()
    {
      if (Processing.Value)
      {
        Debug.LogError("Processing");
        return;
      }

      if (CollectionState.Value != CollectionStatus.Full)
      {
        Debug.LogError("Unexpected collection state.");
        return;
      }

      Processing.Value = true;

      var loader = _networkService.GetCollectionReward(CollectionDefinition.Id);
      loader.Completed += OnRewardLoaderCompleted;
      loader.Failed += OnRewardLoaderFailed;
    }

    private void OnRewardLoaderFailed(UrlLoader<OkResponse> loader, string s)
    {
      // The state stays Full, so the reward can be requested again.
      Processing.Value = false;
      Debug.LogErrorFormat("Failed to collect reward {0}", s);
      loader.Completed -= OnRewardLoaderCompleted;
      loader.Failed -= OnRewardLoaderFailed;
    }

    private void OnRewardLoaderCompleted(UrlLoader<OkResponse> loader)
    {
      // As with the obtaining request, Processing resets whether or not the response carries an
      // error.
      Processing.Value = false;
      if (loader.Response.HasError)
      {
        Debug.LogErrorFormat("Failed to collect reward {0}", loader.Response.error);
        loader.Completed -= OnRewardLoaderCompleted;
        loader.Failed -= OnRewardLoaderFailed;
        return;
      }

      // The Changed event from this assignment is what CollectionsService counts in
      // CompletedCollectionsCount; Obtained stays true, since Completed also counts as obtained.
      CollectionState.Value = CollectionStatus.Completed;
    }

    private void Subscribe()
    {
      _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
      _multiplayerService.CollectionCompleted += MultiplayerServiceOnCollectionCompleted;
    }

    private void Unsubscribe()
    {
      _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
      _multiplayerService.CollectionCompleted -= MultiplayerServiceOnCollectionCompleted;
    }

    /// <summary>
    /// Detaches both handlers when the main scene is about to be destroyed, so neither event source
    /// keeps calling into this collection.
    /// </summary>
    private void MainSceneIsGoingToDestroySignalListener()
    {
      Unsubscribe();
    }

    private readonly MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

    private void MultiplayerServiceOnCollectionCompleted(CollectionCompletedResponse collectionCompletedResponse)
    {
    }

    private void OnItemPriceChanged()
    {
      // Sums over the missing items only, matching the sum built in the constructor.
      Price.Value = _items.Where(it => !it.Obtained.Value).Sum(it => it.Price.Value);
    }

    /// <summary>
    /// Example: three items, two obtained, with the last one priced 30 and the price at 30. The
    /// count becomes 3, which equals ItemsCount, so the status becomes Full, the price becomes 0
    /// and Obtained becomes true.
    /// </summary>
    private void OnItemObtained(ICollectionItem item)
    {
      ItemsCollected.Value += 1;
      Price.Value -= item.Price.Value;

      if (ItemsCollected.Value == ItemsCount)
      {
        CollectionState.Value = CollectionStatus.Full;
      }

      Obtained.Value = CollectionState.Value == CollectionStatus.Full ||
                       CollectionState.Value == CollectionStatus.Completed;
    }

    /// <summary>
    /// Zenject placeholder factory taking the definition and the reward-collected flag; the
    /// container supplies the remaining constructor parameters.
    /// </summary>
    public class Factory : PlaceholderFactory<CollectionDefinition, bool, Collection>
    {
    }
  }
}
