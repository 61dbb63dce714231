/*
 * Positions and zooms an orthographic camera over an isometric map. When a location loads, the
 * map's iso corners are projected into a Unity-space rect. A trim rect is derived from it by
 * insetting half the view and widening it by screen padding. Setting TargetPosition projects the
 * iso point, clamps it to the trim rect when Trim is on, stores a rounded iso copy and moves the
 * camera. Zoom scales the orthographic size, which Update also recomputes when the reference
 * screen height changes.
 */
using Map.Obstacles;
using Services.Location;
using UnityEngine;
using Zenject;

namespace Isometric
{
    [RequireComponent(typeof(Camera))]
    public sealed class IsometricCameraComponent : MonoBehaviour
    {
        /// <summary>
        /// When true, sizes follow the real screen pixels; otherwise a fixed 1920x1080 reference is
        /// used.
        /// </summary>
        [SerializeField] private bool _isCameraZoomInPixels;
        private const float FULL_HD_SCREEN_PADDING_LEFT = 200f;
        private const float FULL_HD_SCREEN_PADDING_RIGHT = 200f;
        private const float FULL_HD_SCREEN_WIDTH = 1920f;
        private const float FULL_HD_SCREEN_HEIGHT = 1080f;
        [Inject] private ViewingOptions _viewingOptions;
        [Inject] private IsometricProjector _projector;
        [Inject] private LocationService _locationService;
        [Inject] private IObstacleMapModel _obstacleMapModel;
        private Camera _camera;

        /// <summary>
        /// Starts at 0, so the first Update always sets the orthographic size.
        /// </summary>
        private int _lastScreenHeight;

        private Rect _mapRect;

        private Rect _trimRect;
        private float _zoom;
        private Vector3 _targetPosition;

        [Inject]
        private void OnPostInject() {
            _zoom = 1;
            // Until this event fires, both rects are zero-sized, so a trimmed TargetPosition is
            // clamped to the origin.
            _locationService.LocationLoaded += LocationServiceOnLocationLoaded;
            Trim = true;
        }
        
        private void LocationServiceOnLocationLoaded() {
            UpdateMapRect();
            UpdateTrimRect();
        }

