/*
 * Abstract item filter: Satisfies decides whether one IItem passes it.
 */
using Ui.Customization;

public abstract class AFilter
{
	public abstract bool Satisfies(IItem item);
}
