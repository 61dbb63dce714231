/*
 * SetParams ignores the input events and the total it receives, and raises Data with battle
 * results loaded from the local resource.
 */
using System.Collections.Generic;
using DanceBattle.DataRefreshers.Networking.Data;
using DanceBattle.InputSource;
using DanceBattle.TimeService;
using UnityEngine;

namespace DataGetters.LastRoundDataGetter
{
    public class LocalLastRoundDataGetter : ALocalDataGetter<BattleResultsData>, ILastRoundDataGetter
    {
        public void SetParams(List<InputEvent> input, int total)
        {
            GetData();
        }
    }
}
