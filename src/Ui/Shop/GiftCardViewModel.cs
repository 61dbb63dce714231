/*
 * Wraps the store response's gift data for one GiftCardView; closing its view needs no cleanup.
 */
using Services.Network.Responses;
using Ui.Base;

namespace Ui.Shop
{
    public class GiftCardViewModel : AViewModel
    {
        public GiftCardViewModel(GetStoreResponse.Gift giftData)
        {
            GiftData = giftData;
        }
     
        public GetStoreResponse.Gift GiftData { get; private set; }

        protected override void OnBeforeViewClosed()
        {
        }
    }
}
