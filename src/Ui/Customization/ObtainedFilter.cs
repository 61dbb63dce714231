/*
 * Passes only items with at least one obtained color pattern.
 */
using static Services.CategoriesService;

namespace Ui.Customization
{
	public class ObtainedFilter : AFilter
	{
		public override bool Satisfies(IItem item)
		{
			return item.ObtainedPatternsCount.Value > 0;
		}
	}
}
