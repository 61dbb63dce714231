/*
 * Keeps Unity scene objects in step with the map model: on each add event it builds a view,
 * parents it under this transform and stores it by id, and on each remove event it looks the view
 * up, drops the entry and destroys its GameObject. Static objects and avatars are built by
 * injected factories, and floors by adding a FloorView component to a new GameObject. Handlers are
 * attached once injection has finished and detached in OnDestroy. While playing, an optional gizmo
 * pass traces the obstacle grid through the isometric projector.
 */
using System.Collections.Generic;
using Map.Objects;
using Map.Objects.Characters;
using Map.Objects.Static;
using Map.Obstacles;
using UnityEngine;
using Zenject;

namespace Map
{
    public sealed class MapView : MonoBehaviour
    {
        /// <summary>
        /// Inspector switch for the debug grid; it has effect only in play mode, see OnDrawGizmos.
        /// </summary>
        [SerializeField]
        private bool _drawGrid;

        [Inject]
        private MapModel _mapModel;

        [Inject]
        private StaticObjectViewFactory _staticViewFactory;

        [Inject]
        private CharacterViewFactory _avatarViewFactory;

        [Inject]
        private Isometric.IsometricProjector _projector;

        [Inject]
        private ObstacleMapModel _obstacleMapModel;

        private Transform _transform;

        /// <summary>
        /// View lookups keyed by id; they back the Has/Get queries and let remove events find what
        /// to destroy.
        /// </summary>
        private Dictionary<int, StaticObjectView> _staticViewById;
        private Dictionary<int, GameObject>       _avatarViewById;
        private Dictionary<int, FloorView>        _floorViewsById;


        /// <summary>
        /// Zenject calls this after filling the injected fields, so the model is available here;
        /// the dictionaries are created before the handlers are attached so no handler runs against
        /// a null dictionary.
        /// </summary>
        [Inject]
        private void OnPostInject()
        {
            _transform      = transform;
            _staticViewById = new Dictionary<int, StaticObjectView>();
            _avatarViewById = new Dictionary<int, GameObject>();
            _floorViewsById = new Dictionary<int, FloorView>();

            _mapModel.ObjectAdded  += OnObjectAdded;
            _mapModel.ObjectRemoved += OnObjectRemoved;
            _mapModel.AvatarAdded  += OnAvatarAdded;
            _mapModel.AvatarRemoved += OnAvatarRemoved;
            _mapModel.FloorAdded   += OnFloorAdded;
            _mapModel.FloorRemoved += OnFloorRemoved;
        }

        private void OnFloorRemoved(FloorViewModel floorViewModel)
        {
            // The indexer throws KeyNotFoundException if no floor view is stored under this id.
            var floorView = _floorViewsById[floorViewModel.Id];
            _floorViewsById.Remove(floorViewModel.Id);
            Destroy(floorView.gameObject);
        }

        private void OnFloorAdded(FloorViewModel floorViewModel)
        {
            var go = new GameObject();
            var floorView = go.AddComponent<FloorView>();
            floorView.Init(floorViewModel);
            // Keyed by the view's own Id; Add throws on a duplicate key, unlike the indexer
            // assignment used for objects and avatars.
            _floorViewsById.Add(floorView.Id, floorView);
            floorView.transform.SetParent(_transform);
        }

        public bool HasObjectView(int id)
        {
            return _staticViewById.ContainsKey(id);
        }
        
        public StaticObjectView GetObjectView(int id)
        {
            // Throws for an unknown id; call HasObjectView first when the id may be absent.
            return _staticViewById[id];
        }

        public bool HasAvatarView(int id)
        {
            return _avatarViewById.ContainsKey(id);
        }

        public GameObject GetAvatarView(int id)
        {
            return _avatarViewById[id];
        }
        
        private void OnObjectAdded(StaticObjectModel model)
        {
            var view = _staticViewFactory.CreateView(model);
            // Indexer assignment, so a repeated id replaces the stored entry instead of throwing.
            _staticViewById[model.Id] = view;
            view.transform.SetParent(_transform);
        }
        
