/*
 * Generic base view for a radial menu whose buttons fan out around a circle split into two halves.
 * OnViewModelReady shifts the view by the options' offset and subscribes to the model's events and
 * the options' OnRedraw. It then calls SetViewOptions, which triggers the first Redraw. Each
 * Redraw rebuilds every button inside its own container and rotates the containers and circle
 * halves with one DOTween sequence. The first draw is animated and later draws are instant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ui.ActionMenu;
using DG.Tweening;
using UnityEngine;
using Ui.Base;
using Zenject;

namespace Ui.CharacterMenu
{
    public abstract class AMenuView<T> : AView<T> where T : AMenuViewModel
    {
        [SerializeField]
        private List<MenuButtonView> _buttons;
        
        [SerializeField]
        private RectTransform _circleLeftHalf;
        
        [SerializeField]
        private RectTransform _circleRightHalf;
        
        [SerializeField]
        private RectTransform _buttonsContainer;

        [SerializeField]
        private RectTransform _actionButtonContainerPrefab;

        [SerializeField]
        private MenuDots _menuDotsPrefab;

        [Inject]
        private MenuButtonView.Factory _actionButtonViewFactory;

        private const int ACTION_BUTTONS_ROTATION_DEGREES_STEP = 45;
        
        private const int BUTTONS_PER_ONE_PAGE_MAX_COUNT = 7;

        /// <summary>
        /// Evaluates to 4, because 7 / 2 = 3.5 rounds away from zero.
        /// </summary>
        private readonly int FLOORS_MAX_COUNT = (int) Math.Round(BUTTONS_PER_ONE_PAGE_MAX_COUNT / (double) BUTTONS_PER_ONE_FLOOR_MAX_COUNT, MidpointRounding.AwayFromZero);

        private const int BUTTONS_PER_ONE_FLOOR_MAX_COUNT = 2;

        /// <summary>
        /// Half-slot shift used for even button counts, so the buttons straddle the centre instead
        /// of one of them sitting on it.
        /// </summary>
        private const float FIRST_FLOORS_CORRECTION = 0.5f;
        
        private const int ANIMATION_DURATION = 1;

        private Sequence _sequence;

        /// <summary>
        /// Stays false until the first Redraw has called Animate. Animate receives it as instant,
        /// so only the first layout is tweened over ANIMATION_DURATION.
        /// </summary>
        private bool _redrawedFirstTime;

        protected AMenuView()
        {
            
        }

        protected override void OnViewModelReady()
        {
            _sequence = DOTween.Sequence();
            
            var viewOptionsTransform = transform;

            // ViewOptions must be an ActionMenuViewOptions, or this cast throws
            // InvalidCastException.
            viewOptionsTransform.localPosition += ((ActionMenuViewOptions)ViewOptions).Offset;
            
            ViewModel.RedrawButtons += Redraw;
            
            ViewModel.Close += Close;

            var viewOptions = (ActionMenuViewOptions) ViewOptions;
            viewOptions.OnRedraw += Redraw;
            
            // Kept last because SetViewOptions draws the first page synchronously and raises
            // RedrawButtons, which must already reach Redraw.
            ViewModel.SetViewOptions(viewOptions);
        }

        /// <summary>
        /// Animate rotates the container into its slot, and the button inside it is then
        /// counter-rotated back to upright.
        /// </summary>
        private MenuButtonView InstantiateActionButton(MenuButtonViewModel menuButtonViewModel)
        {
            var actionButtonContainer = Instantiate(_actionButtonContainerPrefab);
            actionButtonContainer.transform.SetParent(_buttonsContainer.transform, false);

            var actionButton = _actionButtonViewFactory.Create(menuButtonViewModel);
            actionButton.transform.SetParent(actionButtonContainer.transform, false);

            return actionButton;
        }
        
        /// <summary>
        /// Clears the container and the list before building the new page. It then empties and
        /// rebuilds the base's Buttons and UiElements and reapplies modificators, so these cover
        /// only the new buttons.
        /// </summary>
        public void Redraw(IEnumerable<MenuButtonViewModel> buttons)
        {
            _buttonsContainer.ClearChildren();

            _buttons.Clear();
            
            var buffer = RevertOrder(buttons.ToList());
            for (var i = 0; i < buffer.Count; i++)
            {
                var buttonView = InstantiateActionButton(buffer[i]);
                _buttons.Add(buttonView);
            }

            if (ViewModel.TotalPages > 1)
            {
                // The page dots go under the last laid-out button's DotsPlaceholder, and only when
                // the level has more than one page.
                var menuDots = Instantiate(_menuDotsPrefab, _buttons.Last().DotsPlaceholder, false);
                menuDots.InitializePagesDots(ViewModel.CurrentPage,ViewModel.TotalPages);
            }

            Animate(_redrawedFirstTime);
            _redrawedFirstTime = true;
            
            Buttons.Clear();
            UiElements.Clear();
            
            InitSubElements();

            ReapplyModificators();
        }
        
        private void Animate(bool instant)
        {
            var instantValue = instant ? 0 : ANIMATION_DURATION;

            _sequence.Kill();
            _sequence = DOTween.Sequence();
            
            _circleLeftHalf.rotation = Quaternion.identity;
            
            _circleRightHalf.rotation = Quaternion.identity;

            for (var i = 0; i < _buttons.Count; i++)
            {
                var actionButton = _buttons[i];
                
                // Odd indices go to positive angles and even ones to negative angles. Rounding i /
                // 2 away from zero gives the distance in slots, so for 5 buttons, i = 0..4 land at
                // 0, 45, -45, 90 and -90 degrees.
                var multiplier = i % 2 !=0 ? 1 : -1;
                
                var iteration = (float) Math.Round((double) i / BUTTONS_PER_ONE_FLOOR_MAX_COUNT, MidpointRounding.AwayFromZero);

                // With an even count, the slots shift by half a step, so for 4 buttons, i = 0..3
                // land at -22.5, 22.5, -67.5 and 67.5 degrees.
                if (_buttons.Count % BUTTONS_PER_ONE_FLOOR_MAX_COUNT == 0)
                {
                    if (i % 2 != 0)
                    {
                        iteration -= FIRST_FLOORS_CORRECTION;
                    }
                    else
                    {
                        iteration += FIRST_FLOORS_CORRECTION;
                    }
                }
                
                var targetRotation = new Vector3(0f, 0f, multiplier * iteration * ACTION_BUTTONS_ROTATION_DEGREES_STEP);
                _sequence.Join(actionButton.transform.parent.DORotate(targetRotation, instantValue));
                
                var zeroVector = new Vector3(0f, 0f, 0f);
                
                _sequence.Join(actionButton.gameObject.GetComponent<RectTransform>().DORotate(zeroVector, instantValue));
            }
            
            // The circle halves open in proportion to the floors in use. For 5 buttons, round(6 /
            // 2) = 3 and 3 / 4 = 0.75, so the halves turn to 135 and -135 degrees. For 4 buttons
            // the fraction is also 0.75, but the 22.5 shift gives 112.5 and -112.5.
            var iterations = _buttons.Count + 1;

            var rounded = (int)Math.Round((double) iterations / BUTTONS_PER_ONE_FLOOR_MAX_COUNT, MidpointRounding.AwayFromZero);
                
            var _iteration = (float) rounded / FLOORS_MAX_COUNT;
            
            var rotateDegree = _buttons.Count % 2 != 0 ? 0 : 22.5f;
            

            _sequence.Join(_circleLeftHalf.DORotate(new Vector3(0f, 0f, 180f * _iteration - rotateDegree), instantValue))
                .OnComplete(() =>
                {
                    for (var i = 0; i < _buttons.Count; i++)
                    {
                        var button = _buttons[i];
                        
                        button.transform.localRotation = new Quaternion(
                            (button.transform.parent.localRotation.x), 
                            (button.transform.parent.localRotation.y), 
                            -(button.transform.parent.localRotation.z), 
                            (button.transform.parent.localRotation.w));
                    }
                });
            
            _sequence.Join(_circleRightHalf.DORotate(new Vector3(0f, 0f, -180f * _iteration + rotateDegree), instantValue));
        }

        /// <summary>
        /// Interleaves buttons from both ends so that, after Animate assigns the alternating slots,
        /// the original order runs across the fan by falling angle. For example, A, B, C becomes B,
        /// A, C, which puts A at 45, B at 0 and C at -45 degrees. The method empties the list
        /// passed in, which Redraw creates fresh with ToList.
        /// </summary>
        private List<MenuButtonViewModel> RevertOrder(List<MenuButtonViewModel> buffer)
        {
            //HACK: Если четное число, переворачиваем список, перед работой. Работает как надо, т.к. сначала берём последний, после первый
            if (buffer.Count % BUTTONS_PER_ONE_FLOOR_MAX_COUNT == 0)
            {
                buffer.Reverse();
            }

            var result = new List<MenuButtonViewModel>();
            
            while (buffer.Count > 0)
            {
                if (0 < buffer.Count)
                {
                    result.Insert(0, buffer.Last());
                    
                    buffer.Remove(buffer.Last());
                }

                if (0 < buffer.Count)
                {
                    result.Insert(0, buffer.First());
                    
                    buffer.Remove(buffer.First());
                }
            }

            return result;
        }

        /// <summary>
        /// Unsubscribes from the model and kills any running sequence, so no tween callback reaches
        /// this view after it closes.
        /// </summary>
        protected override void OnBeforeClose()
        {
            ViewModel.RedrawButtons -= Redraw;
            ViewModel.Close -= Close;

            if (_sequence != null)
            {
                _sequence.Kill();
                _sequence = null;
            }
        }
    }
}
