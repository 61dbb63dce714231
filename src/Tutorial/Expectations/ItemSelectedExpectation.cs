/*
 * Completes when ItemSelectedSignal reports the configured item selected in the configured UI.
 * Both ids must match, other selections are ignored, and Destroy stops listening.
 */
using Newtonsoft.Json;
using Services;
using Services.Tutorial;
using Utils.Attributes;
using Zenject;

namespace Tutorial.Expectations
{
    [Tag("UI")]
    [Tag("Item")]
    public class ItemSelectedExpectation : AExpectation
    {
        [Inject] private ItemSelectedSignal _itemSelectedSignal;

        [JsonProperty("item_id")] private string _itemId;
        [JsonProperty("ui_id")] private string _uiId;

        public override void Init()
        {
            _itemSelectedSignal.Listen(OnItemSelected);
        }

        private void OnItemSelected(string uiId, string itemId)
        {
            // Exact string comparisons, so the right item chosen in a different UI does not count.
            if (uiId == _uiId && _itemId == itemId)
            {
                Complete();
            }
        }

        public override void Destroy()
        {
            _itemSelectedSignal.Unlisten(OnItemSelected);
        }
    }
}
