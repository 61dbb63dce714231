/*
 * Show policies: Deferred is 0 and Immediate is 1.
 */
namespace Ui.Base
{
  public enum ShowPolicy
  {
    Deferred,
    Immediate
  }
}
