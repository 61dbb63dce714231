/*
 * JSON shape of a placed NPC: its definition id, spawn cell and state id.
 */
namespace Npc {
	using Newtonsoft.Json;
	using UnityEngine;

	public class NpcData {
		[JsonProperty("npc_id")]
		public string DefId;
		[JsonProperty("spawn")]
		public Vector2Int Position;
		[JsonProperty("state_id")]
		public string State;
	}
}
