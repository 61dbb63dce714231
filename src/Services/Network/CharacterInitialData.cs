/*
 * Pairs a chosen character gender with a preset id, both set by the constructor.
 */
using Map.Objects.Characters;

namespace Services.Network
{
	public class CharacterInitialData
	{
		public CharacterGender CharacterGender;
		public string PresetId;

		public CharacterInitialData(CharacterGender characterGender, string presetId)
		{
			CharacterGender = characterGender;
			PresetId = presetId;
		}
	}
}
