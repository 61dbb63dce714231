/*
 * Selector of CharacterGender values made of GenderSelectorButton items.
 */
using Ui.Utils.ASelector;
using Map.Objects.Characters;

namespace Ui.LoadingUI_Welcome
{
    public class GenderSelector : ASelector<GenderSelectorButton, CharacterGender>
    {
    }
}
