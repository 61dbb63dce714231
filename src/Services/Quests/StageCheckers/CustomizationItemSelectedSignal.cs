/*
 * Zenject signal carrying an ItemReceivedResponse.ItemId payload; adds nothing beyond the base
 * signal.
 */
using Services.Network;
using Zenject;

namespace Services.Quests.StageCheckers
{
	public class CustomizationItemSelectedSignal : Zenject.Signal<CustomizationItemSelectedSignal, ItemReceivedResponse.ItemId>
	{
	}
}
