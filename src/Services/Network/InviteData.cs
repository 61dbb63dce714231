/*
 * Carries one event id, read from the JSON field eventId.
 */
using Newtonsoft.Json;

namespace Services.Network
{
	public class InviteData
	{
		[JsonProperty("eventId")] public int Id;
	}
}