        /// <summary>
        /// Only one coordinate of each projected corner is used: x from the left and right corners,
        /// y from the top and bottom ones.
        /// </summary>
        private void UpdateMapRect() {
            var mapIsoLeftPosition = new Vector3(0, _obstacleMapModel.Height, 0);
            var mapIsoTopPosition = new Vector3(_obstacleMapModel.Width, _obstacleMapModel.Height, 0);
            var mapIsoRightPosition = new Vector3(_obstacleMapModel.Width, 0, 0);
            var mapIsoBottomPosition = Vector3.zero;

            var mapLeftPosition = _projector.IsoToUnity(mapIsoLeftPosition);
            var mapTopPosition = _projector.IsoToUnity(mapIsoTopPosition);
            var mapRigthPosition = _projector.IsoToUnity(mapIsoRightPosition);
            var mapBottomPosition = _projector.IsoToUnity(mapIsoBottomPosition);

            var xMin = mapLeftPosition.x;
            var xMax = mapRigthPosition.x;
            var yMin = mapTopPosition.y;
            var yMax = mapBottomPosition.y;

            _mapRect = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        /// <summary>
        /// Insets the map rect by half the view so the view edge stays on the map, lifts the top by
        /// the location's MaxHeight, and widens it sideways by padding. Example: screen width 960,
        /// pixelWidth 960 and half-width 5 give 96 px per unit. The scale factor is 0.5, so the
        /// padding is 100 px, or about 1.04 units per side.
        /// </summary>
        private void UpdateTrimRect() {
            var orthographicSizeY = Camera.orthographicSize;
            var orthographicSizeX = Camera.orthographicSize * Camera.aspect;

            var yMax = _mapRect.yMax - Camera.orthographicSize + _locationService.CurrentLocationMetaData.MaxHeight;
            var yMin = _mapRect.yMin + orthographicSizeY;
            var xMin = _mapRect.xMin + orthographicSizeX;
            var xMax = _mapRect.xMax - orthographicSizeX;
            var pixelsPerUnitX = Camera.pixelWidth / (orthographicSizeX * 2);
            var resolutionRelativeToFullHDX = Screen.width / FULL_HD_SCREEN_WIDTH;
            var paddingLeft = FULL_HD_SCREEN_PADDING_LEFT * resolutionRelativeToFullHDX;
            var paddingRight = FULL_HD_SCREEN_PADDING_RIGHT * resolutionRelativeToFullHDX;

            xMin -= paddingLeft / pixelsPerUnitX;
            xMax += paddingRight / pixelsPerUnitX;

            _trimRect = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        private void Update() {
            if (null == Camera)
                return;

            int currentScreenHeight;
            // In reference mode the height is the constant 1080, so the size is set once; in pixel
            // mode it is recomputed whenever the screen height changes.
            if (_isCameraZoomInPixels)
            {
                currentScreenHeight = Screen.height;
            }
            else
            {
                currentScreenHeight = (int)FULL_HD_SCREEN_HEIGHT;
            }
            if (_lastScreenHeight != currentScreenHeight) {
                _lastScreenHeight = currentScreenHeight;
                UpdateOrtographicSize();
            }
        }
        
        /// <summary>
        /// The Camera is looked up once and cached; RequireComponent guarantees one is present.
        /// </summary>
        public Camera Camera => _camera ??= GetComponent<Camera>();
        public event System.Action<IsometricCameraComponent> PositionChanged;
        public event System.Action<IsometricCameraComponent> ZoomChanged;
        public float FullWidth => _isCameraZoomInPixels ? Screen.width : FULL_HD_SCREEN_WIDTH;
        public float FullHeight => _isCameraZoomInPixels ? Screen.height : FULL_HD_SCREEN_HEIGHT;
        public bool Trim { get; set; }

        public Vector3 TargetPosition {
            get => _targetPosition;
            set {
                var screenPosition = _projector.IsoToUnity(value);

                if (Trim)
                    screenPosition = new Vector3 {
                        x = Mathf.Clamp(screenPosition.x, _trimRect.xMin, _trimRect.xMax),
                        y = Mathf.Clamp(screenPosition.y, _trimRect.yMin, _trimRect.yMax),
                        z = screenPosition.z
                    };

                // Converting the clamped screen point back to iso makes the stored target reflect
                // the clamping.
                var roundedPosition = (Vector3) _projector.ScreenToIsoVector(screenPosition);

                // Each axis is rounded to two decimals: 3.14159 becomes 314.159, is rounded to
                // 314, and becomes 3.14.
                _targetPosition = new Vector3 {
                    x = (int) System.Math.Round(roundedPosition.x * 100f) / 100f,
                    y = (int) System.Math.Round(roundedPosition.y * 100f) / 100f,
                    z = (int) System.Math.Round(roundedPosition.z * 100f) / 100f
                };

                // The camera is pulled back along -z by 20 + 20×Zoom, so at zoom 1 it sits 40
                // units back.
                Camera.transform.position = screenPosition + Vector3.back * (20f + 20f * Zoom);
                PositionChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// Each component setter goes through TargetPosition, so the value is clamped and rounded
        /// again.
        /// </summary>
        public float TargetIsoX {
            get => _targetPosition.x;
            set => TargetPosition = new Vector3(value, TargetPosition.y, TargetPosition.z);
        }

        public float TargetIsoY {
            get => _targetPosition.y;
            set => TargetPosition = new Vector3(TargetPosition.x, value, TargetPosition.z);
        }

        public float TargetIsoZ {
            get => _targetPosition.z;
            set => TargetPosition = new Vector3(TargetPosition.x, TargetPosition.y, value);
        }


        public float Zoom {
            get => _zoom;
            set {
                if (System.Math.Abs(value - _zoom) < float.Epsilon)
                    return;
                
                // A zoom whose view would reach or exceed the map height plus MaxHeight, or the
                // map width, is rejected outright and the old zoom kept. This check runs before
                // the min/max clamp.
                if (GetOrtographicSize(value) * 2 >= _mapRect.height + _locationService.CurrentLocationMetaData.MaxHeight ||
                    GetOrtographicSize(value) * 2 * Camera.aspect >= _mapRect.width)
                    return;
                
                if (value < _locationService.CurrentLocationMetaData.MinZoom)
                    _zoom = _locationService.CurrentLocationMetaData.MinZoom;
                else if (value > _locationService.CurrentLocationMetaData.MaxZoom)
                    _zoom = _locationService.CurrentLocationMetaData.MaxZoom;
                else
                    _zoom = (int) System.Math.Round(value * 100f) / 100f;
                
                // The size must be updated first because UpdateTrimRect reads orthographicSize.
                // Reassigning TargetPosition then re-clamps the point and resets the camera
                // distance.
                UpdateOrtographicSize();
                UpdateTrimRect();
                TargetPosition = TargetPosition;
                ZoomChanged?.Invoke(this);
            }
        }

        private void UpdateOrtographicSize() {
            Camera.orthographicSize = GetOrtographicSize(_zoom);
        }
        
        /// <summary>
        /// Half the screen height in world units, scaled by zoom: 1080 px at 100 px per unit and
        /// zoom 1 gives 5.4.
        /// </summary>
        private float GetOrtographicSize(float zoom) {
            return _lastScreenHeight / (float) _viewingOptions.PixelsPerUnit / 2f * zoom;
        }
        
        /// <summary>
        /// Draws the trim rect in cyan with Debug.DrawLine as a scene-view aid.
        /// </summary>
        private void OnDrawGizmos() {
            DrawRect(_trimRect, Color.cyan);
        }

        private void DrawRect(Rect rect, Color color) {
            var lbPoint = new Vector3(rect.xMin, rect.yMin);
            var ltPoint = new Vector3(rect.xMin, rect.yMax);
            var rtPoint = new Vector3(rect.xMax, rect.yMax);
            var rbPoint = new Vector3(rect.xMax, rect.yMin);

            Debug.DrawLine(lbPoint, ltPoint, color);
            Debug.DrawLine(ltPoint, rtPoint, color);
            Debug.DrawLine(rtPoint, rbPoint, color);
            Debug.DrawLine(rbPoint, lbPoint, color);
        }
    }
}
