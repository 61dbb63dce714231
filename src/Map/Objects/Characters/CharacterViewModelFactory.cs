/*
 * Builds a character view model of a requested type from visualization data. It creates the model
 * through the DI container, copies the position onto it, and loads its body parts and clothes from
 * definitions looked up by item id. Those sets go in through ReplaceAll, so the view models raise
 * their applied and replaced events at this point.
 */
using System.Collections.Generic;
using System.Linq;
using Services.Definitions;
using Services.Inventory;
using Services.Network.Responses;
using Skinning.BodyParts;
using Skinning.Clothes;
using UnityEngine;
using Zenject;

namespace Map.Objects.Characters
{
    public class CharacterViewModelFactory
    {
        [Inject] private DiContainer _container;
        [Inject] private DefinitionService _definitionService;

        public ACharacterViewModel Create<T>(VisualizationData visualizationData, int id, string defId = null,
            string state = null) where T : ACharacterViewModel
        {
            // The type check is for NpcViewModel exactly. Only that type also receives defId and
            // state as constructor arguments, and every other type gets just the id and gender.
            var viewModel = typeof(T) == typeof(NpcViewModel)
                ? _container.Instantiate<T>(new List<object>
                    {id, visualizationData.СharacterGender, defId, state})
                : _container.Instantiate<T>(new List<object>
                    {id, visualizationData.СharacterGender});

            // The integer grid position is copied to the iso coordinates and the target grid cell.
            // FloorToInt leaves integer values unchanged, so (3, 5) gives IsoX 3, IsoY 5 and
            // target (3, 5).
            viewModel.IsoX = visualizationData.Position.x;
            viewModel.IsoY = visualizationData.Position.y;
            viewModel.TargetGridPosition.Value = Vector2Int.FloorToInt(visualizationData.Position);
            // ToList makes every definition lookup and model creation happen here, once, before
            // ReplaceAll runs.
            var bodyParts = visualizationData.BodyParts
                .Select(item =>
                {
                    var bodyPart = new BodyPartModel( _definitionService.GetBodyPart(item.item_id));
                    bodyPart.Pattern = item.pattern_id;
                    return bodyPart;
                })
                .ToList();
            var clothes = visualizationData.Clothes
                .Select(item =>
                    new ClothModel(new ClothBlueprint(_definitionService.GetCloth(item.item_id)), item.pattern_id))
                .ToList();
            viewModel.Body.ReplaceAll(bodyParts);
            viewModel.Clothes.ReplaceAll(clothes);
            return viewModel;
        }

        /// <summary>
        /// Carries the server-side look entries, grid position and gender that Create needs to
        /// build a view model.
        /// </summary>
        public class VisualizationData
        {
            public IEnumerable<GetCharacterStateResponse.CharacterLookPartState> Clothes;
            public IEnumerable<GetCharacterStateResponse.CharacterLookPartState> BodyParts;
            public Vector2Int Position;
            public CharacterGender СharacterGender;

            public VisualizationData(
                IEnumerable<GetCharacterStateResponse.CharacterLookPartState> clothes,
                IEnumerable<GetCharacterStateResponse.CharacterLookPartState> bodyParts,
                Vector2Int position,
                CharacterGender сharacterGender)
            {
                Clothes = clothes;
                BodyParts = bodyParts;
                Position = position;
                СharacterGender = сharacterGender;
            }
        }
    }
}
