/*
 * Refreshes a dancer's models whenever its container data provider raises DataReady. The handler
 * is subscribed in the constructor. It initializes the view, score, animation, timeline and stats
 * models from the provider's character and track data, then calls the subclass's Refresh. Data
 * raised before construction is not applied, and the subscription is never removed.
 */
using DanceBattle.Animations;
using DanceBattle.Character;
using DanceBattle.DataRefreshers;
using DanceBattle.Score;
using DanceBattle.TimeLine.DataModel;
using UnityEngine;
using Zenject;

namespace DanceBattle.Installers
{
    public abstract class ACharacterDataModelRefresher<T> where T : AContainerDataProvider
    {
        private readonly CharacterStatsDataModel _characterStatsDataModel;
        private readonly CharacterViewModel  _characterViewModel;
        private readonly ScoreDataModel          _scoreDataModel;
        private readonly AnimationProvider _animationProvider;
        private readonly TimeLineModel        _timeLineModel;
        protected readonly   T             ContainerDataProvider;
        
        
        protected ACharacterDataModelRefresher(
            CharacterViewModel characterViewModel,
            ScoreDataModel scoreDataModel, 
            AnimationProvider animationProvider,
            TimeLineModel timeLineModel,
            CharacterStatsDataModel characterStatsDataModel,
            T  containerDataProvider)
        {
            _characterViewModel        = characterViewModel;
            _scoreDataModel        = scoreDataModel;
            _animationProvider     = animationProvider;
            _timeLineModel = timeLineModel;
            _characterStatsDataModel = characterStatsDataModel;
            ContainerDataProvider  = containerDataProvider;
            
            ContainerDataProvider.DataReady+=BaseRefresh;
        }

        
        protected abstract void Refresh();

        /// <summary>
        /// The provider's CharacterInitialData and TrackData are dereferenced without checks, so
        /// both must be set. AContainerDataProvider.SetData assigns them before raising DataReady.
        /// </summary>
        private void BaseRefresh()
        {
            _characterViewModel.Refresh(new CharacterViewModel.CharacterLookupData(ContainerDataProvider.CharacterInitialData.CharacterLookup,ContainerDataProvider.CharacterInitialData.Gender));
            // The score model is reset to the same literal starting values on every DataReady.
            // Only the charisma multiplier comes from the character data.
            _scoreDataModel.Init(0, 1f, 1, 0, ContainerDataProvider.CharacterInitialData.CharismaMultiplier);
            _scoreDataModel.ComplexityMulti.Value = ContainerDataProvider.CharacterInitialData.Complicity;
            // DanceAnimations and Timing are passed as they are. They are null if nobody assigned
            // them on the CharacterInitialData.
            _animationProvider.Init(ContainerDataProvider.CharacterInitialData.DanceAnimations, ContainerDataProvider.CharacterInitialData.Timing, ContainerDataProvider.CharacterInitialData.ErrorAnimation);
            _timeLineModel.Init(ContainerDataProvider.TrackData.Points,ContainerDataProvider.TrackData.TrackDuration,ContainerDataProvider.TrackData.Timing, ContainerDataProvider.TrackData.VisibleTimeLinePart, ContainerDataProvider.TrackData.CrosshairPosition, ContainerDataProvider.TrackData.Delta);
            _characterStatsDataModel.Init(ContainerDataProvider.CharacterInitialData.Level, ContainerDataProvider.CharacterInitialData.Name);
 
            // Refresh is called last, so subclasses see every shared model already initialized.
            Refresh();
        }
    }
}
