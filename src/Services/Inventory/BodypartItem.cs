/*
 * Body-part inventory item whose Used shows whether the player's character has this part with this
 * pattern applied. The value is counted from the body at construction, then set to 1 or 0 by
 * applied and removed events keyed by id and pattern. The limit is one.
 */
using CharacterStateService = Services.CharacterStateService;

using Services.StuffObtainigService;

using System.Linq;

using Skinning.BodyParts;

using Utils;

using Zenject;

namespace Services.Inventory
{
    public class BodypartItem : AItem
    {
        public BodypartItem(InitialData initialData, CharacterStateService characterStateService) : base(initialData)
        {
            Used = new ObservedValue<int>(characterStateService.MyCharacterViewModel.Body.GetAll().Count(it =>
                it.Definition.Id == ItemId && it.Pattern == ColorPattern.Id));
            // The same instance as Used, so both values change together.
            UsedOfThisType = Used;

            var key = new System.Collections.Generic.KeyValuePair<string, string>(ItemId, ColorPattern.Id);
            // Events set exactly 1 or 0 rather than counting, which matches the limit of one.
            characterStateService.MyCharacterViewModel.Body.ItemAppliedEventMapper.Subscribe(key, x => Used.Value = 1);
            characterStateService.MyCharacterViewModel.Body.ItemRemovedEventMapper.Subscribe(key, x => Used.Value = 0);
        }

        public override ItemType ItemType => ItemType.Bodypart;
        public override int Limit => 1;

        public class Factory : PlaceholderFactory<InitialData, BodypartItem>
        {
        }
    }
}
