/*
 * Asks the mod view to disable its controls except the listed ids; undoing calls EnableControls
 * without any list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Ui.Base;
using Utils.Attributes;

namespace Services
{
    [Tag("UI")]
    [Tag("DISABLE")]
    public class DisableControlsExceptModificator : AUiModificator
    {
        /// <summary>
        /// Ids of the controls left usable while this is applied.
        /// </summary>
        [JsonProperty("allowed_controls_ids")] private List<string> _elements;
        
        public override void Apply(IModView modView)
        {
            modView.DisableControlsExcept(_elements);
        }

        public override void Unapply(IModView modView)
        {
            modView.EnableControls();
        }
    }
}
