/*
 * Models one static map object: its definition, pattern, rotation, footprint grid, render data and
 * relocation. The nested Factory builds it through the DI container from server state and then
 * sets its iso coordinates. A relocation runs as StartRelocation, then pointer drags and rotations
 * that go through CorrectPosition, which trims the position via the ObstacleRelocationManager and
 * writes it into the grid, and ends with ApplyRelocation or CancelRelocation. RequestRenderData
 * builds a RenderDataFuture and raises RenderDataChanged with its result. OnPostInject decides
 * whether the object is interactive and subscribes to the manager's relocation events, which
 * OnDestroy removes again.
 */
using System;
using System.Globalization;
using DG.Tweening;
using Input;
using Isometric;
using Map.Objects.Static.Definitions;
using Map.Obstacles;
using Services;
using Services.Definitions;
using Services.Location;
using Services.Network.Responses;
using Services.Resource;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;
using Zenject;

namespace Map.Objects.Static
{
    public class StaticObjectModel : MapObjectModel
    {
        /// <summary>
        /// Creating models through the DiContainer is what fills the [Inject] fields below.
        /// </summary>
        public class Factory
        {
            [Inject]
            private DiContainer _container;
            
            [Inject]
            private DefinitionService _defs;

            /// <summary>
            /// Coordinates arrive as strings; float.Parse uses the invariant culture and throws on
            /// malformed text.
            /// </summary>
            public StaticObjectModel Create(VisitLocationResponse.MapObjectState data)
            {
                int id = data.id;

                StaticObjectDefinition definition = _defs.GetStaticObject(data.item_id);
                string pattern = data.pattern_id;
                var rotation = StaticObjectRotation.ForIndex(data.rotation);
                
                // Zenject matches these extra arguments to constructor parameters by type: the int
                // id, the definition, the pattern string and the rotation.
                var result = _container.Instantiate<StaticObjectModel>(new object[]
                {
                    id, definition, pattern, rotation,
                });

                // ObjectGrid is built lazily from IsoX and IsoY, so its first access must come
                // after these assignments to capture the parsed position.
                result.IsoX = float.Parse(data.x, CultureInfo.InvariantCulture);
                result.IsoY = float.Parse(data.y, CultureInfo.InvariantCulture);

                return result;
            }
        }
        
        /// <summary>
        /// An Id equal to this value makes Virtual true, which makes StartRelocation also start
        /// handling in the obtaining service.
        /// </summary>
        public static readonly int RESERVED_ID = 999;
        /// <summary>
        /// Every event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action<RenderData> RenderDataChanged       = data =>
        {
        };
        public event Action            RelocationStarted        = () =>
        {
        };
        public event Action            RelocationApplied        = () =>
        {
        };
        public event Action            RelocationCanceled       = () =>
        {
        };
        public event Action            TransparencyRequired = () =>
        {
        };
        public event Action OpaqueRequired  = () =>
        {
        };
        public string             Pattern       { get; private set; }
        public bool               Virtual       => Id == RESERVED_ID;
        [Inject]
        private ObstacleRelocationManager _obstacleRelocationManager;
        [Inject]
        private IsometricProjector             _projector;
        [Inject]
        private ResourcesService               _resources;
        [Inject]
        private ViewingOptions                 _viewingOptions;
        [Inject]
        private LocationService                _locationService;
        [Inject]
        private ObjectsInteractionHandler      _objectsInteractionHandler;
        [Inject]
        private ObjectsObtainingService        _objectsObtainingService;
        
        [Inject]
        private IsometricCameraComponent       _isometricCameraComponent;
        
        /// <summary>
        /// Holds the grid reference taken at StartRelocation; CancelRelocation puts it back into
        /// _objectGrid.
        /// </summary>
        private ObjectGrid _bufferedObjectGrid;
        
