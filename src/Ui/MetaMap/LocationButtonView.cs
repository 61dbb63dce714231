/*
 * Connects a location button on the meta map to its view model. The view shows a bubble, tints the
 * image when the location is locked, and forwards short presses. The view model picks the bubble
 * content, either the current character or a plain location, and decides what a tap does. When
 * bubble data reports Avoided, the view model rebuilds the data and raises NeedRedraw, and the
 * view then replaces its bubble through BubbleManager.
 */
using System;
using System.Linq;
using Assets.Scripts.Ui;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Ui.MetaMap
{
    [RequireComponent(typeof(LongPressEventTrigger))]
    public class LocationButtonView : MonoBehaviour
    {
        [SerializeField] Transform _bubblePlaceholder;
        [SerializeField] Color _tint;
        [SerializeField] Image _targetGraphic;
        
        [Inject]
        BubbleManager _bubbleManager;
        
        public Bubble.BubbleView BubbleView;
        
        Image _image;
        LocationButtonViewModel _locationButtonViewModel;

        public LongPressEventTrigger LongPressEventTrigger { get; private set; }

        /// <summary>
        /// Draws once, then redraws each time the view model raises NeedRedraw.
        /// </summary>
        public void SetViewModel(LocationButtonViewModel locationButtonViewModel)
        {
            _locationButtonViewModel = locationButtonViewModel;
            Redraw();
            _locationButtonViewModel.NeedRedraw += Redraw;
        }

        void Redraw()
        {
            // Any existing bubble is removed through the manager first, so each redraw leaves one
            // bubble at most.
            if (BubbleView != null)
            {
                 _bubbleManager.Remove(BubbleView);
            }
            
            _image = _targetGraphic;
            LongPressEventTrigger = GetComponent<LongPressEventTrigger>();
            // Removing before adding keeps the listener from stacking over repeated redraws.
            LongPressEventTrigger.OnShortPress.RemoveListener(_locationButtonViewModel.ShortTap);
            LongPressEventTrigger.OnShortPress.AddListener(_locationButtonViewModel.ShortTap);
            
            if (_locationButtonViewModel.BubbleData != null)
            {
                BubbleView = _bubbleManager.Create(_locationButtonViewModel.BubbleData);
                // New bubbles always start closed.
                BubbleView.IsOpened.Value = false;
                // Passing false keeps the bubble's local layout values instead of its world
                // position.
                BubbleView.transform.SetParent(_bubblePlaceholder, false);
            }
            
            // Locked buttons use the serialized tint; the others use white.
            _image.color = _locationButtonViewModel.Locked ? _tint : Color.white;
        }

        void OnDestroy()
        {
            LongPressEventTrigger.OnShortPress.RemoveListener(_locationButtonViewModel.ShortTap);
            
            if (BubbleView != null)
            {
                _bubbleManager.Remove(BubbleView);
            }
            _locationButtonViewModel.NeedRedraw -= Redraw;
        }
    }
    
    public class LocationButtonViewModel
    {
        [Inject]
        UiManager _uiManager;
        [Inject]
        Services.Location.LocationService _locationService;
        [Inject]
        Mainscreen.ContextMessageManager _contextMessageManager;
        [Inject]
        Bubble.CharacterBubbleData.Factory _characterBubbleDataFactory;
        [Inject]
        Bubble.LocationBubbleData.Factory _locationBubbleDataFactory;
        [Inject]
        Services.CharacterStateService _characterStateService;
        [Inject]
        Services.Quests.QuestsManager _questsManager;

        string _locationType;
        Services.Location.Lockers.ALocationLocker _locker;

        [Inject]
        void Init(string locationType)
        {
            _locationType = locationType;
            // Builds the first bubble data during injection, before any view reads BubbleData.
            SetBubbleData();
        }
        
        /// <summary>
        /// Clears and drops the old data, builds new data, then listens for its Avoided event.
        /// </summary>
        void SetBubbleData()
        {
            if (BubbleData != null)
            {
                BubbleData.Clear();
                BubbleData = null;
            }
            
            GenerateBubble();
            if (BubbleData != null)
            {
                BubbleData.Avoided += OnBubbleAvoided;
            }
        }
        
        void GenerateBubble()
        {
            var locationMetaData = _locationService.GetLocationMetaData(_locationType);
			
            _locker = locationMetaData.Lockers.OrderBy(aLocationLocker => aLocationLocker.Priority).FirstOrDefault(aLocationLocker => !aLocationLocker.IsAvaliable);
			
            // With no current location specifier, the default location counts as current.
            var locationType = _locationService.CurrentLocationSpecifier == null ? _locationService.DefaultLocation : _locationService.CurrentLocationSpecifier.Type;
            if (locationType == _locationType)
            {
                // The button for the current location shows the character bubble and marks itself
                // Opened.
                BubbleData = _characterBubbleDataFactory.Create(_characterStateService.CharacterId);
                Opened = true;
            }
            else
            {
                var newLocationMetaData = _locationService.GetLocationMetaData(_locationType);
                BubbleData = _locationBubbleDataFactory.Create(newLocationMetaData);
            }
        }

        /// <summary>
        /// Unsubscribes from the old data, then rebuilds it and asks the view to redraw, so the
        /// view replaces its bubble.
        /// </summary>
        void OnBubbleAvoided()
        {
            if (BubbleData != null)
            {
                BubbleData.Avoided -= OnBubbleAvoided;
            }
            SetBubbleData();
            NeedRedraw();
        }

        public Bubble.IBubbleData BubbleData { get; private set; }
        /// <summary>
        /// True when at least one locker on this location is not available.
        /// </summary>
        public bool Locked => _locker != null;
        
        public bool Opened { get; private set; }
        /// <summary>
        /// True when any quest has an active stage whose location target is this location type.
        /// </summary>
        public bool IsQuestTarget => _questsManager.Quests.Any(i => i.Stages.Any(j => j.StageData.Status == Services.Quests.SocketEventsData.Status.Active && j.LocationTarget != null && j.LocationTarget.Type == _locationType));
        
        public System.Action NeedRedraw = () => { };

        /// <summary>
        /// A locked location shows its locker's notice. The current location toggles the city map,
        /// and any other location switches to it. Here a missing current specifier compares as
        /// null, without the default-location fallback used in GenerateBubble.
        /// </summary>
        public void ShortTap()
        {
            if (_locker != null)
            {
                _contextMessageManager.ShowNeutral(_locker.Notice, _locker.NoticeObjects);
            }
            else if (_locationType == _locationService.CurrentLocationSpecifier?.Type)
            {
                _uiManager.ToggleCityMap();
            }
            else
            {
                _locationService.SwitchLocation(_locationType);
            }
        }

        public class Factory : PlaceholderFactory<string, LocationButtonViewModel>
        {
        }
    }
}
