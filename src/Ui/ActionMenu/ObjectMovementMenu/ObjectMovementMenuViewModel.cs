/*
 * Drives the menu shown while a static object is being moved: apply, send to stock, rotate or
 * cancel. GetFirstLevelData reads the object from the ActionMenuViewOptions, subscribes to
 * placement, location-loading and end-of-handling events, and builds the buttons;
 * OnBeforeViewClosed removes those subscriptions. The _isClosingByCanceling flag is shared by the
 * handlers and decides whether closing the menu cancels the relocation. Handlers that finish or
 * undo the move themselves clear the flag before closing.
 */
using System.Collections.Generic;
using Assets.Scripts.Ui.CharacterMenu.Strategy;
using Input;
using Map.Obstacles;
using Map.Objects.Static;
using Services;
using Services.Location;
using Ui.Base;
using Ui.CharacterMenu;
using Ui.Mainscreen;
using UnityEngine;
using Utils;
using Zenject;

namespace Ui.ActionMenu.ObjectMovementMenu
{
    public class ObjectMovementMenuViewModel : AMenuViewModel
    {
        [Inject]
        private ObjectsObtainingService _objectsObtainingService;
        [Inject]
        private ObstacleRelocationManager _obstacleRelocationManager;
        [Inject]
        private BuyForGameCurrencyService _buyForGameCurrencyService;
        [Inject]
        private ContextMessageManager _contextMessageManager;
        [Inject]
        private LocationService _locationService;
        [Inject]
        private ObjectsInteractionHandler _objectsInteractionHandler;
        [Inject]
        private UiManager _uiManager;
        [Inject]
        private IStaticObjectOwnService _staticObjectOwnService;

        public override bool ShowDummyButtons => false;

        private StaticObjectModel _handlingStaticObjectModel;
        /// <summary>
        /// Starts true, so any close not preceded by a handler clearing it cancels the relocation
        /// in OnBeforeViewClosed.
        /// </summary>
        private bool _isClosingByCanceling = true;

        public ObservedValue<bool> CanBePlaced { get; private set; }
        public ObservedValue<bool> CanBeCanceled { get; private set; }


        protected override List<MenuButtonViewModel> GetFirstLevelData(IViewOptions viewOptions)
        {
            CanBePlaced = _obstacleRelocationManager.CanBePlaced;
            _obstacleRelocationManager.CanBePlaced.Changed += OnCanBePlacedChanged;

            // While an object is being located, cancel is always offered; otherwise the relocation
            // manager decides.
            CanBeCanceled = _objectsObtainingService.IsLocatingObject
                ? new ObservedValue<bool>(true)
                : _obstacleRelocationManager.RelocationCanBeCanceled;

            _locationService.LocationStartedLoading += OnLocationStartedLoading;
            _objectsObtainingService.EndedObjectHandling += OnEndedObjectHandling;
            // The options must be ActionMenuViewOptions whose model is a StaticObjectModel;
            // otherwise either cast throws.
            var actionMenuViewOptions = (ActionMenuViewOptions) viewOptions;
            // Must be set before the button list, since CanBeRotated reads it while the rotate
            // button is built.
            _handlingStaticObjectModel = (StaticObjectModel) actionMenuViewOptions.MapObjectViewModel;
            // The ok, rotate and cancel buttons are each gated by a value wrapped in a
            // DummyStrategy; the stock button has none.
            var buttonModels = new List<MenuButtonViewModel>
            {
                new MenuButtonViewModel("interactions_staticobjects_button_ok", "icon_apply",
                    OnApplyButtonClick, null,
                    new DummyStrategy<bool>(CanBePlaced),"interactions_staticobjects_locate"),
                new MenuButtonViewModel("interactions_staticobjects_button_to_stock", "icon_stock",
                    OnStoreButtonClick),
                new MenuButtonViewModel("interactions_staticobjects_button_rotate", "icon_rotate",
                    OnRotateButtonClick, null, new DummyStrategy<bool>(CanBeRotated), "interactions_staticobjects_rotate"),
                new MenuButtonViewModel("interactions_staticobjects_button_cancel", "icon_cancel",
                     OnCancelMovementButtonClick,null, new DummyStrategy<bool>(CanBeCanceled))
            };
            return buttonModels;
        }

        public bool CanBeRotated
        {
            get
            {
                // Rotation is offered only for a Flipable definition whose rotation is not Corner.
                return _handlingStaticObjectModel.Rotation != StaticObjectRotation.Corner && _handlingStaticObjectModel.Definition.Flipable;
            }
        }

        private void OnLocationStartedLoading()
        {
            // Cancelling here and clearing the flag keeps OnBeforeViewClosed from cancelling a
            // second time when the menu closes below.
            if (CanBeCanceled.Value)
            {
                _isClosingByCanceling = false;
                _handlingStaticObjectModel.CancelRelocation();
            }
            else
            {
                Debug.LogWarning("Feature is not implemented");
            }

            _uiManager.CloseMapObjectMenu();
        }

        private void OnCanBePlacedChanged(bool canBePlaced)
        {
            CanBePlaced.Value = canBePlaced;
        }

        private void OnApplyButtonClick()
        {
            // The flag is cleared only once the limit check passes, so a menu left open by it still
            // cancels the move when it closes another way.
            if (_staticObjectOwnService.IsPassCountLimitation(_handlingStaticObjectModel) == false)
            {
                _contextMessageManager.ShowNeutral("notice_interior_limit_reached");
                return;
            }
            _isClosingByCanceling = false;

            // A Virtual object is also removed from stock by its definition id once placed;
            // otherwise the relocation is only applied.
            if (_handlingStaticObjectModel.Virtual)
            {
                _handlingStaticObjectModel.ApplyRelocation();
                _objectsObtainingService.RemoveObjectFromStock(_handlingStaticObjectModel.Definition.Id);
                _uiManager.CloseMapObjectMenu();
            }
            else
            {
                _handlingStaticObjectModel.ApplyRelocation();
                _uiManager.CloseMapObjectMenu();
            }
        }

        private void OnStoreButtonClick()
        {
            _isClosingByCanceling = false;
            // A Virtual object just has its relocation undone; any other object is handed to
            // StoreObject.
            if (_handlingStaticObjectModel.Virtual)
            {
                _handlingStaticObjectModel.CancelRelocation();
                _uiManager.CloseMapObjectMenu();
            }
            else
            {
                _objectsObtainingService.StoreObject(_handlingStaticObjectModel);
                _uiManager.CloseMapObjectMenu();
            }
        }

        private void OnRotateButtonClick()
        {
            _handlingStaticObjectModel.Rotate();
        }

        private void OnCancelMovementButtonClick()
        {
            // Closing with the flag set makes OnBeforeViewClosed cancel the relocation.
            _isClosingByCanceling = true;
            _uiManager.CloseMapObjectMenu();
        }

        private void OnEndedObjectHandling()
        {
            // Closes without touching the flag, so the relocation is cancelled if the flag is
            // still set.
            _uiManager.CloseMapObjectMenu();
        }

        protected override void OnBeforeViewClosed()
        {
            if (_isClosingByCanceling)
            {
                _handlingStaticObjectModel.CancelRelocation();
            }

            // Removes the three handlers added in GetFirstLevelData, then reports the interaction
            // complete.
            _objectsObtainingService.EndedObjectHandling -= OnEndedObjectHandling;
            _locationService.LocationStartedLoading -= OnLocationStartedLoading;
            _obstacleRelocationManager.CanBePlaced.Changed -= OnCanBePlacedChanged;
            _objectsInteractionHandler.InteractionComleted();
        }
    }
}
