/*
 * Body part item definition. It adds the intended gender, a placeholder slot and a
 * preview-settings id to the shared JSON item fields.
 */
namespace Skinning.BodyParts
{
  using Newtonsoft.Json;

  using Npc;

  public class BodyPartDefinition : AItemDefinition, ISkinPartDefinition
  {
    /// <summary>
    /// Пол владельца, то есть для кого она рассчитана.
    /// </summary>
    [JsonProperty("sex")]
    [JsonConverter(typeof(BodypartsBelongingConverter))]
    public BodyPartBelonging BodyPartBelonging { get; private set; }

    [JsonProperty("placeholder")]
    public string MetaSlot { get; private set; }

    [JsonProperty("preview_settings")]
    public string PreviewSettingsId { get; private set; }
  }
}
