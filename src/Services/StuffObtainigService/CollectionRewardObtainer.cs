/*
 * IObtainer for the ForCollection type with no extra button text; its constructor keeps neither
 * argument and Obtain does nothing, so neither Processed nor Canceled is raised.
 */
using System;
using System.Collections.Generic;
using Services.CollectionsService;
using Zenject;

namespace Services.StuffObtainigService
{
	public class CollectionRewardObtainer : IObtainer
	{
		public ObtainerType ObtainerType
		{
			get { return ObtainerType.ForCollection; }
		}

		public IEnumerable<string> AdditionalButtonText
		{
			get { return null; }
		}

		public string PressOneMoreTimeTextKey { get; set; }
		public event Action Processed = () => { };
		public event Action Canceled = () => { };

		public CollectionRewardObtainer(IObtainableItem obtainableItem, Collection collection)
		{
		}

		public void Obtain()
		{
		}

		/// <summary>
		/// Zenject factory taking the item and collection at creation.
		/// </summary>
		public class Factory : PlaceholderFactory<IObtainableItem, Collection, CollectionRewardObtainer>
		{
		}
	}
}
