/*
 * Completes when ButtonPressedSignal fires with the configured button id, as UiElementButton does
 * on a click. Destroy stops listening.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Utils.Attributes;
using Zenject;

namespace Services.Tutorial
{
    [Tag("Button")]
    [Tag("Press")]
    [UsedImplicitly]
    public class ButtonPressedExpectation : AExpectation
    {
        [JsonProperty("button_id")] private string _buttonId;

        [Inject] private ButtonPressedSignal _buttonPressedSignal;

        public override void Init()
        {
            _buttonPressedSignal.Listen(Listener);
        }

        private void Listener(string buttonId)
        {
            // Presses of other buttons are ignored, and the expectation keeps listening.
            if (buttonId == _buttonId)
            {
                Complete();
            }
        }

        public override void Destroy()
        {
            _buttonPressedSignal.Unlisten(Listener);
        }
    }
}
