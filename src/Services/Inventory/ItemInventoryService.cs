/*
 * Builds the player's customization items (clothes, body parts and interior objects) by pairing
 * every pattern of every definition with the owned quantity from the inventory response. It serves
 * them as sequences or by an (item id, pattern id) lookup. Init must run before any property or
 * GetItem call, since it fills the lists, the per-kind dictionaries and the type mapping that
 * GetItem reads. One shared MakeItems helper builds all three kinds, and only the factory passed
 * in differs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Map.Objects.Static;
using Map.Objects.Static.Definitions;
using Newtonsoft.Json;
using Services.Definitions;
using Services.Network.Responses;
using Services.StuffObtainigService;
using Skinning.BodyParts;
using Skinning.Clothes;
using UnityEngine;
using Zenject;

namespace Services.Inventory
{
    public class ItemInventoryService
    {
        #region Injections

        /// <summary>
        /// Zenject fills these fields after construction, so none of them can be used from the
        /// constructor.
        /// </summary>
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private DefinitionService _definitionService;

        [Inject] private ClothItem.Factory _clothesFactory;
        [Inject] private BodypartItem.Factory _bodypartsFactory;
        [Inject] private InteriorItem.Factory _interiorFactory;

        #endregion

        /// <summary>
        /// Keyed by (item id, color pattern id); MakeItems replaces each one wholesale through its
        /// ref parameter.
        /// </summary>
        private Dictionary<KeyValuePair<string, string>, Ui.Customization.IItem> _clothesDictionary;
        private Dictionary<KeyValuePair<string, string>, Ui.Customization.IItem> _bodyPartsDictionary;
        private Dictionary<KeyValuePair<string, string>, Ui.Customization.IItem> _objectsDictionary;

        private List<ClothItem> _clothes;
        private List<BodypartItem> _bodyParts;
        private List<InteriorItem> _interiorItems;

        private Dictionary<ItemType, Dictionary<KeyValuePair<string, string>, Ui.Customization.IItem>> _itemTypeMapping;

        public ItemInventoryService()
        {
        }

        /// <summary>
        /// Builds every item from the definitions and the owned tickets, then gives each interior
        /// item the home's usage counts.
        /// </summary>
        public void Init(GetCharacterInventoryResponse.InventoryData inventoryData, InteriorItem.LocationData locationData)
        {
            // Cast needs the factory to return the matching concrete type; any other AItem throws
            // InvalidCastException when ToList runs.
            _clothes = MakeItems(inventoryData.Clothes, _definitionService.ClothesDefinitions, ref _clothesDictionary, it => _clothesFactory.Create(it)).Cast<ClothItem>().ToList();
            _bodyParts = MakeItems(inventoryData.Bodyparts, _definitionService.BodyPartDefinitions, ref _bodyPartsDictionary, it => _bodypartsFactory.Create(it)).Cast<BodypartItem>().ToList();
            _interiorItems = MakeItems(inventoryData.Objects, _definitionService.Staticobjects, ref _objectsDictionary, it => _interiorFactory.Create(it)).Cast<InteriorItem>().ToList();
            // Location data is handed out only after every interior item exists.
            _interiorItems.ForEach(it => it.InitLocationData(locationData));

            // Built after the three MakeItems calls because those assign new dictionary objects,
            // so a mapping built earlier would still point at the old ones.
            _itemTypeMapping = new Dictionary<ItemType, Dictionary<KeyValuePair<string, string>, Ui.Customization.IItem>>
            {
                { ItemType.Subject, _clothesDictionary },
                { ItemType.Bodypart, _bodyPartsDictionary },
                { ItemType.Object, _objectsDictionary }
            };
        }

        public IEnumerable<Ui.Customization.IItem> Clothes
        {
            // Select returns a lazy sequence over the list rather than the list itself, so callers
            // cannot cast it back to a list and change it.
            get { return _clothes.Select(it => it); }
        }

        public IEnumerable<Ui.Customization.IItem> Bodyparts
        {
            get { return _bodyParts.Select(it => it); }
        }

        public IEnumerable<Ui.Customization.IItem> Objects
        {
            get { return _interiorItems.Select(it => it); }
        }


        /// <summary>
        /// Throws KeyNotFoundException for an unknown type or id, and also fails if Init has not
        /// run; the type and id are logged first, and then the same exception is rethrown.
        /// </summary>
        public Ui.Customization.IItem GetItem(ItemType itemType, KeyValuePair<string, string> itemId)
        {
            try
            {
                return _itemTypeMapping[itemType][itemId];
            }
            catch (Exception)
            {
                Debug.LogError(itemType.ToString("G") + " - " + itemId);
                throw;
            }
        }

        /// <summary>
        /// Creates one item per (definition, pattern) pair, including patterns the player does not
        /// own, which get quantity 0.
        /// </summary>
        private static IEnumerable<Ui.Customization.IItem> MakeItems(IEnumerable<ItemTicket> tickets, IEnumerable<AItemDefinition> definitions, ref Dictionary<KeyValuePair<string, string>, Ui.Customization.IItem> dictionary, Func<AItem.InitialData, AItem> factory)
        {
            var itemes = new List<AItem>();
            // Materialized once so the repeated FirstOrDefault lookups below do not enumerate a
            // lazy source again.
            var ticketsCollection = tickets as IList<ItemTicket> ?? tickets.ToList();
            foreach (var definition in definitions)
            {
                var samePatternItems = new List<AItem>();
                foreach (var pattern in definition.Patterns)
                {
                    var quantity = 0;
                    // Example: a definition with patterns red and blue, plus a ticket for that id
                    // that lists red with count 2, yields red with quantity 2 and blue with 0;
                    // with no ticket, both get 0.
                    var ticket = ticketsCollection.FirstOrDefault(it => it.Id == definition.Id);
                    if (ticket != null)
                    {
                        var patternTicket = ticket.Patterns.FirstOrDefault(it => it.Id == pattern.Id);
                        if (patternTicket != null)
                            quantity = patternTicket.Quantity;
                    }


                    samePatternItems.Add(factory(new AItem.InitialData(definition, pattern, quantity)));
                }
                // Each item receives all its siblings from the same definition, which is why this
                // runs only after all of them are created.
                samePatternItems.ForEach(it => it.PostInit(samePatternItems));
                itemes.AddRange(samePatternItems);

                // Rebuilt from all items so far after every definition, so the last rebuild covers
                // them all; a repeated (id, pattern) pair makes ToDictionary throw
                // ArgumentException. With no definitions, the loop never runs and the dictionary
                // keeps its earlier value.
                dictionary = itemes.Select(it => (Ui.Customization.IItem)it)
                    .ToDictionary(it => new KeyValuePair<string, string>(it.ItemId, it.ColorPattern.Id));
            }
            return itemes.Select(it => (Ui.Customization.IItem)it);
        }
    }

    /// <summary>
    /// One owned-item entry from the inventory JSON; Json.NET fills the private setters through the
    /// JsonProperty attributes.
    /// </summary>
    public class ItemTicket
    {
        [JsonProperty("item_id")]
        public string Id { get; private set; }

        [JsonProperty("patterns")] public ReadOnlyCollection<Pattern> Patterns;

        public class Pattern
        {
            [JsonProperty("patternId")]
            public string Id { get; private set; }

            [JsonProperty("count")]
            public int Quantity { get; private set; }
        }
    }
}
