/*
 * Answers placement limits for static map objects. It counts the real objects of a definition's
 * type on the map and compares that count with the per-type limit from DefinitionService. It also
 * reports owned exemplar counts from the list handed to Init, which must run before
 * GetCountOfExemplar.
 */
using System.Collections.Generic;
using System.Linq;
using Map;
using Map.Objects;
using Map.Objects.Static;
using Map.Objects.Static.Definitions;
using Services.Definitions;

namespace Services
{
    public class StaticObjectOwnService : IStaticObjectOwnService
    {
        private readonly DefinitionService _definitionService;
        private readonly MapModel _mapModel;

        public StaticObjectOwnService(DefinitionService definitionService, MapModel mapModel)
        {
            _definitionService = definitionService;
            _mapModel = mapModel;
        }

        public void Init(List<OwnedStaticObject> ownedStaticObjects)
        {
            OwnedStaticObjects = ownedStaticObjects;
        }

        public List<OwnedStaticObject> OwnedStaticObjects { get; private set; }

        /// <summary>
        /// Counts the non-virtual objects of the same type and subtracts one when this model is a
        /// real object being relocated, so it does not count against itself. Example: three real
        /// objects with this one relocating gives 2.
        /// </summary>
        public int GetCountOfObjectsOfThisTypeOnMap(StaticObjectModel staticObjectModel)
        {
            return  _mapModel.GetObjectsByType(staticObjectModel.Definition.Type)
                .Count(x => x.Virtual == false) - (!staticObjectModel.IsRelocating.Value || staticObjectModel.Virtual ? 0 : 1);
        }
        
        /// <summary>
        /// The comparison is strict: with a limit of 3, a count of 2 passes and a count of 3 fails.
        /// </summary>
        public bool IsPassCountLimitation(StaticObjectModel staticObjectModel)
        {
            return GetCountOfObjectsOfThisTypeOnMap(staticObjectModel) < GetCountLimitationOfObjectsOfThisType(staticObjectModel.Definition);
        }

        /// <summary>
        /// Returns the CountOfExemplar of the first owned entry with the same definition Id, or 0
        /// when none matches.
        /// </summary>
        public int GetCountOfExemplar(StaticObjectDefinition staticObjectDefinition)
        {
            int countOfExemplar = 0;

            if (OwnedStaticObjects.Any(x => x.Definition.Id == staticObjectDefinition.Id))
            {
                countOfExemplar = OwnedStaticObjects.First(x => x.Definition.Id == staticObjectDefinition.Id).CountOfExemplar;
            }

            return countOfExemplar;
        }

        public int GetCountLimitationOfObjectsOfThisType(StaticObjectDefinition staticObjectDefinition)
        {
            return _definitionService.GetObjectTypeLimits(staticObjectDefinition.Type);
        }
    }
}
