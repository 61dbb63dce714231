/*
 * A tutorial effect that stops clicks on the modal blocker from closing a window, and lifts that
 * on destroy.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Utils;
using Utils.Locker;
using Zenject;
using Object = UnityEngine.Object;

namespace Services.Tutorial
{
	public class DisableModalBlockerClickClose : AEffect
	{
		[Inject] private Ui.UiManager _uiManager;
		private Lock _lock;

		protected override void OnEffect()
		{
			// A new lock is made on each apply, and OnDestroy removes the lock stored last.
			_lock = new Lock();
			_uiManager.LockModalBlockerClickClose(_lock);
		}

		protected override void OnDestroy()
		{
			_uiManager.UnlockModalBlockerClickClose(_lock);
		}
	}
}
