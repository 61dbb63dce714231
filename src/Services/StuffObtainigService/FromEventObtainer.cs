/*
 * Points the player to the events screen to get an item: Obtain shows EventsView and raises
 * Processed at once, without waiting for the window to close; Canceled is never raised.
 */
using System;
using System.Collections.Generic;
using Ui.Events;
using Zenject;

namespace Services.StuffObtainigService
{
	public class FromEventObtainer : IObtainer
	{
		public event Action Processed = () => { };
		public event Action Canceled = () => { };

		public ObtainerType ObtainerType { get { return ObtainerType.FromEvent; } }
		public IEnumerable<string> AdditionalButtonText { get { return null; } }
		public string PressOneMoreTimeTextKey { get; set; }
		private readonly Ui.UiManager _uiManager;

		public FromEventObtainer(Ui.UiManager uiManager, IObtainableItem obtainableItem)
		{
			_uiManager = uiManager;
		}

		public void Obtain()
		{
			_uiManager.ShowWindow<EventsView>();
			Processed();
		}

		/// <summary>
		/// Zenject factory taking the item at creation.
		/// </summary>
		public class Factory : PlaceholderFactory<IObtainableItem, FromEventObtainer>
		{
		}
	}
}
