/*
 * Gift cooldown update, in which the JSON cooldown number is stored in UnlockTime as a double.
 */
using Newtonsoft.Json;

namespace Services.Network.Messages
{
	public class GiftCooldownUpdatedMessage
	{
		[JsonProperty("gift_id")] public string GiftId;
		[JsonProperty("cooldown")] public double UnlockTime;
	}
}
