/*
 * Base for inventory items: it holds a definition, a color pattern and an amount, and keeps
 * observed counts of how much is obtained and used. After injection, OnPostInject builds the item
 * id and subscribes to received-item events and to the main-scene destroy signal, which
 * unsubscribes both. PostInit must then be called with every item sharing this ItemId, this one
 * included. That call wires cross-item listeners and creates ObtainedPatternsCount, IsSameIdPutOn
 * and IsSameNovelty, which are null until then. Subclasses must assign Used in their constructors,
 * because PostInit subscribes to it.
 */
using System.Collections.Generic;
using System.Linq;


using Map.Objects.Static.Definitions;

using Network.Responses;

using Services.Network;
using Services.Network.Responses;
using Services.StuffObtainigService;

using Skinning.BodyParts;

using Ui.Customization;

using Utils;

using Zenject;

namespace Services.Inventory
{
    public abstract class AItem : IItem, IObtainableItem
    {
        private int _amount;
        private List<IObtainer> _obtainers;
        private ItemReceivedResponse.ItemId _itemId;

        [Inject] private readonly MultiplayerService _multiplayerService;
        [Inject] private readonly ViewedCardsService _viewedCardsService;
        [Inject] private readonly ObtainersFactory _obtainersFactory;
        [Inject] private MainSceneIsGoingToDestroySignal _mainSceneIsGoingToDestroySignal;

        /// <summary>
        /// Other items sharing this ItemId, excluding this one, filled by PostInit and read by the
        /// change handlers.
        /// </summary>
        private readonly List<AItem> _sameIdItems = new List<AItem>();

        protected AItem(InitialData initialData)
        {
            Definition = initialData.Definition;
            _amount = initialData.Amount;
            ColorPattern = initialData.ColorPattern;
            // Starts at the initial amount and only grows, through OnItemReceived.
            Obtained = new ObservedValue<int>(_amount);
        }

        //IItem
        public string ItemId => Definition.Id;
        public AItemDefinition Definition { get; private set; }
        public PatternDefinition ColorPattern { get; private set; }
        public string I18NKey => Definition.LocalizationKey;
        public string PreviewAssetBundlePath => Definition.PreviewBundleName;
        public string PrevievImage => $"preview_{ColorPattern.Id}.png";
        public int PatternsMax => Definition.Patterns.Count;

        //IObtainableItem
        public ObservedValue<int> Obtained { get; private set; }
        public ObservedValue<int> ObtainedPatternsCount { get; private set; }
        public ObservedValue<int> Used { get; protected set; }
        public ObservedValue<bool> IsNovelty { get; private set; }
        public ObservedValue<bool> IsSameNovelty { get; private set; }
        public ObservedValue<bool> IsSameIdPutOn { get; private set; }
        public ObservedValue<int> UsedOfThisType { get; protected set; }
        public IEnumerable<IItem> AllItemsWithThisId { get; private set; }
        public int Price => Definition.Price;
        public abstract ItemType ItemType { get; }
        public abstract int Limit { get; }
        /// <summary>
        /// The obtainer list is built on first access and cached afterwards.
        /// </summary>
        public IEnumerable<IObtainer> Obtainers => _obtainers ?? (_obtainers = _obtainersFactory.GetItemObtainers(this).ToList());

        /// <summary>
        /// True when any inventory item in the bundle matches this item's type, definition id and
        /// pattern.
        /// </summary>
        public bool ObtainedFromBundle(BundleOpeningResponse bundleOpeningResponse)
        {
            return bundleOpeningResponse.Items.Any(it => it.IsInventoryItem &&
                                                         _itemId.Equals(new ItemReceivedResponse.ItemId(it.InventoryItemType, it.Id, it.Pattern)));
        }

        public string Subcategory => Definition.SubCategory;
        //IObtainableItem end

        public virtual string NotObtainableReason => null;

        [Inject]
        private void OnPostInject()
        {
            // The item id combines type, definition id and pattern, and is also the key for
            // received-item events.
            _itemId = new ItemReceivedResponse.ItemId(ItemType, ItemId, ColorPattern.Id);
            Subscribe();
        }

