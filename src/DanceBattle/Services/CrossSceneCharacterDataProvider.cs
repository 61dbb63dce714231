/*
 * Holds an initial rating that code can set and read later.
 */
namespace DanceBattle.Services
{
    public class CrossSceneCharacterDataProvider
    {
        public int InitialRating { get; set; }
    }
}
