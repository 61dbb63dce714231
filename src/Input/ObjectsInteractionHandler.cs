/*
 * Controls editing of static map objects in the player's current location. HandleObject records a
 * target and, when a tool is given, runs it from a tool table built after injection. Editing is
 * refused with neutral notices while another player is present or an event is tied to this
 * character's location, and calls are ignored entirely while the locker is held. The move tool
 * stops the character, hands non-virtual objects to the relocation service, starts relocation and
 * opens a movement menu placed from the object's footprint. InteractionComleted clears the target,
 * which must happen before another move can start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Isometric;
using Map;
using Map.Objects.Static;
using Services;
using Services.Events;
using Services.Network.Responses;
using UnityEngine;
using Ui;
using Ui.ActionMenu;
using Ui.ActionMenu.ObjectMovementMenu;
using Ui.Mainscreen;
using Utils.Locker;
using Zenject;

namespace Input
{
    public class ObjectsInteractionHandler
    {
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private UiManager             _uiManager;
        [Inject] private ObjectsRelocationService _objectsRelocationService;
        [Inject] private IsometricProjector _projector;
        [Inject] private MapModel _mapModel;
        [Inject] private EventManager _eventManager;
        [Inject] private ContextMessageManager _contextMessageManager;
        /// <summary>
        /// Filled in OnPostInject; Move is the only entry.
        /// </summary>
        private Dictionary<ObjectToolsEnum, Action> _tools;

        public enum ObjectToolsEnum
        {
            None = 0,
            Move = 1
        }

        /// <summary>
        /// While this is locked, HandleObject returns without doing anything.
        /// </summary>
        private Locker _locker = new Locker();
        public Locker Locker => _locker;

        /// <summary>
        /// Set by HandleObject and cleared only by InteractionComleted.
        /// </summary>
        private StaticObjectModel _target;

        /// <summary>
        /// HandleObject rechecks both conditions separately to choose which notices to show.
        /// </summary>
        public bool IsLocationEditingEvalable
        {
            get
            {
                if (IsSomeoneExceptMeStayInMyHomeLocation)
                {
                    return false;
                }

                if (IsEventExistInMyHomeLocation)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsSomeoneExceptMeStayInMyHomeLocation
        {
            get
            {
                // The count includes this player, so one player gives 0 and false, and two give 1
                // and true.
                if (_mapModel.CountOfPlayersInCurrentLocation - 1 > 0)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsEventExistInMyHomeLocation
        {
            get
            {
                if (_eventManager.Events == null)
                {
                    return false;
                }
                
                // An event blocks editing when its loc_id equals this character's id.
                if (_eventManager.Events.Any(x => x.loc_id == _characterStateService.CharacterId))
                {
                    return true;
                }

                return false;
            }
        }
        
        /// <summary>
        /// Zenject calls [Inject] methods after it has injected the fields.
        /// </summary>
        [Inject]
        private void OnPostInject()
        {
            _tools = new Dictionary<ObjectToolsEnum, Action> {{ObjectToolsEnum.Move, MoveObjectTool}};
        }

        public void HandleObject(StaticObjectModel staticObjectModel,
            ObjectToolsEnum tool = ObjectToolsEnum.None)
        {
            if (_locker.IsLocked)
            {
                return;
            }

            // A second Move is ignored while a target is still held; calls without Move may
            // replace the target.
            if (_target != null && tool == ObjectToolsEnum.Move)
            {
                return;
            }

            if (!IsLocationEditingEvalable)
            {
                // Both notices show when both conditions hold.
                if (IsSomeoneExceptMeStayInMyHomeLocation)
                {
                    _contextMessageManager.ShowNeutral("notice_guest_in_house");
                }

                if (IsEventExistInMyHomeLocation)
                {
                    _contextMessageManager.ShowNeutral("notice_event_in_house");
                }
                return;
            }

            // Stored even when no tool is given, so a later StartTool call can act on it.
            _target = staticObjectModel;

            if (tool != ObjectToolsEnum.None)
            {
                StartTool(tool);
            }
        }

        public void StartTool(ObjectToolsEnum tool)
        {
            // Move is the only entry in the table, so any other value, including None, throws
            // KeyNotFoundException.
            _tools[tool]();
        }

        public void InteractionComleted()
        {
            _target = null;
        }

        private void MoveObjectTool()
        {
            if (_target == null)
            {
                throw new NullReferenceException("No object is handled now.");
            }

            if (_characterStateService.MyCharacterViewModel != null)
            {
                _characterStateService.MyCharacterViewModel.StopWalking();
            }

            // Virtual objects skip the relocation service and only get StartRelocation.
            if (!_target.Virtual)
            {
                _objectsRelocationService.HandleObject(_target);
            }

            _target.StartRelocation();
            
            var menuOptions = new ActionMenuViewOptions(_target, CalculateMenuOffset());
            _uiManager.ShowStaticObjectMenu<ObjectMovementMenuView>(_target.Id, menuOptions);
        }

        private Vector3 CalculateMenuOffset()
        {
            // Rotated objects swap width and height. For example, an unrotated object of width 2
            // and height 4 gives (2,4,0); halving it and adding 1 to z gives (1,2,1), which is
            // then projected to scene space.
            var target =  _target.Rotation != StaticObjectRotation.Rotated ? new Vector3(_target.Definition.Width, _target.Definition.Height) : new Vector3(_target.Definition.Height, _target.Definition.Width);
            var isoMenuOffset = target / 2f + new Vector3(0.0f, 0.0f, 1.0f);
            var   sceneOffset = _projector.IsoToUnity(isoMenuOffset);
            
            // Scales x and y by a fixed factor and leaves z unchanged.
            var convertedOffset = Vector3.Scale(sceneOffset, new Vector3(66.66667f, 66.66667f, 1f));
            return convertedOffset;
        }
    }
}
