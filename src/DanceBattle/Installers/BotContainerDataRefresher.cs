/*
 * Refresher for the bot's side. After the shared models are refreshed, it gives the provider's
 * recorded input events to the InputPlayer.
 */
using DanceBattle.Animations;
using DanceBattle.Character;
using DanceBattle.DataRefreshers;
using DanceBattle.InputSource;
using DanceBattle.Score;
using DanceBattle.TimeLine.DataModel;

namespace DanceBattle.Installers
{
    public class BotContainerDataRefresher : ACharacterDataModelRefresher<BotContainerDataProvider>
    {
        private readonly InputPlayer _inputPlayer;
        public BotContainerDataRefresher(InputPlayer inputPlayer,
            CharacterViewModel characterViewModel,
            ScoreDataModel scoreDataModel,
            AnimationProvider animationProvider,
            TimeLineModel timeLineModel, CharacterStatsDataModel characterStatsDataModel, BotContainerDataProvider containerDataProvider) 
            : base(characterViewModel, scoreDataModel, animationProvider, timeLineModel, characterStatsDataModel, containerDataProvider)
        {
            _inputPlayer = inputPlayer;
        }

        /// <summary>
        /// This runs after the base refresh, so the timeline and the other models are already
        /// initialized when playback receives the events.
        /// </summary>
        protected override void Refresh()
        {
            _inputPlayer.Init(ContainerDataProvider.InputEvents);
        }
    }
}
