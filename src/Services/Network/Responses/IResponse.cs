/*
 * Response contract: each response exposes an Error value named error.
 */
namespace Services.Network.Responses
{
  public interface IResponse
  {
    Error error { get; }
  }
}
