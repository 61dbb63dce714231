/*
 * Drives wardrobe customization by editing a dummy character's clothes instead of the player's.
 * Selecting an item clears that cloth's meta slot and applies the selection, while SetUnset
 * toggles the selected cloth on or off. Items are ordered so that those worn with the same id come
 * first. SaveUrlLoader sends the dummy's clothes over the network, and Replace copies them onto
 * the player's own character.
 */
using System.Collections.Generic;
using System.Linq;
using Map.Objects.Characters;
using static Services.CategoriesService;
using Services.Inventory;
using Services.Network;
using Services.Network.Responses;
using Services.StuffObtainigService;
using Skinning.Clothes;
using Ui.Customization.BeautySalon;
using Ui.Mainscreen;
using Utils.Network;
using Zenject;

namespace Ui.Customization.Wardrobe
{
    public class WardrobeViewModel : AAppearanceCustomizationViewModel<ClothModel>
    {
        [Inject]
        private INetworkService _networkService;

        [Inject]
        private ContextMessageManager _contextMessageManager;
        
        [Inject]
        private StuffObtainigService _stuffObtainigService;

        protected override string CantObtainWarningKey => "notice_cloth_already_obtained";

        protected override void OnItemSelected()
        {
            // Emptying the meta slot first makes the preview replace whatever the dummy wore
            // there.
            DummyClothesViewModel.RemoveFrom(((ClothDefinition) SelectedItem.Definition).MetaSlot, false);
            DummyClothesViewModel.Apply(new ClothModel(new ClothBlueprint((ClothDefinition) SelectedItem.Definition), SelectedItem.ColorPattern.Id));
            
        }

        public override CategoryServiceInstance CategoryServiceInstance => CategoriesService.Wardrobe;
        /// <summary>
        /// Applied means the dummy wears a cloth with the same definition id and the same pattern;
        /// the same cloth in another pattern counts as not applied.
        /// </summary>
        public override bool SelectedItemApplied =>
                DummyClothesViewModel.GetAll().Any(it => it.Definition.Id == SelectedItem.ItemId && it.Pattern == SelectedItem.ColorPattern.Id);

        public override IEnumerable<IItem> AllItems => ItemInventoryService.Clothes;

        protected override IEnumerable<IItem> Resort(IEnumerable<IItem> itemList)
        {
            // Descending on a bool puts true first, so an item worn with the same id and 1 pattern
            // precedes an unworn one with 5; ties go to more obtained patterns.
            return itemList.OrderByDescending(it => it.IsSameIdPutOn.Value).ThenByDescending(it => it.ObtainedPatternsCount.Value);
        }

        /// <summary>
        /// A new loader is built on each read from the dummy's clothes at that moment.
        /// </summary>
        public override UrlLoader<OkResponse> SaveUrlLoader =>
                _networkService.SaveCharacterClothes(DummyClothesViewModel.GetAll(), 0);

        public override IEnumerable<ClothModel> CurrentModelParts =>
                DummyCharacterViewModel.Clothes.GetAll();

        private CharacterClothesViewModel DummyClothesViewModel => DummyCharacterViewModel.Clothes;

        public void SetUnset()
        {
            // Uses the same id-and-pattern match as SelectedItemApplied, so a worn match is
            // removed and anything else is applied, without the slot clearing done in
            // OnItemSelected.
            ClothModel matched = DummyClothesViewModel.GetAll()
                .FirstOrDefault(it => it.Definition.Id == SelectedItem.ItemId && it.Pattern == SelectedItem.ColorPattern.Id);
            if (matched == null)
            {
                DummyClothesViewModel.Apply(new ClothModel(new ClothBlueprint((ClothDefinition)SelectedItem.Definition),
                        SelectedItem.ColorPattern.Id));
            }
            else
            {
                DummyClothesViewModel.Remove(matched);
            }
        }

        public override void Replace()
        {
            // Overwrites the player's clothes with the dummy's full set.
            CharacterStateService.MyCharacterViewModel.Clothes.ReplaceAll(DummyCharacterViewModel.Clothes.GetAll());
        }
    }
}
