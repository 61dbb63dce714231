/*
 * A grid of Width by Height cells that answers path queries between two cells, checks whether a
 * cell is free under an obstacle mask, and searches for free cells near a target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Map.Obstacles
{
    public interface IObstacleMapModel
    {
        int Width { get; }
        int Height { get; }

        List<IPathPoint> FindPath(int startX, int startY, int destX, int destY);
        bool IsCellFree(int x, int y, ObstacleMask mask);

        Vector2Int GetFreeCellNear(Vector2Int targetGridPosition, ObstacleMask obstacleMask);
        /// <summary>
        /// Takes the caller's own position and a flag for diagonal moves in addition to the target,
        /// the mask and the radius.
        /// </summary>
        Vector2Int GetNearestFreeCellInRadius(Vector2Int position, ObstacleMask mask, int radius, Vector2Int myPosition,
            bool allowDiagonal);
    }
}
