/*
 * Describes one dialog button from JSON: its action kind, target, text key, order and color. It
 * raises PressedEvent whenever Pressed is called.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Services.Dialogs
{
    public class DialogButtonData
    {
        [JsonProperty("action_type")] [JsonConverter(typeof(StringEnumConverter))]
        public DialogTargetType TargetType;

        [JsonProperty("action_target")] public string Target;
        [JsonProperty("button_i18n_key")] public string Text;
        [JsonProperty("button_order")] public int ButtonOrder;
        [JsonProperty("button_color")] public ButtonColor Color;

        /// <summary>
        /// Starts with an empty handler, so Pressed can raise it without a null check even when
        /// nothing has subscribed.
        /// </summary>
        public event Action<DialogButtonData> PressedEvent = data => { };

        public void Pressed()
        {
            PressedEvent(this);
        }
    }
}
