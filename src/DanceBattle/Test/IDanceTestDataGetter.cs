/*
 * Delivers a list of DanceTestActionResult through Data; SetParams takes a sample timeline, the
 * input events and a complexity multiplier.
 */
using System.Collections.Generic;
using DanceBattle.Networking.RoundData;
using DanceBattle.InputSource;
using DataGetters;

namespace DanceBattle.Test
{
    public interface IDanceTestDataGetter : IDataGetter<List<DanceTestActionResult>>
    {
        void SetParams(List<SampleData> timeLine, List<InputEvent> input, float complexityMulti);
    }
}
