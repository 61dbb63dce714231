/*
 * JSON-mapped reference to one collection member, made of an item id, a pattern id and a type. It
 * has value equality, so CollectionItemsFactory can cache items by it.
 */
namespace Services.CollectionsService
{
  using Newtonsoft.Json;

  public class CollectionItemData
  {
    [JsonProperty("item_id")]
    public string Id { get; private set; }

    [JsonProperty("pattern_id")]
    public string Pattern { get; private set; }

    [JsonProperty("type")]
    public CollectionItemType CollectionItemType { get; private set; }

    public override bool Equals(object obj)
    {
      var other = obj as CollectionItemData;
      if (other == null)
      {
        return false;
      }

      return Id == other.Id && Pattern == other.Pattern && CollectionItemType == other.CollectionItemType;
    }

    public override int GetHashCode()
    {
      int hash = 1;
      // Id must not be null, or GetHashCode throws, while a null Pattern adds 0. Equal objects
      // give equal sums because the same three fields decide Equals.
      hash += Id.GetHashCode();
      hash += CollectionItemType.GetHashCode();
      hash += Pattern == null ? 0 : Pattern.GetHashCode();

      return hash;
    }
  }
}
