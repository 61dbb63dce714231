/*
 * Moves the isometric camera on the same object while customization or chat windows are open. A
 * lock saves the camera's target position and zoom, then changes them; Unlock restores the saved
 * values and turns Trim back on. Chat correction shifts the target by a fixed offset. Each Enable
 * call adds the offset and each Disable call subtracts it, so the calls must be paired.
 */
using Isometric;
using Services;
using UnityEngine;
using Zenject;

namespace Ui.Utils
{
    [RequireComponent(typeof(Camera))]
    [RequireComponent(typeof(IsometricCameraComponent))]
    public class MapObjectFocusComponent : MonoBehaviour
    {
        /// <summary>
        /// Added to the player character's position when locking for character customization.
        /// </summary>
        private readonly Vector3 INTERACTION_WINDOW_SHOWING_CORRECTION = new Vector3(0, 0, 3.5f);
        /// <summary>
        /// Two EnableChatCorrection calls in a row shift the target by twice this offset.
        /// </summary>
        private readonly Vector3 CHAT_WINDOW_SHOWING_CORRECTION = new Vector3(0, 6, 3);

        private IsometricCameraComponent _isometricCameraComponent;
        private CharacterStateService _characterStateService;
        private ViewingOptions _viewingOptions;

        private Vector3 _positionBeforeLock;
        private float _zoomBeforeLock;
        private float _previousZoom;

        public Vector3 PreviousPosition;
        public bool IsLocked { get; private set; }

        [Inject]
        private void Initialize(
            CharacterStateService characterStateService,
            ViewingOptions viewingOptions)
        {
            _characterStateService = characterStateService;
            _viewingOptions = viewingOptions;
            _isometricCameraComponent = gameObject.GetComponent<IsometricCameraComponent>();
        }

        public void SetPositionBeforeLock(Vector3 pos)
        {
            _positionBeforeLock = pos;
        }
        
        public void LockForCharacterCustomization()
        {
            // A second lock only logs a warning and continues, so the saved position and zoom are
            // replaced by the current, already locked camera values.
            if (IsLocked)
            {
                Debug.LogWarning("[MapObjectFocusComponent] Already locked");
            }
            
            _positionBeforeLock = _isometricCameraComponent.TargetPosition;
            _zoomBeforeLock     = _isometricCameraComponent.Zoom;
            
            // Trim is turned off only by the character lock; Unlock sets it to true in both cases.
            _isometricCameraComponent.Trim           = false;
            _isometricCameraComponent.TargetPosition = _characterStateService.MyCharacterViewModel.GetPosition() + INTERACTION_WINDOW_SHOWING_CORRECTION;
            _isometricCameraComponent.Zoom           = _viewingOptions.MinZoom;

            IsLocked = true;
        }
        
        public void LockForInteriorCustomization()
        {
            if (IsLocked)
            {
                Debug.LogWarning("[MapObjectFocusComponent] Already locked");
            }
            
            _positionBeforeLock = _isometricCameraComponent.TargetPosition;
            _zoomBeforeLock     = _isometricCameraComponent.Zoom;       

            // Unlike the character lock, the target position and Trim stay as they are; only zoom
            // changes.
            _isometricCameraComponent.Zoom = _viewingOptions.MaxZoom;

            IsLocked = true;
        }

        public void Unlock()
        {
            if (!IsLocked)
            {
                Debug.LogWarning("[MapObjectFocusComponent] Already unlocked");
            }
            
            _isometricCameraComponent.Trim           = true;
            _isometricCameraComponent.TargetPosition = _positionBeforeLock;
            _isometricCameraComponent.Zoom           = _zoomBeforeLock;
            
            IsLocked = false;
        }

        public void EnableChatCorrection()
        {
            _isometricCameraComponent.TargetPosition += CHAT_WINDOW_SHOWING_CORRECTION;
        }
        
        public void DisableChatCorrection()
        {
            _isometricCameraComponent.TargetPosition -= CHAT_WINDOW_SHOWING_CORRECTION;
        }
    }
}
