/*
 * Keeps the map's cell occupancy in an ObstacleGrid and answers queries on it: A* path search,
 * free-cell checks and free-cell searches around a point. Static objects from the injected
 * MapModel are added to and removed from the grid through its ObjectAdded and ObjectRemoved
 * events; other callers change single cells directly. SetSize must run before any query, and it
 * rebuilds both grids, so every earlier occupancy is dropped. The PathfindningGrid reads the same
 * ObstacleGrid instance, so searches always see the current occupancy.
 */
using System.Collections.Generic;
using System.Linq;

namespace Map.Obstacles
{
	public sealed class ObstacleMapModel : IObstacleMapModel
	{
		[Zenject.Inject]
		private MapModel _map;

		/// <summary>
		/// Cost of one diagonal step, about the square root of two, so two diagonal moves cost more
		/// than one straight and one diagonal.
		/// </summary>
		private const float DIAGONAL_COST = 1.4142f;
		private const float STRAIGHT_COST = 1f;

		public int Width { get; private set; }
		public int Height { get; private set; }

		public UnityEngine.Vector2Int SpawnPoint { get; set; }

		/// <summary>
		/// Id of the current search, stamped on each node a search discovers; nodes hold a stale id
		/// from earlier searches, so nodes need no reset between searches.
		/// </summary>
		private uint _searchId;
		private ObstacleGrid _obstacleGrid;
		private PathfindningGrid _pathfindingGrid;

		/// <summary>
		/// Runs after injection: subscribes to map changes and sets a 1x1 size so both grids exist
		/// before the real size is known.
		/// </summary>
		[Zenject.Inject]
		private void OnPostInject()
		{
			_map.ObjectAdded += OnObjectAdded;
			_map.ObjectRemoved += OnObjectRemoved;


			SetSize(1, 1);
		}

		/// <summary>
		/// Throws on a non-positive dimension. The obstacle grid gets one extra row and column,
		/// while path nodes cover exactly width by height.
		/// </summary>
		public void SetSize(int width, int height)
		{
			if(width <= 0 || height <= 0)
			{
				string msg = string.Format("Dimensions {0}x{1} are not valid",
					width,
					height);

				throw new System.ArgumentOutOfRangeException(msg);
			}

			Width = width;
			Height = height;

			_obstacleGrid = new ObstacleGrid(width+1, height+1);
			_pathfindingGrid = new PathfindningGrid(width, height, _obstacleGrid);

			// New nodes start with marker 0, so restarting the counter cannot match any node of
			// the fresh grid.
			_searchId = 0;
		}

		/// <summary>
		/// Returns the steps from start to destination, or null when a coordinate is outside Width
		/// by Height, start equals destination, the destination cell is blocked, or the queue
		/// empties without reaching it.
		/// </summary>
		public System.Collections.Generic.List<IPathPoint> FindPath(int startX, int startY, int destX, int destY)
		{
			if(startX < 0 || startX >= Width)
				return null;
			if(startY < 0 || startY >= Height)
				return null;
			if(destX < 0 || destX >= Width)
				return null;
			if(destY < 0 || destY >= Height)
				return null;

			// Wraps before overflow; the increment below then gives 1, so 0 is never an active id.
			if(_searchId == uint.MaxValue - 1)
				_searchId = 0;

			_searchId++;
			PathfindingNode destNode = _pathfindingGrid.GetNodeByCoords(destX, destY);
			PathfindingNode startNode = _pathfindingGrid.GetNodeByCoords(startX, startY);

			if(destNode == startNode)
				return null;
			// The destination is checked with the start as the previous point, so the diagonal
			// corner rule only applies when the two cells are adjacent.
			if(!destNode.IsWalkable(ObstacleMask.AwatarPath, startNode))
				return null;

			startNode.SearchMarker = _searchId;
			startNode.Parent = null;
			startNode.G = 0f;
			startNode.H = SearchHeueristic(startX, startY, destX, destY);

			// Open list kept sorted by ascending F through AddToQueue, so the first element is
			// always the best candidate.
			System.Collections.Generic.LinkedList<PathfindingNode> queue = new System.Collections.Generic.LinkedList<PathfindingNode>();
			queue.AddLast(startNode);

			while(queue.Count > 0)
			{
				PathfindingNode current = queue.First.Value;
				queue.RemoveFirst();

				if(current == destNode)
				{
					return GetPath(current);
				}

				System.Collections.Generic.List<PathfindingNode> neighbours = _pathfindingGrid.GetNodeNeighbours(current);
				foreach(PathfindingNode n in neighbours)
				{
					if(!n.IsWalkable(ObstacleMask.AwatarPath, current))
						continue;

					// A node is marked and given its parent when first discovered, so it enters
					// the queue at most once per search and keeps that first parent.
					if(n.SearchMarker == _searchId)
						continue;

					n.SearchMarker = _searchId;
					n.Parent = current;
					// Same row or column means a straight step costing 1; otherwise the step is
					// diagonal.
					if(n.X == current.X || n.Y == current.Y)
						n.G = current.G + 1;
					else
						n.G = current.G + DIAGONAL_COST;

					n.H = SearchHeueristic(n.X, n.Y, destX, destY);

					AddToQueue(n, queue);
				}
			}

			// Queue exhausted: the destination is unreachable from the start.
			return null;
		}

