/*
 * Moves a static object's footprint on the obstacle map while the player repositions it, and keeps
 * character cells marked there. The flow is StartRelocation, then any MoveTo and Rotate calls,
 * then one of ApplyRelocation, CancelRelocation or RemoveObject; a null _relocatedObjectGrid means
 * no relocation is running. The object's footprint is lifted from the map for the whole
 * relocation, and CanBePlaced and RelocationCanBeCanceled report whether the current and original
 * positions are free. Character cells are tracked per id, only in the own home location, and
 * cleared when a location starts loading.
 */
using System.Collections.Generic;

namespace Map.Obstacles
{
	public class ObstacleRelocationManager
	{
		public event System.Action<Map.Objects.Static.StaticObjectModel> RelocationStarted = delegate { };
		public event System.Action RelocationFinished = delegate { };
		public event System.Action<UnityEngine.Vector2Int> MovedTo = delegate { };
		public event System.Action<Map.Objects.Static.StaticObjectRotation> Rotated = delegate { };

		public Utils.ObservedValue<bool> CanBePlaced { get; private set; }
		public Utils.ObservedValue<bool> RelocationCanBeCanceled { get; private set; }

		public event System.Action CharacterMoved = delegate { };

		private ObjectGrid _relocatedObjectGrid;
		/// <summary>
		/// Copy taken at start, used to restore the position on cancel and to test whether the
		/// original spot is still free.
		/// </summary>
		private ObjectGrid _initialRelocatedObjectGrid;
		/// <summary>
		/// Virtual objects never occupy the map, so every add and remove is skipped for them.
		/// </summary>
		private bool _virtual;

		private readonly ObstacleMapModel _obstacleMapModel;
		private readonly Services.Location.LocationService _locationService;
		private readonly Dictionary<int, UnityEngine.Vector2Int> _characterPositions;

		[Zenject.Inject]
		public ObstacleRelocationManager(ObstacleMapModel obstacleMapModel, Services.Location.LocationService locationService)
		{
			_characterPositions = new Dictionary<int, UnityEngine.Vector2Int>();

			_locationService = locationService;
			_locationService.LocationStartedLoading += () => _characterPositions.Clear();

			_obstacleMapModel = obstacleMapModel;

			CanBePlaced = new Utils.ObservedValue<bool>();
			RelocationCanBeCanceled = new Utils.ObservedValue<bool>();
		}

		public ObstacleRelocationManager()
		{
			_characterPositions = new Dictionary<int, UnityEngine.Vector2Int>();
		}


		/// <summary>
		/// Lifts the footprint first, so the object does not block its own placement checks.
		/// </summary>
		public void StartRelocation(Map.Objects.Static.StaticObjectModel staticObjectModel)
		{
			_virtual = staticObjectModel.Virtual;
			_relocatedObjectGrid = staticObjectModel.ObjectGrid;
			_initialRelocatedObjectGrid = _relocatedObjectGrid.Copy();

			if(!_virtual)
			{
				_obstacleMapModel.RemoveObject(_relocatedObjectGrid);
			}

			RelocationStarted(staticObjectModel);

			UpdatePlacebility();
		}

		/// <summary>
		/// Places the grid of the given model, which may be a different instance from the one
		/// relocated, then ends the relocation.
		/// </summary>
		public void ApplyRelocation(Map.Objects.Static.StaticObjectModel staticObjectModel)
		{
			_relocatedObjectGrid = staticObjectModel.ObjectGrid;

			if(!_virtual)
			{
				_obstacleMapModel.AddObject(_relocatedObjectGrid);
			}

			_relocatedObjectGrid = null;

			RelocationFinished();
		}

		/// <summary>
		/// Puts the footprint back at its starting position. For virtual objects nothing is
		/// restored.
		/// </summary>
		public void CancelRelocation()
		{
			if(!_virtual)
			{
				_relocatedObjectGrid.ObstacleGridPosition = _initialRelocatedObjectGrid.ObstacleGridPosition;
				_obstacleMapModel.AddObject(_relocatedObjectGrid);
			}

			_relocatedObjectGrid = null;

			RelocationFinished();
		}

		/// <summary>
		/// Ends the relocation without returning the footprint; it was already removed at start.
		/// </summary>
		public void RemoveObject()
		{
			_relocatedObjectGrid = null;
			RelocationFinished();
		}

		/// <summary>
		/// Truncates toward zero, then clamps so the whole footprint fits. For map width 10, object
		/// width 3 and x 9.7: 9 + 3 exceeds 10, so x becomes 7.
		/// </summary>
		private UnityEngine.Vector2Int TrimPosition(UnityEngine.Vector2 targetIsoPositon)
		{
			UnityEngine.Vector2Int pos = new UnityEngine.Vector2Int((int)targetIsoPositon.x, (int)targetIsoPositon.y);

			if(pos.x < 0)
				pos.x = 0;

			if(pos.y < 0)
				pos.y = 0;

			if(pos.x + _relocatedObjectGrid.Width > _obstacleMapModel.Width)
				pos.x = _obstacleMapModel.Width - _relocatedObjectGrid.Width;

			if(pos.y + _relocatedObjectGrid.Height > _obstacleMapModel.Height)
				pos.y = _obstacleMapModel.Height - _relocatedObjectGrid.Height;

			return pos;
		}

