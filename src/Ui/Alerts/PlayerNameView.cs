/*
 * Lets the player type a nickname or fill in a random one, shows how many characters are still
 * allowed, and passes the confirmed text to the view model. The view closes either from its close
 * button or when the view model raises CloseView.
 */
using Ui.Base;
using UnityEngine;
using UnityEngine.UI;
using Ui.Utils;

namespace Ui.Alerts {
	[ViewDefinition("Ui/Windows/PlayerName", "playername")]
	public sealed class PlayerNameView : AView<PlayerNameViewModel> {
		[SerializeField]
		private UiTextLocalizerComponent _symbolsLeftLocalizer;

        [SerializeField]
        private UiTextLocalizerComponent _confirmButtonTextLocalizer;

        [SerializeField]
        private UiTextLocalizerComponent _enterNameAlertTextLocalizer;

        [SerializeField]
        private InputField _nameInputField;

        /// <summary>
        /// Runs every frame. The remaining count is the view model's maximum minus the current text
        /// length, so a maximum of 16 and "Alex" gives 12. It is written into the one-slot array
        /// that OnViewModelReady creates.
        /// </summary>
        void Update() {
            int leftSymbols = ViewModel.MaximumNameLength - _nameInputField.text.Length;
            _symbolsLeftLocalizer.OutputObjects[0] = leftSymbols;
            _symbolsLeftLocalizer.SetText(string.Empty);

            _enterNameAlertTextLocalizer.SetKey("playername_description_later");

            _confirmButtonTextLocalizer.SetKey("playername_button_change");
        }

        public void OnRandomNameButtonClick() {
            string randomNickname = ViewModel.GetRandomName();
            _nameInputField.text = randomNickname;
        }

		public void OnСonfirmButtonClick() {
			string nickName = _nameInputField.text;
			ViewModel.SetName(nickName);
		}

		public void OnCloseButtonClick() {
			Close();
		}

		protected override void OnViewModelReady() {
            ViewModel.CloseView += OnCloseButtonClick;
			_symbolsLeftLocalizer.OutputObjects = new object[] { 0 };
		}

        void Awake() {
            StartCoroutine(_nameInputField.CarriageCorrection());
        }

		protected override void OnBeforeClose() {
		}

	}
}
