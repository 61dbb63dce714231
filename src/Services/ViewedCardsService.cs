/*
 * Remembers which inventory items the player has viewed, as a set of item ids kept in memory and
 * stored as JSON in PlayerPrefs under "ViewedItem". The constructor loads the set. Add records
 * items and clears their novelty flag. Save writes the set only if Add has changed it since the
 * last save.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Services.Inventory;
using Services.Network;
using Ui.Customization;
using UnityEngine;

namespace Services
{
    public class ViewedCardsService
    {
        private const string prefsKey = "ViewedItem";

        private HashSet<ItemReceivedResponse.ItemId> _viewdSet;
        private bool _isDirty;

        public ViewedCardsService()
        {
            Init();
        }

        /// <summary>
        /// Items whose Obtained is 0 are skipped entirely and keep their novelty flag. The item
        /// must be an AItem, or the cast throws.
        /// </summary>
        public void Add(IItem item)
        {
            if (item.Obtained.Value == 0)
            {
                return;
            }

            var id = ((AItem) item).GetItemId();
            // The flag is cleared even for ids already in the set; only a new id marks the set
            // dirty.
            item.IsNovelty.Value = false;
            if (_viewdSet.Contains(id))
            {
                return;
            }

            _viewdSet.Add(id);
            _isDirty = true;
        }

        public void Save()
        {
            if (!_isDirty)
            {
                return;
            }

            PlayerPrefs.SetString(prefsKey, JsonConvert.SerializeObject(_viewdSet));
            PlayerPrefs.Save();
            _isDirty = false;
        }


        private void Init()
        {
            if (!PlayerPrefs.HasKey(prefsKey))
            {
                _viewdSet = new HashSet<ItemReceivedResponse.ItemId>();
                return;
            }

            var jsonSet = PlayerPrefs.GetString(prefsKey);
            _viewdSet = JsonConvert.DeserializeObject<HashSet<ItemReceivedResponse.ItemId>>(jsonSet);
        }

        /// <summary>
        /// Does not look at Obtained, so an unowned item that was never added reports true.
        /// </summary>
        public bool IsNovelty(IItem item)
        {
            return !_viewdSet.Contains(((AItem) item).GetItemId());
        }
    }
}
