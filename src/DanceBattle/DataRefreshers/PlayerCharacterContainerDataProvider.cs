/*
 * Extends the container data with a fail sound. The three-argument SetData stores the sound before
 * passing the rest to the base SetData.
 */
using DanceBattle.Services;
using DanceBattle.Tmp;

namespace DanceBattle.DataRefreshers
{
  public class PlayerCharacterContainerDataProvider : AContainerDataProvider
  {
    public string FailSound { get; private set;}

    public void SetData(TrackData trackData, CharacterInitialData characterInitialData,string failSound)
    {
      FailSound = failSound;
      SetData(trackData,characterInitialData);
    }
  }
}
