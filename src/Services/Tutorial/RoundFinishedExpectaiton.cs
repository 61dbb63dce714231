/*
 * Completes when a battle round finishes, listening from Init until Destroy.
 */
using DanceBattle;
using DanceBattle.Signals;
using Utils.Attributes;
using Zenject;

namespace Services.Tutorial
{
    [Tag("BATTLE")]
    [Tag("ROUND")]
    [Tag("FINISHED")]
    public class RoundFinishedExpectaiton: AExpectation
    {
        private RoundFinishedSignal _roundFinishedSignal;
        
        /// <summary>
        /// Zenject calls this inject method to supply the signal before Init uses it.
        /// </summary>
        [Inject]
        private void OnInject(RoundFinishedSignal roundFinishedSignal) 
        {
            _roundFinishedSignal = roundFinishedSignal;
        }

        public override void Init()
        {
            // Listens with Complete itself, so Unlisten must pass the same method.
            _roundFinishedSignal.Listen(Complete);
        }

        public override void Destroy()
        {
            _roundFinishedSignal.Unlisten(Complete);
        }
    }
}
