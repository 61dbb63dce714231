/*
 * Exposes a YesNoDialogViewOptions to the view as read-only properties and maps its three-way mode
 * to a two-way one. It also holds the chosen result until the view closes. SetViewOptions must run
 * before any property is read, because every getter dereferences _viewOptions and throws
 * NullReferenceException while it is null.
 */
using System.Collections.Generic;
using Services.Dialogs;
using Ui.Base;
using UnityEngine;

namespace Ui.YesNoDialog
{
	public class YesNoDialogViewModel : AViewModel
	{
		public enum WindowMode
		{
			Dialog,
			Alert
		}

		public ButtonColor YesButtonColor
		{
			get { return _viewOptions.YesButtonColor; }
		}

		public ButtonColor NoButtonColor
		{
			get { return _viewOptions.NoButtonColor; }
		}

		public string YesButtonKey
		{
			get { return _viewOptions.YesButtonKey; }
		}

		public string NoButtonKey
		{
			get { return _viewOptions.NoButtonKey; }
		}

		public string TitleKey
		{
			get { return _viewOptions.TitleKey; }
		}

		public string MainTextKey
		{
			get { return _viewOptions.MainTextKey; }
		}

		public IEnumerable<object> MainTextObjects
		{
			get { return _viewOptions.MainTextObjects; }
		}

		public IEnumerable<object> YesButtonObjects
		{
			get { return _viewOptions.YesButtonObjects; }
		}

		public IEnumerable<object> NoButtonObjects
		{
			get { return _viewOptions.NoButtonObjects; }
		}

		public Sprite YesButtonIconSprite
		{
			get { return _viewOptions.YesButtonIconSprite; }
		}

		public Sprite NoButtonIconSprite
		{
			get { return _viewOptions.NoButtonIconSprite; }
		}

		public Sprite UnderMainTextSprite
		{
			get { return _viewOptions.UnderMainTextSprite; }
		}

		public WindowMode Mode
		{
			get
			{
				switch (_viewOptions.Mode) {
					case YesNoDialogViewOptions.WindowMode.Dialog:
						return WindowMode.Dialog;
					case YesNoDialogViewOptions.WindowMode.Alert:
						return WindowMode.Alert;
					case YesNoDialogViewOptions.WindowMode.Auto:
						// Auto example: a NoButtonKey that is null or "" gives Alert with a single
						// button, and any other key gives Dialog.
						return string.IsNullOrEmpty(NoButtonKey) ? WindowMode.Alert : WindowMode.Dialog;
					default:
						throw new System.Exception(string.Format(
							"Unsupported window mode '{0}'", _viewOptions.Mode));
				}
			}
		}

		private YesNoDialogViewOptions _viewOptions;
		/// <summary>
		/// Stays false unless SetResult(true) is called, so closing by any other route reports
		/// false.
		/// </summary>
		private bool _result;

		public void SetViewOptions(YesNoDialogViewOptions viewOptions)
		{
			_viewOptions = viewOptions;
		}

		public void SetResult(bool result)
		{
			_result = result;
		}

		/// <summary>
		/// On close, passes the stored result to the caller's callback, if one was given; with no
		/// callback nothing is reported.
		/// </summary>
		protected override void OnBeforeViewClosed()
		{
			if (_viewOptions.ButtonPressed == null) {
				return;
			}

			_viewOptions.ButtonPressed(_result);
		}
	}
}