        private          Vector3                 _initialPosition;
        private          StaticObjectRotation    _initialRotation;
        public           ObservedValue<bool>     IsRelocating { get; private set; }
        public           StaticObjectRotation    Rotation     { get; private set; }
        public           StaticObjectDefinition  Definition   { get; private set; }
        private          ObjectGrid _objectGrid;
        /// <summary>
        /// Built once from the truncated coordinates, e.g. IsoX 3.7 and IsoY 2.2 give grid position
        /// (3, 2). Later changes to IsoX and IsoY do not rebuild it; CorrectPosition writes
        /// ObstacleGridPosition instead.
        /// </summary>
        public ObjectGrid ObjectGrid => _objectGrid ?? (_objectGrid = new ObjectGrid(new Vector2Int((int) IsoX, (int) IsoY), Definition.Width, Definition.Height, Definition.ObstacleMask, Rotation, Definition.FreeCells));
        /// <summary>
        /// Difference between the pointer's iso point and the object's position at drag start, so
        /// the object keeps its grab point while dragged.
        /// </summary>
        private          Vector2                 _grabIsoOffset;
        private          RenderDataFuture        _renderDataFuture;
        public bool              Interactive   { get; private set; }
        /// <summary>
        /// Only objects with the MapObject mask are lifted to ElevationHeight while being
        /// relocated.
        /// </summary>
        private bool ElevateOnRelocate => Definition.ObstacleMask == ObstacleMask.MapObject;
        private float ElevationHeight => 2.5f;
        /// <summary>
        /// Grows with the squared footprint sum, e.g. width 2 and height 3 give 25 × 0.001 = 0.025.
        /// </summary>
        private float ShakeStrength => Mathf.Pow(Definition.Width + Definition.Height, 2) * 0.001f;
        
        public RenderDataFuture DataFuture => _renderDataFuture;

        public StaticObjectModel(int id, StaticObjectDefinition definition, string pattern, StaticObjectRotation rotation) : base(id)
        {
            if (definition == null) throw new ArgumentNullException(nameof(definition));
            Definition = definition;
            Pattern = pattern;
            Rotation = rotation;
            IsRelocating = new ObservedValue<bool>(false);
        }

        /// <summary>
        /// Every other object is asked to turn transparent when a relocation starts; the relocating
        /// object itself stays as it is.
        /// </summary>
        private void ObstacleRelocationManagerOnRelocationStarted(StaticObjectModel staticObjectModel)
        {
            if (this != staticObjectModel)
            {
                TransparencyRequired();
            }
        }

        private void ObstacleRelocationManagerOnRelocationFinished()
        {
            OpaqueRequired();
        }

        /// <summary>
        /// Toggles between Regular and Rotated: Regular becomes Rotated and anything else becomes
        /// Regular. A Corner object therefore asks for Regular, which makes the private Rotate
        /// throw.
        /// </summary>
        public void Rotate()
        {
            StaticObjectRotation newRotation = Rotation != StaticObjectRotation.Regular ? StaticObjectRotation.Regular : StaticObjectRotation.Rotated;
            Rotate(newRotation);
            // The footprint changes with the rotation, so the current position is trimmed again;
            // this also makes sure _objectGrid is built before it is read below.
            CorrectPosition(GetPosition());

            // For wall objects the camera is pointed at the grid position projected into Unity
            // space.
            if (_objectGrid.ObstacleMask == ObstacleMask.WallObject)
            {
                _isometricCameraComponent.TargetPosition = _projector.IsoToUnity(new Vector3(_objectGrid.ObstacleGridPosition.x, _objectGrid.ObstacleGridPosition.y));
            }
        }

        private void Rotate(StaticObjectRotation newRotation)
        {
            // An unchanged rotation returns early, so CancelRelocation without a rotation does no
            // grid update and no render request.
            if(newRotation == Rotation) return;
            if (Rotation == StaticObjectRotation.Corner)
                throw new Exception($"Unable to rotate corner object '{Definition.Id}' '{Id}'");
            if (newRotation == StaticObjectRotation.Corner)
                throw new Exception($"Unable to rotate regular object '{Definition.Id}' '{Id}' into corner orientation");
            // The model, grid, manager and render data are updated in that order, so the new
            // render request already uses the new Rotation.
            Rotation = newRotation;
            ObjectGrid.Rotation.Value = Rotation;
            _obstacleRelocationManager.Rotate(newRotation);
            RequestRenderData();
        }

