/*
 * Maps the JSON key "sid" onto TypeName when cloth blueprint data is deserialized.
 */
using Newtonsoft.Json;
using Skinning.Clothes;

namespace Services.Network.Data
{
	public class ClothBlueprintData
	{
		[JsonProperty("sid")]
		public string TypeName;
	}
}
