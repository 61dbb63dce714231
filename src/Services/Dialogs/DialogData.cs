/*
 * One dialog screen as read from JSON: its id, its icon and flip flag, its description text key
 * and the buttons that lead onward from it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Services.Dialogs
{
    public class DialogData
    {
        [JsonProperty("dialogId")]
        public string Id;
        
        [JsonProperty("icon")]
        public string Icon;
        
        [JsonProperty("icon_flip")]
        public bool IconFlip;
        
        [JsonProperty("description_i18n_key")]
        public string Description;
        
        [JsonProperty("action_buttons")]
        public List<DialogButtonData> Buttons;
    }
}
