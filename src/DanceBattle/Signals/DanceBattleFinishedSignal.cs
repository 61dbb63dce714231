/*
 * Zenject signal that carries the battle results data to its handlers.
 */
using DanceBattle.DataRefreshers.Networking.Data;
using Zenject;

namespace DanceBattle.Signals
{
    public class DanceBattleFinishedSignal : Signal<DanceBattleFinishedSignal, BattleResultsData>
    {
    }
}
