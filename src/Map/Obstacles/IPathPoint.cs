/*
 * A path grid point with X and Y coordinates, judged walkable under a mask relative to the current
 * point.
 */
namespace Map.Obstacles
{
    public interface IPathPoint
    {
        int X { get; }
        int Y { get; }

        bool IsWalkable(ObstacleMask mask, IPathPoint currentPoint);
    }
}
