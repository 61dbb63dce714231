/*
 * Options for opening the bundle info window, carrying the store card view model given at
 * construction.
 */
using Ui.Base;

namespace Ui.Shop
{
    public sealed class BundleInfoViewOptions : IViewOptions
    {
        public BundleInfoViewOptions(AStoreCardViewModel aStoreCardViewModel)
        {
            AStoreCardViewModel = aStoreCardViewModel;
        }

        public AStoreCardViewModel AStoreCardViewModel { get; private set; }
    }
}