        private void Subscribe()
        {
            _mainSceneIsGoingToDestroySignal.Listen(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.ItemReceivedEventMapper.Subscribe(_itemId, OnItemReceived);
        }

        private void Unsubscribe()
        {
            _mainSceneIsGoingToDestroySignal.Unlisten(MainSceneIsGoingToDestroySignalListener);
            _multiplayerService.ItemReceivedEventMapper.Unsubscribe(_itemId, OnItemReceived);
        }

        private void MainSceneIsGoingToDestroySignalListener()
        {
            Unsubscribe();
        }

        private void OnItemReceived(ItemReceivedResponse itemReceivedData)
        {
            Obtained.Value += itemReceivedData.ItemReceivedData.Amount;
        }

        public void PostInit(IEnumerable<AItem> sameIdItems)
        {
            var novelistsCount = 0;
            var anySameWasUsed = false;
            var anySameIsNovelty = false;
            var sameIdItemsList = sameIdItems.ToList();
            AllItemsWithThisId = sameIdItemsList.Select(it => (IItem)it).ToList();
            foreach (var item in sameIdItemsList)
            {
                if (item != this)
                {
                    _sameIdItems.Add(item);
                }

                // Every item, this one included, gets this item's handlers, so a change in any
                // sibling recomputes this item's aggregate values.
                item.Used.Changed += IsPutOnOnChanged;
                item.Obtained.Changed += ObtainedOnChanged;

                // A sibling may not have run its own PostInit yet, so IsNovelty is created here
                // for the handler to attach to; that sibling's later PostInit then sets its value
                // instead of replacing it.
                if (item.IsNovelty == null)
                {
                    item.IsNovelty = new ObservedValue<bool>();
                }
                item.IsNovelty.Changed += IsNoveltyChanged;

                // Created only inside the loop, so an empty sameIdItems leaves it null and the
                // assignment after the loop throws.
                IsSameNovelty = new ObservedValue<bool>(true);

                // Counts obtained patterns, this item included. Example: three patterns of which
                // two have Obtained > 0 give ObtainedPatternsCount 2.
                if (item.Obtained.Value > 0)
                {
                    novelistsCount++;
                    if (item.Obtained.Value > 0 && _viewedCardsService.IsNovelty(item)) anySameIsNovelty = true;
                }

                if (item.Used.Value > 0)
                {
                    anySameWasUsed = true;
                }
            }

            ObtainedPatternsCount = new ObservedValue<int>(novelistsCount);
            IsSameIdPutOn = new ObservedValue<bool>(anySameWasUsed);
            if (IsNovelty == null) IsNovelty = new ObservedValue<bool>(Obtained.Value > 0 && _viewedCardsService.IsNovelty(this));
            else IsNovelty.Value = Obtained.Value > 0 && _viewedCardsService.IsNovelty(this);
            IsSameNovelty.Value = anySameIsNovelty;
        }

        private void IsNoveltyChanged(bool isNovelty)
        {
            // Recomputed from siblings only, so this item's own novelty does not count here.
            IsSameNovelty.Value = _sameIdItems.Any(it => it.Obtained.Value > 0 && it.IsNovelty.Value);
        }

        private void IsPutOnOnChanged(int value)
        {
            // value is the Used of whichever item changed. The flag is true if that item is used
            // or any sibling is used.
            IsSameIdPutOn.Value = value > 0 || _sameIdItems.Any(it => it.Used.Value > 0);
        }

        private void ObtainedOnChanged(int value)
        {
            // Recounts obtained patterns among siblings plus this item. Example: sibling A
            // obtained, B just received, this item obtained gives 3. A drop to zero or below
            // throws, because an obtained item may not be taken from the player.
            if (value > 0) ObtainedPatternsCount.Value = _sameIdItems.Count(it => it.Obtained.Value > 0) + (Obtained.Value > 0 ? 1 : 0);
            else throw new System.SystemException("Нельзя забрать у игрока айтем");
        }

        public ItemReceivedResponse.ItemId GetItemId()
        {
            return _itemId;
        }

        /// <summary>
        /// Bundles the constructor arguments so factories can pass them as one parameter.
        /// </summary>
        public class InitialData
        {
            public InitialData(AItemDefinition definition, PatternDefinition colorPattern, int amount)
            {
                Definition = definition;
                Amount = amount;
                ColorPattern = colorPattern;
            }

            public AItemDefinition Definition { get; private set; }
            public int Amount { get; private set; }
            public PatternDefinition ColorPattern { get; private set; }
        }
    }
}
