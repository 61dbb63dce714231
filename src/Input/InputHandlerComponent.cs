/*
 * Turns pointer input over the map into camera panning, zooming and movement targets for the
 * player's character. Its collider follows the camera's view and is resized on every camera
 * position or zoom change so it covers the visible area. Active touches are tracked by pointer id.
 * Their centroid drives panning and their mean distance from the centroid drives pinch zoom.
 * Separate lockers block all input or just the closing of the object menu on a click, and other
 * code such as the character clicker checks IsLocked.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.CameraMovement;
using Isometric;
using UnityEngine;
using UnityEngine.EventSystems;
using Services;
using Ui;
using Utils.Locker;
using Zenject;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;

namespace Input
{
	[RequireComponent(typeof(BoxCollider2D))]
	public sealed class InputHandlerComponent : MonoBehaviour,
		IPointerClickHandler, IScrollHandler,
		IDragHandler, IBeginDragHandler, IEndDragHandler,
		IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>
		/// Divides the pinch distance change in world units before it is taken off the zoom.
		/// </summary>
		private const float ZOOM_FACTOR = 4f;

		[SerializeField]
		private IsometricCameraComponent _camera;
		
		[Inject]
		private ViewingOptions _viewingOptions;
		
		[Inject]
		private IsometricProjector _isoProjector;
		
		[Inject]
		private CharacterStateService _characterStateService;
		
		[Inject]
		private UiManager _uiManager;

		[Inject]
		private CameraCharacterFoloverComponent _characterFollower;
		
		private readonly Locker _inputLocker = new Locker();
		private readonly Locker _objectMenuCloseLocker = new Locker();
		
		private BoxCollider2D _collider;

		public event Action InputEnded = delegate { };
		public event Action<Vector3> Clicked = delegate { };

		/// <summary>
		/// Current screen position of each pressed pointer, keyed by pointer id.
		/// </summary>
		private Dictionary<int, Vector2> _touches;
		private Vector2 _touchCenter;
		private float _touchDistance;
		private bool _dragging;

		[Inject]
		private void OnPostInject()
		{
			_touches = new Dictionary<int, Vector2>();
			_collider = GetComponent<BoxCollider2D>();

			// Subscribed here and removed in OnDestroy, so the collider tracks the camera for as
			// long as this component exists.
			_camera.PositionChanged += CameraOnPositionChanged;
			_camera.ZoomChanged += CameraOnZoomChanged;

			UpdateCollider();
		}

		private void CameraOnZoomChanged(IsometricCameraComponent isometricCameraComponent)
		{
			UpdateCollider();
		}

		private void CameraOnPositionChanged(IsometricCameraComponent isometricCameraComponent)
		{
			UpdateCollider();
		}
		
		public void OnScroll(PointerEventData eventData)
		{
			if(_inputLocker.IsLocked)
				return;

			// Scroll delta is turned into world units and multiplied by ten; with 100 pixels per
			// unit, a scroll of 1 adds 0.1 to Zoom.
			_camera.Zoom += PixelsToUnits(eventData.scrollDelta.y) * 10f;
		}
		
		public void AddInputLocker(Lock _lock)
		{
			_inputLocker.AddLock(_lock);
		}

		public void RemoveInputLocker(Lock _lock)
		{
			_inputLocker.RemoveLock(_lock);
		}

		public void AddObjectMenuCloseLocker(Lock _lock)
		{
			_objectMenuCloseLocker.AddLock(_lock);
		}

		public void RemoveObjectMenuCloseLocker(Lock _lock)
		{
			_objectMenuCloseLocker.RemoveLock(_lock);
		}

		public bool IsLocked => _inputLocker.IsLocked;

		public void OnPointerClick(PointerEventData eventData)
		{
			if(_inputLocker.IsLocked)
				return;

			if (_dragging)
				return;
			
			if(_touches.Count > 1)
				return;
			
			// While a map-object menu is open, a click only closes it; the object-menu close
			// locker makes the click go through to movement instead.
			if (_uiManager.IsMapObjectMenuOpened && !_objectMenuCloseLocker.IsLocked)
			{
				_uiManager.CloseMapObjectMenu();
				return;
			}
			
			var vector3 = eventData.pointerPressRaycast.module.eventCamera.ScreenToWorldPoint(eventData.position);
			Clicked(vector3);

			var isoVector = _isoProjector.ScreenToIsoVector(vector3);
			DrawMarkerAt(isoVector.x, isoVector.y, Color.red, 1f);
			
			if (null == _characterStateService.MyCharacterViewModel)
				return;
			
			// The iso coordinates are cast to int, which truncates toward zero, so 3.7 becomes 3
			// and -0.5 becomes 0.
			_characterStateService.MyCharacterViewModel.SetTargetPosition((int)isoVector.x, (int)isoVector.y);
		}

		public void OnDrag(PointerEventData eventData)
		{
			var camera = eventData.pointerPressRaycast.module.eventCamera;

			var isoVector1 = (Vector3)_isoProjector.ScreenToIsoVector(camera.ScreenToWorldPoint(eventData.position - eventData.delta));
			var isoVector2 = (Vector3)_isoProjector.ScreenToIsoVector(camera.ScreenToWorldPoint(eventData.position));
			
			// Debug markers for the previous and current pointer positions are drawn before the
			// lock check, so they appear even when input is locked.
			DrawMarkerAt(isoVector1.x, isoVector1.y, Color.blue);
			DrawMarkerAt(isoVector2.x, isoVector2.y, Color.cyan);
			
			if(_inputLocker.IsLocked)
				return;
			
			_touches[eventData.pointerId] = eventData.position;

			var center = GetTouchCenter();
			// The change in touch centroid since the last event is converted to units, then to iso
			// axes. It is scaled by Zoom and subtracted from the camera target, so panning stays
			// the same on screen at any zoom.
			var dx = PixelsToUnits(center.x - _touchCenter.x);
			var dy = PixelsToUnits(center.y - _touchCenter.y);

			_touchCenter = center;

			float x, y;
			_isoProjector.ScreenToIso(dx, dy, out x, out y);

			_camera.TargetIsoX -= x * _camera.Zoom;
			_camera.TargetIsoY -= y * _camera.Zoom;

			if (_touches.Count > 1)
			{
				// Touches at (0,0) and (100,0) give a distance of 50. Moving them to (-50,0) and
				// (150,0) gives 100, and with 100 pixels per unit Zoom falls by 0.5/4 = 0.125.
				var distance = GetTouchDistance();
				var deltaDistance = distance - _touchDistance;

				_camera.Zoom -= PixelsToUnits(deltaDistance) / ZOOM_FACTOR;
				_touchDistance = distance;
			}
		}

        public void OnPointerDown(PointerEventData eventData)
        {
	        if(_inputLocker.IsLocked)
				return;
			
            _touches[eventData.pointerId] = eventData.position;

            // Centre and distance are reset on every press, so adding a second finger does not
            // make the camera jump.
            _touchCenter = GetTouchCenter();
            _touchDistance = GetTouchDistance();
        }

        public void OnPointerUp(PointerEventData eventData)
        {       
	        if(_inputLocker.IsLocked)
				return;

            _touches.Remove(eventData.pointerId);
            
            // When the last touch lifts, the tracking state is cleared and InputEnded is raised.
            // Otherwise, centre and distance are recomputed for the remaining touches.
            if (_touches.Count == 0)
            {
                _touchCenter = new Vector2();
                _touchDistance = 0;
                
                InputEnded();
            }
            else
            {
	            _touchCenter = GetTouchCenter();
	            _touchDistance = GetTouchDistance();
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
	        if(_inputLocker.IsLocked)
				return;
			
            _dragging = true;
			_characterFollower.AutoFollow = false;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
	        // A drag that began before input was locked is still ended here, so AutoFollow is
	        // restored.
	        if(_inputLocker.IsLocked && !_dragging)
				return;
			
            _dragging = false;
            _characterFollower.AutoFollow = true;
        }

        /// <summary>
        /// Every caller has at least one touch stored before calling this or GetTouchDistance.
        /// </summary>
        private Vector2 GetTouchCenter()
		{
			var center = new Vector2();

			foreach (var kvp in _touches)
			{
				center += kvp.Value;
			}

			return center / _touches.Count;
		}

		private float GetTouchDistance()
		{
			var center = GetTouchCenter();
			var distance = 0f;

			foreach (var kvp in _touches)
			{
				distance += Vector2.Distance(center, kvp.Value);
			}

			return distance / _touches.Count;
		}

		private void UpdateCollider()
		{
			// The collider is centred on the camera's target and sized to the camera's full width
			// and height in units, times Zoom.
			_collider.offset = _isoProjector.IsoToUnity(_camera.TargetPosition);
			_collider.size = new Vector2
			{
				x = _camera.Zoom * PixelsToUnits(_camera.FullWidth),
				y = _camera.Zoom * PixelsToUnits(_camera.FullHeight)
			};
		}

		private float PixelsToUnits(float pixels)
		{
			return pixels / _viewingOptions.PixelsPerUnit;
		}

		private void DrawMarkerAt(float isoX, float isoY, Color color, float duration = 0f)
		{
			var p1 = _isoProjector.IsoToUnity(new Vector3(isoX - 0.25f, isoY, 0f));
			var p2 = _isoProjector.IsoToUnity(new Vector3(isoX + 0.25f, isoY, 0f));
			var p3 = _isoProjector.IsoToUnity(new Vector3(isoX, isoY - 0.25f, 0f));
			var p4 = _isoProjector.IsoToUnity(new Vector3(isoX, isoY + 0.25f, 0f));
			var p5 = _isoProjector.IsoToUnity(new Vector3(isoX, isoY, 0f));
			var p6 = _isoProjector.IsoToUnity(new Vector3(isoX, isoY, 0.5f));

			Debug.DrawLine(p1, p2, color, duration);
			Debug.DrawLine(p3, p4, color, duration);
			Debug.DrawLine(p5, p6, color, duration);
		}

		private void OnDestroy()
		{
			_camera.PositionChanged -= CameraOnPositionChanged;
			_camera.ZoomChanged -= CameraOnZoomChanged;
		}
	}
}
