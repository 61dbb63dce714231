/*
 * Holds the location's characters, static objects and floors in three dictionaries keyed by id,
 * and raises an added or removed event for each change. The add methods expect a new id, and
 * removal by an unknown id does nothing. The bulk removals go through the single removals, so
 * every item raises its own event. The wall and floor replacements from the multiplayer service
 * rebuild each affected entry under the same id, removing the old entry before adding the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Map.Objects.Characters;
using Map.Objects.Static;
using Map.Obstacles;
using Services.Network;
using Services.Network.Responses;
using Services.Network.Responses.MultiplayerService;
using Zenject;

namespace Map
{
    /// <summary>
    /// What stands in the current location: characters, static objects and floors by id. Every
    /// change raises its event, which the map view and the obstacle map follow.
    /// </summary>
    public class MapModel
    {
        /// <summary>
        /// Keyed by character id; AddCharacter relies on each id being unique.
        /// </summary>
        private readonly Dictionary<int, ACharacterViewModel> _characters = new Dictionary<int, ACharacterViewModel>();
        private readonly Dictionary<int, StaticObjectModel> _objects = new Dictionary<int, StaticObjectModel>();
        private readonly Dictionary<int, FloorViewModel> _floors = new Dictionary<int, FloorViewModel>();

        /// <summary>
        /// Used to resolve the floor and object factories when a replacement arrives.
        /// </summary>
        [Inject] private DiContainer _container;

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event Action<ACharacterViewModel> AvatarAdded = a => { };
        public event Action<ACharacterViewModel> AvatarRemoved = a => { };
        public event Action<StaticObjectModel> ObjectAdded = a => { };
        public event Action<StaticObjectModel> ObjectRemoved = a => { };
        public event Action<FloorViewModel> FloorAdded = a => { };
        public event Action<FloorViewModel> FloorRemoved = a => { };

        [Inject]
        private void OnPostInject(MultiplayerService multiplayerService)
        {
            // Walls and floors placed by the location's owner reach everyone in it.
            multiplayerService.WallsSetted += ReplaceAllWalls;
            multiplayerService.FloorSetted += ReplaceFloor;
        }

        /// <summary>
        /// Players only, the own character included; NPCs do not count.
        /// </summary>
        public int CountOfPlayersInCurrentLocation
        {
            get { return _characters.Values.Count(it => it is PlayerCharacterViewModel); }
        }

        public void AddCharacter(ACharacterViewModel character)
        {
            // Dictionary.Add throws on a duplicate id, so the event is raised only for a new
            // character.
            _characters.Add(character.Id, character);
            AvatarAdded(character);
        }

        public void RemoveCharacter(int id)
        {
            ACharacterViewModel character;
            // An id that is not present is ignored, so removing one id twice raises AvatarRemoved
            // once.
            if (!_characters.TryGetValue(id, out character))
            {
                return;
            }

            // The entry goes before the event, so handlers already see the character as gone.
            _characters.Remove(id);
            AvatarRemoved(character);
            // Another character's model ends with its leaving; the own one goes on to the next location.
            if (!(character is MyPlayerCharacterViewModel))
            {
                character.Destroy();
            }
        }

        public void RemoveAllCharacters()
        {
            // The keys are copied because RemoveCharacter changes the dictionary during the loop,
            // and enumerating it directly would throw.
            foreach (var id in _characters.Keys.ToList())
            {
                RemoveCharacter(id);
            }
        }

        public ACharacterViewModel GetCharacterById(int id)
        {
            ACharacterViewModel character;
            return _characters.TryGetValue(id, out character) ? character : null;
        }

        public void AddObject(StaticObjectModel model)
        {
            _objects.Add(model.Id, model);
            ObjectAdded(model);
        }

        public bool ContainsObjectWithId(int id)
        {
            return _objects.ContainsKey(id);
        }

        public StaticObjectModel GetObjectById(int id)
        {
            StaticObjectModel model;
            return _objects.TryGetValue(id, out model) ? model : null;
        }

        public IEnumerable<StaticObjectModel> GetAllObjects()
        {
            // Returns a copy, so callers may add or remove objects while going through it.
            return _objects.Values.ToList();
        }

        /// <summary>
        /// The objects of a definition type, and of one pattern when a pattern is given.
        /// </summary>
        public List<StaticObjectModel> GetObjectsByType(string type, string pattern = null)
        {
            // A null pattern matches every pattern. With a pattern given, both the type and the
            // pattern must be equal.
            return _objects.Values.Where(it => it.Definition.Type == type && (pattern == null || it.Pattern == pattern)).ToList();
        }

        public void RemoveObject(int id)
        {
            var model = GetObjectById(id);
            if (model != null)
            {
                RemoveObject(model);
            }
        }

        public void RemoveObject(StaticObjectModel model)
        {
            // Remove reports whether the id was present, and ObjectRemoved is raised only then, so
            // removing one object twice raises the event once.
            if (!_objects.Remove(model.Id))
            {
                return;
            }

            ObjectRemoved(model);
        }

        public void RemoveAllObjects()
        {
            // Iterates over a copy of the values because each removal changes the dictionary.
            foreach (var model in _objects.Values.ToList())
            {
                RemoveObject(model);
            }
        }

        public void AddFloor(FloorViewModel floor)
        {
            _floors.Add(floor.Id, floor);
            FloorAdded(floor);
        }

        public IEnumerable<FloorViewModel> GetAllFloors()
        {
            return _floors.Values.ToList();
        }

        public void RemoveAllFloors()
        {
            // Works on a copy, since entries are removed inside the loop; FloorRemoved fires once
            // per floor.
            foreach (var floor in _floors.Values.ToList())
            {
                _floors.Remove(floor.Id);
                FloorRemoved(floor);
            }
        }

        /// <summary>
        /// Every floor takes the new item and pattern, keeping its place and size.
        /// </summary>
        public void ReplaceFloor(FloorSetResponse floorSet)
        {
            // Resolved from the container at call time.
            var factory = _container.Resolve<FloorViewModel.Factory>();
            foreach (var floor in _floors.Values.ToList())
            {
                var data = floor.FloorObjectData;
                // Id, place, rotation and size come from the old floor; only the item and the
                // pattern come from the server.
                var replacement = factory.Create(new FloorObjectData
                {
                    Id = data.Id,
                    DefId = floorSet.item_id,
                    Pattern = floorSet.pattern_id,
                    Coordinates = data.Coordinates,
                    Rotation = data.Rotation,
                    Width = data.Width,
                    Height = data.Height
                });
                // The old floor must leave before AddFloor, which would throw on the reused id.
                // Listeners see FloorRemoved and then FloorAdded for each floor.
                _floors.Remove(floor.Id);
                FloorRemoved(floor);
                AddFloor(replacement);
            }
        }

        /// <summary>
        /// Every wall takes the new item and pattern, keeping its place and rotation.
        /// </summary>
        public void ReplaceAllWalls(WallsSetResponse wallsSet)
        {
            var factory = _container.Resolve<StaticObjectModel.Factory>();
            // Only objects whose definition marks them as wall obstacles are replaced. The list is
            // copied because the loop removes and adds entries.
            foreach (var wall in _objects.Values.Where(it => it.Definition.ObstacleMask == ObstacleMask.Wall).ToList())
            {
                // The same id and isometric position are kept, written as strings as the location
                // state takes them, together with the rotation's index.
                var replacement = factory.Create(new VisitLocationResponse.MapObjectState
                {
                    id = wall.Id,
                    item_id = wallsSet.item_id,
                    pattern_id = wallsSet.pattern_id,
                    x = wall.IsoX.ToString(),
                    y = wall.IsoY.ToString(),
                    rotation = wall.Rotation.Index
                });
                // Removed first, because AddObject would throw on the reused id.
                RemoveObject(wall);
                AddObject(replacement);
            }
        }
    }
}
