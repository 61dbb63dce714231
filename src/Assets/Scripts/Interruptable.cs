/*
 * Runs an action only after a queue of interruptors has been worked through, one at a time. Run
 * empties the queue, raises Launched, then calls Continue. Each interruptor must call Continue
 * itself to move on, and Interrupt empties the queue so that the next Continue goes straight to
 * the action.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts
{
    public partial class Interruptable
    {
        public delegate void ActionDelegate();
        public delegate void InterruptionDelegate();
        
        private readonly ActionDelegate _action;
        private readonly Queue<InterruptionDelegate> _interruptorsQueue = new Queue<InterruptionDelegate>();
        public event Action Launched;

        public Interruptable(ActionDelegate action)
        {
            _action = action;
        }

        public void Run()
        {
            // Clearing before Launched means only interruptors added by Launched handlers, or
            // added later, take part in this run; any that were queued earlier are dropped.
            _interruptorsQueue.Clear();
            Launched?.Invoke();
            Continue();
        }

        public void Add(InterruptionDelegate interruptionDelegate)
        {
            _interruptorsQueue.Enqueue(interruptionDelegate);
        }

        /// <summary>
        /// Runs the next interruptor, which calls Continue again when it is done; with none left,
        /// runs the action.
        /// </summary>
        public void Continue()
        {
            if (_interruptorsQueue.Count > 0)
            {
                _interruptorsQueue.Dequeue()();
                return;
            }

            _action();
        }

        public void Interrupt()
        {
            _interruptorsQueue.Clear();
        }
    }
}
