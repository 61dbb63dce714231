/*
 * Carries the tutorial dialog data from whatever opens the dialog to
 * TutorialDialogViewModel.SetViewOptions.
 */
using Services.Tutorial;
using Ui.Base;

namespace Ui.Tutorial
{
    public class TutorialDialogViewOptions: IViewOptions
    {
        public TutorialDialogData DialogData;

        public TutorialDialogViewOptions(TutorialDialogData dialogData)
        {
            DialogData = dialogData;
        }
    }
}
