/*
 * Adds a lock to the objects interaction handler's locker while the effect is active, and removes
 * it on destroy.
 */
using Input;
using UnityEngine;
using Utils.Attributes;
using Utils.Locker;
using Zenject;

namespace Services.Tutorial
{
    [Tag("Object")]
    [Tag("Lock")]
    [Tag("Disable")]
    public class LockObjectHandleMenuEffect : AEffect
    {
        [Inject] private ObjectsInteractionHandler _objectsInteractionHandler;

        /// <summary>
        /// Created once, so OnDestroy removes the same instance that OnEffect added.
        /// </summary>
        private Lock _lock = new Lock();
        
        protected override void OnEffect()
        {
            _objectsInteractionHandler.Locker.AddLock(_lock);
        }

        protected override void OnDestroy()
        {
            _objectsInteractionHandler.Locker.RemoveLock(_lock);
        }
    }
}
