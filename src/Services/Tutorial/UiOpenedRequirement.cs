/*
 * Satisfies the requirement by opening the UI named ui_id, with the UI manager call chosen by
 * ui_type.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Ui;
using Utils.Attributes;
using Zenject;

namespace Services.Tutorial
{
    [Tag("UI")]
    [Tag("OPEN")]
    [UsedImplicitly]
    public class UiOpenedRequirement : ARequirement
    {
        enum UiType
        {
            Customization,
            Window,
            Map
        }

        [JsonProperty("ui_id")] private string _uiId;
        /// <summary>
        /// An undefined number read here reaches the default branch and throws.
        /// </summary>
        [JsonProperty("ui_type")] private UiType _uiType;

        [Inject] private UiManager _uiManager;
        
        public override void Satisfy()
        {
            switch (_uiType)
            {
                // Customization is the only type that uses ShowCustomization.
                case UiType.Customization:
                    _uiManager.ShowCustomization(_uiId);
                    break;
                case UiType.Window:
                    _uiManager.ShowWindow(_uiId);
                    break;
                // Map opens through ShowWindow, the same call that Window uses.
                case UiType.Map:
                    _uiManager.ShowWindow(_uiId);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
