/*
 * Player-side character refresher: the shared view, score, animation, timeline and stats models go
 * to the base class. This class keeps the fail-sound player and the dance recorder and initializes
 * both in Refresh.
 */
using DanceBattle.Animations;
using DanceBattle.Character;
using DanceBattle.DanceMachine;
using DanceBattle.DataRefreshers;
using DanceBattle.MusicPlayer;
using DanceBattle.Score;
using DanceBattle.TimeLine.DataModel;

namespace DanceBattle.Installers
{
  public class PlayerCharacterDataRefresher : ACharacterDataModelRefresher<PlayerCharacterContainerDataProvider>
  {
    private readonly FailSoundPlayer _failSoundPlayer;
    private readonly IDanceRecorder _danceRecorder;

    public PlayerCharacterDataRefresher(IDanceRecorder danceRecorder,
      CharacterViewModel characterViewModel, ScoreDataModel scoreDataModel,
      AnimationProvider animationProvider, TimeLineModel timeLineModel,
      PlayerCharacterContainerDataProvider containerDataProvider, CharacterStatsDataModel characterStatsDataModel,
      FailSoundPlayer failSoundPlayer) : base(
      characterViewModel, scoreDataModel, animationProvider, timeLineModel, characterStatsDataModel,
      containerDataProvider)
    {
      _danceRecorder = danceRecorder;
      _failSoundPlayer = failSoundPlayer;
    }

    protected override void Refresh()
    {
      // Reads FailSound from the player container, so a sound is set only if the provider's
      // three-argument SetData has run.
      _failSoundPlayer.Init(ContainerDataProvider.FailSound);
      _danceRecorder.Init();
    }
  }
}
