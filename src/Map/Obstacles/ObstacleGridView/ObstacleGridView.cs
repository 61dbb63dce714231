/*
 * Shows the footprint of an object while the relocation manager moves it. On RelocationStarted it
 * creates a cell model and a prefab view for each occupied footprint cell. It shifts those models
 * on MovedTo and mirrors them on Rotated. On RelocationFinished it destroys them all. While a grid
 * is held, Update draws a debug outline of the footprint every frame.
 */
using System.Collections.Generic;
using System.Linq;
using Map.Objects;
using Map.Objects.Static;
using UnityEngine;
using Zenject;

namespace Map.Obstacles.ObstacleGridView
{
    public class ObstacleGridView : MonoBehaviour
    {
        [Inject] private DiContainer _container;
        [Inject] private ObstacleRelocationManager _obstacleRelocationManager;
        [Inject] private Isometric.IsometricProjector _projector;

        private readonly List<GameObject> _cellViews = new List<GameObject>();
        private readonly List<ObstacleGridCellModel> _cellModels = new List<ObstacleGridCellModel>();
        private ObjectGrid _objectGrid;
        private Vector2Int _prevPosition;

        [Inject]
        public void OnPostInject()
        {
            _obstacleRelocationManager.RelocationStarted += OnRelocationStarted;
            _obstacleRelocationManager.RelocationFinished += OnRelocationFinished;
            _obstacleRelocationManager.MovedTo += OnMoved;
            _obstacleRelocationManager.Rotated += OnRotationChanged;
        }

        private void OnDestroy()
        {
            _obstacleRelocationManager.RelocationStarted -= OnRelocationStarted;
            _obstacleRelocationManager.RelocationFinished -= OnRelocationFinished;
            _obstacleRelocationManager.MovedTo -= OnMoved;
            _obstacleRelocationManager.Rotated -= OnRotationChanged;
        }

        private void OnMoved(Vector2Int newPosition)
        {
            // The offset is how far the shared ObjectGrid position has moved since it was last
            // recorded, taken before newPosition is stored. Example: recorded (2, 2) and grid now
            // at (3, 2) shift every model by (1, 0).
            var offset = _objectGrid.ObstacleGridPosition - _prevPosition;
            _cellModels.ForEach(model => { model.GridPosition += offset; });

            _objectGrid.ObstacleGridPosition = newPosition;
            _prevPosition = newPosition;
        }

        private void OnRotationChanged(StaticObjectRotation staticObjectRotation)
        {
            foreach (var model in _cellModels)
            {
                // Each cell is made relative to the origin, has x and y swapped, then is made
                // absolute again. With origin (5, 5), cell (7, 5) becomes (2, 0), then (0, 2),
                // then (5, 7).
                model.GridPosition -= _objectGrid.ObstacleGridPosition;
                model.GridPosition = new Vector2Int(model.GridPosition.y, model.GridPosition.x);
                model.GridPosition += _objectGrid.ObstacleGridPosition;
            }
        }

        private void OnRelocationStarted(StaticObjectModel staticObjectModel)
        {
            _objectGrid = staticObjectModel.ObjectGrid;
            _prevPosition = _objectGrid.ObstacleGridPosition;

            // The loop covers the rotation-aware Width and Height and skips cells listed as free,
            // so only occupied cells get a marker.
            for (var y = _objectGrid.ObstacleGridPosition.y;
                y < _objectGrid.ObstacleGridPosition.y + _objectGrid.Height;
                y++)
            {
                for (var x = _objectGrid.ObstacleGridPosition.x;
                    x < _objectGrid.ObstacleGridPosition.x + _objectGrid.Width;
                    x += 1)
                {
                    if (_objectGrid.FreeCells != null &&
                        _objectGrid.FreeCells.Any(it => it.x == x && it.y == y))
                    {
                        continue;
                    }

                    // This sub-container binds the object's own mask, so the model's injected
                    // ObstacleMask field receives it.
                    var subContainer1 = _container.CreateSubContainer();
                    subContainer1.Bind<ObstacleMask>().FromInstance(_objectGrid.ObstacleMask);

                    var model = subContainer1.Instantiate<ObstacleGridCellModel>();
                    model.GridPosition = new Vector2Int(x, y);
                    _cellModels.Add(model);

                    // A second sub-container binds the model under both types, so components on
                    // the prefab receive this model.
                    var subContainer = _container.CreateSubContainer();

                    subContainer.Bind<ObstacleGridCellModel>().FromInstance(model);
                    subContainer.Bind<IMapObjectModel>().FromInstance(model);

                    // The prefab is loaded from the Resources path and injected from this
                    // sub-container, then parented here so it can be found and destroyed with the
                    // view.
                    var prefab = subContainer.InstantiatePrefabResource("Map/ObstacleGridCell");

                    prefab.name = "cell";
                    prefab.transform.parent = transform;

                    _cellViews.Add(prefab);
                }
            }
        }

        private void OnRelocationFinished()
        {
            _cellViews.ForEach(Destroy);
            _cellViews.Clear();

            _cellModels.ForEach(model =>
            {
                // Destroy unhooks each model from CharacterMoved; without it, discarded models
                // would keep recomputing state.
                model.Destroy();
            });
            _cellModels.Clear();
            
            // Clearing the grid stops Update from drawing until the next relocation starts.
            _objectGrid = null;
        }

        private void Update()
        {
            if (_objectGrid == null)
            {
                return;
            }

            var cell = _objectGrid.ObstacleGridPosition;
            // For Rotated the outline uses Height as its width and Width as its height; otherwise
            // it uses them unchanged.
            var width = _objectGrid.Rotation.Value != StaticObjectRotation.Rotated
                ? _objectGrid.Width
                : _objectGrid.Height;
            var height = _objectGrid.Rotation.Value != StaticObjectRotation.Rotated
                ? _objectGrid.Height
                : _objectGrid.Width;
            DrawGrid(cell, width, height, Color.magenta);
        }

        private void DrawGrid(Vector2Int isoPosition, int width, int height, Color color)
        {
            var offset = new Vector3Int(isoPosition.x, isoPosition.y, 0);

            // A width of w needs w + 1 lines, so both loops run to the bound inclusive.
            // Debug.DrawLine lasts one frame, which is why Update redraws each frame.
            for (var x = 0; x <= width; ++x)
            {
                var start = _projector.IsoToUnity(offset + new Vector3Int(x, 0, 0));
                var end = _projector.IsoToUnity(offset + new Vector3Int(x, height, 0));
                Debug.DrawLine(start, end, color);
            }

            for (var y = 0; y <= height; ++y)
            {
                var start = _projector.IsoToUnity(offset + new Vector3Int(0, y, 0));
                var end = _projector.IsoToUnity(offset + new Vector3Int(width, y, 0));
                Debug.DrawLine(start, end, color);
            }
        }
    }
}
