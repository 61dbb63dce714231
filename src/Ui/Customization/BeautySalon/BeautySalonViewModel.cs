using System.Collections.Generic;
using System.Linq;
using Map.Objects.Characters;
using Services.Network;
using Services.Network.Responses;
using Skinning.BodyParts;
using Utils.Network;
using Zenject;

namespace Ui.Customization.BeautySalon
{
	public class BeautySalonViewModel : AAppearanceCustomizationViewModel<BodyPartModel>
	{
		[Inject] private INetworkService _networkService;

		protected override string CantObtainWarningKey
		{
			get { return "notice_bodypart_already_obtained"; }
		}

		public override UrlLoader<OkResponse> SaveUrlLoader
		{
			get { return _networkService.SaveCharacterBody(CurrentModelParts); }
		}

		public override IEnumerable<BodyPartModel> CurrentModelParts
		{
			get { return DummyCharacterViewModel.Body.GetAll(); }
		}

		public override Services.CategoriesService.CategoryServiceInstance CategoryServiceInstance
		{
			get { return CategoriesService.BeautySalon; }
		}

		public override IEnumerable<IItem> AllItems
		{
			get { return ItemInventoryService.Bodyparts; }
		}

		protected override IEnumerable<IItem> Resort(IEnumerable<IItem> itemList)
		{
			// Items with the same id already worn come first, then more obtained patterns before
			// fewer; Distinct drops repeated items.
			return itemList.OrderByDescending(it => it.IsSameIdPutOn.Value)
				.ThenByDescending(it => it.ObtainedPatternsCount.Value)
				.Distinct();
		}

		public BodyPartsViewModel DummyBodyPartsViewModel
		{
			get { return DummyCharacterViewModel.Body; }
		}

		public override bool SelectedItemApplied
		{
			get
			{
				return DummyBodyPartsViewModel.GetAll().Any(
					it => it.Definition.Id == this.SelectedItem.ItemId
					      && it.Pattern == this.SelectedItem.ColorPattern.Id);
			}
		}

		protected override void OnItemSelected()
		{
			// Clears the selected part's meta slot first, so the new part replaces whatever was in
			// that slot.
			DummyBodyPartsViewModel.RemoveFrom(((BodyPartDefinition) SelectedItem.Definition).MetaSlot, false);
			DummyBodyPartsViewModel.Apply(new BodyPartModel((BodyPartDefinition) SelectedItem.Definition,
				SelectedItem.ColorPattern.Id));
		}

		public override void Replace()
		{
			CharacterStateService.MyCharacterViewModel.Body.ReplaceAll(
				DummyCharacterViewModel.Body.GetAll());
		}
	}
}
