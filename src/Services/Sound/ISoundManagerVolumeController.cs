/*
 * Sets one volume level on the given layers. NonMusicLayers lists layer names.
 */
namespace Services.Sound
{
    public interface ISoundManagerVolumeController
    {
        void SetVolume(float level, params string[] layers);

        string[] NonMusicLayers { get; }
    }
}
