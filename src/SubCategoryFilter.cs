/*
 * Item filter deriving from AFilter whose Satisfies check passes every item.
 */
using Ui.Customization;

public class SubCategoryFilter : AFilter
{
	public override bool Satisfies(IItem item)
	{
		return true;
	}

	public void SetFilter(string value)
	{
	}
}