		/// <summary>
		/// Clamps position so the footprint fits, using the relocated grid by default. A wall
		/// object keeps the other axis at 1 or more and is pinned to 0 on one axis: x for the
		/// "regular" rotation, y for any other.
		/// </summary>
		public UnityEngine.Vector3 TrimPosition(UnityEngine.Vector3 position, ObjectGrid objectGrid = null)
		{
			if(objectGrid == null)
				objectGrid = _relocatedObjectGrid;

			position = new UnityEngine.Vector3
			{
				x = UnityEngine.Mathf.Clamp(position.x, 0f, _obstacleMapModel.Width - objectGrid.Width),
				y = UnityEngine.Mathf.Clamp(position.y, 0f, _obstacleMapModel.Height - objectGrid.Height),
				z = position.z
			};

			if(objectGrid.ObstacleMask == ObstacleMask.WallObject)
			{
				if(objectGrid.Rotation.Value.Name == "regular")
				{
					if(position.y < 1f)
						position.y = 1f;

					position.Set(0f, position.y, position.z);
				}
				else
				{
					if(position.x < 1f)
						position.x = 1f;

					position.Set(position.x, 0f, position.z);
				}
			}

			return position;
		}

		/// <summary>
		/// Truncates to a cell and does nothing when idle or the cell is unchanged. MovedTo fires
		/// before CanBePlaced is updated.
		/// </summary>
		public void MoveTo(UnityEngine.Vector3 newIsoPosition)
		{
			var newPos = new UnityEngine.Vector2Int((int)newIsoPosition.x, (int)newIsoPosition.y);

			if(_relocatedObjectGrid == null || _relocatedObjectGrid.ObstacleGridPosition.Equals(newPos))
				return;

			_relocatedObjectGrid.ObstacleGridPosition = newPos;

			MovedTo(newPos);

			CanBePlaced.Value = _obstacleMapModel.IsRegionFree(_relocatedObjectGrid);
		}

		/// <summary>
		/// Needs a running relocation. Clamps the current position again, re-evaluates placement,
		/// then fires MovedTo before Rotated.
		/// </summary>
		public void Rotate(Map.Objects.Static.StaticObjectRotation staticObjectRotation)
		{
			var oldPos = TrimPosition((UnityEngine.Vector2)_relocatedObjectGrid.ObstacleGridPosition);
			_relocatedObjectGrid.ObstacleGridPosition = oldPos;

			CanBePlaced.Value = _obstacleMapModel.IsRegionFree(_relocatedObjectGrid);

			MovedTo(oldPos);
			Rotated(staticObjectRotation);
		}

		/// <summary>
		/// Moves the character's one-cell MapObject mark: frees its previous cell, if any, and
		/// occupies the new one. Placement flags are refreshed because a character can block the
		/// relocated object's spot.
		/// </summary>
		public void SetCharacter(UnityEngine.Vector2Int point, int characterId)
		{
			if(!_locationService.IsOwnHomeLocation)
				return;

			UnityEngine.Vector2Int oldCell;
			if(_characterPositions.TryGetValue(characterId, out oldCell))
			{
				_obstacleMapModel.SetCellFree(oldCell.x, oldCell.y, ObstacleMask.MapObject);
			}

			_characterPositions[characterId] = point;
			_obstacleMapModel.SetCellOccupied(point.x, point.y, ObstacleMask.MapObject);

			UpdatePlacebility();

			CharacterMoved();
		}

		/// <summary>
		/// Frees the character's recorded cell, if any.
		/// </summary>
		public void RemoveCharacter(int characterId)
		{
			if(!_locationService.IsOwnHomeLocation)
				return;

			UnityEngine.Vector2Int oldCell;
			if(!_characterPositions.TryGetValue(characterId, out oldCell))
			{
				return;
			}

			_obstacleMapModel.SetCellFree(oldCell.x, oldCell.y, ObstacleMask.MapObject);
		}

		private void UpdatePlacebility()
		{
			if(_relocatedObjectGrid == null)
				return;

			CanBePlaced.Value = _obstacleMapModel.IsRegionFree(_relocatedObjectGrid);
			// The object itself is off the map, so this tests only whether something else, such as
			// a character, now covers the original spot.
			RelocationCanBeCanceled.Value = _obstacleMapModel.IsRegionFree(_initialRelocatedObjectGrid);
		}
	}
}
