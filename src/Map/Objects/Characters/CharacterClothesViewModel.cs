/*
 * Holds the clothes a character wears, with at most one ClothModel per meta slot, and announces
 * each change through delegates. Apply first empties an occupied slot through RemoveFrom, so the
 * old item's removal is reported before the new item's application. Remove only unwears an item
 * whose definition matches what the slot holds. ReplaceAll reports the removal of everything,
 * fills the slots with the new set and then raises AllItemsReplaced once. The two event mappers,
 * built over the applied and removed delegate fields, turn a cloth into its definition id and
 * pattern.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ModestTree;
using Skinning.Clothes;
using UnityEngine;
using Utils;
using Debug = UnityEngine.Debug;

namespace Map.Objects.Characters
{
    public class CharacterClothesViewModel
    {
        /// <summary>
        /// Maps a slot name to the item worn there. Writes happen only in Apply and ReplaceAll.
        /// </summary>
        private readonly Dictionary<string, ClothModel> _items = new Dictionary<string, ClothModel>();

        /// <summary>
        /// The empty-lambda defaults let the methods invoke these delegates without a null check
        /// when there are no subscribers.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Action<ClothModel> _itemApplied = a => { };
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Action<ClothModel> _itemRemoved = a => { };
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Action _allItemsReplaced = () => { };

        public CharacterClothesViewModel()
        {
            // Each mapper gets the backing delegate field by ref, plus a projection from a cloth
            // to a pair of its definition id and its pattern.
            ItemAppliedEventMapper = new EventMapper<ClothModel, KeyValuePair<string, string>>(ref _itemApplied,
                x => new KeyValuePair<string, string>(x.Definition.Id, x.Pattern));

            ItemRemovedEventMapper = new EventMapper<ClothModel, KeyValuePair<string, string>>(ref _itemRemoved,
                x => new KeyValuePair<string, string>(x.Definition.Id, x.Pattern));
        }

        public EventMapper<ClothModel, KeyValuePair<string, string>> ItemAppliedEventMapper;
        public EventMapper<ClothModel, KeyValuePair<string, string>> ItemRemovedEventMapper;
        
        public event Action<ClothModel> ItemApplied
        {
            add { _itemApplied += value; }
            remove { _itemApplied -= value; }
        }

        public event Action<ClothModel> ItemRemoved
        {
            add { _itemRemoved += value; }
            remove { _itemRemoved -= value; }
        }

        public event Action AllItemsReplaced
        {
            add { _allItemsReplaced += value; }
            remove { _allItemsReplaced -= value; }
        }

        public void Apply(ClothModel item)
        {
            // Reapplying the instance already in the slot still unwears and rewears it, raising
            // both events. The warnings below do not change this flow.
            var slot = item.Definition.MetaSlot;
            
            if (_items.ContainsKey(item.Definition.MetaSlot))
            {
                if (_items[slot] == item)
                {
                    Debug.LogWarning($"[CharacterClothesViewModel] Apply: item '{item.Definition.Id}' is already worn");
                }

                if (_items[slot] != item && _items[slot].Definition == item.Definition)
                {
                    Debug.LogWarning(
                        $"[CharacterClothesViewModel] Apply: a copy of item '{item.Definition.Id}' is already worn");
                }

                RemoveFrom(slot);
            }

            // The slot is free at this point, so Add will not throw on a duplicate key.
            _items.Add(slot, item);
            _itemApplied(item);
        }

        /// <summary>
        /// Callers that expect the slot may be empty pass false to suppress the warning.
        /// </summary>
        public void RemoveFrom(string slot, bool warnSlotEmpty = true)
        {
            if (!_items.ContainsKey(slot))
            {
                if (warnSlotEmpty)
                {
                    Debug.LogWarning($"[CharacterClothesViewModel] RemoveFrom: slot '{slot}' is empty");
                }
                
                return;
            }
            
            var item = _items[slot];
            _items.Remove(slot);
            // Handlers are notified after the entry is gone.
            _itemRemoved(item);
        }

        public void Remove(ClothModel item)
        {
            var slot = item.Definition.MetaSlot;

            if (!_items.ContainsKey(slot))
            {
                Debug.LogWarning(
                    $"[CharacterClothesViewModel] Remove: item '{item.Definition.Id}' is not worn, slot '{slot}' is empty, doing nothing");
                return;
            }

            var curItem = _items[slot];

            // The check is by definition. Another definition occupying the slot means nothing is
            // removed, while a separate instance of the same definition is removed with a warning.
            if (curItem.Definition != item.Definition)
            {
                Debug.LogWarning(
                    $"[CharacterClothesViewModel] Remove: item '{item.Definition.Id}' is not worn, slot '{slot}' contains '{curItem.Definition.Id}', doing nothing");
                return;
            }

            if (curItem != item)
            {
                Debug.LogWarning(
                    $"[CharacterClothesViewModel] Remove: a copy of '{item.Definition.Id}' is worn in slot '{slot}', unwearing");
            }

            RemoveFrom(item.Definition.MetaSlot);
        }

        public void ReplaceAll(IEnumerable<ClothModel> items)
        {
            // Each currently worn item gets ItemRemoved before the dictionary is cleared, and no
            // per-slot warning is logged.
            _items.ForEach(it => _itemRemoved(it.Value));
            _items.Clear();

            foreach (var part in items)
            {
                // With the indexer, a later item for the same slot overwrites an earlier one, but
                // ItemApplied was already raised for the earlier one.
                _items[part.Definition.MetaSlot] = part;
                _itemApplied(part);
            }

            _allItemsReplaced();
        }

        public IEnumerable<ClothModel> GetAll()
        {
            // This is a live view of the dictionary's values, not a copy.
            return _items.Values;
        }
    }
}
