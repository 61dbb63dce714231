/*
 * Preset button that shows the selected or unselected sprite whenever Selected is set. The setter
 * changes only the sprite.
 */
using Services.Network.Responses;
using Ui.Utils.ASelector;
using UnityEngine;

namespace Ui.LoadingUI_Welcome
{
    public class ProfileSelectorButton : ASelectorButton<GetPresetsDefinitionsResponse.Preset>
    {
        [SerializeField] Sprite _selectedSprite;
        [SerializeField] Sprite _unselectedSprite;
        
        public override bool Selected
        {
            set
            {
                Button.image.sprite = value == false ? _unselectedSprite : _selectedSprite; 
            }
        }
    }
}
