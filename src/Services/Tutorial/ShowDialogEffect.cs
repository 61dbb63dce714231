/*
 * Shows the tutorial dialog built from dialog_params while the effect is active. It keeps the
 * returned view so OnDestroy can close that exact dialog.
 */
using Newtonsoft.Json;
using Ui;
using Ui.Tutorial;
using Utils.Attributes;
using Zenject;

namespace Services.Tutorial
{
    [Tag("UI")]
    [Tag("DIALOG")]
    public class ShowDialogEffect : AEffect
    {
        [Inject] private UiManager _uiManager;
        
        /// <summary>
        /// Icon, texts and position for the dialog.
        /// </summary>
        [JsonProperty("dialog_params")] private TutorialDialogData data;

        private TutorialDialogView _tutorialDialogView;
        
        protected override void OnEffect()
        {
            _tutorialDialogView = _uiManager.Show<TutorialDialogView>(new TutorialDialogViewOptions(data));
        }

        protected override void OnDestroy()
        {
            _tutorialDialogView.Close();
        }
    }
}
