/*
 * Abstract base for character interaction menus that turns interaction definitions into menu
 * buttons. It keeps only definitions whose relation type matches the subclass's RelationType and
 * whose action type matches the request. Subclasses supply RelationType and ActionGenerator, which
 * builds each button's enabled action. Dummy padding buttons are turned off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Ui.CharacterMenu.Strategy;
using Services.CharactersInteractions;
using Services.Definitions;
using Services.Location;
using Services.StuffObtainigService;
using UnityEngine;
using Ui.Mainscreen;
using Zenject;

namespace Ui.CharacterMenu
{
    public abstract class ACharacterMenuViewModel : AMenuViewModel
    {
        [Inject] private ContextMessageManager _contextMessageManager;

        [Inject] private DefinitionService _definitionService;

        [Inject] protected InteractionsInitiationService InteractionsInitiationService;

        [Inject] protected UiManager UiManager;
        
        [Inject] private LocationService _locationService;
        
        [Inject] private StuffObtainigService _stuffObtainigService;

        protected abstract RelationType RelationType { get; }
        protected abstract Func<InteractionDefinition, Action> ActionGenerator { get; }

        public override bool ShowDummyButtons => false;

        /// <summary>
        /// Reads whether the Office location is available from the location service's metadata.
        /// </summary>
        protected bool OfficeAvalible
        {
            get { return _locationService.GetLocationMetaData(_locationService.LocationsList.Office).Avaliable; }
        }

        protected List<MenuButtonViewModel> ButtonsDataGenerator(ActionType actionType)
        {
            Func<InteractionDefinition, MenuButtonViewModel> buttonGenerator =
                def =>
                {
                    // Active means the definition is in AvaliableInteractions.
                    // IsAvaliableHereAndNow is a separate second check that also returns a reason
                    // string.
                    var active = InteractionsInitiationService.AvaliableInteractions.Contains(def);
                    string unavaliableHeraAndNowReason;                    
                    bool avaliableHeraAndNow = InteractionsInitiationService.IsAvaliableHereAndNow(def, out unavaliableHeraAndNowReason);

                    Action disabledAction = null;                    
                    
                    // The disabled action depends on which check failed. An active but unavailable
                    // interaction shows its reason as a neutral message, while an inactive one is
                    // passed to StuffObtainigService.GetItem.
                    if (active)
                    {
                        disabledAction = () => {
                            _contextMessageManager.ShowNeutral(unavaliableHeraAndNowReason);
                        };
                    }
                    else
                    {
                        disabledAction = () => {
                            _stuffObtainigService.GetItem(def);
                        };
                    }

                    // The enabled flag is fixed when the button is built and is true only when
                    // both checks pass. ActionGenerator runs for every definition, disabled ones
                    // included.
                    return
                        new MenuButtonViewModel(
                            def.NameKey,
                            def.Icon,
                            ActionGenerator(def),
                            disabledAction,
                            new DummyStrategy<bool>(active && avaliableHeraAndNow));
                };

            // Keeps the order of InteractionDefinitions and returns an empty list when nothing
            // matches.
            return
                _definitionService.InteractionDefinitions.Where(i => i.RelationType == RelationType && i.ActionType == actionType)
                    .Select(j => buttonGenerator(j))
                    .ToList();
        }
    }
}
