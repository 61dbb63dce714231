/*
 * Shows the menu for another player's character, firing the opened and closed signals with that
 * character. The buttons come from OthersCharacterMenuViewModel.
 */
using Map.Objects.Characters;
using Services;
using Ui.ActionMenu;
using Ui.Base;
using Zenject;

namespace Ui.CharacterMenu
{
    [ViewDefinition("Ui/Interactions/OthersCharacterMenuView", "interactions_othercharacter")]
    public class OthersCharacterMenuView : AMenuView<OthersCharacterMenuViewModel>
    {
        [Inject] private CharacterMenuOpenedSignal _characterMenuOpenedSignal;
        [Inject] private CharacterMenuClosedSignal _characterMenuClosedSignal;

        protected override void OnViewModelReady()
        {
            base.OnViewModelReady();
            // The cast requires ActionMenuViewOptions whose target is a PlayerCharacterViewModel.
            _characterMenuOpenedSignal.Fire((PlayerCharacterViewModel)((ActionMenuViewOptions)ViewOptions).MapObjectViewModel);
        }

        protected override void OnBeforeClose()
        {
            base.OnBeforeClose();
            _characterMenuClosedSignal.Fire((PlayerCharacterViewModel)((ActionMenuViewOptions)ViewOptions).MapObjectViewModel);
        }
    }
}
