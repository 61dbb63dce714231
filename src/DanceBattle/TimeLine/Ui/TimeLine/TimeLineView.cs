/*
 * Animates the dance timeline by sliding the scroll content from a start X to a finish X, in
 * proportion to the time service's current time over the track duration. A background strip
 * follows with its own finish X. View model events drive the sequence: InitReady sizes the view
 * and fills both scrollers, Start fixes the travel range, and ShowHide toggles the view. Update
 * recomputes positions every frame. The debug signal removes the mask so the content outside the
 * view can be seen.
 */
using DanceBattle.Signals;
using DanceBattle.TimeLine.Ui.DanceActionPointButton;
using DanceBattle.TimeLine.Ui;
using Services.Definitions;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Zenject;
using DanceBattle.TimeService;

namespace DanceBattle.TimeLine.Ui.TimeLine
{
    public class TimeLineView : MonoBehaviour
    {
        [SerializeField]
        private float _blinkingDuration;

        [SerializeField]
        private TimeLineScrollerDelegate _scrollerDelegate;
        
        [SerializeField] 
        private TimeLineBackScrollerDelegate _scrollerBackDelegate;
        
        [SerializeField]
        private ScrollRect _scrollView;
        
        [SerializeField]
        private ScrollRect _scrollBackView;
        
        [SerializeField]
        private Image _crosshairImage;

        [SerializeField]
        private RectTransform _timeLineTimerPlaceholder;

        [SerializeField]
        private DanceActionPointView _danceActionPointViewPrefab;

        [Inject]
        public TimeLineViewModel ViewModel;
        
        [Inject]
        private DefinitionService _definitionService;
        
        [Inject]
        private ITimeService _timeService;

        [Inject]
        private ShowDebugHUDSignal _showDebugHudSignal;
        
        private TimeLineTimerView _timeLineTimerViewInstance;
        private float _startPositionX;
        private float _finishPositionX;
        private float _finishPositionBackX;
        private float _stepPerMillisecond;
        private Mask _scrollViewMask;
        private Image _scrollViewMaskImage;
        private float _itemWidth;
        private float _lineWidth;
 
        [Inject]
        private void OnPostInject()
        {
            // The mask and its image are cached so the debug handler can switch masking without
            // new lookups.
            _scrollViewMask = _scrollView.GetComponent<Mask>();
            _scrollViewMaskImage = _scrollView.GetComponent<Image>();
            ViewModel.InitReady += ViewModelOnInitReady;
            ViewModel.Start += OnStart;
            ViewModel.ShowHide += SHowHide;
            _showDebugHudSignal.Listen(ShowDebugHudSignalHandler);
        }

        private void Start()
        {
            // The prefab width is truncated to a whole number and pushed to the view model.
            // TimeLineViewModel.Init also assigns TimeLineItemWidth, so whichever runs later
            // decides the value.
            _itemWidth = (int) _danceActionPointViewPrefab.gameObject.GetComponent<RectTransform>().GetWidth();
            ViewModel.TimeLineItemWidth = _itemWidth;
            _lineWidth = _scrollView.GetComponent<RectTransform>().GetWidth();
        }

        private void ViewModelOnInitReady()
        {
            gameObject.GetComponent<RectTransform>().SetWidth(_lineWidth * ViewModel.VisibleTimeLinePart);
            _scrollerDelegate.Init(ViewModel.ATimeLineItemViewModels);
            var backscroolList = new System.Collections.Generic.List<ATimeLineItemViewModel>();
            // One background segment is made per whole 1000 units of track duration, and the
            // remainder is dropped by integer division: 12500 gives 12 segments. Each segment is
            // UnitsPerSecond × 1000 wide, because the view model applies that rate per unit of
            // point time.
            for (int i = 0; i < ViewModel.TrackDuration / 1000; i++)
            {
                backscroolList.Add(new ATimeLineItemViewModel()
                {
                    Width = (float) (ViewModel.UnitsPerSecond * 1000)
                });
            }
            _scrollerBackDelegate.Init(backscroolList);
            // ReloadData is needed here because the background delegate's Init does not reload by
            // itself.
            _scrollerBackDelegate.ReloadData(backscroolList);
            RebuildList();
            
            // Both contents are shifted right by the crosshair's share of the line, so time zero
            // starts under the crosshair; 1000 × 0.2 gives 200.
            _scrollView.content.anchoredPosition = new Vector2(_lineWidth * ViewModel.CrosshairPosition, _scrollView.content.anchoredPosition.y);
            _scrollBackView.content.anchoredPosition = new Vector2(_lineWidth * ViewModel.CrosshairPosition, _scrollBackView.content.anchoredPosition.y);
            
            _crosshairImage.gameObject.transform.position = _scrollView.content.position;
            // This X is the time-zero position that Update and OnStart measure from.
            _startPositionX = _scrollView.content.anchoredPosition.x;
        }

