/*
 * Character gender with fixed numeric values, Female as 0 and Male as 1.
 */
namespace Map.Objects.Characters
{
    public enum CharacterGender
    {
        Female = 0,
        Male = 1,
    }
}