		public bool IsCellFree(int x, int y, ObstacleMask mask)
		{
			// A one-cell region with no per-cell exceptions.
			return _obstacleGrid.IsAwailable(x, y, 1, 1, mask, null);
		}

		/// <summary>
		/// Tests the four cells two steps away along the axes, in the order left by Shuffle, and
		/// returns the first free one, or (-1, -1) when all four are blocked.
		/// </summary>
		public UnityEngine.Vector2Int GetFreeCellNear(UnityEngine.Vector2Int targetGridPosition, ObstacleMask obstacleMask)
		{
			List<UnityEngine.Vector2Int> nearCoords = new List<UnityEngine.Vector2Int>
			{
				new UnityEngine.Vector2Int(0, -2),
				new UnityEngine.Vector2Int(-2, 0),
				new UnityEngine.Vector2Int(2, 0),
				new UnityEngine.Vector2Int(0, 2)
			};

			nearCoords.Shuffle();

			foreach (var nearCoord in nearCoords)
			{
				var target = targetGridPosition + nearCoord;
				if(IsCellFree(target.x, target.y, obstacleMask))
					return target;
			}

			return new UnityEngine.Vector2Int(-1, -1);
		}

		/// <summary>
		/// Collects free cells on a ring just beyond radius around position and returns the one
		/// nearest myPosition by straight-line distance, or (-1, -1) when none is free.
		/// </summary>
		public UnityEngine.Vector2Int GetNearestFreeCellInRadius(UnityEngine.Vector2Int position, ObstacleMask mask, int radius, UnityEngine.Vector2Int myPosition, bool allowDiagonal)
		{
			List<UnityEngine.Vector2Int> list = new List<UnityEngine.Vector2Int>();

			if(allowDiagonal)
			{
				// Diamond walk: yDelta is radius+1-|x|, giving cells at Manhattan distance
				// radius+1 plus, for x not 0, a second cell one step further out. For radius 0
				// this yields the eight neighbours, with (-1,0) and (1,0) listed twice, which does
				// not change the result.
				for(int x = -radius-1; x <= radius+1; x++)
				{
					int actualX = x + position.x;

					int yDelta = x > 0 ? (radius+1-x) : (radius+1+x);
					List<UnityEngine.Vector2Int> range = new List<UnityEngine.Vector2Int>
					{
						new UnityEngine.Vector2Int(actualX, position.y + yDelta),
						new UnityEngine.Vector2Int(actualX, position.y - yDelta),
					};

					if(x != 0)
					{
						range.Add(new UnityEngine.Vector2Int(actualX, position.y + yDelta + 1));
						range.Add(new UnityEngine.Vector2Int(actualX, position.y - yDelta - 1));
					}

					list.AddRange(range.Where(
						obstacleGridPosition => IsCellFree(obstacleGridPosition.x, obstacleGridPosition.y, mask)));
				}
			}
			else
			{
				// Without diagonals only the four axis cells at distance radius+1 are candidates.
				var range = new List<UnityEngine.Vector2Int>
				{
					new UnityEngine.Vector2Int(position.x - radius - 1, position.y),
					new UnityEngine.Vector2Int(position.x + radius + 1, position.y),
					new UnityEngine.Vector2Int(position.x, position.y - radius - 1),
					new UnityEngine.Vector2Int(position.x, position.y + radius + 1)
				};
				list.AddRange(range.Where(
					obstacleGridPosition => IsCellFree(obstacleGridPosition.x, obstacleGridPosition.y, mask)));
			}

			if(list.Any())
			{
				// Linear minimum search; on equal distances the earlier candidate in the list
				// wins.
				var foundPosition = list.First();
				var distance = (foundPosition - myPosition).magnitude;
				for(int i = 1; i < list.Count; i++)
				{
					float di = (list[i] - myPosition).magnitude;
					if(di < distance)
					{
						distance = di;
						foundPosition = list[i];
					}
				}

				return foundPosition;
			}

			return new UnityEngine.Vector2Int(-1, -1);
		}