        private void OnStart()
        {
            // The finish position is the start minus the whole content width, so by the end of the
            // track the content has moved left by its full length.
            _finishPositionX = _startPositionX - _scrollView.content.GetComponent<RectTransform>().GetWidth(); 
            _finishPositionBackX = _startPositionX - _scrollBackView.content.GetComponent<RectTransform>().GetWidth(); 
            var ofsetX = _finishPositionX - _startPositionX;
            // This is negative, since the content moves left; content 5000 wide over a track
            // duration of 10000 gives −0.5 per millisecond.
            _stepPerMillisecond = ofsetX / ViewModel.TrackDuration;
            
            RestartTimelineMovingAnimation();
        }

        private void RestartTimelineMovingAnimation()
        {
            // This matches Update's formula, because _startPositionX equals the crosshair offset
            // added below. The view snaps to the current time's position after a pause or hide.
            var offsetX = _timeService.CurrentTime * _stepPerMillisecond;
            
            offsetX += _lineWidth * ViewModel.CrosshairPosition;
            
            _scrollView.content.anchoredPosition =
                new Vector2(offsetX, _scrollView.content.anchoredPosition.y);
            
            // The background copies the main position here; the next Update gives it its own
            // interpolated X.
            _scrollBackView.content.anchoredPosition = _scrollView.content.anchoredPosition;
        }

        private void OnDestroy()
        {
            ViewModel.ShowHide -= SHowHide;
            ViewModel.Start -= OnStart;
            _showDebugHudSignal.Unlisten(ShowDebugHudSignalHandler);
            
        }

        private void ShowDebugHudSignalHandler(bool showDebugHud)
        {
            if (showDebugHud)
            {
                // In debug mode the mask is turned off and its image made transparent, so content
                // outside the view is visible.
                _scrollViewMask.enabled = false;
                _scrollViewMaskImage.SetAlpha(0);
            }
            else
            {
                _scrollViewMask.enabled = true;
                _scrollViewMaskImage.SetAlpha(1);
            }
        }

        private void RebuildList()
        {
            _scrollerDelegate.ReloadData(ViewModel.ATimeLineItemViewModels);
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                
            }
            else
            {
                RestartTimelineMovingAnimation();
            }
        }

        private void SHowHide(bool show)
        {
            if (!show)
            {
                // The position is corrected before the object is deactivated, since Update stops
                // running while it is inactive.
                RestartTimelineMovingAnimation();
            }
            gameObject.SetActive(show);
        }

        private void Update()
        {
                // Position is a linear interpolation by elapsed fraction: at time 2500 of 10000,
                // the content is a quarter of the way from start to finish.
                _scrollView.content.anchoredPosition =
                    new Vector2(_startPositionX + (_finishPositionX - _startPositionX)*((float)_timeService.CurrentTime / ViewModel.TrackDuration), _scrollView.content.anchoredPosition.y);
                
                _scrollBackView.content.anchoredPosition =
                    new Vector2(_startPositionX + (_finishPositionBackX - _startPositionX)*((float)_timeService.CurrentTime / ViewModel.TrackDuration), _scrollView.content.anchoredPosition.y);
        }
    }
}
