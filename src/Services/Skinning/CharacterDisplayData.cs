/*
 * Holds the two SkeletonDisplayData values, Nw and Sw, that CharacterDisplayDataFuture.Complete
 * builds for one character.
 */
namespace Services.Skinning
{
    public class CharacterDisplayData
    {
        public SkeletonDisplayData Nw;
        public SkeletonDisplayData Sw;

        public CharacterDisplayData(SkeletonDisplayData nw, SkeletonDisplayData sw)
        {
            Nw = nw;
            Sw = sw;
        }
    }
}
