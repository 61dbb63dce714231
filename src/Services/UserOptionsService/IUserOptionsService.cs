/*
 * Settable sound and music volumes and a localization string, plus Init.
 */
namespace Services.UserOptionsService
{
  public interface IUserOptionsService
  {
    float SoundVolume { get; set; }
    
    float MusicVolume { get; set; }

    string Localization { get; set; }

    void Init();
  }
}
