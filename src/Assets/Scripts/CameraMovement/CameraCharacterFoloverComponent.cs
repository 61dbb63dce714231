/*
 * Keeps the player's avatar inside a padded central region of the screen by shifting the isometric
 * camera's target position. After injection it listens to the map model's avatar add and remove
 * events. When the avatar whose Id matches the character service's CharacterId appears, it snaps
 * the camera target to it and subscribes to its position changes. On each change it projects the
 * avatar's box collider into screen pixels and measures how far it sticks out of the padded
 * region. That overshoot is converted from pixels to world units, then to an isometric vector, and
 * added to the camera target.
 */
using Isometric;
using Map;
using Map.Objects.Characters;
using Services;
using Zenject;

namespace Assets.Scripts.CameraMovement
{
#pragma warning disable CS0436

    using UnityEngine;

    [RequireComponent(typeof(IsometricCameraComponent))]
    class CameraCharacterFoloverComponent : MonoBehaviour
    {
        /// <summary>
        /// Padding from horizontal side on screen. Sum of paddings from both sides
        /// must be less than 1.
        /// </summary>
        private const float HORIZONTAL_PADDING_PERCENT = 0.20f;
        /// <summary>
        /// Padding from vertical side on screen. Sum of paddings from both sides
        /// must be less than 1.
        /// </summary>
        private const float VERTICAL_PADDING_PERCENT = 0.14f;

        [Inject] private IsometricProjector _isometricProjector;
        [Inject] private IsometricCameraComponent _isometricCameraComponent;
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private MapModel _mapModel;
        [Inject] private MapView _mapView;
        
        private Camera _camera;
        /// <summary>
        /// The followed avatar: null until OnAvatarAdded accepts the matching one, and null again
        /// after OnAvatarRemoved.
        /// </summary>
        private ACharacterViewModel _playerCharacterViewModel;
        /// <summary>
        /// Whether position changes move the camera. It becomes true only in
        /// PlayerCharacterPositionChanged, when AutoFollow is on and the avatar lies fully inside
        /// the padded area, and it is cleared when AutoFollow is set to false.
        /// </summary>
        private bool _follow;
        
        public bool AutoFollow
        {
            get { return this._autoFollow; }
            set 
            {
                _autoFollow = value;
                // Because _follow is cleared here, turning AutoFollow back on does not move the
                // camera until the avatar next lies wholly inside the padded area.
                if (!_autoFollow)
                    _follow = false;
            }
        }

        private bool _autoFollow;

        [Inject]
        public void OnPostInject()
        {
            // The Camera on the same GameObject provides the pixel size, orthographic size and
            // screen/world conversions used below.
            this._camera = this.GetComponent<Camera>();

            _mapModel.AvatarAdded += this.OnAvatarAdded;
            _mapModel.AvatarRemoved += this.OnAvatarRemoved;

            // Set through the property, but _follow stays false, so the first camera movement
            // waits for the in-area check.
            AutoFollow = true;
        }

        private void OnAvatarAdded(ACharacterViewModel playerCharacterViewModel)
        {
            // Only the avatar whose Id equals the service's CharacterId is followed; any other
            // avatar is ignored.
            if (playerCharacterViewModel.Id != _characterStateService.CharacterId) // sort of guard clause
            {
                return;
            }

            this._playerCharacterViewModel = playerCharacterViewModel;
            this._playerCharacterViewModel.PositionChanged += this.PlayerCharacterPositionChanged;

            // Snaps the target straight to the avatar; later moves are applied only as overshoot
            // deltas.
            this._isometricCameraComponent.TargetPosition = this._playerCharacterViewModel.GetPosition();
        }

        private void OnAvatarRemoved(ACharacterViewModel playerCharacterViewModel)
        {
            // A removal that arrives before any avatar was accepted is ignored.
            if (this._playerCharacterViewModel == null) // sort of guard clause
            {
                return;
            }
            
            if (playerCharacterViewModel.Id != _playerCharacterViewModel.Id) // sort of guard clause
            {
                return;
            }

            // Unsubscribes so the removed view model no longer drives the camera.
            this._playerCharacterViewModel.PositionChanged -= this.PlayerCharacterPositionChanged; 
            this._playerCharacterViewModel = null; 
        }