        public void StartRelocation()
        {
            // Grid, position and rotation are saved before anything moves so CancelRelocation can
            // restore them.
            _bufferedObjectGrid = _objectGrid;
            _initialPosition = GetPosition();
            _initialRotation = Rotation;
            if (ElevateOnRelocate)
                DOTween.To(() => IsoZ, z => IsoZ = z, ElevationHeight, 0.5f).SetEase(Ease.InOutCubic);
            
            if (Virtual)
            {
                _objectsObtainingService.StartHandleObject();
            }
            
            _obstacleRelocationManager.StartRelocation(this);
            RelocationStarted();
            // IsRelocating is set last, after the manager and the RelocationStarted subscribers
            // have been told.
            IsRelocating.Value = true;
        }

        public void ApplyRelocation()
        {
            // Commits the grid position as whole iso coordinates.
            Vector2Int absolutePosition = ObjectGrid.ObstacleGridPosition;
            IsoX = absolutePosition.x;
            IsoY = absolutePosition.y;
            if (ElevateOnRelocate)
            {
                var seq = DOTween.Sequence();
                // Tweens from the committed x and y at height ElevationHeight down to height zero,
                // e.g. grid (4, 6) goes from (4, 6, 2.5) to (4, 6, 0) over half a second.
                var elevation = DOTween.To(() => Vector3.Scale(GetPosition(), new Vector3(1, 1, 0)) + new Vector3(0, 0, ElevationHeight), SetPosition, Vector3.Scale(GetPosition(), new Vector3(1, 1, 0)), .5f).SetEase(Ease.InExpo);
                seq.Append(elevation);
            }
            _obstacleRelocationManager.ApplyRelocation(this);
            
            RelocationApplied();
            IsRelocating.Value = false;
        }

        public void CancelRelocation()
        {
            // Restores the saved grid, tweens back to the start position over one second, then
            // reverts the rotation, which may request new render data.
            _objectGrid = _bufferedObjectGrid;
            DOTween.To(GetPosition, SetPosition, _initialPosition, 1.0f).SetEase(Ease.OutExpo);
            Rotate(_initialRotation);
            _obstacleRelocationManager.CancelRelocation();
            RelocationCanceled();
            IsRelocating.Value = false;
        }

        public void PauseRelocation()
        {
            var target = GetPosition();
            // FloorToInt rounds toward negative infinity and z is kept, e.g. (3.6, -0.4, 2.5)
            // settles at (3, -1, 2.5).
            target = new Vector3(Mathf.FloorToInt(target.x), Mathf.FloorToInt(target.y), target.z);
            DOTween.To(GetPosition, SetPosition, target, .2f);
        }
        
        /// <summary>
        /// Replaces any earlier future without unsubscribing; an older load's result is ignored
        /// once a newer one has been requested.
        /// </summary>
        public void RequestRenderData()
        {
            // Rebuilt from the current rotation and pattern, with the sorting layer picked from
            // the obstacle mask.
            _renderDataFuture = new RenderDataFuture(_resources, _projector, _viewingOptions, Definition, Rotation, GetIsoLayer(Definition.ObstacleMask), Pattern);
            // A future that finished inside its constructor is handled at once, because its events
            // have already passed.
            if (DataFuture.IsCancelled)
            {
                Debug.LogError($"Failed to render {Definition.Id} {Id}");
                return;
            }
            if (DataFuture.IsCompleted)
            {
                RenderDataChanged(DataFuture.Result);
                return;
            }
            
            // Both handlers drop results from futures that have been replaced by a newer request.
            DataFuture.Completed += OnRenderDataCompleted;
            DataFuture.Cancelled += OnRenderDataCancelled;
        }

        public void HandleGrab()
        {
            _objectsInteractionHandler.HandleObject(this, ObjectsInteractionHandler.ObjectToolsEnum.Move);
        }

        public void HandleBeginDrag(PointerEventData eventData)
        {
            // The camera that took the press raycast turns the pointer into world space, and the
            // projector turns that into an iso vector.
            var camera = eventData.pointerPressRaycast.module.eventCamera;
            Vector2 screenVector = camera.ScreenToWorldPoint(eventData.position);
            Vector2 isoVector = _projector.ScreenToIsoVector(screenVector);
            Vector2 isoPosition = GetPosition();
            _grabIsoOffset = isoVector - isoPosition;
        }

