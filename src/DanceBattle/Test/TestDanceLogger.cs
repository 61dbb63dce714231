/*
 * Records a client-side trace of each dance round and compares its final score with the server's.
 * Initialize subscribes to the score calculator's test event, the input source and round results,
 * and Dispose removes the same three handlers. Hits and input events collect in two public lists
 * until a round result arrives. The handler then writes the timeline, input, hit snapshots and
 * complexity multiplier as indented JSON to one file and appends the server response to a second.
 * It clears both lists and logs an error when the last recorded SumScore differs from the server
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DanceBattle.InputSource;
using DanceBattle.Networking.RoundData;
using DanceBattle.Score;
using DanceBattle.TimeLine.DataModel;
using Newtonsoft.Json;
using Services.Network;
using Services.Network.Responses.MultiplayerService;
using UnityEngine;
using Zenject;

namespace DanceBattle.Test
{
    public class TestDanceLogger : IInitializable, IDisposable
    {
        [Serializable]
        public class TestData
        {
            /// <summary>
            /// The snapshot is taken when the hit is reported: score, current multiplier and
            /// complexity are read from the score model at that moment, so later score changes do
            /// not alter it.
            /// </summary>
            public TestData(DanceMachine.PointHitData pointHitData, ScoreDataModel scoreDataModel, DanceMachine.IntervalCalculator intervalCalculator)
            {
                Id = pointHitData.InputEvent.EventData;
                Time = pointHitData.InputEvent.Time;
                SumScore = scoreDataModel.Score.Value;
                CurrentMulti = scoreDataModel.CurrentMulti.Value;
                // Zero when the hit has no interval data.
                AccuracyMulti = pointHitData.IntervalData == null ? 0 : pointHitData.IntervalData.Multiplyer;
                ComplexityMulti = scoreDataModel.ComplexityMulti.Value;
                PointMulti = pointHitData.DanceActionPointModel.DanceBattleActionDefinition.Multiplier;
                CompareResult = pointHitData.DanceActionPointModel.Success.ToString();
                PointScore = pointHitData.DanceActionPointModel.DanceBattleActionDefinition.Points;
                OriginData = new OriginData
                {
                    Id = pointHitData.DanceActionPointModel.DanceActionPointData.Id,
                    CenterInterval = pointHitData.DanceActionPointModel.DanceActionPointData.Time,
                    EndInterval = intervalCalculator.GetEndTime(pointHitData.DanceActionPointModel.DanceActionPointData.Time),
                    StartInterval = intervalCalculator.GetStartTime(pointHitData.DanceActionPointModel.DanceActionPointData.Time)
                };
            }

            /// <summary>
            /// Leaves every property at its default.
            /// </summary>
            public TestData()
            {
            }

            public string Id { get; private set; }
            public int Time { get; private set; }
            public OriginData OriginData { get; private set; }

            public int SumScore { get; private set; }
            public int CurrentMulti { get; private set; }

            public float AccuracyMulti { get; private set; }
            public float ComplexityMulti { get; private set; }
            public float PointMulti { get; private set; }
            public string CompareResult { get; private set; }
            public int PointScore { get; private set; }
        }

        /// <summary>
        /// Timing of the point a hit refers to: the center is the point's time, and the start and
        /// end are derived from it by the interval calculator.
        /// </summary>
        [Serializable]
        public class OriginData
        {
            public string Id;
            public float StartInterval;
            public float CenterInterval;
            public float EndInterval;
        }

        private ScoreCalculator _scoreCalculator;
        private ScoreDataModel _scoreDataModel;
        private TimeLineModel _timeLine;
        private MultiplayerService _multiplayerService;

        /// <summary>
        /// Appended by the score calculator's test event handler and cleared after each round
        /// result is logged.
        /// </summary>
        public List<TestData> PointHitDatas = new List<TestData>();
        public List<InputEvent> InputEvents = new List<InputEvent>();
        
        private IInputSource _inputSource;

        /// <summary>
        /// Zenject calls this at injection; Initialize relies on every field set here.
        /// </summary>
        [Inject]
        private void OnInject(ScoreCalculator scoreCalculator, ScoreDataModel scoreDataModel, TimeLineModel timeLine, MultiplayerService multiplayerService, IInputSource inputSource)
        {
            _scoreCalculator = scoreCalculator;
            _scoreDataModel = scoreDataModel;
            _timeLine = timeLine;
            _multiplayerService = multiplayerService;
            _inputSource = inputSource;
        }

        public void Initialize()
        {
            _scoreCalculator.TestEvent += ScoreCalculatorOnTestEvent;
            _inputSource.InputEvent += InputSourceOnInputEvent;
            _multiplayerService.DanceRoundResultReceived += MultiplayerServiceOnDanceRoundResultReceived;
        }

        public void Dispose()
        {
            _scoreCalculator.TestEvent -= ScoreCalculatorOnTestEvent;
            _inputSource.InputEvent -= InputSourceOnInputEvent;
            _multiplayerService.DanceRoundResultReceived -= MultiplayerServiceOnDanceRoundResultReceived;
        }

        /// <summary>
        /// Each event from the injected input source is kept until the next round result.
        /// </summary>
        private void InputSourceOnInputEvent(InputEvent inputEvent)
        {
            InputEvents.Add(inputEvent);
        }

        private void MultiplayerServiceOnDanceRoundResultReceived(DanceRoundResultResponse danceRoundResultResponse)
        {
            var time = DateTime.Now;
            // Day, month, year, hour, minute and second are joined without zero padding into the
            // file name suffix, so two results in the same second share a name.
            string date = $"{time.Day}-{time.Month}-{time.Year}__{time.Hour}-{time.Minute}-{time.Second}";

            // The client file is written with WriteAllText, so a file with the same name is
            // replaced, while the server file below is appended to.
            var filePath = Path.Combine(Application.persistentDataPath, "BattleResult_Client" + date + ".log");

            var danceTestConfig = new DanceTestConfig();
            danceTestConfig.TimeLine = new List<SampleData>
            {
                new SampleData {Timeline = _timeLine.Points.Select(x => x.DanceActionPointData).ToList()}
            };
            // This is the same list instance as InputEvents, not a copy; it is serialized before
            // the Clear below empties it.
            danceTestConfig.Input = InputEvents;
            // Copied, so the comparison below still sees this round's hits after PointHitDatas is
            // cleared.
            danceTestConfig.Results = PointHitDatas.ToList();
            danceTestConfig.ComplexityMulti = _scoreDataModel.ComplexityMulti.Value;

            File.WriteAllText(filePath, JsonConvert.SerializeObject(danceTestConfig, Formatting.Indented));

            filePath = Path.Combine(Application.persistentDataPath, "BattleResult_Server" + date + ".log");
            File.AppendAllText(filePath, JsonConvert.SerializeObject(danceRoundResultResponse, Formatting.Indented));
            
            // Input and PointHitDatas are reset per round.
            InputEvents.Clear();
            PointHitDatas.Clear();

            // The comparison is skipped if no hit was recorded during the round.
            if (danceTestConfig.Results.Any() && danceTestConfig.Results.Last().SumScore != danceRoundResultResponse.Result)
            {
                Debug.LogError("Different score on client and server sides");
            }
        }

        /// <summary>
        /// Snapshots are stored in arrival order, so the last entry holds the SumScore used by the
        /// round-end comparison.
        /// </summary>
        private void ScoreCalculatorOnTestEvent(TestData testData)
        {
            PointHitDatas.Add(testData);
        }
    }
}
