/*
 * Backs one cell marker shown while an object is relocated. It holds a grid cell, exposes the cell
 * centre as an isometric position, and keeps IsFree in step with whether the obstacle map has that
 * cell free for the injected mask. The state is recomputed when the cell moves and on each
 * CharacterMoved report, and Destroy must be called to drop that subscription.
 */
using System;
using Map.Objects;
using UnityEngine;
using Zenject;

namespace Map.Obstacles
{
    internal class ObstacleGridCellModel : IMapObjectModel
    {
        public int Id
        {
            get { throw new Exception("You don't need this"); }
        }

        private Vector2Int _gridPosition = Vector2Int.zero;

        private Vector3 _position = Vector3.zero;

        public float IsoX
        {
            get { return _position.x;}
        }

        public float IsoY
        {
            get { return _position.y;}
        }

        public float IsoZ
        {
            get { return _position.z;}
        }

        public Vector2Int GridPosition
        {
            get { return _gridPosition; }
            set
            {
                _gridPosition = value;
                // The position is the cell centre, so cell (2, 3) maps to (2.5, 3.5, 0).
                _position.x = _gridPosition.x + 0.5f;
                _position.y = _gridPosition.y + 0.5f;
                _position.z = 0;
                PositionChanged();

                // This reads the injected obstacle map, so the setter works only after injection
                // has finished.
                UpdateState();
            }
        }

        public event Action PositionChanged = () => { };
        public event Action StateChanged = () => {};

        public bool IsFree
        {
            get { return _isFree; }
            set
            {
                // StateChanged fires only when the value flips, so rechecking an unchanged cell
                // does not repaint views.
                if (_isFree == value)
                {
                    return;
                }
                
                _isFree = value;
                StateChanged();
            }
        }

        [Inject] private ObstacleMapModel _obstacleMap;

        [Inject] private ObstacleRelocationManager _obstacleRelocationManager;
        [Inject] private ObstacleMask _mask;
        private bool _isFree;

        /// <summary>
        /// Zenject calls this after the fields are injected, so the relocation manager is available
        /// here.
        /// </summary>
        [Inject]
        private void OnPostInject()
        {    
            _obstacleRelocationManager.CharacterMoved += UpdateState;
        }

        private void UpdateState()
        {
            IsFree = _obstacleMap.IsCellFree(_gridPosition.x, _gridPosition.y, _mask);
        }

        public Vector3 GetPosition()
        {
            return _position;
        }

        public void Destroy()
        {
            _obstacleRelocationManager.CharacterMoved -= UpdateState;
        }
    }
}
