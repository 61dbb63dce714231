/*
 * A dancer that also gets an injected recorder. Input exposes the recorder's current list, which
 * is null until the recorder's Init runs and is replaced on each later Init.
 */
using System.Collections.Generic;
using DanceBattle.DanceMachine;
using DanceBattle.InputSource;
using Zenject;

namespace DanceBattle.Dancers
{
    public class PlayerDancer : ADancer
    {
        public List<InputEvent> Input => _danceRecorder.RecordedDance;
        private IDanceRecorder _danceRecorder;

        [Inject]
        private void Construct(IDanceRecorder danceRecorder)
        {
            _danceRecorder = danceRecorder;
        }
    }
}
