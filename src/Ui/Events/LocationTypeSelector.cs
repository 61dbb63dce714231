/*
 * Declares the location-type selector for the events window and its button. The button receives
 * its location type through Zenject injection, as its Factory creates it, and shows the type as
 * its label when a text is assigned.
 */
using Ui.Utils.ASelector;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.Events
{
    /// <summary>
    /// Picks the location type whose events the events window lists.
    /// </summary>
    public class LocationTypeSelector : AReinitableSelector<LocationTypeSelectorButton, string>
    {
    }

    public class LocationTypeSelectorButton : ASelectorButton<string>
    {
        [SerializeField] private Text _nameText;

        [Inject]
        public void OnPostInject(string locationType)
        {
            Value = locationType;
            if (_nameText != null)
            {
                _nameText.text = locationType;
            }
        }

        public class Factory : PlaceholderFactory<string, LocationTypeSelectorButton>
        {
        }
    }
}
