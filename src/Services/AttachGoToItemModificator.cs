/*
 * Attaches a game object to an item of an items mod view and later removes it. Apply must run
 * before Unapply, since Unapply removes the object that Apply stored.
 */
using Newtonsoft.Json;
using UnityEngine;
using Utils.Attributes;

namespace Services
{
    [Tag("Item")]
    public class AttachGoToItemModificator : AUiModificator
    {
        [JsonProperty("attachment_id")] private string _attachmentId;
        [JsonProperty("offset")] private Vector3 _offset;
        [JsonProperty("rotation")] private Vector3 _rotation;
        /// <summary>
        /// Anchor used when the JSON has no anchor value.
        /// </summary>
        [JsonProperty("anchor")] private Vector2 _anchor = new Vector2(0.5f, 0.5f);
        [JsonProperty("item_id")] private string _itemId;

        /// <summary>
        /// Only the object from the latest Apply is kept, so Unapply removes that one.
        /// </summary>
        private GameObject _attachment;
        
        public override void Apply(Ui.Base.IModView modView)
        {
            // Item attachments need an IItemsModView; any other view only logs an error and is
            // left unchanged.
            var itemsModView = modView as Ui.Base.IItemsModView;

            if (itemsModView == null)
            {
                Debug.LogError("Unable to apply modificator");
                return;
            }
            
            _attachment = itemsModView.AttachToItem(_itemId, _attachmentId, _offset, _rotation, _anchor);
        }

        public override void Unapply(Ui.Base.IModView modView)
        {
            var itemsModView = modView as Ui.Base.IItemsModView;

            if (itemsModView == null)
            {
                Debug.LogError("Unable to apply modificator");
                return;
            }
            
            itemsModView.UnattachFromItem(_itemId, _attachment);
        }
    }
}
