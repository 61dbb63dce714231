/*
 * Keeps at most one body part per meta slot, keyed by the part's Definition.MetaSlot, and reports
 * each change through three delegates. Apply and Remove both go through RemoveFrom. When Apply
 * replaces a slot, the old part's ItemRemoved fires before the new part's ItemApplied. ReplaceAll
 * drops everything, applies a whole new set and then raises AllItemsReplaced once. The two event
 * mappers sit on the applied and removed delegate fields and turn a part into a pair of its
 * definition id and pattern.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ModestTree;
using Skinning.BodyParts;
using UnityEngine;
using Utils;
using Debug = UnityEngine.Debug;

namespace Map.Objects.Characters
{
    public class BodyPartsViewModel
    {
        /// <summary>
        /// Maps a slot name to the part worn there. Only Apply and ReplaceAll add entries, so each
        /// slot holds a single part.
        /// </summary>
        private readonly Dictionary<string, BodyPartModel> _items = new Dictionary<string, BodyPartModel>();

        /// <summary>
        /// Starting each delegate as an empty lambda lets the methods below invoke it directly,
        /// with no null check, even when nothing has subscribed.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Action<BodyPartModel> _itemApplied = a => { };
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Action<BodyPartModel> _itemRemoved = a => { };
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Action _allItemsReplaced = () => { };

        public BodyPartsViewModel()
        {
            // The mappers receive the backing fields by ref. Each converts a part into a key/value
            // pair whose key is the definition id and whose value is the pattern.
            ItemAppliedEventMapper = new EventMapper<BodyPartModel, KeyValuePair<string, string>>(ref _itemApplied,
                x => new KeyValuePair<string, string>(x.Definition.Id, x.Pattern));
            
            ItemRemovedEventMapper = new EventMapper<BodyPartModel, KeyValuePair<string, string>>(ref _itemRemoved,
                x => new KeyValuePair<string, string>(x.Definition.Id, x.Pattern));
        }

        public EventMapper<BodyPartModel, KeyValuePair<string, string>> ItemAppliedEventMapper;
        public EventMapper<BodyPartModel, KeyValuePair<string, string>> ItemRemovedEventMapper;

        public event Action<BodyPartModel> ItemApplied
        {
            add { _itemApplied += value; }
            remove { _itemApplied -= value; }
        }

        public event Action<BodyPartModel> ItemRemoved
        {
            add { _itemRemoved += value; }
            remove { _itemRemoved -= value; }
        }

        public event Action AllItemsReplaced
        {
            add { _allItemsReplaced += value; }
            remove { _allItemsReplaced -= value; }
        }

        public void Apply(BodyPartModel item)
        {
            // An occupied slot is always emptied first, even when the very same instance is
            // already in it. So re-applying a worn part raises ItemRemoved and then ItemApplied
            // for it. The two checks below only add warnings.
            var slot = item.Definition.MetaSlot;
            if (_items.ContainsKey(item.Definition.MetaSlot))
            {
                if (_items[slot] == item)
                {
                    Debug.LogWarning($"[BodyPartsViewModel] Apply: item '{item.Definition.Id}' is already worn");
                }

                if (_items[slot] != item && _items[slot].Definition == item.Definition)
                {
                    Debug.LogWarning(
                        $"[BodyPartsViewModel] Apply: a copy of item '{item.Definition.Id}' is already worn");
                }

                RemoveFrom(slot);
            }

            // Add cannot hit a duplicate key here because the slot was either empty or just
            // cleared by RemoveFrom.
            _items.Add(slot, item);
            _itemApplied(item);
        }

        /// <summary>
        /// Pass warn as false to clear a slot that may already be empty without logging a warning.
        /// </summary>
        public void RemoveFrom(string slot, bool warn = true)
        {
            if (!_items.ContainsKey(slot))
            {
                if (warn)
                {
                    Debug.LogWarning($"[BodyPartsViewModel] RemoveFrom: slot '{slot}' is empty");
                }

                return;
            }

            var item = _items[slot];
            _items.Remove(slot);
            // The event is raised after the entry is removed, so handlers already see the slot as
            // empty.
            _itemRemoved(item);
        }

        public void Remove(BodyPartModel item)
        {
            var slot = item.Definition.MetaSlot;

            if (!_items.ContainsKey(slot))
            {
                Debug.LogWarning(
                    $"[BodyPartsViewModel] Remove: item '{item.Definition.Id}' is not worn, slot '{slot}' is empty, doing nothing");
                return;
            }

            var curItem = _items[slot];

            // Matching is by definition, not by instance. A part from another definition in the
            // same slot is left alone, while a different instance of the same definition is
            // removed.
            if (curItem.Definition != item.Definition)
            {
                Debug.LogWarning(
                    $"[BodyPartsViewModel] Remove: item '{item.Definition.Id}' is not worn, slot '{slot}' contains '{curItem.Definition.Id}', doing nothing");
                return;
            }

            if (curItem != item)
            {
                Debug.LogWarning(
                    $"[BodyPartsViewModel] Remove: a copy of '{item.Definition.Id}' is worn in slot '{slot}', unwearing");
            }

            RemoveFrom(item.Definition.MetaSlot);
        }

        public void ReplaceAll(IEnumerable<BodyPartModel> items)
        {
            // ItemRemoved fires for each current part while the dictionary still holds them, and
            // only then is it cleared. RemoveFrom is bypassed, so nothing is logged.
            _items.ForEach(it => _itemRemoved(it.Value));
            _items.Clear();

            foreach (var part in items)
            {
                // This uses indexer assignment, not Add. If two input parts share a slot, the
                // later one stays, yet ItemApplied has fired for both.
                _items[part.Definition.MetaSlot] = part;
                _itemApplied(part);
            }

            _allItemsReplaced();
        }

        /// <summary>
        /// Returns the dictionary's live value collection, so it reflects later changes. Changing
        /// the dictionary while a caller enumerates it throws.
        /// </summary>
        public IEnumerable<BodyPartModel> GetAll()
        {
            return _items.Values;
        }
    }
}
