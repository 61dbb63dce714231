/*
 * Chat channels, passed to INetworkService.SendChatMessage.
 */
namespace Ui.Chat
{
  public enum ChatType
  {
    Global,
    Conversations,
    Private,
    Local
  }
}
