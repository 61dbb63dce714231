/*
 * While the effect is active, hands one modificator, read by its own type from ui_modificator, to
 * the UI modification service for the given UI id. On destroy it asks the service to unapply the
 * same pair.
 */
using Newtonsoft.Json;
using Services.UiModificationService;
using Utils.Attributes;
using Utils.Serialization;
using Zenject;

namespace Services.Tutorial
{
    [Tag("UI")]
    [Tag("Modificator")]
    public class UiModificatorEffect : AEffect
    {
        [JsonProperty("ui_id")] private string _uiId;
        [JsonProperty("ui_modificator"), JsonConverter(typeof(PolymorphicObjectConverter<AUiModificator>))]
        private AUiModificator _uiModificator;

        [Inject] private UiModificationService.UiModificationService _uiModificationService;

        protected override void OnEffect()
        {
            _uiModificationService.ApplyModificator(_uiId, _uiModificator);
        }

        protected override void OnDestroy()
        {
            _uiModificationService.UnapplyModificator(_uiId, _uiModificator);
        }
    }
}
