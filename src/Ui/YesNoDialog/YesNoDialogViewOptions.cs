/*
 * Carries everything a yes/no dialog needs: localization keys, format arguments for the main text
 * and both buttons, button colours and icons, the window mode and a result callback. Only the
 * title, main-text and yes keys are required. The defaults are a green Yes, a red No, no No
 * button, no icons, Auto mode and no callback. The KeySet constructor unpacks its four keys and
 * forwards everything to the main constructor.
 */
using Services.Dialogs;
using Ui.Base;
using UnityEngine;

namespace Ui.YesNoDialog
{
	public class YesNoDialogViewOptions : IViewOptions
	{
		/// <summary>
		/// Receives true when Yes was pressed and false for No or the close button.
		/// </summary>
		public delegate void ButtonPressedDelegate(bool yesNo);

		public enum WindowMode
		{
			Dialog,
			Alert,
			Auto
		}

		/// <summary>
		/// Groups the four text keys so they can be passed as one value. The keys can be set only
		/// through this constructor.
		/// </summary>
		public class KeySet
		{
			public KeySet(string titleKey, string mainTextKey, string yesButtonKey, string noButtonKey)
			{
				TitleKey = titleKey;
				MainTextKey = mainTextKey;
				YesButtonKey = yesButtonKey;
				NoButtonKey = noButtonKey;
			}

			public string TitleKey { get; private set; }
			public string MainTextKey { get; private set; }
			public string YesButtonKey { get; private set; }
			public string NoButtonKey { get; private set; }
		}

		public string TitleKey;
		public string MainTextKey;
		public object[] MainTextObjects;
		public string YesButtonKey;
		public string NoButtonKey;
		public ButtonColor YesButtonColor;
		public ButtonColor NoButtonColor;
		public Sprite UnderMainTextSprite;
		public Sprite YesButtonIconSprite;
		public Sprite NoButtonIconSprite;
		public WindowMode Mode;
		public ButtonPressedDelegate ButtonPressed;

		/// <summary>
		/// noButtonKey defaults to null, which in Auto mode turns the dialog into a single-button
		/// alert.
		/// </summary>
		public YesNoDialogViewOptions(string titleKey, string mainTextKey, string yesButtonKey,
			ButtonPressedDelegate buttonPressed = null,
			string noButtonKey = null, object[] mainTextObjects = null, object[] yesButtonObjects = null,
			object[] noButtonObjects = null, ButtonColor yesButtonColor = ButtonColor.Green,
			ButtonColor noButtonColor = ButtonColor.Red, Sprite iconSprite = null,
			Sprite iconSpriteYes = null, Sprite noButtonIconSprite = null, WindowMode mode = WindowMode.Auto)
		{
			TitleKey = titleKey;
			MainTextKey = mainTextKey;
			// Null argument arrays become empty arrays, because the view calls ToArray on them and
			// would throw on null.
			MainTextObjects = mainTextObjects ?? new object[0];
			YesButtonObjects = yesButtonObjects ?? new object[0];
			NoButtonObjects = noButtonObjects ?? new object[0];
			YesButtonKey = yesButtonKey;
			NoButtonKey = noButtonKey;
			ButtonPressed = buttonPressed;
			YesButtonColor = yesButtonColor;
			NoButtonColor = noButtonColor;
			// iconSprite is the picture under the main text, iconSpriteYes is the Yes button's
			// icon, and noButtonIconSprite is the No button's icon; the view hides any whose value
			// is null.
			UnderMainTextSprite = iconSprite;
			Mode = mode;
			YesButtonIconSprite = iconSpriteYes;
			NoButtonIconSprite = noButtonIconSprite;
		}

		/// <summary>
		/// The same, with the four texts given as one key set.
		/// </summary>
		public YesNoDialogViewOptions(KeySet keySet, ButtonPressedDelegate buttonPressed = null,
			object[] mainTextObjects = null, object[] yesButtonObjects = null, object[] noButtonObjects = null,
			ButtonColor yesButtonColor = ButtonColor.Green, ButtonColor noButtonColor = ButtonColor.Red,
			Sprite iconSprite = null, Sprite iconSpriteYes = null, Sprite noButtonIconSprite = null, WindowMode mode = WindowMode.Auto)
			: this(keySet.TitleKey, keySet.MainTextKey, keySet.YesButtonKey, buttonPressed, keySet.NoButtonKey, mainTextObjects,
				yesButtonObjects, noButtonObjects, yesButtonColor, noButtonColor, iconSprite, iconSpriteYes, noButtonIconSprite, mode)
		{
		}

		public object[] NoButtonObjects { get; set; }

		public object[] YesButtonObjects { get; set; }
	}
}
