/*
 * Chat panel states, from Closed 0 to Opened 2.
 */
namespace Ui.Chat
{
  public enum ChatOpeningMode
  {
    Closed,
    PartiallyOpened,
    Opened
  }
}