        private void PlayerCharacterPositionChanged()
        {
            var screenCharacterRect = CalcScreenCharacterRect();
            var screenAreaRect = CalcScreenAreaRect();

            // For an orthographic camera, orthographicSize is half the visible height in world
            // units, so this gives pixels per world unit; for example, 1080 px and size 5 give
            // 108.
            var pixelsPerUnit = _camera.pixelHeight / (_camera.orthographicSize * 2);

            // Each distance is how many pixels the character rect extends past that side of the
            // area, or 0 when it is inside on that side.
            float distanceToAreaBorderLeft = Mathf.Max(0, screenAreaRect.xMin - screenCharacterRect.xMin);
            float distanceToAreaBorderRight = Mathf.Max(0, screenCharacterRect.xMax - screenAreaRect.xMax);
            float distanceToAreaBorderUp = Mathf.Max(0.0f, screenCharacterRect.yMax - screenAreaRect.yMax);
            float distanceToAreaBorderDown = Mathf.Max(0.0f, screenAreaRect.yMin - screenCharacterRect.yMin);
            
            // For example, a character xMax of 850 against an area xMax of 800 gives dist (50, 0,
            // 0), and all other terms are 0.
            Vector3 dist = (distanceToAreaBorderLeft * Vector3.left
                            + distanceToAreaBorderRight * Vector3.right
                            + distanceToAreaBorderUp * Vector3.up
                            + distanceToAreaBorderDown * Vector3.down);

            // _follow latches to true only when the overshoot is zero, that is, when the avatar is
            // fully inside the area.
            if (!_follow
                && AutoFollow
                && dist.sqrMagnitude < float.Epsilon)
            {
                _follow = true;
            }

            if (!_follow)
                return;
            // Dividing by pixelsPerUnit turns the pixel overshoot into world units (50 / 108 ≈
            // 0.46), and the projector maps that screen-space vector to isometric space.
            var newIsoPos = (Vector3)_isometricProjector.ScreenToIsoVector(dist / pixelsPerUnit);

            this._isometricCameraComponent.TargetPosition += newIsoPos;
        }

        private Rect CalcScreenAreaRect()
        {
            Rect screenRect = new Rect(Vector2.zero, new Vector2(_camera.pixelWidth, _camera.pixelHeight));

            // For example, at 1920x1080 this gives 384 and 151.2 px, so the area spans x 384–1536
            // and y 151.2–928.8.
            float horizontalPadding = _camera.pixelWidth * HORIZONTAL_PADDING_PERCENT;
            float verticalPadding = _camera.pixelHeight * VERTICAL_PADDING_PERCENT;

            Rect result = new Rect(screenRect);
            result.xMin += horizontalPadding;
            result.xMax -= horizontalPadding;
            result.yMin += verticalPadding;
            result.yMax -= verticalPadding;

            return result;
        }

        private Rect CalcScreenCharacterRect()
        {
            // Looks up the avatar view by Id and reads its BoxCollider2D, so this needs a non-null
            // _playerCharacterViewModel.
            var collider2d = _mapView.GetAvatarView(this._playerCharacterViewModel.Id)
                .GetComponent<BoxCollider2D>();

            var avatarBounds = collider2d.bounds;
            
            var min = _camera.WorldToScreenPoint(avatarBounds.min);
            // The size is the difference between the projected max and min corners of the collider
            // bounds.
            var size = _camera.WorldToScreenPoint(avatarBounds.min + avatarBounds.size) - min;
            Rect screenCharacterRect = new Rect(min, size);

            return screenCharacterRect;
        }

        // For debug purposes
        private void OnDrawGizmos()
        {
            // Gizmos can be drawn before injection has run, so the camera is fetched here when it
            // is still missing.
            if (_camera == null)
            {
                _camera = GetComponent<Camera>();
            } 

            // Magenta marks the padded area and red marks the avatar, both converted back to world
            // space so they can be drawn as lines.
            DrawRect(ScreenToWorldRect(CalcScreenAreaRect()), Color.magenta);
            if (_playerCharacterViewModel != null)
            {
                DrawRect(ScreenToWorldRect(CalcScreenCharacterRect()), Color.red);
            }

        }

        private Rect ScreenToWorldRect(Rect screenRect)
        {
            return new Rect(_camera.ScreenToWorldPoint(screenRect.position),
                            _camera.ScreenToWorldPoint(screenRect.position + screenRect.size) -
                            _camera.ScreenToWorldPoint(screenRect.position));
        }
        
        private void DrawRect(Rect rect, Color color)
        {
            // The corners are traced in the order (xMin,yMin), (xMin,yMax), (xMax,yMax),
            // (xMax,yMin) and back to the start, which closes the outline.
            var topLeft = new Vector3(rect.xMin, rect.yMin);
            var topRight = new Vector3(rect.xMin, rect.yMax);
            var bottomRight = new Vector3(rect.xMax, rect.yMax);
            var bottomLeft = new Vector3(rect.xMax, rect.yMin);

            Debug.DrawLine(topLeft, topRight, color);
            Debug.DrawLine(topRight, bottomRight, color);
            Debug.DrawLine(bottomRight, bottomLeft, color);
            Debug.DrawLine(bottomLeft, topLeft, color);
        }
    }
#pragma warning restore CS0436
}
