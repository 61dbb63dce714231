/*
 * JSON-mapped description of one collection: its id, localized name key, type, target gender,
 * reward, member items and images.
 */
namespace Services.CollectionsService
{
  using System.Collections.ObjectModel;
  using global::Skinning.Clothes;

  using Newtonsoft.Json;

  using Npc;

  using Services.Network.Responses;

  public class CollectionDefinition
  {
    [JsonProperty("collection_id")]
    public string Id { get; private set; }

    [JsonProperty("name_i18n")]
    public string NameI18N { get; private set; }

    [JsonProperty("collection_type")]
    public string CollectionType { get; private set; }

    /// <summary>
    /// CollectionsService.Init builds collections only for definitions whose gender matches the
    /// player's character.
    /// </summary>
    [JsonProperty("sex")]
    [JsonConverter(typeof(ClothesBelongingConverter))]
    public ClothesBelonging Gender { get; private set; }

    /// <summary>
    /// CollectionsService.Init maps these reward items to inventory items so it can tell which
    /// collection rewards a given item.
    /// </summary>
    [JsonProperty("rewards")]
    public Services.Network.Responses.MultiplayerService.CharacterLevelChangedResponse.Rewards CollectionReward { get; private set; }

    /// <summary>
    /// Each entry becomes one item of the Collection built from this definition; BodyPart and
    /// Subject entries also fill its BodyParts and Clothes lists.
    /// </summary>
    [JsonProperty("items")]
    public ReadOnlyCollection<CollectionItemData> Items { get; private set; }

    [JsonProperty("image_big")]
    public string BigImage { get; private set; }

    [JsonProperty("image_small")]
    public string SmallImage { get; private set; }

    [JsonProperty("preview_settings")]
    public string PreviewSettings { get; private set; }
  }
}
