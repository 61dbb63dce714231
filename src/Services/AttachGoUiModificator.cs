/*
 * Attaches a game object to a UI element, found by id on any mod view, and keeps the returned
 * object so Unapply can detach it.
 */
using Newtonsoft.Json;
using Ui.Base;
using UnityEngine;
using Utils.Attributes;

namespace Services
{
    [Tag("UI")]
    public class AttachGoUiModificator : AUiModificator
    {
        [JsonProperty("attachment_id")] private string _attachmentId;
        [JsonProperty("offset")] private Vector3 _offset;
        [JsonProperty("rotation")] private Vector3 _rotation;
        [JsonProperty("element_id")] private string _elementId;
        /// <summary>
        /// Defaults to (0.5, 0.5) when the JSON has no anchor.
        /// </summary>
        [JsonProperty("anchor")] private Vector2 _anchor = new Vector2(0.5f, 0.5f);

        private GameObject _attachment;
        
        public override void Apply(IModView modView)
        {
            _attachment = modView.Attach(_elementId, _attachmentId, _offset, _rotation, _anchor);
        }

        public override void Unapply(IModView modView)
        {
            // Detaches only the object stored by the latest Apply.
            modView.Unattach(_attachment);
        }
    }
}
