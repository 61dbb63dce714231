/*
 * Wardrobe panel that adds a put-on/take-off toggle to the shared customization view.
 */
using static Services.CategoriesService;
using Ui.Base;
using Ui.Utils;

namespace Ui.Customization.Wardrobe
{
    [ViewDefinition("Ui/Panels/Wardrobe", "wardrobe")]
    public class WardrobeView : ACustomizationView<WardrobeViewModel>
    {
        [UnityEngine.SerializeField]
        private UiTextLocalizerComponent _takeOnOffButtonText;

        private bool _putOn = true;

        public void SetUnset()
        {
            // The flag tracks only this view's clicks; starting true, the first click shows the
            // put-on key.
            _putOn = !_putOn;
            _takeOnOffButtonText.SetKey(!_putOn ? "wardrobe_button_put_on" : "wardrobe_button_take_off");
            ViewModel.SetUnset();
        }
    }
}
