/*
 * Typed server response whose payload is a list of NPC definitions.
 */
namespace Npc {
	using System.Collections.Generic;
	using Services.Network.Responses;

	public sealed class GetNpcDefinitionsResponse : AServerResponse<List<NpcDefinition>> {}
}
