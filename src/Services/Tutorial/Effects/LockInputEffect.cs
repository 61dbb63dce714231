/*
 * A tutorial effect that adds a lock to the input handler so input is locked, and removes that
 * same lock on destroy.
 */
using Input;
using UnityEngine;
using Utils.Locker;
using Zenject;

namespace Services.Tutorial.Effects
{
	public class LockInputEffect : AEffect
	{
		[Inject] private InputHandlerComponent _inputHandlerComponent;
		private Lock _lock;
		
		protected override void OnEffect()
		{
			_lock = new Lock();
			_inputHandlerComponent.AddInputLocker(_lock);
		}

		protected override void OnDestroy()
		{
			_inputHandlerComponent.RemoveInputLocker(_lock);
		}
	}
}
