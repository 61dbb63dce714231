/*
 * Struct pairing cid and uid with a GetCharacterStateResponse.Money value.
 */
namespace Services.Network.Responses.MultiplayerService
{
public struct CharacterCurrenciesChangedResponse{

  public int cid;
  public int uid;

  public GetCharacterStateResponse.Money currency;
}
}
