/*
 * Describes the footprint a static object takes on the obstacle grid at its grid position, with
 * size and free cells depending on the observed rotation. Regular uses the stored width and
 * height, Rotated swaps them, and Corner uses a square whose side is the larger of the two. Free
 * cells are stored as offsets from the position; FreeCellsByRotation turns them into grid
 * coordinates, swapping x and y for Rotated, and OccupiedCellsByrotation lists the rest of the
 * rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Map.Objects.Static;
using UnityEngine;
using Utils;

namespace Map.Obstacles
{
    public class ObjectGrid
    {
        public ObjectGrid(Vector2Int obstacleGridPosition, int width, int height, ObstacleMask obstacleMask,
            StaticObjectRotation rotation, List<Vector2Int> freeCells)
        {
            ObstacleMask = obstacleMask;
            ObstacleGridPosition = obstacleGridPosition;
            _width = width;
            _height = height;
            _freeCells = freeCells;
            Rotation = new ObservedValue<StaticObjectRotation>(rotation);
        }

        public ObstacleMask ObstacleMask;
        public Vector2Int ObstacleGridPosition;
        public ObservedValue<StaticObjectRotation> Rotation;
        private readonly int _width;
        private readonly int _height;
        private readonly List<Vector2Int> _freeCells;

        /// <summary>
        /// Example: width 3 and height 1 give Width 3 for Regular, 1 for Rotated and 3 for Corner.
        /// </summary>
        public int Width => Rotation.Value == StaticObjectRotation.Corner
            ? Math.Max(_width, _height)
            : Rotation.Value == StaticObjectRotation.Rotated
                ? _height
                : _width;

        public int Height => Rotation.Value == StaticObjectRotation.Corner
            ? Math.Max(_width, _height)
            : Rotation.Value == StaticObjectRotation.Rotated
                ? _width
                : _height;

        public List<Vector2Int> FreeCells
        {
            get
            {
                // For Corner, the free cells are the square minus the union of the regular and
                // rotated footprints. With width 3, height 1 and no stored free cells, the square
                // is 3x3, the regular footprint is row y=0 and the rotated one column x=0, their
                // union has 5 cells, so the 4 cells with x and y both at least 1 are free.
                if (Rotation.Value == StaticObjectRotation.Corner)
                {
                    var freeCells = new List<Vector2Int>();
                    var occupied = OccupiedCellsByrotation(StaticObjectRotation.Regular)
                        .Union(OccupiedCellsByrotation(StaticObjectRotation.Rotated)).ToList();

                    var size = Math.Max(_width, _height);

                    for (var x = 0; x < size; x++)
                    {
                        for (var y = 0; y < size; y++)
                        {
                            var cell = new Vector2Int(x, y) + ObstacleGridPosition;
                            if (occupied.Any(it => it.Equals(cell)))
                            {
                                continue;
                            }

                            freeCells.Add(cell);
                        }
                    }

                    return freeCells;
                }

                // With no stored list the result is null rather than empty, so callers must test
                // for null.
                return _freeCells == null ? null : FreeCellsByRotation(Rotation.Value);
            }
        }

        private List<Vector2Int> OccupiedCellsByrotation(StaticObjectRotation rotation)
        {
            var occupied = new List<Vector2Int>();

            // A cell counts as occupied unless it matches a free cell for the same rotation; with
            // no stored free cells the whole rectangle is occupied.
            var freeCells = _freeCells == null ? null : FreeCellsByRotation(rotation);

            for (var x = 0; x < (rotation != StaticObjectRotation.Rotated ? _width : _height); x++)
            {
                for (var y = 0; y < (rotation != StaticObjectRotation.Rotated ? _height : _width); y++)
                {
                    var cell = new Vector2Int(x, y) + ObstacleGridPosition;
                    if (freeCells != null && freeCells.Any(it => it.Equals(cell)))
                    {
                    }
                    else
                    {
                        occupied.Add(cell);
                    }
                }
            }

            return occupied;
        }

        private List<Vector2Int> FreeCellsByRotation(StaticObjectRotation rotation)
        {
            return rotation != StaticObjectRotation.Rotated
                ? _freeCells.Select(it => ObstacleGridPosition + it).ToList()
                : _freeCells.Select(it => ObstacleGridPosition + new Vector2Int(it.y, it.x)).ToList();
        }

        public ObjectGrid Copy()
        {
            // The position is a new value and the rotation goes into a new observed value, but the
            // free-cell list and the mask are passed on as they are.
            return new ObjectGrid(new Vector2Int(ObstacleGridPosition.x, ObstacleGridPosition.y), _width, _height, ObstacleMask,
                Rotation.Value, _freeCells);
        }
    }
}
