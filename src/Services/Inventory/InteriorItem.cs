/*
 * Home-interior object item that tracks how many placed copies of its id and pattern are on the
 * map (Used) and how many objects of its type there are (UsedOfThisType). Floor and wall items act
 * as single slots, with Used of 0 or 1 and a limit of 1. Starting counts come from
 * InitLocationData, given a LocationData built from a visit-location response. After that,
 * MapModel add and remove events update the counts, but only in the player's own home, not while
 * loading, and not for virtual objects. UsedOfThisType exists only after InitLocationData, so that
 * call must come before map events reach the non-floor branch.
 */
using System.Linq;

using CharacterStateService = Services.CharacterStateService;

using Map;
using Map.Objects;
using Map.Objects.Static;
using Map.Objects.Static.Definitions;
using Map.Obstacles;

using Services.Definitions;
using Services.Inventory;
using Services.Location;
using Services.Network;
using Services.Network.Responses;
using Services.StuffObtainigService;

using Skinning.BodyParts;

using Utils;

using Zenject;

namespace Services.Inventory
{
    public sealed class InteriorItem : AItem
    {
        private readonly MapModel _mapModel;
        private readonly DefinitionService _definitionService;
        private readonly LocationService _locationService;
        private readonly StaticObjectDefinition _staticObjectDefinition;
        /// <summary>
        /// -1 means the limit is not computed yet; the Limit getter fills it on first read.
        /// </summary>
        private int _limit = -1;

        public InteriorItem(InitialData initialData, DefinitionService definitionService, MapModel mapModel, LocationService locationService) : base(initialData)
        {
            _definitionService = definitionService;
            _mapModel = mapModel;
            _locationService = locationService;
            // The cast through object throws InvalidCastException if the definition is not a
            // StaticObjectDefinition.
            _staticObjectDefinition = (StaticObjectDefinition)(object)Definition;

            _mapModel.ObjectAdded += OnObjectAdded;
            _mapModel.ObjectRemoved += OnObjectRemoved;

            // Placeholder zero until InitLocationData replaces it.
            Used = new ObservedValue<int>();
        }

        /// <summary>
        /// Replaces Used and UsedOfThisType with new instances. Handlers attached to the earlier
        /// instances stay on those objects, so listeners such as PostInit's must be attached after
        /// this call.
        /// </summary>
        public void InitLocationData(LocationData homeLocationData)
        {
            // A wall or floor is used only when its full id equals the single wall or floor
            // recorded for the location. Other objects take their count from the Used map; for
            // example, two placed chairs of this id and pattern give Used 2.
            if (_staticObjectDefinition.ObstacleMask == ObstacleMask.Wall)
                Used = new ObservedValue<int>(homeLocationData.Walls.Equals(GetItemId()) ? 1 : 0);
            else if (_staticObjectDefinition.ObstacleMask == ObstacleMask.Floor)
                Used = new ObservedValue<int>(homeLocationData.Floor.Equals(GetItemId()) ? 1 : 0);
            else
                Used = new ObservedValue<int>(homeLocationData.Used.TryGetValue(GetItemId(), out int used) ? used : 0);
            // Floors and walls always report one object of their type.
            UsedOfThisType = new ObservedValue<int>(IsFloorOrWall
                ? 1
                : homeLocationData.UsedOfThisType.TryGetValue(_staticObjectDefinition.Type, out int usedOfThisType)
                    ? usedOfThisType
                    : 0);
        }

        private void OnObjectRemoved(StaticObjectModel staticObjectModel)
        {
            if (_locationService.IsOwnHomeLocation == false || _locationService.IsLoading || staticObjectModel.Virtual)
                return;

            if (IsFloorOrWall)
            {
                // A removed floor or wall clears the slot; its type count stays fixed at 1.
                if (staticObjectModel.Definition.Id == Definition.Id && staticObjectModel.Pattern == ColorPattern.Id) Used.Value = 0;
            }
            else
            {
                if (staticObjectModel.Definition.Id == Definition.Id && staticObjectModel.Pattern == ColorPattern.Id) Used.Value -= 1;
                // Recounted from the map rather than decremented. This runs for every removed
                // object and keeps the count right even when another item of the same type was the
                // one removed.
                UsedOfThisType.Value = _mapModel.GetObjectsByType(_staticObjectDefinition.Type, null).Count;
            }
        }

