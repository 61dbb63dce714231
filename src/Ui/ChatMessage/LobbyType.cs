/*
 * Lobby kinds, from DefaultLobby 0 to LobbyWithEvent 3.
 */
namespace Ui.ChatMessage
{
  public enum LobbyType
  {
    DefaultLobby,
    CurrentLobby,
    LobbyWithFriend,
    LobbyWithEvent
  }
}
