/*
 * Beauty salon panel view, bound to BeautySalonViewModel through the shared customization view
 * base.
 */
using Ui.Base;
using Ui.Customization;
using Ui.Customization.BeautySalon;

namespace Ui.BeautySalon
{
	[ViewDefinition("Ui/Panels/BeautySalon", "beautysaloon")]
	public sealed class BeautySalonView : ACustomizationView<BeautySalonViewModel>
	{
		public BeautySalonView()
		{
		}
	}
}
