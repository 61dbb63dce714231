/*
 * Abstract base for item definitions that Newtonsoft.Json fills from JSON. Each snake_case key
 * maps onto a property with a private setter, and one method looks up a pattern by its id.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

public abstract class AItemDefinition
{
  [JsonProperty("item_id")]
  public string Id { get; private set; }

  [JsonProperty("patterns")]
  public ReadOnlyCollection<PatternDefinition> Patterns { get; private set; }

  [JsonProperty("max_count")]
  public int MaxCount { get; private set; }

  [JsonProperty("name_i18n_key")]
  public string LocalizationKey { get; private set; }

  [JsonProperty("subcategory")]
  public string SubCategory { get; private set; }

  [JsonProperty("buyable")]
  public bool Buyable { get; private set; }

  [JsonProperty("composite_bundle")]
  public string CompositeBundleName { get; private set; }

  [JsonProperty("preview_bundle")]
  public string PreviewBundleName { get; private set; }

  [JsonProperty("price")]
  public int Price { get; private set; }

  public PatternDefinition GetPatternByName(string name)
  {
    // First throws InvalidOperationException when no pattern has this id, which includes an empty
    // list; if several match, the earliest in the list wins.
    return Patterns.First(p => p.Id == name);
  }
}
