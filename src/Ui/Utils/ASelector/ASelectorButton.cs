/*
 * Pairs a value with a Unity Button; a selected button is made non-interactable, so it cannot be
 * clicked again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Utils.ASelector
{
	public abstract class ASelectorButton<T> : MonoBehaviour
	{
		public T Value;
		public Button Button;

		private bool _selected;

		public virtual bool Selected
		{
			get { return _selected; }

			set
			{
				_selected = value;
				Button.interactable = !_selected;
			}
		}
	}
}
