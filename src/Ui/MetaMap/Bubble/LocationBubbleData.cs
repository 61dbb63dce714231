/*
 * Supplies bubble content for one location given at creation. The text and colours depend on that
 * location's lockers: of the lockers that are not available, the one with the lowest Priority
 * picks the title. Properties are computed on each access, so a change in locker availability
 * shows up the next time they are read.
 */
using System.Linq;
using Common;
using Services;
using Services.Events;
using Services.Location;
using Services.Location.Lockers;
using Assets.Scripts.Services;
using UnityEngine;
using Zenject;

namespace Ui.MetaMap.Bubble
{
    public class LocationBubbleData : IBubbleData
    {
        [Inject]
        ResourceProvider _resourceProvider;
        [Inject]
        EventManager _eventManager;
        [Inject]
        ImageManager _imageManager;
        [Inject]
        LocationService _locationService;
		
        LocationMetaData _locationMetaData;

        /// <summary>
        /// Zenject calls this with the metadata passed to Factory.Create.
        /// </summary>
        [Inject]
        void Init(LocationMetaData locationMetaData)
        {
            _locationMetaData = locationMetaData;
        }

        public event System.Action Avoided = () => { };

        public Sprite Icon => _imageManager.GetSprite(ImageManager.SpriteType.LocationIcons, _locationMetaData.IconName);

        public string Title
        {
            get
            {
                var title = string.Empty;
                // Takes the unavailable locker with the lowest Priority value. For example, an
                // unavailable ComingSoonLocker with priority 2 and another unavailable locker with
                // priority 1 give TitleUnavailable, because priority 1 wins.
                var notAvailableLocker = _locationMetaData.Lockers.OrderBy(aLocationLocker => aLocationLocker.Priority).FirstOrDefault(aLocationLocker => !aLocationLocker.IsAvaliable);
                if (notAvailableLocker != null)
                {
                    // A blocking ComingSoonLocker shows the "soon" title; any other blocking
                    // locker shows the "unavailable" title.
                    if (notAvailableLocker is ComingSoonLocker)
                    {
                        title = _locationMetaData.TitleSoon;
                    }
                    else
                    {
                        title = _locationMetaData.TitleUnavailable;
                    }
                }
                else
                {
                   title = _locationMetaData.TitleAvailable;
                }
                
                return title;
            }
        }
        
        public string Message => _locationMetaData.Name;
        /// <summary>
        /// Empty, so the message key is given no format objects.
        /// </summary>
        public object[] MessageObjects => new object[]{};
        /// <summary>
        /// Not masked, so BubbleView fades the icon with alpha instead of swapping materials.
        /// </summary>
        public bool IsMasked => false;
        /// <summary>
        /// The result depends only on whether any locker is unavailable; the ordering does not
        /// change it.
        /// </summary>
        public ResourceProvider.BubbleViewColorSet ColorSet => _locationMetaData.Lockers.OrderBy(aLocationLocker => aLocationLocker.Priority).Any(aLocationLocker => !aLocationLocker.IsAvaliable) ? _resourceProvider.UnavailableLocationBubbleColorSet : _resourceProvider.AvailableLocationBubbleColorSet;

        public void Clear()
        {
        }

        public class Factory : PlaceholderFactory<LocationMetaData, LocationBubbleData>
        {
        }
    }
}
