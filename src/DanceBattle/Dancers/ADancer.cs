/*
 * Base MonoBehaviour for a dancer. Zenject injects the dancer's score model, timeline model,
 * interval calculator and DI container. The Scores property reads the current score value, and it
 * works only after injection.
 */
using DanceBattle.DanceMachine;
using DanceBattle.Score;
using DanceBattle.TimeLine.DataModel;
using UnityEngine;
using Zenject;

namespace DanceBattle.Dancers
{
    public abstract class ADancer : MonoBehaviour
    {
        public ScoreDataModel ScoreDataModel  { get; private set; }
        public TimeLineModel  TimeLineModel   { get; private set; }
        public IntervalCalculator IntervalCalculator { get; private set; }
        
        public int Scores  => ScoreDataModel.Score.Value;

        private DiContainer _diContainer;

        [Inject]
        private void Construct(ScoreDataModel scoreDataModel, TimeLineModel timeLineModel,IntervalCalculator intervalCalculator, DiContainer diContainer)
        {
            ScoreDataModel        = scoreDataModel;
            TimeLineModel         = timeLineModel;
            IntervalCalculator    = intervalCalculator;
            _diContainer          = diContainer;
        }
        
        /// <summary>
        /// Resolves T from this dancer's own container and compares the result with the argument.
        /// Because T is a class, == is reference equality, so this tells whether the component is
        /// the exact instance bound for this dancer.
        /// </summary>
        public bool IsItMyComponent<T>(T component) where T:class 
        {
            return _diContainer.Resolve<T>() == component;
        }
    }
}
