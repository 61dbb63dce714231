/*
 * Struct pairing cid and uid with a GetCharacterStateResponse.Stats value.
 */
namespace Services.Network.Responses.MultiplayerService
{
public struct CharacterStatsChangedResponse
{
  public int cid;
  public int uid;
  public GetCharacterStateResponse.Stats stats;
}
}
