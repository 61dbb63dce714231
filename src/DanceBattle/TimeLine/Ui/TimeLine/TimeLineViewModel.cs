/*
 * Builds the timeline's item list and widths from TimeLineModel and relays battle signals to the
 * view as plain events. On init-ready it interleaves gap and point view models, sizes each gap
 * from the times of its neighbouring points, then raises ShowHide(true) and InitReady. Start is
 * forwarded as is. Round results and battle finish both raise ShowHide(false). Signal
 * subscriptions are made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanceBattle.DataRefreshers.Networking.Data;
using DanceBattle.Signals;
using DanceBattle.TimeLine.DataModel;
using DanceBattle.TimeLine.Ui.DanceActionPointButton;
using UnityEngine;

namespace DanceBattle.TimeLine.Ui.TimeLine
{
    public class TimeLineViewModel
    {
        /// <summary>
        /// This is the item width that Init uses for point cells and for the scale rate.
        /// </summary>
        private const int CircleSize = 140;
        /// <summary>
        /// Every event starts with an empty handler, so it can be raised without a null check even
        /// when nobody listens.
        /// </summary>
        public event Action Start = () => { };
        public event Action InitReady = () => { }; 
        public event Action<bool> ShowHide = (a) => { };
        public List<ATimeLineItemViewModel> ATimeLineItemViewModels;
        
        private readonly List<DanceActionPointViewModel> _danceActionPointViewModels = new List<DanceActionPointViewModel>();
        private readonly TimeLineModel _model;
        private readonly StartSignal _startSignal;
        private readonly InitReadySignal _initReadySignal;
        private readonly ShowDebugHUDSignal _showDebugHudSignal;
        private readonly DanceBattleFinishedSignal _battleFinishedSignal;
        private readonly ShowRoundResultSignal _showRoundResultSignal;
        
        private float _unitsPerSecond;

        public TimeLineViewModel(TimeLineModel model,
            StartSignal startSignal,
            InitReadySignal initReadySignal,
            ShowDebugHUDSignal showDebugHudSignal,
            ShowRoundResultSignal showRoundResultSignal,
            DanceBattleFinishedSignal battleFinishedSignal)
        {
            _model = model;
            _startSignal = startSignal;
            _initReadySignal = initReadySignal;
            _showDebugHudSignal = showDebugHudSignal;
            _showRoundResultSignal = showRoundResultSignal;
            _battleFinishedSignal = battleFinishedSignal;
            Subscribe();
        }
        
        public int TrackDuration => _model.TrackDuration;
        public float UnitsPerSecond => _unitsPerSecond;
        public float TimeLineItemWidth { get; set; }
        public float VisibleTimeLinePart => _model.VisibleTimeLinePart;

        public float CrosshairPosition => _model.CrosshairPosition;

        private void Init()
        {
            TimeLineItemWidth = CircleSize;
            // This is the layout rate per unit of point time: two item widths per Delta. With
            // width 140 and Delta 700, it gives 0.4.
            _unitsPerSecond = TimeLineItemWidth * 2 / _model.Delta;

            ATimeLineItemViewModels = new List<ATimeLineItemViewModel>() ;
            
            // Gaps and points alternate, as gap, point, gap, …, point, gap, so N points give 2N +
            // 1 items and each gap sits next to one or two points. With no points, the list stays
            // empty.
            foreach (var actionPointModel in _model.Points)
            {
                ATimeLineItemViewModels.Add(new EmptySpaceViewModel());
                var danceActionPointViewModel = new DanceActionPointViewModel(actionPointModel, _showDebugHudSignal);
                ATimeLineItemViewModels.Add(danceActionPointViewModel);
                _danceActionPointViewModels.Add(danceActionPointViewModel);
                
                // IndexOf finds the first equal entry, so the closing gap is added after the entry
                // that matches the last point.
                if (_model.Points.IndexOf( actionPointModel) == _model.Points.Count - 1)
                {
                    ATimeLineItemViewModels.Add(new EmptySpaceViewModel());
                }
            }

            // Widths are set only after the list is complete, because each gap's width depends on
            // its neighbours' positions.
            foreach (var aTimeLineItemViewModel in ATimeLineItemViewModels)
            {
                aTimeLineItemViewModel.Width = GetWidthOfTimeLineItem(aTimeLineItemViewModel);
            }
            
            // The view is shown before InitReady, so its handlers run on an active object.
            ShowHide(true);
            InitReady();
        }
        
        private float GetWidthOfTimeLineItem(ATimeLineItemViewModel aTimeLineItemViewModel)
        {
            var width = 0f;
            if (aTimeLineItemViewModel is DanceActionPointViewModel)
            {
                width = TimeLineItemWidth;
            }
            
            if (aTimeLineItemViewModel is EmptySpaceViewModel)
            {
                // The casts below rely on the build order above: every neighbour of a gap is a
                // point.
                var indexOfTimeLineItemViewModel = ATimeLineItemViewModels.IndexOf(aTimeLineItemViewModel);

                var previousTime = 0;
                // ElementAtOrDefault returns null for an index of −1 or past the end, so the first
                // gap measures from time 0 and the last gap to TrackDuration.
                if (ATimeLineItemViewModels.ElementAtOrDefault(indexOfTimeLineItemViewModel - 1) != null)
                {
                    previousTime = ((DanceActionPointViewModel) ATimeLineItemViewModels[indexOfTimeLineItemViewModel - 1]).Time;
                }

                var nextTime = TrackDuration;
                if (ATimeLineItemViewModels.ElementAtOrDefault(indexOfTimeLineItemViewModel + 1) != null)
                {
                    nextTime = ((DanceActionPointViewModel) ATimeLineItemViewModels[indexOfTimeLineItemViewModel+1]).Time;
                }

                // With rate 0.4, width 140 and points at 1000 and 3000, the first gap is 1000 ×
                // 0.4 − 70 = 330. The gap between the points is 800 − 70 − 70 = 660, since an
                // inner gap loses half a point width at both ends.
                width = (nextTime - previousTime) * _unitsPerSecond;

                width -= TimeLineItemWidth / 2;

                if (indexOfTimeLineItemViewModel != 0 &&
                    indexOfTimeLineItemViewModel + 1 != ATimeLineItemViewModels.Count)
                {
                    width -= TimeLineItemWidth / 2;
                }
            }

            return width;
        }

        private void Subscribe()
        {
            _startSignal.Listen(OnStart);
            _initReadySignal.Listen(Init);
            _showRoundResultSignal.Listen(OnRoundResults);
            _battleFinishedSignal.Listen(OnBattleFinished);
        }

        private void OnStart()
        {
            Start();
        }

        private void Unsubscribe()
        {
            _startSignal.Unlisten(OnStart);
            _initReadySignal.Unlisten(Init);
            _showRoundResultSignal.Unlisten(OnRoundResults);
            _battleFinishedSignal.Unlisten(OnBattleFinished);
        }

        /// <summary>
        /// Both battle finish and round results hide the timeline through the same event.
        /// </summary>
        private void OnBattleFinished(BattleResultsData battleResultsData)
        {
            ShowHide(false);
        }
        
        private void OnRoundResults()
        {
            ShowHide(false);
        }
    }
}
