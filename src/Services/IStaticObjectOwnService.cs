/*
 * Tracks owned static objects: it is initialized with the owned list, counts the objects of a
 * model's type on the map and the exemplars of a definition, and checks a model against the
 * per-type count limit.
 */
using System.Collections.Generic;
using Map.Objects.Static;
using Map.Objects.Static.Definitions;

namespace Services
{
    public interface IStaticObjectOwnService
    {
        void Init(List<OwnedStaticObject> ownedStaticObjects);
        List<OwnedStaticObject> OwnedStaticObjects { get; }
        int GetCountOfObjectsOfThisTypeOnMap(StaticObjectModel staticObjectModel);
        bool IsPassCountLimitation(StaticObjectModel staticObjectModel);
        int GetCountOfExemplar(StaticObjectDefinition staticObjectDefinition);
        int GetCountLimitationOfObjectsOfThisType(StaticObjectDefinition staticObjectDefinition);
    }
}
