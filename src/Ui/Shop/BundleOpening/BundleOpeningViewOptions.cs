/*
 * Carries the bundle response into BundleOpeningViewModel.SetViewOptions when the screen opens.
 */
using Network.Responses;
using Ui.Base;

namespace Ui.Shop.BundleOpening
{
    public class BundleOpeningViewOptions : IViewOptions
    {
        public BundleOpeningViewOptions(BundleOpeningResponse bundleData)
        {
            BundleData = bundleData;
        }

        public BundleOpeningResponse BundleData { get; private set; }
    }
}
