/*
 * Registers a lock as an object menu close locker on the input handler while the effect is active,
 * and removes that same lock on destroy.
 */
using Input;
using Utils.Attributes;
using Utils.Locker;
using Zenject;

namespace Services.Tutorial.Effects
{
    [Tag("Object")]
    [Tag("Menu")]
    [Tag("Lock")]
    [Tag("Disable")]
    public class LockObjectMenuCloseEffect : AEffect
    {
        [Inject] private InputHandlerComponent _inputHandlerComponent;

        private Lock _lock;
        
        protected override void OnEffect()
        {
            // A fresh lock is made on each OnEffect, and OnDestroy removes only the latest one.
            _lock = new Lock();
            _inputHandlerComponent.AddObjectMenuCloseLocker(_lock);
        }

        protected override void OnDestroy()
        {
            _inputHandlerComponent.RemoveObjectMenuCloseLocker(_lock);
        }
    }
}
