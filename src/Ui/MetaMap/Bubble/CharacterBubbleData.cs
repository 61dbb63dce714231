/*
 * Supplies bubble content for the location the player is in now. The icon, title and location name
 * come from the current location metadata, and the message is formatted with the character's name.
 * Every property is evaluated on each access, so the values follow whatever location is current
 * when BubbleView reads them.
 */
using Services;
using Services.Location;
using Assets.Scripts.Services;
using Common;
using UnityEngine;
using Zenject;

namespace Ui.MetaMap.Bubble
{
    public class CharacterBubbleData : IBubbleData
    {
        [Inject]
        CharacterStatsService _characterStatsService;
        [Inject]
        ResourceProvider _resourceProvider;
        [Inject]
        LocationService _locationService;
        [Inject]
        ImageManager _imageManager;
		
        int _characterId;

        /// <summary>
        /// Zenject calls this with the id passed to Factory.Create.
        /// </summary>
        [Inject]
        void Init(int characterId)
        {
            _characterId = characterId;
        }

        public Sprite Icon => _imageManager.GetSprite(ImageManager.SpriteType.LocationIcons, _locationService.CurrentLocationMetaData.IconName);
        public string Title => _locationService.CurrentLocationMetaData.TitleHere;
        public string Message => _locationService.CurrentLocationMetaData.Name;
        /// <summary>
        /// A one-element array, rebuilt on each read, holding the name looked up for the stored
        /// character id.
        /// </summary>
        public object[] MessageObjects => new object[] {_characterStatsService.GetCharacterStats(_characterId).Name};
        /// <summary>
        /// Always masked, so BubbleView uses the avatar mask materials for this icon.
        /// </summary>
        public bool IsMasked => true;
        public ResourceProvider.BubbleViewColorSet ColorSet => _resourceProvider.CharacterBubbleColorSet;

        /// <summary>
        /// Nothing in this class raises Avoided; subscribers only ever get the empty default
        /// handler.
        /// </summary>
        public event System.Action Avoided = () => { };
        
        public void Clear()
        {
        }
        
        public class Factory : PlaceholderFactory<int, CharacterBubbleData>
        {
        }
    }
}
