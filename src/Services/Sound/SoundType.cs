/*
 * Sound categories that ISoundLoader and ISoundManager take alongside a sound id.
 */
namespace Services.Sound
{
    public enum SoundType
    {
        Music,
        Ambient,
        Interactions,
        Ui,
        DanceMusic,
        DanceSounds
    }
}
