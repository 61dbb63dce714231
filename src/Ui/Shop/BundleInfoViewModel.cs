/*
 * View model for the bundle info window, adding no state or behaviour.
 */
using Ui.Base;

namespace Ui.Shop
{
    public class BundleInfoViewModel : AViewModel
    {
        protected override void OnBeforeViewClosed()
        {
        }
    }
}
