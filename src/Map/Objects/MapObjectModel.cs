/*
 * Stores a map object's position in iso coordinates and raises PositionChanged whenever any axis
 * actually changes. The single-axis setters and the Vector3 overload all go through SetPosition(x,
 * y, z), so the check and the event sit in one place.
 */
using System;
using Ui.Base;
using UnityEngine;

namespace Map.Objects
{
    public class MapObjectModel : AViewModel, IMapObjectModel
    {
        private float _x;
        private float _y;
        private float _z;
        
        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event Action PositionChanged = () => {};

        public MapObjectModel(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }

        public float IsoX
        {
            get => _x;
            set => SetPosition(value, _y, _z);
        }

        public float IsoY
        {
            get => _y;
            set => SetPosition(_x, value, _z);
        }

        public float IsoZ
        {
            get => _z;
            set => SetPosition(_x, _y, value);
        }

        public void SetPosition(float x, float y, float z)
        {
            // Floats are compared exactly, so setting the same values again raises no event.
            if (_x == x && _y == y && _z == z)
            {
                return;
            }

            _x = x;
            _y = y;
            _z = z;
            
            PositionChanged();
        }

        public void SetPosition(Vector3 position)
        {
            SetPosition(position.x, position.y, position.z);
        }

        public Vector3 GetPosition()
        {
            return new Vector3(_x, _y, _z);
        }

        protected override void OnBeforeViewClosed()
        {
        }
    }
}
