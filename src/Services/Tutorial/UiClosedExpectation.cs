/*
 * Completes when the UI manager reports a closed interface whose id equals ui_id. Other closings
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
    [Tag("Close")]
    [UsedImplicitly]
    public class UiClosedExpectation : AExpectation
    {
        [JsonProperty("ui_id")] private string _uiId;

        [Inject] private UiManager _uiManager;

        public override void Init()
        {
            _uiManager.InterfaceClosed += UiManagerOnInterfaceClosed;
        }

        private void UiManagerOnInterfaceClosed(string id)
        {
            if (id == _uiId)
            {
                Complete();
            }
        }

        public override void Destroy()
        {
            _uiManager.InterfaceClosed -= UiManagerOnInterfaceClosed;
        }
    }
}
