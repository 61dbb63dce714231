/*
 * Provides a character's display data and gender, and raises DisplayDataChanged with the new
 * display data.
 */
using System;
using Services.Skinning;

namespace Map.Objects.Characters
{
    public interface ILookUpProvider
    {
        event Action<CharacterDisplayData> DisplayDataChanged;


        CharacterDisplayData DisplayData { get; }
        CharacterGender Gender { get; }
    }
}
