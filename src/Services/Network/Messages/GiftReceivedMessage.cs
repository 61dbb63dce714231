/*
 * Notification of a received gift, holding its id plus the sender's name and numeric id.
 */
using Newtonsoft.Json;

namespace Services.Network.Messages
{
	public class GiftReceivedMessage
	{
		[JsonProperty("gift_id")] public string GiftId;
		[JsonProperty("sender_name")] public string SenderName;
		[JsonProperty("sender_id")] public int SenderId;
	}
}
