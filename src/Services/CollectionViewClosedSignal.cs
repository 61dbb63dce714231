/*
 * Zenject signal whose single payload is a CollectionViewClosedType value; adds no members.
 */
using Ui.Office;
using Zenject;

namespace Services
{
	public class CollectionViewClosedSignal : Zenject.Signal<CollectionViewClosedSignal, CollectionViewClosedType>
	{
	}
}
