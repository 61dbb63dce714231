/*
 * Clothing item definition. It adds the intended gender, a placeholder slot and a preview-settings
 * id to the shared JSON item fields.
 */
namespace Skinning.Clothes
{
  using Newtonsoft.Json;

  using Npc;

  public class ClothDefinition : AItemDefinition, ISkinPartDefinition
  {
    /// <summary>
    /// Пол владельца, то есть для кого она рассчитана.
    /// </summary>
    [JsonProperty("sex")]
    [JsonConverter(typeof(ClothesBelongingConverter))]
    public ClothesBelonging ClothesBelonging { get; private set; }

    [JsonProperty("placeholder")]
    public string MetaSlot { get; private set; }

    [JsonProperty("preview_settings")]
    public string PreviewSettingsId { get; private set; }
  }
}
