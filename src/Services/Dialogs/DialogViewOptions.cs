/*
 * Wraps one DialogData as view options for DialogViewModel.SetViewOptions.
 */
using Ui.Base;

namespace Services.Dialogs
{
  public class DialogViewOptions : IViewOptions
  {
    public DialogData DialogData;

    public DialogViewOptions(DialogData dialogData)
    {
      this.DialogData = dialogData;
    }
  }
}
