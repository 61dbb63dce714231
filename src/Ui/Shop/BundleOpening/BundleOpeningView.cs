/*
 * Runs the bundle-opening dialog, which animates a bundle's cards out of an opening animation and
 * onto a row, and lets the player uncover them one at a time or all at once. OnViewModelReady
 * records the authored alphas and the button position before anything is hidden. Init then builds
 * the animation view and hides the decorations. Cards added through AddCardContainer are
 * reparented into the animation view and tracked in _cardContainers. When the animation view
 * raises its started event, each card flies up off screen, then back down into the finish
 * container, where a layout group takes over. Every tween is kept in the local lists so Clear can
 * kill them when the view closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ModestTree;
using Ui.Base;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Ui.Shop.BundleOpening
{
    [ViewDefinition("Ui/Windows/Shop/BundleOpeningUI", "bundleopening", UiLayer.Dialog)]
    public partial class BundleOpeningView : AView<BundleOpeningViewModel>, IItemsModView
    {
#pragma warning disable 649

        /// <summary>
        /// Shown only once every card has been uncovered; _notOpenedButtonsPlaceholder is hidden at
        /// that point.
        /// </summary>
        [SerializeField] private Transform _openedButtonsPlaceholder;
        [SerializeField] private Transform _notOpenedButtonsPlaceholder;
        [SerializeField] private Button _openNextButton;

        [SerializeField] private HorizontalLayoutGroup _bundleCounter;
        [SerializeField] private Text _bundleCounterText;

        /// <summary>
        /// Seconds waited after each simulated tap in OpenAllCards before moving to the next card.
        /// </summary>
        [SerializeField] private float _cardOpeningDelay;
        [SerializeField] private Image _fadeImage;
        [SerializeField] private float _fadeImageAlphaShowingDuration = 0.35f;
        /// <summary>
        /// Read from the authored colors in OnViewModelReady, because Init later sets the visible
        /// alpha to 0.
        /// </summary>
        private float _fadeImageAlphaTargetValue;
        [SerializeField] private RectTransform _cardsFlyInFinishContainer;
        [SerializeField] private Image _lightTopImage;
        [SerializeField] private Image _lightBotImage;
        [SerializeField] private float _lightImageAlphaShowingDuration = 0.16f;
        private float _lightImageAlphaTargetValue;
        [SerializeField] private Button _openAllButton;
        [SerializeField] private Image _openAllButtonBackgroundImage;
        [SerializeField] private Text _openAllButtonText;
        [SerializeField] private float _openAllButtonShowingDuration = 0.3f;
        private float _openAllButtonAlphaTargetValue;
        [SerializeField] private float _openAllButtonFlyInDuration = 0.3f;
        [SerializeField] private float _cardFlyOutDuration = 0.2f;
        [SerializeField] private float _cardFlyInDuration = 0.2f;
        [SerializeField] private AnimationCurve _cardFlyInAnimationCurve;
        [SerializeField] private BundleOpeningAnimationView _bundleOpeningAnimationPrefab;
        [SerializeField] private BundleOpeningAnimationView _giftBundleOpeningAnimationPrefab;
        [SerializeField] private float _spacing = 10;

        [SerializeField] private BundleOpenerCardContainer _bundleOpenerCardContainerPrefab;

        [Inject] private DiContainer _diContainer;

#pragma warning restore 649

        private BundleOpeningAnimationView _bundleOpeningAnimationView;
        /// <summary>
        /// Local Y of the open-all button as laid out in the prefab, captured before
        /// StartBackgroundShowing moves the button below the screen.
        /// </summary>
        private float _openAllButtonFinishPositionY;

        /// <summary>
        /// Every tween and sequence started here is stored so Clear can kill it; a running one
        /// could otherwise touch destroyed cards.
        /// </summary>
        private List<Tweener> _localTweeners = new List<Tweener>();
        private List<Sequence> _localSequences = new List<Sequence>();

        /// <summary>
        /// Used only in StartFlyIn's delay formula, so cards with a lower index wait longer and
        /// land later.
        /// </summary>
        private const int MAX_POSSIBLE_VISIBLE_ANIMATED_CARDS_COUNT = 4;
        /// <summary>
        /// Blocks OnSkipAnimationButtonCliсked. It is set once the cards have landed or after a
        /// skip, and reset whenever the card animation restarts.
        /// </summary>
        private bool _animationWasSkipped;
        private List<BundleOpenerCardContainer> _cardContainers = new List<BundleOpenerCardContainer>();

        /// <summary>
        /// Captures targets from the authored colors and position. This must run before Init zeroes
        /// the alphas.
        /// </summary>
        protected override void OnViewModelReady()
        {
            _openAllButtonAlphaTargetValue = _openAllButtonBackgroundImage.color.a;
            _lightImageAlphaTargetValue = _lightTopImage.color.a;
            _openAllButtonFinishPositionY = _openAllButton.gameObject.GetComponent<RectTransform>().localPosition.y;
            ViewModel.BundleOpened += OnBundleOpened;

            ViewModel.SetViewOptions(this.ViewOptions as BundleOpeningViewOptions);
        }

        /// <summary>
        /// Chooses the gift or normal prefab from ViewModel.IsGift, then places the instance
        /// directly after _cardsFlyInFinishContainer among its siblings, so it draws above that
        /// container.
        /// </summary>
        private BundleOpeningAnimationView InstantiateElement()
        {
            BundleOpeningAnimationView prefab = null;
            if (ViewModel.IsGift)
                prefab = _giftBundleOpeningAnimationPrefab;
            else
                prefab = _bundleOpeningAnimationPrefab;

            var element = Instantiate(prefab);
            element.transform.SetParent(gameObject.transform);

            var targetSiblingIndex = _cardsFlyInFinishContainer.GetSiblingIndex() + 1;
            element.transform.SetSiblingIndex(targetSiblingIndex);

            // Scale and position are reset after SetParent so the instance sits at the parent's
            // origin at unit scale.
            element.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
            element.gameObject.GetComponent<RectTransform>().localPosition = Vector3.zero;

            return element;
        }

        /// <summary>
        /// Starts the fly-out stage. Every card is stacked at the spawn point, then shot upward one
        /// after another. When the last one finishes, StartFlyIn runs.
        /// </summary>
        private void OnBundleOpeningAnimationStarted()
        {
            _animationWasSkipped = false;

            var canvasScaleFactor = gameObject.GetComponentInParent<Canvas>().scaleFactor;
            _bundleOpeningAnimationView.ParticleExplosion.gameObject.SetActive(true);

            Vector3 cardsPointStartPos;
            {
                // Start point is the spawn image's position lowered by one prefab card height.
                var imagePos = _bundleOpeningAnimationView.CardsSpamPointImage.gameObject.GetComponent<RectTransform>()
                    .position;
                cardsPointStartPos = new Vector3(imagePos.x,
                    _bundleOpeningAnimationView.CardsSpamPointImage.gameObject.GetComponent<RectTransform>().position.y
                    - _bundleOpenerCardContainerPrefab.gameObject.GetComponent<RectTransform>().GetHeight());
            }

            foreach (var cardContainer in _cardContainers)
            {
                var indexOfCardContainer = _cardContainers.IndexOf(cardContainer);
                cardContainer.gameObject.GetComponent<RectTransform>().position = cardsPointStartPos;

                // Half a card height above the top of the screen, in pixels. For example,
                // Screen.height 1920, card height 300 and scale factor 1.5 give 1920 + 225 = 2145.
                var flyOutFinishPositionY = Screen.height +
                                            cardContainer.gameObject.GetComponent<RectTransform>().GetHeight() *
                                            canvasScaleFactor / 2;
                // The lambda below captures this copy together with indexOfCardContainer.
                var bufferCardContainer = cardContainer;
                cardContainer.BackgroundState = BundleOpenerCardContainer.State.Light;
                // Delay is index * _cardFlyOutDuration, so with 0.2 s the third card (index 2)
                // starts at 0.4 s.
                var sequence1 = DOTween.Sequence()
                    .Join(cardContainer.gameObject.transform.DOMoveY(flyOutFinishPositionY, _cardFlyOutDuration)
                        .SetEase(Ease.InSine))
                    .SetDelay(indexOfCardContainer * _cardFlyOutDuration)
                    .OnComplete(() =>
                    {
                        // Once off screen, the card is moved into the finish container at the same
                        // height, ready to drop in.
                        bufferCardContainer.gameObject.transform.SetParent(
                            _cardsFlyInFinishContainer.gameObject.transform);
                        bufferCardContainer.gameObject.transform.localScale = Vector3.one;
                        bufferCardContainer.gameObject.transform.position = new Vector3(
                            bufferCardContainer.gameObject.transform.position.x, flyOutFinishPositionY);
                        // The last index has the longest delay, so it finishes last and triggers
                        // the fly-in.
                        if (indexOfCardContainer == _cardContainers.Count - 1)
                            StartFlyIn();
                    });
                _localSequences.Add(sequence1);
            }
        }

        /// <summary>
        /// Spreads the cards horizontally around the container's center, then drops them in with
        /// staggered delays. Index 0 lands last, and its callback hands the cards over to the
        /// layout group.
        /// </summary>
        private void StartFlyIn()
        {
            // Total row width is the cards' widths plus the gaps between them. Three 100-wide
            // cards with spacing 10 give 320.
            var containersWidth = _bundleOpenerCardContainerPrefab.GetComponent<RectTransform>().GetWidth() *
                                  _cardContainers.Count
                                  + _spacing * (_cardContainers.Count - 1);

            foreach (var cardContainer in _cardContainers)
            {
                var indexOfCardContainer = _cardContainers.IndexOf(cardContainer);
                // Center X of each card relative to the row center. With the numbers above,
                // indices 0, 1 and 2 get -110, 0 and 110.
                var flyInFinishPositionX = (cardContainer.gameObject.GetComponent<RectTransform>().GetWidth() +
                                            _spacing) * indexOfCardContainer
                                           + cardContainer.gameObject.GetComponent<RectTransform>().GetWidth() / 2 -
                                           containersWidth / 2;

                var finishCardScrollPositionY = _cardsFlyInFinishContainer.gameObject.transform.position.y;
                cardContainer.gameObject.GetComponent<RectTransform>().anchoredPosition =
                    new Vector3(flyInFinishPositionX,
                        cardContainer.gameObject.GetComponent<RectTransform>().anchoredPosition.y);
                cardContainer.BackgroundState = BundleOpenerCardContainer.State.Dark;

                // With _cardFlyInDuration 0.2, index 0 waits (4 - 0 + 1) * 0.2 = 1.0 s and index 2
                // waits 0.6 s, so higher indices drop first.
                var flyInDelay = (MAX_POSSIBLE_VISIBLE_ANIMATED_CARDS_COUNT - indexOfCardContainer + 1) *
                                 _cardFlyInDuration;

                var sequence2 = DOTween.Sequence()
                    .Join(cardContainer.gameObject.transform
                        .DOMoveY(finishCardScrollPositionY, _cardFlyInDuration)
                        .SetEase(_cardFlyInAnimationCurve))
                    .SetDelay(flyInDelay)
                    .OnComplete(() => //Flied in
                    {
                        if (indexOfCardContainer == 0) //All flied in
                        {
                            // The cards are reparented and their scale reset before the
                            // HorizontalLayoutGroup and ContentSizeFitter are enabled; the layout
                            // then controls the final positions.
                            foreach (var card in _cardContainers) //Make all cards aligned at layoutGroup
                            {
                                card.gameObject.transform.SetParent(_cardsFlyInFinishContainer.gameObject.transform);
                                card.gameObject.transform.GetComponent<RectTransform>().anchoredPosition =
                                    new Vector3(flyInFinishPositionX, 0);
                                card.gameObject.transform.localScale = Vector3.one;
                            }

                            _cardsFlyInFinishContainer.gameObject.GetComponent<HorizontalLayoutGroup>().enabled = true;
                            _cardsFlyInFinishContainer.gameObject.GetComponent<ContentSizeFitter>().enabled = true;
                            // Reuses the skip flag so a skip request after landing does nothing.
                            _animationWasSkipped = true;
                        }
                    });

                // Starts while the cards are still falling, not after they land.
                if (indexOfCardContainer == 0) StartBackgroundShowing();
                _localSequences.Add(sequence2);
            }
        }

        /// <summary>
        /// Fades in the light images and the open-all button from zero alpha, and slides the button
        /// up from below the screen to its recorded local Y.
        /// </summary>
        private void StartBackgroundShowing()
        {
            _localTweeners
                .Add(_lightTopImage.SetAlpha(0, _lightImageAlphaTargetValue, _lightImageAlphaShowingDuration));
            _localTweeners
                .Add(_lightBotImage.SetAlpha(0, _lightImageAlphaTargetValue, _lightImageAlphaShowingDuration));
            _localTweeners.Add(_openAllButtonBackgroundImage.SetAlpha(0, _openAllButtonAlphaTargetValue,
                _openAllButtonShowingDuration));
            _localTweeners
                .Add(_openAllButtonText.SetAlpha(0, _openAllButtonAlphaTargetValue, _openAllButtonShowingDuration));

            // The world Y is set to minus the button's height, so the button starts just under the
            // bottom edge before sliding in.
            _openAllButton.gameObject.GetComponent<RectTransform>().position =
                new Vector3(_openAllButton.gameObject.GetComponent<RectTransform>().position.x,
                    -_openAllButton.gameObject.GetComponent<RectTransform>().GetHeight());

            var sequence = DOTween.Sequence()
                .Join(_openAllButton.gameObject.transform
                    .DOLocalMoveY(_openAllButtonFinishPositionY, _openAllButtonFlyInDuration)
                    .SetEase(Ease.OutSine));

            _localSequences.Add(sequence);
        }

        /// <summary>
        /// Creates the animation view and hooks its started event. It hides the lights and the
        /// open-all button and disables the finish container's layout so the tweens can place cards
        /// freely. The fade image tween targets its authored alpha.
        /// </summary>
        private void Init()
        {
            _bundleOpeningAnimationView = InstantiateElement();
            _bundleOpeningAnimationView.BundleOpeningAnimationStarted += OnBundleOpeningAnimationStarted;
            // Toggling the object off and on re-runs its disable and enable handling after the
            // event handler is attached.
            _bundleOpeningAnimationView.gameObject.SetActive(false);
            _bundleOpeningAnimationView.gameObject.SetActive(true);
            _openAllButtonBackgroundImage.SetAlpha(0);
            _openAllButtonText.SetAlpha(0);
            _lightTopImage.SetAlpha(0);
            _lightBotImage.SetAlpha(0);

            _cardsFlyInFinishContainer.gameObject.GetComponent<ContentSizeFitter>().enabled = false;
            _cardsFlyInFinishContainer.gameObject.GetComponent<HorizontalLayoutGroup>().enabled = false;

            _localTweeners.Add(_fadeImage.SetAlpha(0, _fadeImage.color.a, _fadeImageAlphaShowingDuration));
        }

        /// <summary>
        /// Parents the card to the animation view's card area and parks it off screen at one and a
        /// half card sizes below and left of the origin. It also watches the card's Covered flag.
        /// </summary>
        private void AddCardContainer(BundleOpenerCardContainer bundleOpenerCardContainer)
        {
            bundleOpenerCardContainer.transform.SetParent(_bundleOpeningAnimationView.CardsContainerRectTransform);
            bundleOpenerCardContainer.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
            bundleOpenerCardContainer.gameObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
            bundleOpenerCardContainer.gameObject.GetComponent<RectTransform>().position = new Vector3(
                -bundleOpenerCardContainer.gameObject.GetComponent<RectTransform>().GetWidth() * 1.5f,
                -bundleOpenerCardContainer.gameObject.GetComponent<RectTransform>().GetHeight() * 1.5f);
            _cardContainers.Add(bundleOpenerCardContainer);

            bundleOpenerCardContainer.Covered.Changed += CoveredOnChanged;
        }

        /// <summary>
        /// The argument is ignored; all cards are rechecked on each change. The placeholders swap
        /// only when no card is still covered.
        /// </summary>
        private void CoveredOnChanged(bool b)
        {
            if (_cardContainers.All(it => !it.Covered.Value))
            {
                _notOpenedButtonsPlaceholder.gameObject.SetActive(false);
                _openedButtonsPlaceholder.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Kills all tracked tweens and coroutines first, so no callback runs against objects that
        /// are about to be destroyed. Then it unhooks and destroys the cards and the animation
        /// view.
        /// </summary>
        private void Clear()
        {
            foreach (var tweener in _localTweeners)
                tweener.Kill();
            _localTweeners.Clear();
            foreach (var sequence in _localSequences)
                sequence.Kill();
            _localSequences.Clear();

            StopAllCoroutines();

            foreach (var cardContainer in _cardContainers)
            {
                // Unsubscribed before Destroy, since the Covered observable could otherwise keep
                // calling into this view.
                cardContainer.Covered.Changed -= CoveredOnChanged;
                Destroy(cardContainer.gameObject);
            }

            _cardContainers.Clear();

            if (_bundleOpeningAnimationView != null && _bundleOpeningAnimationView.gameObject != null)
                Destroy(_bundleOpeningAnimationView.gameObject);

            if (_bundleOpeningAnimationView != null)
            {
                _bundleOpeningAnimationView.BundleOpeningAnimationStarted -= OnBundleOpeningAnimationStarted;
                _bundleOpeningAnimationView = null;
            }
        }


        public void OnSkipAnimationButtonCliсked()
        {
            // Ignored once the cards have landed or the skip has already run.
            if (_animationWasSkipped) return;
            var animator = _bundleOpeningAnimationView.gameObject.GetComponent<Animator>();
            // The animation jumps to its end, normalised time 1. The card sequences are then built
            // directly and completed at once, so their OnComplete callbacks chain through to the
            // final layout: the sequences those callbacks add are completed in the same pass.
            animator.Play("BundleFlyInAnimation", 0, 1);
            OnBundleOpeningAnimationStarted();
            for (var i = 0; i < _localSequences.Count; i++) _localSequences[i].Complete();
            _animationWasSkipped = true;
        }

        /// <summary>
        /// Uncovers the cards in list order by simulating a tap on each.
        /// </summary>
        public void OnOpenAllButtonPressed()
        {
            StartCoroutine(OpenAllCards());
        }

        /// <summary>
        /// Each card receives pointer-down and then, 0.05 s later, pointer-up on the nearest
        /// EventTrigger above its background image. It then waits _cardOpeningDelay. Cards without
        /// a trigger are skipped.
        /// </summary>
        private IEnumerator OpenAllCards()
        {
            foreach (var container in _cardContainers)
            {
                var eventTrigger = container.BackgroundImage.GetComponentInParent<EventTrigger>();
                if (eventTrigger != null)
                    eventTrigger.OnPointerDown(null);

                yield return new WaitForSeconds(0.05f);
                // Looked up again after the wait, because the hierarchy may have changed during
                // it.
                eventTrigger = container.BackgroundImage.GetComponentInParent<EventTrigger>();
                if (eventTrigger != null)
                    eventTrigger.OnPointerUp(null);

                yield return new WaitForSeconds(_cardOpeningDelay);
            }

            yield return null;
        }

        public void OnCloseButtonPressed()
        {
            Close();
        }

        public void OnNextButtonPressed()
        {
            // Further bundle handling belongs to the view model; this view only forwards the
            // press.
            ViewModel.OpenNext();
        }

        /// <summary>
        /// Clear runs here so tweens and card objects do not outlive the dialog.
        /// </summary>
        protected override void OnBeforeClose()
        {
            Clear();
        }

        /// <summary>
        /// Items are card indices given as strings. For example, {"0", "2"} leaves cards 0 and 2 as
        /// they are and makes every other card unclickable. Cards already unclickable are not
        /// re-enabled.
        /// </summary>
        public void DisableItemsExcept(List<string> items)
        {
            _cardContainers.Where(it => !items.Contains(_cardContainers.IndexOf(it).ToString()))
                .ForEach(it => { it.Clickable = false; });
        }

        /// <summary>
        /// Makes every card clickable again, undoing DisableItemsExcept.
        /// </summary>
        public void EnableItems()
        {
            _cardContainers.ForEach(it => { it.Clickable = true; });
        }
    }
}
