/*
 * Carries the two SkinBuildParams that CharacterDisplayDataFuture turns into one skin each,
 * NwParams and SwParams, and it sets both once in the constructor.
 */
namespace Services.Skinning
{
    public class SkinBuildParamsSet
    {
        public SkinBuildParamsSet(CharacterDisplayDataFuture.SkinBuildParams nwParams, CharacterDisplayDataFuture.SkinBuildParams swParams)
        {
            NwParams = nwParams;
            SwParams = swParams;
        }

        public CharacterDisplayDataFuture.SkinBuildParams NwParams { get; private set; }
        public CharacterDisplayDataFuture.SkinBuildParams SwParams { get; private set; }
    }
}
