/*
 * Limits an items mod view to the listed items and later re-enables items. Both directions need an
 * IItemsModView and only log an error on any other view.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Ui.Base;
using UnityEngine;

namespace Services
{
    public class DisableItemsExceptModificator : AUiModificator
    {
        /// <summary>
        /// Ids of the items left enabled while this is applied.
        /// </summary>
        [JsonProperty("allowed_items")] private List<string> _allowedItems;
        
        public override void Apply(IModView modView)
        {
            var itemsModView = modView as IItemsModView;

            if (itemsModView == null)
            {
                Debug.LogError("Unable to apply modificator");
                return;
            }
            
            itemsModView.DisableItemsExcept(_allowedItems);
        }

        public override void Unapply(IModView modView)
        {
            var itemsModView = modView as IItemsModView;

            if (itemsModView == null)
            {
                Debug.LogError("Unable to apply modificator");
                return;
            }
            
            // Called without the allowed list, so undoing does not need anything kept from Apply.
            itemsModView.EnableItems();
        }
    }
}
