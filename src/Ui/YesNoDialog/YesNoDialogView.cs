/*
 * Shows a localized yes/no dialog and records which button closed it. Options arrive in one of two
 * ways. The base view supplies ViewOptions and ViewModel when it calls OnViewModelReady, or
 * SetViewOptions passes them in directly and builds a fresh view model. OnViewModelReady then
 * loads the options into the model. Redraw copies the texts, sprites and visibility onto the
 * serialized UI elements and applies the window mode last. The button handlers store a result in
 * ViewModel and then close the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Services.Dialogs;
using Ui.Base;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.YesNoDialog
{
	[ViewDefinition("Ui/Windows/YesNoDialog", "dialog", UiLayer.Dialog)]
	public class YesNoDialogView : AView<YesNoDialogViewModel>
	{
		[Serializable]
		public class SpriteType
		{
			public ButtonColor Type;
			public Sprite Sprite;
		}

		/// <summary>
		/// Dialog mode makes the fog fully transparent, shows the close button, and shows No only
		/// when a No key exists. Alert mode sets the fog to half alpha, hides close and No, and
		/// forces the blue Yes sprite. The setter reads _yesNoDialogViewModel, so it must run after
		/// that field is set.
		/// </summary>
		public YesNoDialogViewModel.WindowMode Mode
		{
			get { return _mode; }
			private set
			{
				_mode = value;

				switch (_mode) {
					case YesNoDialogViewModel.WindowMode.Dialog:
						_backgroundFogImage.color = new Color(
							_backgroundFogImage.color.r, _backgroundFogImage.color.g, _backgroundFogImage.color.b, 0f);
						_titleBackgroundImage.sprite = _dialogBackgroundSprite;
						_closeButton.gameObject.SetActive(true);
						_noButton.gameObject.SetActive(!string.IsNullOrEmpty(_yesNoDialogViewModel.NoButtonKey));
						break;
					case YesNoDialogViewModel.WindowMode.Alert:
						_backgroundFogImage.color = new Color(
							_backgroundFogImage.color.r, _backgroundFogImage.color.g, _backgroundFogImage.color.b, 0.5f);
						_titleBackgroundImage.sprite = _alertBackgroundSprite;
						_closeButton.gameObject.SetActive(false);
						// Replaces the Yes sprite chosen from the configured colour, whatever that
						// colour is. First throws InvalidOperationException if _buttonSprites has
						// no Blue entry.
						_yesButtonImage.sprite =
							_buttonSprites.First(it => it.Type == ButtonColor.Blue).Sprite;
						_noButton.gameObject.SetActive(false);
						break;
					default:
						throw new Exception(string.Format(
							"Unsupported window mode '{0}'", Mode));
				}
			}
		}

		[SerializeField]
		private Image _backgroundFogImage;
		[SerializeField]
		private Image _titleBackgroundImage;

		[SerializeField]
		private Sprite _dialogBackgroundSprite;
		[SerializeField]
		private Sprite _alertBackgroundSprite;

		[SerializeField]
		private UiTextLocalizerComponent _titleText;

		[SerializeField]
		private Button _closeButton;

		[SerializeField]
		private UiTextLocalizerComponent _mainText;
		[SerializeField]
		private Button _noButton;
		[SerializeField]
		private UiTextLocalizerComponent _yesButttonText;
		[SerializeField]
		private UiTextLocalizerComponent _noButtonText;

		[SerializeField]
		private Image _yesButtonImage;
		[SerializeField]
		private Image _noButtonImage;

		[SerializeField]
		private Image _underMainTextImage;
		[SerializeField] 
		private Image _yesButtonIcon;
		[SerializeField] 
		private Image _noButtonIcon;

		[SerializeField]
		private GameObject _imagePlaceholder;

		[SerializeField]
		private List<SpriteType> _buttonSprites;

		private YesNoDialogViewModel.WindowMode _mode;
		private YesNoDialogViewOptions _yesNoDialogViewOptions;
		private YesNoDialogViewModel _yesNoDialogViewModel;

		/// <summary>
		/// Direct path: the options are kept and a new view model is created, so the
		/// null-coalescing in OnViewModelReady keeps both instead of using the base properties.
		/// </summary>
		public void SetViewOptions(YesNoDialogViewOptions yesNoDialogViewOptions)
		{
			_yesNoDialogViewOptions = yesNoDialogViewOptions;
			_yesNoDialogViewModel = new YesNoDialogViewModel();
			OnViewModelReady();
		}

		public void OnYesButtonClick()
		{
			ViewModel.SetResult(true);
			Close();
		}

		public void OnNoButtonClick()
		{
			ViewModel.SetResult(false);
			Close();
		}

		public void OnCloseButtonClick()
		{
			ViewModel.SetResult(false);
			Close();
		}

		/// <summary>
		/// In Dialog mode, a fog click closes the view without SetResult, so the model keeps its
		/// stored result, which is false unless Yes set it. In Alert mode the click is ignored, so
		/// Yes is the only visible way out.
		/// </summary>
		public void OnBackgroundFogImageClick()
		{
			switch (Mode) {
				case YesNoDialogViewModel.WindowMode.Dialog:
					Close();
					break;
				case YesNoDialogViewModel.WindowMode.Alert:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		protected override void OnViewModelReady()
		{
			// Falls back to the base properties only when SetViewOptions has not run. The cast
			// throws InvalidCastException if ViewOptions holds another options type.
			_yesNoDialogViewOptions = _yesNoDialogViewOptions ?? (YesNoDialogViewOptions) ViewOptions;
			_yesNoDialogViewModel = _yesNoDialogViewModel ?? ViewModel;
			_yesNoDialogViewModel.SetViewOptions(_yesNoDialogViewOptions);

			Redraw();
		}

		/// <summary>
		/// Each colour lookup uses First, which throws when _buttonSprites has no entry for that
		/// colour. Images and icons whose sprite is null are hidden rather than shown blank.
		/// </summary>
		private void Redraw()
		{
			_titleText.SetKey(_yesNoDialogViewModel.TitleKey);
			_mainText.OutputObjects = _yesNoDialogViewModel.MainTextObjects.ToArray();
			_mainText.SetKey(_yesNoDialogViewModel.MainTextKey);
			_yesButttonText.OutputObjects = _yesNoDialogViewModel.YesButtonObjects.ToArray();
			_yesButttonText.SetKey(_yesNoDialogViewModel.YesButtonKey);
			_noButtonText.OutputObjects = _yesNoDialogViewModel.NoButtonObjects.ToArray();
			_noButtonText.SetKey(_yesNoDialogViewModel.NoButtonKey);
			_yesButtonImage.sprite =
				_buttonSprites.First(it => it.Type == _yesNoDialogViewModel.YesButtonColor).Sprite;
			_noButtonImage.sprite = _buttonSprites.First(it => it.Type == _yesNoDialogViewModel.NoButtonColor).Sprite;
			_underMainTextImage.sprite = _yesNoDialogViewModel.UnderMainTextSprite;
			_imagePlaceholder.SetActive(_yesNoDialogViewModel.UnderMainTextSprite != null);
			_yesButtonIcon.sprite = _yesNoDialogViewModel.YesButtonIconSprite;
			_yesButtonIcon.gameObject.SetActive(_yesNoDialogViewModel.YesButtonIconSprite != null);
			_noButtonIcon.sprite = _yesNoDialogViewModel.NoButtonIconSprite;
			_noButtonIcon.gameObject.SetActive(_yesNoDialogViewModel.NoButtonIconSprite != null);

			// Set last because Alert mode overrides the Yes sprite and the No button visibility
			// that the lines above assigned.
			Mode = _yesNoDialogViewModel.Mode;
		}

		protected override void OnBeforeClose()
		{
		}
	}
}
