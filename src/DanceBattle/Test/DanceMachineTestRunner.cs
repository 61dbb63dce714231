/*
 * Runs a scripted dance test. It loads a JSON test config, replays the timeline and inputs through
 * the local test player, and asks a data getter for the same run's results. When those results
 * arrive, it logs both sides and has the comparator check the logger's client scores against them.
 */
using System.Collections.Generic;
using DanceBattle.DataRefreshers.Networking.Data;
using DanceBattle.InputSource;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace DanceBattle.Test
{
    public class DanceMachineTestRunner : MonoBehaviour
    {
        private DanceTestPlayer _danceTestPlayer;
        private IDanceTestDataGetter _danceTestDataGetter;
        private TestDanceLogger _testDanceLogger;
        private DanceTestComparator _danceTestComparator;
        
        /// <summary>
        /// Zenject calls this injection method before Start, so the fields are already set when
        /// Start uses them.
        /// </summary>
        [Inject]
        private void OnpostInject(DanceTestPlayer danceTestPlayer,
            IDanceTestDataGetter danceTestDataGetter,
            TestDanceLogger testDanceLogger,
            DanceTestComparator danceTestComparator)
        {
            _danceTestPlayer = danceTestPlayer;
            _danceTestDataGetter = danceTestDataGetter;
            _testDanceLogger = testDanceLogger;
            _danceTestComparator = danceTestComparator;
            
            Debug.Log("<color=yellow>Test Started</color>");
        }

        private void Start()
        {
            TextAsset textAsset = Resources.Load<TextAsset>("DanceBattle/Tmp/danceTestConfig");
            DanceTestConfig danceTestConfig = JsonConvert.DeserializeObject<DanceTestConfig>(textAsset.text);
            
            // The local run starts before the handler is attached. The logger's collected hits are
            // read only when Data fires.
            _danceTestPlayer.RunTest(danceTestConfig.TimeLine, danceTestConfig.Input, danceTestConfig.ComplexityMulti);

            _danceTestDataGetter.SetParams(danceTestConfig.TimeLine, danceTestConfig.Input, danceTestConfig.ComplexityMulti);
            _danceTestDataGetter.Data += DanceTestDataGetterOnData;
        }

        private void DanceTestDataGetterOnData(List<DanceTestActionResult> danceTestActionResults)
        {
            Debug.Log("Client side: ");
            Debug.Log(JsonConvert.SerializeObject(_testDanceLogger.PointHitDatas));
            
            Debug.Log("Server side:");
            Debug.Log(JsonConvert.SerializeObject(danceTestActionResults));

            _danceTestComparator.Compare(_testDanceLogger.PointHitDatas, danceTestActionResults);
        }
    }
}
