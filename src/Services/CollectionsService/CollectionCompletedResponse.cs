/*
 * Plain data payload passed to the multiplayer service's CollectionCompleted event.
 */
namespace Services.CollectionsService
{
  public class CollectionCompletedResponse
  {
    public int uid;
    public int cid;
    public string collection_id;
    public float server_ts;
  }
}