        public void HandleDrag(PointerEventData eventData)
        {
            var camera = eventData.pointerPressRaycast.module.eventCamera;
            // The point the pointer should be over if the object had not moved; the difference
            // from the pointer's real iso point is the move applied to the current position.
            Vector2 targetPosition = new Vector2(IsoX, IsoY) + _grabIsoOffset;
            Vector2 screenVector = camera.ScreenToWorldPoint(eventData.position);
            Vector2 isoVector = _projector.ScreenToIsoVector(screenVector);
            Vector2 moveVector = isoVector - targetPosition;
            Vector3 isoPosition = GetPosition() + new Vector3(moveVector.x, moveVector.y);
            CorrectPosition(isoPosition);
        }

        /// <summary>
        /// With no argument the current iso coordinates are trimmed again in place.
        /// </summary>
        public void CorrectPosition(Vector3? isoPosition = null)
        {
            if (isoPosition == null)
            {
                isoPosition = new Vector3(IsoX, IsoY, IsoZ);
            }
            
            // The ObjectGrid property also builds _objectGrid if needed, so the field write at the
            // end never hits an unbuilt grid.
            Vector3 trimObstPostion = _obstacleRelocationManager.TrimPosition(isoPosition.Value, ObjectGrid);
            SetPosition(trimObstPostion);
            _obstacleRelocationManager.MoveTo(trimObstPostion);
            // The int cast truncates toward zero, e.g. 2.9 becomes 2 and -0.5 becomes 0.
            Vector2Int trimObstPostionInt = new Vector2Int((int) trimObstPostion.x, (int) trimObstPostion.y);
            _objectGrid.ObstacleGridPosition = trimObstPostionInt;
        }

        protected override void OnPostInject()
        {
            // Only MapObject, Cover and WallObject masks count as interactive.
            bool isInteractiveObject = Definition.ObstacleMask == ObstacleMask.MapObject ||
                                       Definition.ObstacleMask == ObstacleMask.Cover ||
                                       Definition.ObstacleMask == ObstacleMask.WallObject;

            bool isOwnLocation = _locationService.IsOwnHomeLocation;
            // Interactive in the player's own home for those masks, or for every object in edit
            // mode.
            Interactive = (isOwnLocation && isInteractiveObject)
                          || _locationService.IsEditmode;

            // && binds tighter than ||, so this reads as (neither floors nor walls) or edit mode.
            if (Definition.SubCategory != "floors" && 
                Definition.SubCategory != "walls"
                || _locationService.IsEditmode)
            {
                _obstacleRelocationManager.RelocationStarted += ObstacleRelocationManagerOnRelocationStarted;
                _obstacleRelocationManager.RelocationFinished += ObstacleRelocationManagerOnRelocationFinished;
            }
        }
        
        private void OnRenderDataCompleted(IFuture<RenderData> obj)
        {
            // The cast assumes the sender is a RenderDataFuture, as every subscription made in
            // RequestRenderData is.
            var future = (RenderDataFuture) obj;
            future.Completed -= OnRenderDataCompleted;
            future.Cancelled -= OnRenderDataCancelled;
            // A future replaced by a newer request is detached but its result is dropped.
            if (!ReferenceEquals(future, _renderDataFuture)) return;
            RenderDataChanged(future.Result);
        }

        private void OnRenderDataCancelled(IFuture<RenderData> obj)
        {
            var future = (RenderDataFuture) obj;
            future.Completed -= OnRenderDataCompleted;
            future.Cancelled -= OnRenderDataCancelled;
            // Logged for any cancelled future, including one already replaced by a newer request.
            Debug.LogError($"Failed to render {Definition.Id} {Id}");
        }
        
        /// <summary>
        /// Wall and WallObject masks get their own sorting layers; every other mask uses the
        /// Isometric layer.
        /// </summary>
        private MapSortingLayer GetIsoLayer(ObstacleMask mask)
        {
            if (mask == ObstacleMask.Wall)
            {
                return MapSortingLayer.Wall;
            }
            if (mask == ObstacleMask.WallObject)
            {
                return MapSortingLayer.WallObject;
            }
            return MapSortingLayer.Isometric;
        }

        public void OnDestroy()
        {
            // Removing handlers that OnPostInject never added does nothing, so this is valid for
            // floors and walls too.
            _obstacleRelocationManager.RelocationStarted -= ObstacleRelocationManagerOnRelocationStarted;
            _obstacleRelocationManager.RelocationFinished -= ObstacleRelocationManagerOnRelocationFinished;
        }
    }
}
