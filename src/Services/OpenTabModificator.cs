/*
 * Switches a tabbed mod view to a configured tab and unsets the tab when undone. A view without
 * ITabModView support logs an error and stays unchanged.
 */
using Newtonsoft.Json;
using Ui.Base;
using UnityEngine;
using Utils.Attributes;

namespace Services
{
    [Tag("UI")]
    [Tag("Tab")]
    public class OpenTabModificator : AUiModificator
    {
        /// <summary>
        /// Id of the tab to select, read from JSON.
        /// </summary>
        [JsonProperty("tab_id")] private string _tabId;

        public override void Apply(IModView modView)
        {
            // The cast yields null for a view without tab support, and the check below catches
            // that.
            var tabModView = modView as ITabModView;

            if (tabModView == null)
            {
                Debug.LogError("Unable to apply modificator");
                return;
            }
            
            tabModView.SetTab(_tabId);
        }

        public override void Unapply(IModView modView)
        {
            var tabModView = modView as ITabModView;

            if (tabModView == null)
            {
                Debug.LogError("Unable to apply modificator");
                return;
            }
            
            tabModView.UnsetTab();
        }
    }
}
