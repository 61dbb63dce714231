/*
 * Base for objects that own an observable value and must be released through Destroy.
 */
using Utils;

namespace Assets.Scripts.Ui.CharacterMenu.Strategy
{
	public abstract class AValueStrategy<T>
	{
		public ObservedValue<T> Value { get; protected set; }

		public abstract void Destroy();
	}
}
