/*
 * Wraps a fixed or caller-supplied observable value that nothing updates, so Destroy has nothing
 * to release.
 */
using Utils;

namespace Assets.Scripts.Ui.CharacterMenu.Strategy
{
	public class DummyStrategy<T> : AValueStrategy<T>
	{
		public DummyStrategy( ObservedValue<T> value )
		{
			Value = value;
		}
		public DummyStrategy( T value )
		{
			Value = new ObservedValue<T>( value );
		}

		public override void Destroy()
		{
		}
	}
}
