/*
 * Completes when the UI manager reports an opened interface whose id equals ui_id. Other openings
 * are ignored, and Destroy unhooks the handler so a finished step stops listening.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Ui;
using Utils.Attributes;
using Zenject;

namespace Services.Tutorial
{
    [Tag("UI")]
    [Tag("Open")]
    [UsedImplicitly]
    public class UiOpenedExpectation : AExpectation
    {
        [JsonProperty("ui_id")] private string _uiId;

        [Inject] private UiManager _uiManager;

        public override void Init()
        {
            _uiManager.InterfaceOpened += UiManagerOnInterfaceOpened;
        }

        private void UiManagerOnInterfaceOpened(string id)
        {
            if (id == _uiId)
            {
                Complete();
            }
        }

        public override void Destroy()
        {
            _uiManager.InterfaceOpened -= UiManagerOnInterfaceOpened;
        }
    }
}
