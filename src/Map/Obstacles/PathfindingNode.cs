/*
 * Holds one grid cell's A* state: search marker, parent, cost so far G and estimate H, with F as
 * their sum. Walkability is read from the shared ObstacleGrid.
 */
namespace Map.Obstacles
{
	public sealed class PathfindingNode : IPathPoint
	{
		public uint SearchMarker;
		public PathfindingNode Parent;
		public float G;
		public float H;

		public System.Collections.Generic.List<PathfindingNode> Neighbours;


		private ObstacleGrid _grid;

		public PathfindingNode(int x, int y, ObstacleGrid grid)
		{
			X = x;
			Y = y;
			_grid = grid;
		}

		/// <summary>
		/// A diagonal step is refused when both cells beside it are blocked; for current (2,2) to
		/// (3,3) these are (3,2) and (2,3). Otherwise the node's own cell decides.
		/// </summary>
		public bool IsWalkable(ObstacleMask mask, IPathPoint currentPoint)
		{
			if( System.Math.Abs(currentPoint.X - X) == 1 &&
				System.Math.Abs(currentPoint.Y - Y) == 1 &&
				!_grid.IsAwailable(X, currentPoint.Y, 1, 1, mask, null) &&
				!_grid.IsAwailable(currentPoint.X, Y, 1, 1, mask, null))
			{
				return false;
			}

			return _grid.IsAwailable(X, Y, 1, 1, mask, null);
		}

		public float F => G + H;

		public int X { get; private set; }
		public int Y { get; private set; }
	}
}
