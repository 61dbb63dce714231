/*
 * Dialog content read from JSON: icon name and flip flag, localization keys for the text and the
 * button, a position, and an extra image name.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Services.Tutorial
{
    public class TutorialDialogData
    {
        [JsonProperty("icon")] public string Icon;
        [JsonProperty("icon_flip")] public bool IconFlip;
        [JsonProperty("description_i18n_key")] public string Description;
        [JsonProperty("description_i18n_button_key")] public string ButtonDescription;
        [JsonProperty("position")] public Vector3 Position;
        [JsonProperty("additional_image_name")] public string AdditionalImageName;
    }
}
