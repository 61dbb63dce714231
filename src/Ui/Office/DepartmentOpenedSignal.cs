/*
 * Zenject signal with a single string payload; the class body is empty.
 */
using Zenject;

namespace Ui.Office
{
	public class DepartmentOpenedSignal : Zenject.Signal<DepartmentOpenedSignal, string>
	{
	}
}