		public bool IsRegionFree(ObjectGrid objectGrid)
		{
			return _obstacleGrid.IsAwailable(objectGrid.ObstacleGridPosition.x,
				objectGrid.ObstacleGridPosition.y,
				objectGrid.Width,
				objectGrid.Height,
				objectGrid.ObstacleMask,
				objectGrid.FreeCells);
		}


		private void OnObjectAdded(Map.Objects.Static.StaticObjectModel model)
		{
			if(model.Virtual)
				return;

			AddObject(model.ObjectGrid);
		}

		/// <summary>
		/// Virtual objects never touched the grid. While IsRelocating is set the grid is left
		/// alone, because ObstacleRelocationManager removes and re-adds the footprint itself.
		/// </summary>
		private void OnObjectRemoved(Map.Objects.Static.StaticObjectModel model)
		{
			if(model.Virtual || model.IsRelocating.Value)
				return;

			RemoveObject(model.ObjectGrid);
		}

		/// <summary>
		/// An occupied region is only logged; the footprint is marked occupied either way.
		/// </summary>
		public void AddObject(ObjectGrid objectGrid)
		{
			if(!_obstacleGrid.IsAwailable(objectGrid.ObstacleGridPosition.x,
				objectGrid.ObstacleGridPosition.y,
				objectGrid.Width,
				objectGrid.Height,
				objectGrid.ObstacleMask,
				objectGrid.FreeCells))
			{
				string msg = string.Format("region sized {2}x{3} in [{0}, {1}] is not free",
					objectGrid.ObstacleGridPosition.x,
					objectGrid.ObstacleGridPosition.y,
					objectGrid.Width,
					objectGrid.Height);

				UnityEngine.Debug.LogError(msg);
			}

			_obstacleGrid.SetOccupied(objectGrid.ObstacleGridPosition.x,
				objectGrid.ObstacleGridPosition.y,
				objectGrid.Width,
				objectGrid.Height,
				objectGrid.ObstacleMask,
				objectGrid.FreeCells);
		}

		public void RemoveObject(ObjectGrid objectGrid)
		{
			_obstacleGrid.SetFree(objectGrid.ObstacleGridPosition.x,
				objectGrid.ObstacleGridPosition.y,
				objectGrid.Width,
				objectGrid.Height,
				objectGrid.ObstacleMask,
				objectGrid.FreeCells);
		}

		public void SetCellFree(int X, int Y, ObstacleMask mask)
		{
			_obstacleGrid.SetFree(X, Y, 1, 1, mask, null);
		}

		public void SetCellOccupied(int X, int Y, ObstacleMask mask)
		{
			_obstacleGrid.SetOccupied(X, Y, 1, 1, mask, null);
		}


		/// <summary>
		/// Octile distance: diagonal moves cover the shared part of dX and dY, straight moves the
		/// rest. For dX 3 and dY 1 this gives 1 * 1.4142 + 2 * 1 = 3.4142.
		/// </summary>
		private static float SearchHeueristic(int currentX, int currentY, int destX, int destY)
		{
			int dX = System.Math.Abs(destX - currentX);
			int dY = System.Math.Abs(destY - currentY);

			int diag = System.Math.Min(dX, dY);
			int straight = System.Math.Max(dX, dY) - diag;

			return diag * DIAGONAL_COST + straight * STRAIGHT_COST;
		}

		/// <summary>
		/// Inserts before the first node with strictly greater F, so nodes with equal F stay in
		/// arrival order. For queue F values 2, 3, 3, 5, a node with F 3 goes before the 5.
		/// </summary>
		private static void AddToQueue(PathfindingNode node, System.Collections.Generic.LinkedList<PathfindingNode> queue)
		{
			for(System.Collections.Generic.LinkedListNode<PathfindingNode> node2 = queue.First; node2 != null; node2 = node2.Next)
			{
				if(node.F < node2.Value.F)
				{
					queue.AddBefore(node2, node);

					return;
				}
			}

			queue.AddLast(node);
		}

		/// <summary>
		/// Walks parent links back from the destination and prepends each node. The start node has
		/// no parent, so it is left out and the list begins with the first step.
		/// </summary>
		private static System.Collections.Generic.List<IPathPoint> GetPath(PathfindingNode destNode)
		{
			System.Collections.Generic.List<IPathPoint> path = new System.Collections.Generic.List<IPathPoint>();

			for(PathfindingNode n = destNode; n.Parent != null; n = n.Parent)
			{
				path.Insert(0, n);
			}

			return path;
		}
	}
}
