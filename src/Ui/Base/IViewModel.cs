/*
 * View-model hooks for when the view is ready and before it closes.
 */
namespace Ui.Base
{
  public interface IViewModel
  {
    void ProcessViewReady();
    void ProcessBeforeViewClosed();
  }
}
