/*
 * Builds the list of ways a given item can be obtained, as obtainer objects created through
 * injected factories. Every item except a Location gets a buy-for-resources obtainer. A Subject
 * whose wardrobe category contains "accessories" then gets a gift obtainer; every other item gets
 * a bundle obtainer and an event obtainer. Last, a collection-reward obtainer is added when the
 * collections service finds a rewarded item for it.
 */
using System.Collections.Generic;
using System.Linq;
using Services.CollectionsService;
using Ui.Customization;

namespace Services.StuffObtainigService
{
	public class ObtainersFactory
	{
		private readonly BuyForResourcesObtainer.Factory _buyForResourcesObtainerFactory;
		private readonly FromBundleObtainer.Factory _bundleObtainerFactory;
		private readonly CollectionRewardObtainer.Factory _collectionRewardObtainerFactory;
		private readonly FromEventObtainer.Factory _fromEventObtainerFactory;
		private readonly FromGiftObtainer.Factory _fromGiftObtainerFactory;
		private readonly CollectionsService.CollectionsService _collectionsService;
		private readonly CategoriesService _categoriesService;

		public ObtainersFactory(
			BuyForResourcesObtainer.Factory buyForResourcesObtainerFactory,
			FromBundleObtainer.Factory bundleObtainerFactory,
			CollectionRewardObtainer.Factory collectionRewardObtainerFactory,
			CollectionsService.CollectionsService collectionsService,
			FromGiftObtainer.Factory fromGiftObtainerFactory,
			FromEventObtainer.Factory fromEventObtainerFactory, CategoriesService categoriesService)
		{
			_categoriesService = categoriesService;
			_fromEventObtainerFactory = fromEventObtainerFactory;
			_fromGiftObtainerFactory = fromGiftObtainerFactory;
			_buyForResourcesObtainerFactory = buyForResourcesObtainerFactory;
			_bundleObtainerFactory = bundleObtainerFactory;
			_collectionRewardObtainerFactory = collectionRewardObtainerFactory;
			_collectionsService = collectionsService;
		}

		/// <summary>
		/// The result keeps a fixed order: buy, then gift or bundle plus event, then collection
		/// reward. For example, a Location never gets the buy entry, so its list is bundle, event
		/// and maybe collection reward.
		/// </summary>
		public IEnumerable<IObtainer> GetItemObtainers(IObtainableItem obtainedItem)
		{
			var list = new List<IObtainer>();
			if (obtainedItem.ItemType != ItemType.Location)
				list.Add(_buyForResourcesObtainerFactory.Create(obtainedItem));

			// Subject items are cast to IItem to read their Subcategory, so a Subject that does
			// not implement IItem throws InvalidCastException here.
			if (obtainedItem.ItemType == ItemType.Subject &&
			    _categoriesService.Wardrobe.GetCategory(((IItem) obtainedItem).Subcategory)
				    .Any(it => it == "accessories"))
			{
				list.Add(_fromGiftObtainerFactory.Create(obtainedItem));
			}
			else
			{
				list.Add(_bundleObtainerFactory.Create(obtainedItem));
				list.Add(_fromEventObtainerFactory.Create(obtainedItem));
			}
			
			// A null result means the item is not a reward in any collection, and no entry is
			// added.
			var firstCollectionRewardedItem = _collectionsService.GetFirstCollectionRewardedItem(obtainedItem);
			if (firstCollectionRewardedItem != null)
				list.Add(_collectionRewardObtainerFactory.Create(obtainedItem, firstCollectionRewardedItem));
			
			return list;
		}
	}
}
