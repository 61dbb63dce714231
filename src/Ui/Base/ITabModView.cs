/*
 * IModView that can also set a tab by id or unset it.
 */
namespace Ui.Base
{
  public interface ITabModView : IModView
  {
    void SetTab(string tabId);
    void UnsetTab();
  }
}
