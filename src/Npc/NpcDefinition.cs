/*
 * JSON model of an NPC definition: its id, gender, spawn point with facing, and a list of named
 * visual states. Each state lists clothing and body-part entries as id and pattern pairs, plus the
 * idle animations to pick from.
 */
namespace Npc {
	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Map.Objects.Characters;
	using Map.Objects.Characters.Directions;

	[Serializable]
	public class NpcDefinition {
		[JsonProperty("npc_id")]
		public string Id;

		[JsonProperty("states")]
		public List<State> States;

		[JsonProperty("sex")]
		[JsonConverter(typeof(GenderConverter))]
		public CharacterGender Gender;

		[JsonProperty("spawn")]
		public NpcSpawnData SpawnData;

		[Serializable]
		public class NpcSpawnData {
			[JsonProperty("x")]
			public int X;
			[JsonProperty("y")]
			public int Y;

			[JsonProperty("rotation")]
			public CharacterDirection Rotation;
		}

		[Serializable]
		public class State {
			/// <summary>
			/// The JSON key is subjects, while the field is named Clothes.
			/// </summary>
			[JsonProperty("subjects")]
			public List<SubjectState> Clothes;

			[JsonProperty("body")]
			public List<SubjectState> BodyParts;

			[JsonProperty("state_id")]
			public string Id;

			/// <summary>
			/// Used as the default when the JSON has no idle_animations. A present list replaces
			/// these defaults.
			/// </summary>
			[JsonProperty("idle_animations", ObjectCreationHandling = ObjectCreationHandling.Replace)]
			public List<string> IdleAnimations = new List<string> {
				"idle_shake_the_dust",
				"idle_shifted_pose_1",
				"idle_shifted_pose_2",
				"idle_touch_face",
				"idle_view_phone",
				"idle_consult_a_watch",
				"idle_browse_shoes"
			};

			public class SubjectState {
				[JsonProperty("sid")]
				public string Id;

				[JsonProperty("pattern")]
				public string Pattern;
			}
		}
	}
}
