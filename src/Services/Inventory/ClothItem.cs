/*
 * Clothing inventory item whose Used shows whether the player's character wears this cloth with
 * this pattern. The value is counted from the worn clothes at construction. Applied and removed
 * events, keyed by id and pattern, then set it to 1 or 0.
 */
using CharacterStateService = Services.CharacterStateService;

using Services.StuffObtainigService;

using System.Linq;

using Skinning.Clothes;

using Utils;

using Zenject;

namespace Services.Inventory
{
    public class ClothItem : AItem
    {
        public ClothItem(InitialData initialData, CharacterStateService characterStateService) : base(initialData)
        {
            // Events are keyed by definition id and pattern, so other patterns of the same cloth
            // do not affect this item.
            var key = new System.Collections.Generic.KeyValuePair<string, string>(ItemId, ColorPattern.Id);
            characterStateService.MyCharacterViewModel.Clothes.ItemAppliedEventMapper.Subscribe(key, ClothesOnItemApplied);
            characterStateService.MyCharacterViewModel.Clothes.ItemRemovedEventMapper.Subscribe(key, ClothesOnItemRemoved);
            Used = new ObservedValue<int>(characterStateService.MyCharacterViewModel.Clothes.GetAll().Count(it =>
                it.Definition.Id == ItemId && it.Pattern == ColorPattern.Id));
            // Shares the Used instance, so the per-type count always equals this item's own use.
            UsedOfThisType = Used;
        }

        private void ClothesOnItemRemoved(ClothModel clothModel)
        {
            Used.Value = 0;
        }

        private void ClothesOnItemApplied(ClothModel clothModel)
        {
            Used.Value = 1;
        }

        public override ItemType ItemType => ItemType.Subject;
        public override int Limit => 1;

        public class Factory : PlaceholderFactory<InitialData, ClothItem>
        {
        }
    }
}
