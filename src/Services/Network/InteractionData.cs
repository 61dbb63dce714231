/*
 * Maps an interaction record's JSON id, sender, target and interaction kind onto named fields.
 */
using Newtonsoft.Json;

namespace Services.Network
{
	public class InteractionData
	{
		[JsonProperty("id")] public int Aid;
		[JsonProperty("sender_id")] public int InitiatorId;
		[JsonProperty("target_id")] public int AcceptorId;
		[JsonProperty("interaction_id")] public string InteractionType;
	}
}
