/*
 * Zenject signal with a single string payload; the class body adds nothing.
 */
using Zenject;

namespace Services.Quests.StageCheckers
{
	public class TriedToCreateEventSignal : Zenject.Signal<TriedToCreateEventSignal, string>
	{
	}
}
