/*
 * Chooses and shows the character menu view that matches the runtime type of the clicked view
 * model. There is one for the player's own character, one for other players and one for NPCs. A
 * view model of any other type shows nothing. An external Locker can block menu creation entirely.
 */
using Map.Objects;
using Map.Objects.Characters;
using Services;
using Ui;
using Ui.ActionMenu;
using Ui.CharacterMenu;
using Utils.Locker;
using Zenject;

namespace Input
{
    public class CharacterMenuViewCreator
    {
        [Inject]
        private UiManager _uiManager;

        [Inject]
        private CharacterStateService _characterStateService;
        
        private Locker _locker = new Locker();

        /// <summary>
        /// Callers add locks here to make Create return without showing anything.
        /// </summary>
        public Locker Locker => _locker;

        public void Create(ActionMenuViewOptions actionMenuViewOptions)
        {
            if (_locker.IsLocked)
                return;

            var mapObjectModel = actionMenuViewOptions.MapObjectViewModel;
            if (mapObjectModel == null)
            {
                // A null view model is the one input that throws; a non-null model of an
                // unrecognised type falls through silently.
                throw new System.TypeLoadException("That was not CharacterViewModel.");
            }

            // The type checks are tried in order, and the first one that matches decides which
            // menu view is shown for this object's Id.
            if (mapObjectModel is MyPlayerCharacterViewModel)
            {
                _uiManager.ShowCharacterMenu<MyCharacterMenuView>(actionMenuViewOptions.MapObjectViewModel.Id, actionMenuViewOptions);
                return;
            }

            if (mapObjectModel is OthersPlayerCharacterViewModel)
            {
                _uiManager.ShowCharacterMenu<OthersCharacterMenuView>(actionMenuViewOptions.MapObjectViewModel.Id, actionMenuViewOptions);
                return;
            }
            
            if (mapObjectModel is NpcViewModel)
            {
                _uiManager.ShowCharacterMenu<NpcCharacterMenuView>(actionMenuViewOptions.MapObjectViewModel.Id, actionMenuViewOptions);
                return;
            }
        }
    }
}
