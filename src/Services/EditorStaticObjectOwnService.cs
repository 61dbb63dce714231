/*
 * Answers the static-object ownership queries with fixed values, so placement is never limited by
 * counts. Every count-limit check passes, each definition counts as one exemplar, and the per-type
 * limit is int.MaxValue. Init only keeps a reference to the caller's list.
 */
using System.Collections.Generic;
using Map.Objects.Static;
using Map.Objects.Static.Definitions;

namespace Services
{
    public class EditorStaticObjectOwnService : IStaticObjectOwnService
    {
        public void Init(List<OwnedStaticObject> ownedStaticObjects)
        {
            OwnedStaticObjects = ownedStaticObjects;
        }

        public List<OwnedStaticObject> OwnedStaticObjects { get; private set; }

        public int GetCountOfObjectsOfThisTypeOnMap(StaticObjectModel staticObjectModel)
        {
            throw new System.NotImplementedException();
        }

        public bool IsPassCountLimitation(StaticObjectModel staticObjectModel)
        {
            return true;
        }
        
        public int GetCountOfExemplar(StaticObjectDefinition staticObjectDefinition)
        {
            return 1;
        }

        public int GetCountLimitationOfObjectsOfThisType(StaticObjectDefinition staticObjectDefinition)
        {
            return int.MaxValue;
        }
    }
}
