/*
 * Reinitable selector of presets, rebuilt by the view on every gender change.
 */
using Ui.Utils.ASelector;
using Services.Network.Responses;

namespace Ui.LoadingUI_Welcome
{
    public class PresetSelector : AReinitableSelector<ProfileSelectorButton, GetPresetsDefinitionsResponse.Preset>
    {
    }
}
