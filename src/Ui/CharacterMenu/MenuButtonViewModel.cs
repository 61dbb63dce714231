/*
 * Holds what one menu button shows and decides what a click does. The wider constructor chains to
 * the narrower one and then adds prices and free text. ClickHandle reads the activity strategy at
 * click time and runs the handler that matches it.
 */
using Assets.Scripts.Ui.CharacterMenu.Strategy;
using System;

namespace Ui.CharacterMenu
{
	public class MenuButtonViewModel
	{
		public MenuButtonViewModel(string nameKey, string spriteName, Action activeHandler, Action inactiveHandler = null, AValueStrategy<bool> active = null, int? softPrice = null, int? hardPrice = null, AValueStrategy<string> freeText = null, string id = "") : this(nameKey, spriteName, activeHandler, inactiveHandler, active, id)
		{
			SoftPrice = softPrice;
			HardPrice = hardPrice;
			FreeText = freeText;
		}

		public MenuButtonViewModel(string nameKey, string spriteName, Action activeHandler, Action inactiveHandler, AValueStrategy<bool> activeStrategy, string id)
		{
			Id = id;
			// A missing strategy becomes an always-true dummy, so Active is never null and the
			// button starts active.
			if (activeStrategy == null)
			{
				activeStrategy = new DummyStrategy<bool>(true);
			}
			Active = activeStrategy;

			NameKey = nameKey;
			SpriteName = spriteName;
			_activeHandler = activeHandler;
			_inactiveHandler = inactiveHandler;
		}

		public string Id { get; private set; }
		public string NameKey { get; private set; }
		public string SpriteName { get; private set; }
		public int? SoftPrice { get; private set; }
		public int? HardPrice { get; private set; }
		public AValueStrategy<string> FreeText { get; private set; }
		public AValueStrategy<bool> Active { get; private set; }

		private readonly Action _activeHandler;
		private readonly Action _inactiveHandler;

		public void ClickHandle()
		{
			// If the handler for the current state is null, the click does nothing. This is how
			// buttons with no handlers and a false strategy stay inert.
			if (Active.Value.Value)
			{
				if (_activeHandler != null)
					_activeHandler();
			}
			else
			{
				if (_inactiveHandler != null)
					_inactiveHandler();
			}
		}
	}
}
