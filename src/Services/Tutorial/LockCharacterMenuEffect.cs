/*
 * A tutorial effect that adds one lock to the character menu creator's locker, and removes that
 * same lock on destroy.
 */
using Input;
using Utils.Locker;
using Zenject;

namespace Services.Tutorial
{
	public class LockCharacterMenuEffect : AEffect
	{
		[Inject] private CharacterMenuViewCreator _characterMenuViewCreator;
		private Lock _lock = new Lock();

		protected override void OnEffect()
		{
			_characterMenuViewCreator.Locker.AddLock(_lock);
		}

		protected override void OnDestroy()
		{
			_characterMenuViewCreator.Locker.RemoveLock(_lock);
		}
	}
}
