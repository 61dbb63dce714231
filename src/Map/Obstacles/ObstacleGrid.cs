/*
 * Keeps one ObstacleMask per cell of a fixed grid in a flat row-major array, so callers can test,
 * add or remove a mask over a rectangle of cells. IsAwailable answers false for any cell outside
 * the grid or whose mask intersects the given one. SetOccupied and SetFree instead check the
 * rectangle's corners and throw if it leaves the grid. All three skip the cells in ignoredCells,
 * so they neither test nor change them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Map.Obstacles
{
    public sealed class ObstacleGrid
    {
        private readonly int _width;
        private readonly int _height;

        private readonly ObstacleMask[] _obstacles;

        public ObstacleGrid(int width, int height)
        {
            // Zero or negative sizes are rejected, so the array always has at least one cell.
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException("width and height should be positive integers");
            }

            _width = width;
            _height = height;
            _obstacles = new ObstacleMask[width * height];
        }

        public bool IsAwailable(int x, int y, int width, int height, ObstacleMask mask,
            List<Vector2Int> ignoredCells)
        {
            for (var iy = y; iy < y + height; iy++)
            {
                for (var ix = x; ix < x + width; ix += 1)
                {
                    // Ignored cells are skipped before the bounds test, so an ignored cell may lie
                    // outside the grid without making the area unavailable.
                    if (ignoredCells != null && ignoredCells.Any(it => it.x == ix && it.y == iy))
                    {
                        continue;
                    }

                    if (ix < 0 || ix >= _width || iy < 0 || iy >= _height)
                    {
                        return false;
                    }

                    var i = GetIndexByCoords(ix, iy);
                    try
                    {
                        if (_obstacles[i].Intersects(mask))
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void SetFree(int x, int y, int width, int height, ObstacleMask mask,
            List<Vector2Int> ignoredCells)
        {
            AssertWithinBounds(x, y, width, height);

            for (var iy = y; iy < y + height; iy++)
            {
                for (var ix = x; ix < x + width; ix += 1)
                {
                    if (ignoredCells != null && ignoredCells.Any(it => it.x == ix && it.y == iy))
                    {
                        continue;
                    }

                    var i = GetIndexByCoords(ix, iy);
                    // Each cell's mask is reduced by ObstacleMask subtraction, the counterpart of
                    // the addition SetOccupied applies.
                    _obstacles[i] -= mask;
                }
            }
        }

        public override string ToString()
        {
            var builder = string.Empty;
            // The outer loop runs over x and the inner over y, so each text line lists one column
            // of the grid from y = 0 upward.
            for (var i = 0; i < _width; i++)
            {
                for (var j = 0; j < _height; j++)
                {
                    builder += _obstacles[GetIndexByCoords(i, j)] + " ";
                }

                builder += "\n";
            }

            return builder;
        }

        public void SetOccupied(int x, int y, int width, int height, ObstacleMask mask,
            List<Vector2Int> ignoredCells)
        {
            AssertWithinBounds(x, y, width, height);

            for (var iy = y; iy < y + height; iy++)
            {
                for (var ix = x; ix < x + width; ix += 1)
                {
                    if (ignoredCells != null && ignoredCells.Any(it => it.x == ix && it.y == iy))
                    {
                        continue;
                    }

                    var i = GetIndexByCoords(ix, iy);
                    _obstacles[i] += mask;
                }
            }
        }

        private int GetIndexByCoords(int x, int y)
        {
            // Row-major: on a grid 4 wide, cell (1, 2) is at 1 + 4 * 2 = 9.
            return x + _width * (y);
        }

        private void AssertWithinBounds(int x, int y)
        {
            if (x < 0 || x >= _width || y < 0 || y >= _height)
            {
                var message = String.Format("coords [{0}, {1}] are out of bounds {2}x{3}", x,
                    y,
                    _width, _height);
                throw new ArgumentOutOfRangeException(message);
            }
        }

        private void AssertWithinBounds(int x, int y, int width, int height)
        {
            AssertWithinBounds(x, y);
            // Checking the first and last corner covers the whole rectangle when width and height
            // are at least 1. On a 10x10 grid, x = 8 with width 3 puts the last corner at x = 10,
            // which throws.
            AssertWithinBounds(x + width - 1, y + height - 1);
        }
    }
}
