/*
 * A tutorial condition that starts false and turns true once MainInitCompleteSignal fires, logging
 * when it does. Disposing stops listening.
 */
using UnityEngine;
using Utils;
using Zenject;

namespace Services.Tutorial
{
	public class MainInitCompleteTrigger : ATutorialCondition
	{
		[Inject] private MainInitCompleteSignal _mainInitCompleteSignal;

		public override void Dispose()
		{
			_mainInitCompleteSignal.Unlisten(OnInitComplete);
		}

		public override void Initialize()
		{
			Available = new ObservedValue<bool>(false);
			_mainInitCompleteSignal.Listen(OnInitComplete);
		}

		private void OnInitComplete()
		{
			Available.Value = true;
			Debug.Log("TRUE##############");
		}
	}
}
