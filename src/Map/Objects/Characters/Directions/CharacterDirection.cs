/*
 * Eight compass directions in clockwise order starting at N, with the values 0 to 7.
 */
namespace Map.Objects.Characters.Directions
{
    public enum CharacterDirection
    {
        N,
        NE,
        E,
        SE,
        S,
        SW,
        W,
        NW
    }
}
