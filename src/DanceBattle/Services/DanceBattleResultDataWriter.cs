/*
 * Copies the results carried by DanceBattleFinishedSignal into the shared DanceBattleResultData,
 * whose setter then raises DanceResultSet. It listens from construction onward.
 */
using DanceBattle.Signals;

namespace DanceBattle.Services
{
    public class DanceBattleResultDataWriter
    {
        private DanceBattleFinishedSignal _danceBattleFinishedSignal;
        private DanceBattleResultData _danceBattleResultData;

        public DanceBattleResultDataWriter(DanceBattleFinishedSignal danceBattleFinishedSignal,
            DanceBattleResultData danceBattleResultData)
        {
            _danceBattleFinishedSignal = danceBattleFinishedSignal;
            _danceBattleResultData = danceBattleResultData;

            _danceBattleFinishedSignal.Listen(DanceBattleFinishedSignalHandler);
        }

        private void DanceBattleFinishedSignalHandler(
            DanceBattle.DataRefreshers.Networking.Data.BattleResultsData battleResultsData)
        {
            // Each firing replaces whatever results were stored before.
            _danceBattleResultData.BattleResultsData = battleResultsData;
        }
    }
}
