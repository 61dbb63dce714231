/*
 * A tutorial effect that adds a lock to the UI's chat locker, and removes that same lock on
 * destroy.
 */
using Input;
using Newtonsoft.Json;
using Ui;
using Utils.Locker;
using Zenject;

namespace Services.Tutorial.Effects
{
	public class LockChatEffect : AEffect
	{
		[Inject] private UiManager _uiManager;
		private Lock _lock;
		
		protected override void OnEffect()
		{
			_lock = new Lock();
			_uiManager.ChatInstanceLocker.AddLock(_lock);
		}

		protected override void OnDestroy()
		{
			_uiManager.ChatInstanceLocker.RemoveLock(_lock);
		}
	}
}
