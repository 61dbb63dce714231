/*
 * Directs the player to the global chat to get an item as a gift.
 */
using System;
using System.Collections.Generic;
using Ui.Chat;
using Zenject;

namespace Services.StuffObtainigService
{
	public class FromGiftObtainer : IObtainer
	{
		public event Action Processed = () => { };
		public event Action Canceled = () => { };

		public ObtainerType ObtainerType { get { return ObtainerType.FromGift; } }
		public IEnumerable<string> AdditionalButtonText { get { return null; } }
		public string PressOneMoreTimeTextKey { get; set; }

		private readonly Ui.UiManager _uiManager;
		
		public FromGiftObtainer(Ui.UiManager uiManager, IObtainableItem item)
		{
			_uiManager = uiManager;
		}

		public void Obtain()
		{
			// Open windows are cleared first so chat opens on its own; Processed is raised before
			// customization closes, so subscribers run while it is still open.
			_uiManager.CloseAllWindows();
			_uiManager.ShowChat(new ChatViewOptions(ChatType.Global));
			Processed();
			_uiManager.CloseCustomization();
		}

		public class Factory : PlaceholderFactory<IObtainableItem, FromGiftObtainer>
		{
		}
	}
}
