/*
 * Stores nodes in a flat row-major array created on first access, so nodes and their neighbour
 * lists persist across searches. Coordinates outside the bounds throw.
 */
namespace Map.Obstacles
{
	public sealed class PathfindningGrid
	{
		private int _width;
		private int _height;
		private ObstacleGrid _obstacleGrid;

		private PathfindingNode[] _nodes;

		public PathfindningGrid(int width, int height, ObstacleGrid obstacleGrid)
		{
			if(width <= 0 || height <= 0)
			{
				throw new System.ArgumentOutOfRangeException("width and height should be positive integers");
			}

			if(obstacleGrid == null)
			{
				throw new System.ArgumentNullException("obstacleGrid should be not null");
			}

			_width = width;
			_height = height;

			_obstacleGrid = obstacleGrid;

			// Entries stay null until GetNodeByCoords first asks for that cell.
			_nodes = new PathfindingNode[width * height];
		}

		public PathfindingNode GetNodeByCoords(int x, int y)
		{
			AssertInBounds(x, y);

			int index = GetIndexByCoords(x, y);

			if(_nodes[index] == null)
			{
				_nodes[index] = new PathfindingNode(x, y, _obstacleGrid);
			}

			return _nodes[index];
		}

		/// <summary>
		/// Builds the list once and caches it in the node: up to eight surrounding cells clipped to
		/// the grid, so a corner node has three.
		/// </summary>
		public System.Collections.Generic.List<PathfindingNode> GetNodeNeighbours(PathfindingNode node)
		{
			if(node.Neighbours == null)
			{
				node.Neighbours = new System.Collections.Generic.List<PathfindingNode>();

				int minX = System.Math.Max(0, node.X - 1);
				int maxX = System.Math.Min(_width - 1, node.X + 1);

				int minY = System.Math.Max(0, node.Y - 1);
				int maxY = System.Math.Min(_height - 1, node.Y + 1);

				for(int y = minY; y <= maxY; y++)
				{
					for(int x = minX; x <= maxX; x++)
					{
						PathfindingNode neighbour = GetNodeByCoords(x, y);
						if(neighbour == node)
							continue;

						node.Neighbours.Add(neighbour);
					}
				}
			}

			return node.Neighbours;
		}

		private int GetIndexByCoords(int x, int y)
		{
			// Row-major: for width 5, cell (2,3) maps to 2 + 3 * 5 = 17.
			return x + y * _width;
		}

		private void AssertInBounds(int x, int y)
		{
			if(x < 0 || x >= _width || y < 0 || y >= _height)
			{
				throw new System.IndexOutOfRangeException(string.Format("coords {0}x{1} are out of grid bounds!",
					x,
					y));
			}
		}
	}
}