        private void OnObjectRemoved(StaticObjectModel model)
        {
            var spriteRenderer = _staticViewById[model.Id];
            _staticViewById.Remove(model.Id);
            Destroy(spriteRenderer.gameObject);
        }

        private void OnAvatarAdded(ACharacterViewModel model)
        {
            var view = _avatarViewFactory.CreateView(model);
            _avatarViewById[model.Id] = view;
            view.transform.SetParent(_transform);
        }
        
        private void OnAvatarRemoved(ACharacterViewModel model)
        {
            var avatar = _avatarViewById[model.Id];
            _avatarViewById.Remove(model.Id);
            // The avatar factory returns a bare GameObject, so it is destroyed directly rather
            // than through a component's gameObject.
            Destroy(avatar);
        }

        private void OnDestroy()
        {
            _staticViewById.Clear();
            _avatarViewById.Clear();

            // Detaching from the model stops its events from reaching this destroyed view.
            _mapModel.ObjectAdded  -= OnObjectAdded;
            _mapModel.ObjectRemoved -= OnObjectRemoved;
            _mapModel.AvatarAdded  -= OnAvatarAdded;
            _mapModel.AvatarRemoved -= OnAvatarRemoved;
            _mapModel.FloorAdded   -= OnFloorAdded;
            _mapModel.FloorRemoved -= OnFloorRemoved;
        }

        private void OnDrawGizmos()
        {
            // Injected fields are filled only at runtime, so edit mode draws nothing.
            if (!Application.isPlaying)
            {
                return;
            }

            if (_drawGrid)
            {
                DrawGrid();
            }
        }

        private void DrawGrid()
        {
            var width  = _obstacleMapModel.Width;
            var height = _obstacleMapModel.Height;

            // Vertical edges: x runs to width inclusive, giving width + 1 lines, each coloured by
            // the cells on both sides. Clamping folds the outer borders onto the edge cell: with
            // width 4, x = 0 checks cell 0 twice and x = 4 checks cell 3 twice.
            for (var x = 0; x <= width; x++)
            {
                var xLeftIndex  = Mathf.Clamp(x - 1, 0, width - 1);
                var xRightIndex = Mathf.Clamp(x, 0, width - 1);

                for (var y = 0; y < height; y++)
                {
                    var start = _projector.IsoToUnity(new Vector3(x, y, 0.0f));
                    var end   = _projector.IsoToUnity(new Vector3(x, y + 1, 0.0f));

                    var yIndex = Mathf.Clamp(y, 0, height - 1);
                 
                    var isFreeLeft = _obstacleMapModel.IsCellFree(xLeftIndex, yIndex, ObstacleMask.MapObject);
                    var isFreeRight = _obstacleMapModel.IsCellFree(xRightIndex, yIndex, ObstacleMask.MapObject);
                 
                    // Green only when both neighbouring cells are free of map objects; a blocked
                    // cell on either side turns the edge red.
                    var color = isFreeLeft && isFreeRight ? Color.green: Color.red;
                 
                    // With no duration given, Debug.DrawLine shows the line for one frame, so the
                    // grid is redrawn on each gizmo pass.
                    Debug.DrawLine(start, end, color);
                }
            }
         
            // Horizontal edges work the same way along y, comparing the cell below (y - 1) with
            // the cell above (y), both clamped into 0..height-1.
            for (var y = 0; y <= height; y++)
            {
                var yDown = Mathf.Clamp(y - 1, 0, height - 1);
                var yUp   = Mathf.Clamp(y, 0, height - 1);

                for (var x = 0; x < width; x++)
                {
                    var start = _projector.IsoToUnity(new Vector3(x, y, 0.0f));
                    var end   = _projector.IsoToUnity(new Vector3(x + 1, y, 0.0f));
                    
                    var xIndex = Mathf.Clamp(x, 0, width - 1);

                    var isFreeDown = _obstacleMapModel.IsCellFree(xIndex, yDown, ObstacleMask.MapObject);
                    var isFreeUp   = _obstacleMapModel.IsCellFree(xIndex, yUp, ObstacleMask.MapObject);
                    
                    var color = isFreeDown && isFreeUp ? Color.green: Color.red;
                    
                    Debug.DrawLine(start, end, color);
                    
                }
            }
        }
    }
}
