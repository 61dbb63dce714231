/*
 * Anything that can be closed through Close.
 */
namespace Ui.ActionMenu
{
  public interface IClosable
  {
    void Close();
  }
}
