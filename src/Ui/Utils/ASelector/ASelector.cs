/*
 * Runs its setup once, on Awake or on an earlier explicit Init call, by passing DefaultSelector's
 * value to the inherited ActivateButtons.
 */
using UnityEngine;

namespace Ui.Utils.ASelector
{
	public abstract class ASelector<TButton, TValue> : AReinitableSelector<TButton, TValue>
		where TButton : ASelectorButton<TValue>
	{
		private bool _inited;

		[SerializeField]
		protected TButton DefaultSelector;

		private void Awake()
		{
			Init();
		}

		public void Init()
		{
			if (_inited) {
				return;
			}

			ActivateButtons(DefaultSelector.Value);

			_inited = true;
		}
	}
}