        private void OnObjectAdded(StaticObjectModel staticObjectModel)
        {
            if (_locationService.IsOwnHomeLocation == false || _locationService.IsLoading || staticObjectModel.Virtual)
                return;

            if (IsFloorOrWall)
            {
                if (staticObjectModel.Definition.Id == Definition.Id && staticObjectModel.Pattern == ColorPattern.Id) Used.Value = 1;
            }
            else
            {
                if (staticObjectModel.Definition.Id == Definition.Id && staticObjectModel.Pattern == ColorPattern.Id) Used.Value += 1;
                UsedOfThisType.Value = _mapModel.GetObjectsByType(_staticObjectDefinition.Type, null).Count;
            }
        }

        public override ItemType ItemType => ItemType.Object;

        public override int Limit
        {
            get
            {
                // Computed once and cached. Example: a floor gives 1, while a chair type gives
                // whatever DefinitionService sets for that type.
                if (_limit == -1) _limit = IsFloorOrWall ? 1 : _definitionService.GetObjectTypeLimits(_staticObjectDefinition.Type);
                return _limit;
            }
        }

        public bool IsFloorOrWall => _staticObjectDefinition.ObstacleMask == ObstacleMask.Floor || _staticObjectDefinition.ObstacleMask == ObstacleMask.Wall;

        public class LocationData
        {
            public LocationData(DefinitionService definitionService, VisitLocationResponse.VisitLocationData visitLocationData)
            {
                // First throws if the response has no floors, and the object list must contain a
                // wall, or the search on the next line throws.
                Floor = new ItemReceivedResponse.ItemId(ItemType.Object, visitLocationData.floors.First().DefId, visitLocationData.floors.First().Pattern);
                var walls = visitLocationData.objects.First(it => definitionService.GetStaticObject(it.item_id).ObstacleMask == ObstacleMask.Wall);
                Walls = new ItemReceivedResponse.ItemId(ItemType.Object, walls.item_id, walls.pattern_id);
                UsedOfThisType = new System.Collections.Generic.Dictionary<string, int>();
                Used = new System.Collections.Generic.Dictionary<ItemReceivedResponse.ItemId, int>();
                // Every object, walls included, adds one to its id's count and one to its type's
                // count. Example: two chairs with pattern p1 and one table give Used[chair,p1] =
                // 2, Used[table] = 1 and type counts of 2 and 1 if their types differ.
                foreach (VisitLocationResponse.MapObjectState mapObjectState in visitLocationData.objects)
                {
                    StaticObjectDefinition objectDef = definitionService.GetStaticObject(mapObjectState.item_id);
                    var id = new ItemReceivedResponse.ItemId(ItemType.Object, mapObjectState.item_id, mapObjectState.pattern_id);
                    if (Used.ContainsKey(id))
                        Used[id] += 1;
                    else
                        Used[id] = 1;

                    if (UsedOfThisType.ContainsKey(objectDef.Type))
                        UsedOfThisType[objectDef.Type] += 1;
                    else
                        UsedOfThisType[objectDef.Type] = 1;
                }
            }

            public ItemReceivedResponse.ItemId Floor { get; private set; }
            public ItemReceivedResponse.ItemId Walls { get; private set; }
            public System.Collections.Generic.Dictionary<ItemReceivedResponse.ItemId, int> Used { get; private set; }
            public System.Collections.Generic.Dictionary<string, int> UsedOfThisType { get; private set; }
        }

        public class Factory : PlaceholderFactory<InitialData, InteriorItem>
        {
        }
    }
}
